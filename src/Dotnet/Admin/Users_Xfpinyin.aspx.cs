/*
 * Recomputes the pinyin column for every user from their display name using Pinyin.GetFirst. It
 * builds one update statement per user and runs them together as a single batch.
 */
namespace Dotnet.Admin
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class Users_Xfpinyin : AdmBase
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected Button btn_fix_pin;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btn_fix_pin_Click(object sender, EventArgs e)
        {
            string sql = " select uid, displayname, pinyin from users_users   ";
            DataSet set = DBHelper.Instance.ExeDataSet(sql);
            // sql is reused to collect the batch; with no users it stays empty.
            sql = "";
            foreach (DataRow row in set.Tables[0].Rows)
            {
                // Each statement targets one uid. The computed value is placed between quotes
                // exactly as GetFirst returns it.
                sql += " update users_users set pinyin='" + Pinyin.GetFirst(row["displayname"].ToString()) + "' where uid=" + row["uid"] + " ; ";
            }
            DBHelper.Instance.ExeNonquery(sql);
            Helper.Result(this, "操作成功");
        }
    }
}
