/*
 * Two static helpers for building SQL text. SafeIds keeps only the comma-separated entries that
 * parse as integers and joins them again with commas. SqlText doubles single quotes and turns null
 * into an empty string.
 */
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
                    // Writing out the parsed value normalizes it: "+08" becomes "8".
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
            return s == null ? "" : s.Replace("'", "''");
        }


    }
}
