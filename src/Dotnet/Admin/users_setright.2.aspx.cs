using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;


namespace Dotnet.Admin
{
    public partial class Users_SetRight : AdmBase
    {
        /// <summary>
        /// uid 为空，则uids不空 
        /// </summary>
        int uid = 0;
        /// <summary>
        /// Holds the digits-only, comma-joined list from SafeIds, so it can be placed straight into
        /// an "in (...)" clause; empty when no valid ids were given.
        /// </summary>
        string uids = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["id"]))
            {
                // A non-numeric id throws here; a missing id leaves uid at 0, which skips both the
                // single-user branches below.
                uid =int.Parse( Request.QueryString["id"]);
            }
            if (!string.IsNullOrEmpty(Request.QueryString["uids"]))
            {
                // Filtering happens before any use, so every later SQL that embeds uids sees only
                // integers; "a,12,,7" becomes "12,7".
                uids = SafeIds(Request.QueryString["uids"]);
            }

            if (!Page.IsPostBack)
            {
                DataTable dtRoles = UsersHelper.GetAllRoles();

                System.Collections.ArrayList aryOU = new System.Collections.ArrayList();
                foreach (DataRow dr in dtRoles.Rows)
                {
                    aryOU.Add(dr["rolename"].ToString());
                }

                if (uid > 0)
                {
                    // Assumes the user exists; an unknown id throws on Rows[0].
                    lbl_username.Text = UsersHelper.GetUserInfoById(uid).Rows[0]["displayname"].ToString() ;
                    reset.Visible = false;

                    string strRoles = UsersHelper.GetUserRolesString(uid);

                    // The role string is ';'-separated and may hold empty pieces (for example a
                    // trailing ';'); those are skipped below but still reach RightListDataSource.
                    string[] items = strRoles.Split(';');
                    string jscriptArrySelectedItem = "<script>";
                    foreach (string t in items)
                    {
                        if (t != "")
                        {
                            jscriptArrySelectedItem += "AddListItem( document.getElementById('" + ctlRoles.ClientID + "_rightlstbox') ,'" + t + "', '" + t + "');";
                            // Removing each assigned role from the left list keeps a role from
                            // showing on both sides of the mover.
                            aryOU.Remove(t);
                        }
                    }
                    jscriptArrySelectedItem += "</script>";

                    ctlRoles.LeftListDataSource = aryOU;
                    ctlRoles.RightListDataSource = items;

                    ctlRoles.DataBind();

                    // The assigned roles are pushed into the right list by client script after the
                    // page loads, not only through data binding.
                    Page.RegisterStartupScript("registerSelected", jscriptArrySelectedItem);
                }
                // Bulk mode: only the left list is bound, so the right list starts empty and holds
                // just the roles picked on this visit.
                if (!string.IsNullOrEmpty(uids))
                {

                    ctlRoles.LeftListDataSource = aryOU;
                    ctlRoles.DataBind();
                    Button1.Attributes.Add("onclick", "return confirm('更新角色会保留原有角色');");
                    reset.Attributes.Add("onclick", "return confirm('重置角色会删除原有所有的角色');");
                    reset.Visible = true;
                }



            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            System.Collections.ArrayList aryRightItems = new System.Collections.ArrayList();
            foreach (ListItem li in ctlRoles.RightItems)
            {
                aryRightItems.Add(li.Text);
            }

            // Read from the posted right list, so only roles the user moved there are saved.
            string[] aryNewRoles = (string[]) aryRightItems.ToArray(typeof (string));

            if (uid > 0)
            {
                UsersHelper.UpdateUserRoles(uid, aryNewRoles);
                Helper.ResultRefresh(this, "操作成功");
             
            }
            else
            {
                if (uids != "")
                {
                    // In bulk mode every selected role is paired with every user id, giving roles
                    // × users statements.
                    string[] pnames = uids.Split(',');
                  
                     string  sql = "";
                     foreach (string info in aryNewRoles)
                     {
                         foreach (string str in pnames)
                         {

                             if (info != "" && str != "")
                             {
                                 // The "if not exists" guard makes the add idempotent, so existing
                                 // roles are kept and duplicates are not inserted.
                                 sql += " if(not exists(select * from users_usersinroles where uid=" + str + " and rolename='" + SqlText(info) + "' ))\r\n                                    begin\r\n                                     insert into users_usersinroles(uid,rolename) values(" + str + ",'" + SqlText(info) + "' )\r\n                                    end  ; ";
                             }
                         }
                     }
                     // With no roles selected nothing is run and no success message is shown.
                     if ( sql!= "")
                     {
                         DBHelper.Instance.ExeNonquery(sql);
                         Helper.ResultRefresh(this, "操作成功,您可以点击具体用户的角色来查看效果");
                     }
                }

            }

        }

        protected void reset_Click(object sender, EventArgs e)
        {

            if (uids != "")
            {

                // Reset removes all roles of the listed users first, so the inserts below replace
                // rather than add; if nothing is selected, those users end up with no roles.
                DBHelper.Instance.ExeNonquery(" delete from users_usersinroles where uid in (" + uids + ") ");

                string sql = "";
                string[] pnames = uids.Split(',');
                foreach (ListItem li in ctlRoles.RightItems)
                {
                    if (li.Text != "")
                    {
                        foreach (string str in pnames)
                        {
                            sql += "  insert into users_usersinroles(uid,rolename) values(" + str + ",'" + SqlText(li.Text) + "' );   ";
                        }
                    }
                }
                if (sql != "")
                {
                    DBHelper.Instance.ExeNonquery(sql);
                }
                // Reported as successful even when no role was inserted.
                Helper.ResultRefresh(this, "操作成功,您可以点击具体用户的角色来查看效果");
            }
        }

        /// <summary>
        /// 只保留数字形式的用户ID
        /// </summary>
        private static string SafeIds(string ids)
        {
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
            // Doubling single quotes keeps a role name inside its SQL string literal; null becomes
            // an empty string.
            return s == null ? "" : s.Replace("'", "''");
        }


    }
}
