/*
 * Popup that lets the user pick a person from the users table and hands the choice back to the
 * window that opened it. Search results go into the left list of BhMover1 and are cached in
 * Session for each search text. On confirm, the value of the chosen item is passed to
 * window.opener.SetOpValue and the popup closes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Appform.Appform
{
    public partial class Pop2 : System.Web.UI.Page
    {



        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                this.BhMover1.LeftItems.Clear();

                SearchAD(string.Empty);
            }

       


        }

     


        protected void Button1_Click(object sender, EventArgs e)
        {

            
            this.BhMover1.LeftItems.Clear();
            

            string selected="";


            // Each item overwrites the value, so only the last item in the right list is returned.
            // An empty right list returns an empty string.
            foreach (System.Web.UI.WebControls.ListItem li in BhMover1.RightItems)
            {
                selected = li.Value ;



            }
               
            // JavaScriptStringEncode escapes the value so it can sit inside the single-quoted
            // JavaScript literal.
            string jsStr =
            "<script language=javascript>window.opener.SetOpValue('" + HttpUtility.JavaScriptStringEncode(selected) +
            "');window.close();</script>";

            this.Page.RegisterStartupScript("returnvalue", jsStr);



        }



        protected void Search_Click(object sender, EventArgs e)
        {
            this.BhMover1.LeftItems.Clear();
            SearchAD(this.txtAD.Text);
        }

        void SearchAD(string search)
        {

            // The cache key includes the search text, so the same search reuses its stored DataSet
            // for the rest of the session. Users added later don't appear for that search until
            // the session ends.
            string key = "searcdetail_" + search;

            System.Data.DataSet ds = Session[key] as System.Data.DataSet;

            if (ds == null)
            {
                if (search == "")
                {

                    ds = DBHelper.Instance.ExeDataSet(" select displayname,department, staffcode,username,email from users_users  ");

                }
                else
                {
                    // The search term is matched against username, loginname and staffcode joined
                    // into one string, so a term can match across the join between two fields.
                    ds = DBHelper.Instance.ExeDataSet(" select displayname,department, staffcode,username,email from users_users where    username+loginname+staffcode like '%" + search.Replace("'", "''") + "%'");

                }


                Session[key] = ds;
            }




            foreach (DataRow dr in ds.Tables[0].Rows)
            {
	       // Text is displayname. The value packs displayname, username, email, staffcode and
	       // department, joined with '$' in that order, and this string is what the opener
	       // receives.
	       this.BhMover1.LeftItems.Add(new ListItem(dr["displayname"].ToString(),dr["displayname"].ToString()+"$"+dr["username"].ToString()+"$"+dr["email"].ToString()+"$"+dr["staffcode"].ToString()+"$"+dr["department"].ToString() ));



            }

    

        }



        


    }
}
