/*
 * Renders a 20-row, 80-column textarea named after the control's ID. It holds an explicitly set
 * Value or, failing that, the same-named field posted in the current request.
 */
using System.Web;
using System.Web.UI;

namespace Belrevia.Cms.Edit
{
    /// <summary>
    /// 文章编辑器：以控件 ID 为字段名的多行文本框
    /// </summary>
    public class Editor : Control
    {
        private string value;
        /// <summary>
        /// 文本内容：未设置时取本次提交的同名字段
        /// </summary>
        public string Value
        {
            get
            {
                return value ?? Context.Request.Form[ID];
            }
            set
            {
                this.value = value;
            }
        }
        protected override void Render(HtmlTextWriter output)
        {
            // HtmlEncode keeps stored markup as literal text inside the textarea.
            output.Write("<textarea name=\"" + ID + "\" rows=\"20\" cols=\"80\">" + HttpUtility.HtmlEncode(Value) + "</textarea>");
        }
    }
}
