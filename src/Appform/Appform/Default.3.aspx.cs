/*
 * On first load, asks AppformBLLHelper how many audits await the current user; when there are any
 * it shows ph_tip and fills popupWin with a title and a message linking to AuditingList.aspx, with
 * the count in red. Otherwise the tip stays hidden.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Appform.Appform
{
    public partial class _Default : System.Web.UI.Page
    {
        /// <summary>
        /// Pending-audit count. It stays 0 on postbacks because the query runs only when the
        /// request is not a postback.
        /// </summary>
        public int i = 0;
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                int userid=UserHelper.GetUserId;
                i = AppformBLLHelper.GetAuditCount(userid);
                if (i > 0)
                {
                    popupWin.Title = "事件提醒";
                    ph_tip.Visible = true;
                    popupWin.Message = "您好：当前有<a href=AuditingList.aspx><b style='color:red'>" + i + "</b></a> 审批需要处理。";
                }
                else
                {
                    ph_tip.Visible = false;
                }
            }
        }
    }
}
