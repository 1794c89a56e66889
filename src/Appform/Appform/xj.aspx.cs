/*
 * Marks a leave form as cancelled when the button is clicked, for the administrator and HR roles
 * only, and appends a note with the acting user and time to the form's reason.
 */
namespace Appform.Appform
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using DNTScripts;
    

    public partial class xj : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            
            // The allowed roles are passed as one semicolon-separated string.
            if (!UserHelper.IsInAnyRoles("administrators;hr operator;hr manager"))
            {
                return;
            }

            string id = Request.QueryString["id"];

            int formId;
            // A missing or non-numeric id ends the click without any change.
            if (!int.TryParse(id, out formId))
            {
                return;
            }

            // Process 2 is what the search page shows as cancelled. The note is passed as a
            // parameter and appended after a <br>, so it starts a new line in the reason text.
            string sql = " update appform_leavelists set process=2 ,reason=reason+ @note where id=" + formId;
            DBHelper.Instance.ExeNonquery(sql, new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@note", " <br>" + UserHelper.GetUserName + "于" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "进行了销假") });
            Helper.Result(this, "操作成功");
        }


    }
}
