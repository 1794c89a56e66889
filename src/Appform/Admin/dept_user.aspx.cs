/*
 * Lists users grouped by department, office or title, chosen with a radio list. BindCat picks two
 * queries for the selected grouping. The first returns the group names and is bound to rpt_cat.
 * The second returns all users, with their grouping value aliased as keys, ordered by group and
 * then display name, and is bound to rpt_lists. The sql and users fields only carry these queries
 * from the branch to the binds within one call.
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
using System.Data.SqlClient;
namespace Appform.Admin
{
    public class Dept_User : AdmBase
    {
        protected HtmlForm form1;
        protected RadioButtonList rbl_types;
        protected Repeater rpt_cat;
        protected Repeater rpt_lists;

        DataView dv = new DataView();

        string sql = "";
        string users = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                rbl_types.SelectedIndex = 0;
                this.BindCat();
            }
        }

        public void BindCat() {
            // Any selected value other than dept or office falls through to grouping by title.
            if (rbl_types.SelectedItem.Value == "dept")
            {
                // Department names come from users_dept. Office and title names are derived with
                // GROUP BY on users_users itself.
                sql = " select catname as name from users_dept order by catname asc  ";
                users = " select staffcode, uid, department as keys ,displayname ,username, email,tel,department as dept  from users_users order by department asc ,displayname asc ";
            }
            else if (rbl_types.SelectedItem.Value == "office")
            {
                sql = " select office as name from users_users  group by office order by office asc   ";
                users = " select staffcode, uid, office as keys ,displayname ,username, email,tel,department as dept  from users_users order by office asc ,displayname asc ";
            
            }
            else
            {

                sql = " select title as name from users_users  group by title order by Title asc   ";
                users = " select staffcode,uid, title as keys ,displayname ,username, email,tel,department as dept  from users_users order by title asc ,displayname asc ";
            
            }

        

            // Both repeaters are re-queried and rebound on every grouping change. The keys column
            // in the user list holds the same field the name list was built from.
            this.rpt_cat.DataSource = DBHelper.Instance.ExeDataSet(sql);
            this.rpt_cat.DataBind();
            

            

            this.rpt_lists.DataSource = DBHelper.Instance.ExeDataSet(users);
            this.rpt_lists.DataBind();
     
                

        }

        protected void btnFilter(object sender, EventArgs e) {
            object key = ((LinkButton)sender).CommandArgument;
        
        }

        protected void rbl_types_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.BindCat();
        }
    }


  
}
