/*
 * Declares the server controls of a leave application form: the applicant's department, login
 * name, display name, email and staff code; start and end dates, each paired with a time dropdown;
 * a total with its unit; a leave-type radio list; attachment and reason fields; and a submit
 * button, with several inputs guarded by required-field validators.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DNHelper;

namespace Appleave.AppLeave
{
    /// <summary>
    /// 前端用户 - 申请请假
    /// </summary>
    public partial class ApplyNew : System.Web.UI.Page
    {
        protected Label lbl_bannertitle;
        protected TextBox txt_dept;
        protected TextBox txt_loginname;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected TextBox txt_displayname;
        protected RequiredFieldValidator cnnameRequiredFieldValidator;
        protected TextBox txt_email;
        protected TextBox txt_staffcode;
        protected RequiredFieldValidator rfv_staffcode;
        protected Literal lt_from;
        protected TextBox txt_startdate;
        protected DropDownList ddl_starttime;
        protected Literal lt_to;
        protected TextBox txt_enddate;
        protected DropDownList ddl_endtime;
        protected Literal lt_total;
        protected TextBox txt_hours;
        protected Literal lt_unit;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RadioButtonList rbl_leavetypes;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected Literal lt_attach;
        protected Label lbl_addattach;
        protected Literal lt_upload;
        protected Literal lt_reason;
        protected TextBox txt_reason;
        protected Button Button1;
        /// <summary>
        /// PlaceHolders render no markup of their own, so these two only show or hide whatever
        /// controls they wrap.
        /// </summary>
        protected PlaceHolder pnl_batch_cn;
        protected PlaceHolder pnl_batch_en;

        /// <summary>
        /// Both public fields start at their defaults, 0 and false, until something assigns them.
        /// </summary>
        public int uid = 0;
        public bool isen = false;
    }
}
