/*
 * Admin remark list. After CheckUser and GetInfo it binds one page of remarks. On a POST that
 * carries TopicID it deletes the named remarks. A positive count leads to SetInfo; unlike the
 * article and link pages, no cache is cleared.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Belrevia.Cms.BLL;
using Belrevia.Cms.Model;
using Belrevia.Cms.Utility;

namespace Belrevia.Cms.Web
{
    public class RemarkMan : MainFun
    {
        protected Repeater ContList;
        protected int cPage;
        protected int PageNum;
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUser();
            GetInfo();
            // BehindListRemark writes the page count into PageNum.
            ContList.DataSource = Business.BehindListRemark(page, out PageNum);
            // Clamps to the last page, e.g. page 3 of 2 shows page 2.
            cPage = page > PageNum ? PageNum : page;
            ContList.DataBind();
            if (Request.RequestType == "POST")
            {
                string tID = Request.Form["TopicID"];
                // A whitespace-only TopicID is rejected as well as a missing one.
                if (tID != null && tID.Trim() != "")
                {
                    int DelNum = Business.RemarkDel(tID);
                    if (DelNum > 0)
                    {
                        SetInfo("系统提示：删除评论成功，请稍候...", "belreviaRemarkMan.aspx");
                    }
                }
            }
        }
    }
}
