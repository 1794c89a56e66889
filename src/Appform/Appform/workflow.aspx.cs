/*
 * Manages approval workflow rows. First load lists the non-system roles, restores the last chosen
 * type and force flag from Session, and shows the HR auto-audit setting. btnAdd inserts a row and
 * redirects. The grid's edit events feed the force flag and the trimmed orderrole into
 * SqlDataSource1's update parameters. btn_del deletes the posted ids, and the checkbox handler
 * writes the setting back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace Appform.Appform
{
    public partial class Workflow : AdmBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {

                rpt_roles.DataSource = DBHelper.Instance.ExeDataSet("select rolename,roletype from users_roles where issystem=0 ");
                rpt_roles.DataBind();


                // SelectedIndex -1 first clears any default selection. If the stored value is not
                // in the list, FindByValue gives null, the exception is swallowed and no type
                // stays selected.
                if (Session["workflow_types"] != null)
                {

                    rbl_types.SelectedIndex = -1;
                    try
                    {
                        rbl_types.Items.FindByValue(Session["workflow_types"].ToString()).Selected = true;

                    }
                    catch
                    {
                    }
                }
                if (Session["isforce"] != null)
                {
                  cb_isforce.Checked =  (Session["isforce"].ToString()=="1" ?true:false );
                }

                // A missing setting leaves the box unchecked; otherwise only the value "1" checks
                // it.
                if (System.Web.Configuration.WebConfigurationManager.AppSettings["is_hr_auto_audit"] == null)
                {
                   cb_hr_auto_audit.Checked =false;
                }
                else
                {

                    if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                    {
                        cb_hr_auto_audit.Checked=true ;
                    }
                    else
                    {
                       cb_hr_auto_audit.Checked = false;
                    }
                }
               
            }
        }
     
        /// <summary>
        /// 新建
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnAdd_Click(object sender, EventArgs e)
        {

            string orderrole =txt_workflow.Text ;

            // orderrole keeps only the text before the first '-', e.g. "a-b-c" gives "a". The full
            // text still goes into the workflow column.
            if (orderrole.Contains("-"))
            {
               orderrole= orderrole.Split('-')[0];
            }

          
            // Stored so the page reloaded after the redirect preselects the same type and force
            // flag.
            Session["workflow_types"] = rbl_types.SelectedItem.Value;
            Session["isforce"] = cb_isforce.Checked ? "1" : "0";


            // isforce is written as an unquoted 1 or 0, and SqlText doubles the quotes in the text
            // values.
            string strsql=" insert into appform_workflow(low,high,workflow,description,orderrole, types, isforce) values ('" 
                +SqlText(txt_low.Text) + "','" + SqlText(txt_high.Text) + "','" + SqlText(txt_workflow.Text) + "','"+SqlText(txt_description.Text) +"','" +SqlText(orderrole) +"', '"
                +SqlText(rbl_types.SelectedItem.Value)+"',"
                +(cb_isforce.Checked ? "1": "0") +")";

            DBHelper.Instance.ExeNonquery(strsql);


            // Redirecting after the insert means a browser refresh does not post the form again.
            Response.Redirect("workflow.aspx");
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Edit rows on alternate lines carry both the Alternate and Edit flags, so both states
            // are tested.
            if (e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit) || e.Row.RowState == DataControlRowState.Edit)
            {
                CheckBox cb = e.Row.FindControl("isforce") as CheckBox;

                DataRowView dv = e.Row.DataItem as DataRowView;

                // The checkbox is checked only when the row's isforce value is "1".
                if (dv["isforce"].ToString() == "1")
                {
                        cb.Checked=true ;
                }
                else
                {
                    cb.Checked = false ;
                }
            }
        }
    
        /// <summary>
        /// 更改审批类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];

            CheckBox cb = row.FindControl("isforce") as CheckBox;


            // In edit mode the first control of the eighth cell is a TextBox. Its text is trimmed
            // to the part before '-' in the same way as btnAdd.
            string orderrole =((TextBox) row.Cells[7].Controls[0]).Text;


            if (orderrole.Contains("-"))
            {
                orderrole = orderrole.Split('-')[0];
            }

        


            if (cb.Checked)
            {
                // The values are passed as default values of the update parameters before
                // SqlDataSource1 runs its update.
                SqlDataSource1.UpdateParameters["isforce"].DefaultValue = "1";

            }
            else
            {
                SqlDataSource1.UpdateParameters["isforce"].DefaultValue = "0";
            }

            SqlDataSource1.UpdateParameters["orderrole"].DefaultValue = orderrole;


        }
        protected void cb_hr_auto_audit_CheckedChanged(object sender, EventArgs e)
        {

            // Writes "1" or "0" through Helper.UpdateWebconfig under the same key that Page_Load
            // reads.
            Helper.UpdateWebconfig("is_hr_auto_audit", cb_hr_auto_audit.Checked ? "1" : "0");
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btn_del_Click(object sender, EventArgs e)
        {
            string ids = SafeIds(Request["hf_ids"]);

            // With no numeric ids nothing is deleted and there is no redirect.
            if (ids == "")
            {
                return;
            }


            DBHelper.Instance.ExeNonquery(" delete from appform_workflow where id in (" + ids + "); ");

            Response.Redirect("Workflow.aspx");

        }

        /// <summary>
        /// 只保留数字形式的ID
        /// </summary>
        private static string SafeIds(string ids)
        {
            // Non-numeric entries are dropped and numbers are rewritten, so "3,x, 07" gives "3,7".
            // Only integers reach the IN list.
            if (string.IsNullOrEmpty(ids))
            {
                return "";
            }
            List<string> list = new List<string>();
            foreach (string s in ids.Split(','))
            {
                int n;
                if (int.TryParse(s, out n))
                {
                    list.Add(n.ToString());
                }
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// SQL 字符串转义
        /// </summary>
        private static string SqlText(string s)
        {
            // Doubles single quotes; null gives an empty string.
            return s == null ? "" : s.Replace("'", "''");
        }
    }
}
