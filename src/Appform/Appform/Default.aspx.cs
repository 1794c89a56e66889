/*
 * Builds the start page of the forms area: it sets captions and shows one of two panels by
 * language. On first load it also counts the forms waiting on the signed-in user. When that count
 * is above zero, a popup links the number to the approval list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Appform.Appform
{
public partial class Default : System.Web.UI.Page
{
  
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (LngHelper.IsEn)
            {
                lbl_leavenew.Text = "New Leave";
                lbl_leavelist.Text = "Leave List";

                lbl_overtimenew.Text = "New OverTime";
                lbl_overtimelist.Text = "OverTime List";

                pl_cn.Visible = false;
                pl_en.Visible = true;
         
            }
            else
            {
                
                pl_cn.Visible = true;
                pl_en.Visible = false;
            }

            string sql = "";
            int uid = UserHelper.GetUserId;
            // Counts forms with auditstatus 0 and process neither '2' nor '4' that have an
            // unprocessed log row addressed to this user. The two statements return two one-row
            // tables, with leave first and overtime second.
            sql = " select count(*) from appform_leavelists  where  auditstatus=0 and  process<>'2' and process<>'4' \r\n and  id in (  select appid from appform_log where toid=" + uid.ToString() + " and isprocess=0 and apptype='leave');  ";

            sql += " select  count(*) from appform_overtimelists  where  auditstatus=0 and  process<>'2' and process<>'4' \r\n and  id in(  select appid from appform_log where toid=" + uid.ToString() + " and isprocess=0  and apptype='overtime' )    ;";


            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            int leave = int.Parse(ds.Tables[0].Rows[0][0].ToString());
            int overtime = int.Parse(ds.Tables[1].Rows[0][0].ToString());
            // For example, 2 pending leave forms and 1 pending overtime form give 3, which is
            // shown in red inside the link.
            i = leave + overtime;
            if (i > 0)
            {
                if (LngHelper.IsEn)
                {
                    popupWin.Title = "Message";
                    popupWin.Visible = true;
                    popupWin.Message = "Hi,you now have <a href=AuditingList.aspx><b style='color:red'>" + i.ToString() + "</b></a> form need yours approval。";
                }
                else
                {
                    popupWin.Title = "事件提醒";
                    popupWin.Visible = true;
                    popupWin.Message = "您好：当前有<a href=AuditingList.aspx><b style='color:red'>" + i.ToString() + "</b></a> 审批需要处理。";
                }


            }
            else
            {
                popupWin.Visible = false;

            }


        }

    }



    /// <summary>
    /// Holds the combined pending count. It stays 0 on postback, since it is only set on first
    /// load.
    /// </summary>
    public int i = 0;
}
}
