/*
 * Manages the approval workflow rows stored in appform_workflow. A request with t=auto only stores
 * the is_hr_auto_audit setting and ends the response. Otherwise the first load binds the
 * non-system roles and restores the last-used type and force choices from the session keys
 * workflow_types and isforce, which btnAdd_Click writes before it inserts a row built from the
 * form fields. Inline grid edits pass through GridView1_RowDataBound and GridView1_RowUpdating
 * into SqlDataSource1, and btn_del_Click deletes the ids posted in hf_ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Admin
{
    public class Workflow : System.Web.UI.Page
    {
        protected HtmlInputCheckBox cb_hr_auto_audit;
        protected Repeater rpt_roles;
        protected TextBox txt_low;
        protected TextBox txt_high;
        protected TextBox txt_workflow;
        protected TextBox txt_description;
        protected DropDownList rbl_types;
        protected DropDownList cb_isforce;
        protected Button btnAdd;
        protected LinkButton btn_del;
        protected GridView GridView1;
        protected SqlDataSource SqlDataSource1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // A request with t=auto saves v as is_hr_auto_audit and ends the response before any
            // rendering, so the checkbox toggle works as a background call.
            if (Request["t"] == "auto")
            {
                Helper.UpdateWebconfig("is_hr_auto_audit", Request["v"]);
                Response.End();
                return;
            }

            if (!this.Page.IsPostBack)
            {
                rpt_roles.DataSource = DBHelper.Instance.ExeDataSet("select rolename,roletype from users_roles where issystem=0 ");
                rpt_roles.DataBind();

                if (Session["workflow_types"] != null)
                {
                    // A DropDownList allows only one selected item, so the selection is cleared
                    // first; FindByValue gives null for a value no longer listed, and the empty
                    // catch swallows that exception.
                    rbl_types.SelectedIndex = -1;
                    try
                    {
                        rbl_types.Items.FindByValue(Session["workflow_types"].ToString()).Selected = true;
                    }
                    catch { }
                }

                if (Session["isforce"] != null)
                {
                    try
                    {
                        // The same null-swallowing catch applies when the stored force value is no
                        // longer listed.
                        cb_isforce.Items.FindByValue(Session["isforce"].ToString()).Selected = true;
                    }
                    catch { }
                }

                // Only the exact string "1" checks the box; any other value clears it.
                if (Helper.GetWebconfig("is_hr_auto_audit").ToString() == "1")
                    cb_hr_auto_audit.Checked = true;
                else
                    cb_hr_auto_audit.Checked = false;
            }
            
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            string orderrole = txt_workflow.Text;
            // Only the text before the first hyphen becomes orderrole, so "Manager-Director" gives
            // "Manager", while the full text still goes into the workflow column.
            if (orderrole.Contains('-'))
            {
                orderrole = orderrole.Split('-')[0];
            }

            // The choices are saved before validation, so they are restored on the next load even
            // when parsing fails and the handler returns.
            Session["workflow_types"] = rbl_types.SelectedItem.Value;
            Session["isforce"] = cb_isforce.SelectedValue;

            decimal low, high;
            int isforce;
            // Non-numeric bounds end the handler silently, with no insert and no redirect.
            if (!decimal.TryParse(txt_low.Text, out low) || !decimal.TryParse(txt_high.Text, out high))
            {
                return;
            }
            if (!int.TryParse(cb_isforce.SelectedValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out isforce))
            {
                return;
            }

            // Invariant culture keeps the decimal separator a dot whatever the server culture, and
            // single quotes in text values are doubled.
            string insert = " insert into appform_workflow(low,high,workflow,description,orderrole, types, isforce) values (" + low.ToString(CultureInfo.InvariantCulture) + "," + high.ToString(CultureInfo.InvariantCulture) + ",'" + txt_workflow.Text.Replace("'", "''") + "','" + txt_description.Text.Replace("'", "''") + "','" + orderrole.Replace("'", "''") + "', '" + rbl_types.SelectedItem.Value.Replace("'", "''") + "'," + isforce.ToString(CultureInfo.InvariantCulture) + ")";

            DBHelper.Instance.ExeNonquery(insert);
            // Redirecting after the insert means a browser refresh does not post the form again.
            Response.Redirect("workflow.aspx");
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // RowState is a flags enum, and alternating rows in edit mode carry Alternate|Edit, so
            // both values are tested to catch every row being edited.
            if ((e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit)) | (e.Row.RowState == DataControlRowState.Edit))
            {
                CheckBox cb = e.Row.FindControl("isforce") as CheckBox;
                DataRowView row = e.Row.DataItem as DataRowView;
                if (row["isforce"].ToString() == "1")
                    cb.Checked = true;
                else
                    cb.Checked = false;
            }
        }

        protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
        {
            GridViewRow row = GridView1.Rows[e.RowIndex];
            CheckBox cb = row.FindControl("isforce") as CheckBox;
            // The role is read from the first control of cell 7, so this depends on the column
            // order in the page markup.
            string orderrole = ((TextBox)row.Cells[7].Controls[0]).Text;

            if (orderrole.Contains('-'))
            {
                orderrole = orderrole.Split('-')[0];
            }
            // The checkbox state is turned back into the 1/0 value the isforce column holds.
            if (cb.Checked)
            {
                SqlDataSource1.UpdateParameters["isforce"].DefaultValue = "1";
            }
            else
            {
                SqlDataSource1.UpdateParameters["isforce"].DefaultValue = "0";
            }

            // The hyphen-trimmed role goes into the update parameter, following the same rule as
            // btnAdd_Click.
            SqlDataSource1.UpdateParameters["orderrole"].DefaultValue = orderrole;
        }

        protected void btn_del_Click(object sender, EventArgs e)
        {
            string ids = Request["hf_ids"];
            // hf_ids holds comma-separated ids; a null value falls through to the loop, yields no
            // ids and returns at the count check.
            if (ids == "")
            {
                return;
            }

            List<string> idList = new List<string>();
            foreach (string part in (ids ?? "").Split(','))
            {
                int id;
                // Each part must parse as an int, so "3, x,7" yields 3 and 7, and only the
                // re-formatted numbers reach the IN list.
                if (int.TryParse(part.Trim(), out id))
                    idList.Add(id.ToString(CultureInfo.InvariantCulture));
            }
            if (idList.Count == 0)
            {
                return;
            }

            DBHelper.Instance.ExeNonquery(" delete from appform_workflow where id in ("+ string.Join(",", idList) + "); ");

            Response.Redirect("Workflow.aspx");
        }
    }
}
