/*
 * Turns stored audit-status and process codes into colored HTML spans, in English when
 * LngHelper.IsEn is true and in Chinese otherwise, and fills a list control with the three audit
 * choices. The codes are compared as strings, so callers pass "1", not 1.
 */
using System.Web.UI.WebControls;
public class AppformStatus
{
    /// <summary>
    /// 获取 审批状态的列表
    /// </summary>
    /// <param name="status">-1拒绝，0等候  1同意</param>
    /// <returns></returns>
    public static string GetAudit(string status)
    {
        bool isen = LngHelper.IsEn;

        // Codes "1", "-1" and "0" map to approve, deny and in progress. Anything else, including
        // null, gives " -- ". Only the English spans carry class fs.
        if (status == "1")
        {
            if (isen)
            {
                return " <span class=fs style='color:green'>Approve</span>";
            }
            else
            {
                return " <span style='color:green'>同意</span>";
            }
        }
        else if (status == "-1")
            if (isen)
            {
                return " <span  class=fs style='color:red'>Deny</span>";
            }
            else
            {
                return " <span style='color:red'>拒绝</span>";
            }
        else if (status == "0")
            if (isen)
            {
                return " <span class=fs style='color:Orange'>Processing</span>";
            }
            else
            {
                return " <span style='color:Orange'>进行中</span>";
            }
        else
            return " -- ";
    }
    /// <summary>
    /// 获取 审批状态的列表
    /// </summary>
    /// <returns></returns>
    public static string GetProcess(string process)
    {

        bool isen = LngHelper.IsEn;
        string text = "";
        if (isen)
        {
        // Codes 2 and 4 both mean cancelled, and 3 and 5 both mean updated. An unknown code
        // returns "" in either language. In English, code 4 lacks the fs class the others carry.
        switch (process)
        {
            case "1":
                text = "<span class=fs style='color:green'>Normal</span>";
                break;
            case "2":
                text = "<span class=fs style='color:gray'>Cancel</span>";
                break;
            case "3":
                text = "<span class=fs style='color:red'>Updated</span>";
                break;
            case "4":
                text = "<span style='color:red'>Cancel</span>";
                break;
            case "5":
                text = "<span class=fs style='color:red'>Updated</span>";
                break;
        }
        }
        else
        {
          switch (process)
            {
                case "1":
                    text = "<span style='color:green'>正常</span>";
                    break;
                case "2":
                    text = "<span style='color:gray'>已取消</span>";
                    break;
                case "3":
                    text = "<span style='color:red'>已更新</span>";
                    break;
                case "4":
                    text = "<span style='color:red'>已取消</span>";
                    break;
                case "5":
                    text = "<span style='color:red'>已更新</span>";
                    break;
            }
        }
        return text;

    }

    /// <summary>
    /// 填写状态
    /// </summary>
    /// <param name="status"></param>
    public static void FillAuditStatus(ListControl status)
    {
        // The values match the codes GetAudit reads. The labels are English regardless of
        // language, and the items are appended without clearing existing ones.
        ListItem l_pass = new ListItem("Pass","1");
        l_pass.Attributes.Add("style","color:green");
        ListItem l_deny = new ListItem("Deny", "-1");
        l_deny.Attributes.Add("style", "color:red");
        ListItem l_wait = new ListItem("Wait", "0");
        l_wait.Attributes.Add("style", "color:orange");
        status.Items.Add(l_pass);
        status.Items.Add(l_deny);
        status.Items.Add(l_wait);
    }
}
