/*
 * Edits role membership for either one user (the "id" query value) or a batch of users (the "uids"
 * query value). The xMover control shows roles not held in its left list and roles held in its
 * right list. For one user, the held roles are also added to the right list box by a startup
 * script. Saving replaces one user's roles through UsersHelper, or for a batch adds the chosen
 * roles without removing others. Reset deletes all of a batch's roles and then adds the chosen
 * ones.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Dotnetcms.Controls;

namespace Dotnet.Admin
{
    public partial class Users_SetRight : AdmBase
    {
        /// <summary>
        /// Both are read from the query string on every request, so the click handlers see them on
        /// postback.
        /// </summary>
        private int uid = 0;
        private string uids = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["id"]))
            {
                // int.Parse throws when "id" is present but not numeric.
                uid = int.Parse(Request.QueryString["id"]);
            }
            if (!string.IsNullOrEmpty(Request.QueryString["uids"]))
            {
                uids = SafeIdList(Request.QueryString["uids"]);
            }

            if (!Page.IsPostBack)
            {

                //获取用户角色
                DataTable dtr = UsersHelper.GetAllRoles();
                // Starts with every role name. Roles the user already holds are removed, so the
                // left list shows only roles not held.
                System.Collections.ArrayList ar = new System.Collections.ArrayList();

                foreach (DataRow item in dtr.Rows)
                {
                    ar.Add(item["rolename"].ToString());
                }
                if (uid > 0)
                {

                    //显示用户名
                    lbl_username.Text = UsersHelper.GetUserInfoById(uid).Rows[0]["displayname"].ToString();
                    reset.Visible = false;
                    // The roles come as one semicolon-separated string. Empty pieces, such as the
                    // one after a trailing ';', are skipped in the loop.
                    string[] roles = UsersHelper.GetUserRolesString(uid).Split(';');
                    //已经加入的角色  
                    string script = "<script>";
                    foreach (string item in roles)
                    {
                        if (item != "")
                        {
                            // Each held role is added in the browser to the right list box, found
                            // by the control's ClientID plus "_rightlstbox".
                            script += "AddListItem( document.getElementById('" + ctlRoles.ClientID + "_rightlstbox') ,'" + item + "', '" + item + "');";
                            ar.Remove(item);
                        }
                    }

                    script += "</script>";


                    ctlRoles.LeftListDataSource = ar;
                    ctlRoles.RightListDataSource = roles;
                    ctlRoles.DataBind();
                    this.Page.RegisterStartupScript("registerSelected", script);

                }

                // In batch mode the left list shows all roles and the right list starts empty.
                // Both buttons ask for confirmation, and the reset button is shown.
                if (!string.IsNullOrEmpty(uids))
                {
                    ctlRoles.LeftListDataSource = ar;
                    ctlRoles.DataBind();
                    Button1.Attributes.Add("onclick", "return confirm('更新角色会保留原有角色');");
                    reset.Attributes.Add("onclick", "return confirm('重置角色会删除原有所有的角色');");
                    reset.Visible = true;
                }

            }


        }
        /// <summary>
        /// Reads the chosen roles from the right list on postback. One user's roles are replaced
        /// through UpdateUserRoles. For a batch, each chosen role is added to each user only if
        /// that pair is not already present, so existing roles stay.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            System.Collections.ArrayList ar = new System.Collections.ArrayList();
            foreach (ListItem item in ctlRoles.RightItems)
            {
                ar.Add(item.Text);
            }
            string[] roles = (string[])ar.ToArray(typeof(string));

            if (uid > 0)
            {
                UsersHelper.UpdateUserRoles(uid, roles);
                Helper.ResultRefresh(this, "操作成功");
            }
            else
            {
                if (uids != "")
                {
                    string[] _uids = uids.Split(',');
                    string strsql = "";
                    foreach (string role in roles)
                    {
                        foreach (string u in _uids)
                        {
                            if (role != "" && u != "")
                            {
                                string safeRole = role.Replace("'", "''");
                                // One conditional insert is built per role and user pair, so 2
                                // roles and 3 users give 6 statements sent in a single batch. The
                                // ids are integers from SafeIdList, and the role has its quotes
                                // doubled.
                                strsql += " if(not exists(select * from users_usersinroles where uid=" + u + " and rolename='" + safeRole + "' ))\r\n                                    begin\r\n                                     insert into users_usersinroles(uid,rolename) values(" + u + ",'" + safeRole + "' )\r\n                                    end  ; ";
                            }
                        }
                    }
                    // With no role chosen, nothing runs and no message is shown.
                    if (strsql != "")
                    {
                        DBHelper.Instance.ExeNonquery(strsql);
                        Helper.ResultRefresh(this, "操作成功,您可以点击具体用户的角色来查看效果");
                    }
                }
            }

        }

        /// <summary>
        /// Deletes every role of the listed users, then inserts each chosen role for each user. No
        /// existence check is needed because the rows were just deleted. With no role chosen, the
        /// users are left with no roles and the success message still shows.
        /// </summary>
        protected void reset_Click(object sender, EventArgs e)
        {
            if (uids != "")
            {
                DBHelper.Instance.ExeNonquery(" delete from users_usersinroles where uid in (" + uids + ") ");


                string strsql = "";
                string[] _uids = uids.Split(',');
                foreach (ListItem item in ctlRoles.RightItems)
                {
                    if (item.Text != "")
                    {
                        foreach (string u in _uids)
                        {
                            strsql += "  insert into users_usersinroles(uid,rolename) values(" + u + ",'" + item.Text.Replace("'", "''") + "' );   ";
                        }
                    }
                }
                if (strsql != "")
                {
                    DBHelper.Instance.ExeNonquery(strsql);
                }
                Helper.ResultRefresh(this, "操作成功,您可以点击具体用户的角色来查看效果");
                
            }
        }

        /// <summary>
        /// Keeps only the comma-separated parts that parse as integers, for example "5, a ,9"
        /// becomes "5,9". Null input gives "", which the handlers treat as no batch.
        /// </summary>
        private static string SafeIdList(string ids)
        {
            List<string> result = new List<string>();
            foreach (string id in (ids ?? "").Split(','))
            {
                int n;
                if (int.TryParse(id.Trim(), out n))
                {
                    result.Add(n.ToString());
                }
            }
            return string.Join(",", result.ToArray());
        }
    }
}
