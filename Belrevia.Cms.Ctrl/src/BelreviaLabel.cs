/*
 * An ASP.NET Web Forms control that takes the literal markup between its tags as its text and
 * writes that text unchanged to the page output.
 */
using System.Web.UI;
using System.ComponentModel;


namespace Belrevia.Cms.Ctrl
{
    /// <summary>
    /// 标签控件
    /// </summary>    
    [
    PersistChildren(false),
    ParseChildren(false, "Text"),
    DefaultProperty("Text"),
    ToolboxData("<{0}:BelreviaLabel runat=server>BelreviaLabel</{0}:BelreviaLabel>")
    ]
    public class BelreviaLabel : Control
    {
        /// <summary>
        /// 文本内容
        /// </summary>
        private string text;
        protected override void AddParsedSubObject(object obj)
        {
            // Only literal child markup is kept, and each literal replaces any earlier text; other
            // parsed children are dropped, since base is never called.
            if (obj is LiteralControl)
            {
                this.Text = ((LiteralControl)obj).Text;
            }
        }
        protected override void Render(HtmlTextWriter output)
        {


            // Writes Text as it is, with no surrounding tag and no HTML encoding.
            output.Write(Text);
        }


        /// <summary>
        /// 文本内容
        /// </summary>
        [DefaultValue("")]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
    }
}
