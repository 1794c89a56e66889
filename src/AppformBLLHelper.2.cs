using System;
using System.Data;
using System.Linq;
using System.Web;

public class AppformBLLHelper
{
    public static float GetWorkingDayOff(string StaffCode)
    {
        string safeStaffCode = (StaffCode ?? "").Replace("'", "''");
        // TotalHour is stored in minutes (the list queries divide it by 60.0 for hours), so
        // dividing by 480.0 turns it into 8-hour days; 960 minutes gives 2.0 days.
        string selCommand = @" select sum(TotalHour)/480.0 from appform_overtimelists where (paytype='调休'  or paytype='Working days off') and process in (1,3,5) and auditstatus=1 and staffcode='" + safeStaffCode + "' ";
        // Leave that is still waiting for approval (auditstatus 0) is deducted too, so the balance
        // already reserves days that are only requested.
        string selCommand2 = @" select SUM(TotalHour)/480.0  from appform_leavelists where process in (1,3,5)  and  (auditstatus=1 or  auditstatus=0) and  app_workingoffleave=1 and staffcode='" + safeStaffCode + "'";
        // Both statements go in one batch, so the first result table is earned overtime days and
        // the second is leave days used.
        DataSet ds = DBHelper.Instance.ExeDataSet(selCommand + selCommand2);
        float totalovertimehour = 0;
        float totalworkingdayoffhour = 0;
        // SUM over no rows returns NULL, which ToString turns into text that float.Parse rejects;
        // the catch makes an employee with no rows count as 0 instead of failing.
        try
        {
            totalovertimehour = float.Parse(ds.Tables[0].Rows[0][0].ToString());
        }
        catch { totalovertimehour = 0; }
        try
        {
            totalworkingdayoffhour = float.Parse(ds.Tables[1].Rows[0][0].ToString());
        }
        catch { totalworkingdayoffhour = 0; }
        // The result can be negative when pending or approved leave exceeds earned overtime, for
        // example 1.5 - 2.0 = -0.5 days.
        return totalovertimehour - totalworkingdayoffhour;//这个是调休余额
    }
    // dropdownlist 里面绑定提示信息

    public static String BindList(System.Web.UI.WebControls.ListControl li, Boolean isen)
    {
        // The JavaScript arrays are filled in the same order as the list items, so tips[n] and
        // attachs[n] match the nth leave type.
        String str_js1 = "var tips=[";
        String str_js2 = "var attachs=[";
        DataSet ds = DBHelper.Instance.ExeDataSet(" select * from appform_leavetypes order by id asc ");
        int i = 1;
        foreach (DataRow r in ds.Tables[0].Rows)
        {

            if (isen)
            {
                li.Items.Add(new System.Web.UI.WebControls.ListItem(r["enname"].ToString(), r["id"].ToString()));
                // Straight quotes in the tip are swapped for a typographic quote so the text
                // cannot end the single-quoted JavaScript string early.
                str_js1 = str_js1 + " '" + r["entip"].ToString().Replace("'", "‘") + "',";
                str_js2 = str_js2 + " '" + r["needattach"].ToString() + "',";
            }
            else
            {
                li.Items.Add(new System.Web.UI.WebControls.ListItem(r["cnname"].ToString(), r["id"].ToString()));
                str_js1 = str_js1 + " '" + r["cntip"].ToString().Replace("'", "‘") + "',";
                str_js2 = str_js2 + " '" + r["needattach"].ToString() + "',";
            }
            i++;
        }
        // The fixed last entry means the array never ends with a trailing comma and always has one
        // entry more than there are leave types.
        str_js1 += " 'tips.example ' ";
        str_js1 += "]; ";
        str_js2 += " 'tips.example ' ";
        str_js2 += "]; ";
        return str_js1 + str_js2;
    }


    public static DataSet GetDeptUsersAndApp(int uid, DateTime startdate)
    {
        // This batch returns two tables: the users this uid may view, then their leave requests
        // from startdate onward, oldest first.
        string cmdstr = @"
declare @uid int
declare @c int
declare @allowdeptaccess int
declare @sql nvarchar(3000)

set @uid=" + uid + @"
set @allowdeptaccess=1
set @sql='' 
select @c=count(*) from appform_view_setting where uid=@uid

if(@c>0)
begin
 select @allowdeptaccess=allowdeptaccess from appform_view_setting where uid=@uid
end

if(@allowdeptaccess=1)
begin
  /* allow dept access */
set @sql=@sql+ ' select uid from users_users where department =(select department from users_users where uid=" + uid + @")  union  '
end

/* setting allow user */
set @sql=@sql+ ' select  users_users.uid   from appform_view_secrity inner join users_users on appform_view_secrity.name=users_users.username where   attribute=''user'' and appform_view_secrity.uid=" + uid + @"    union ' 

/* setting allow group */
set @sql=@sql+ 'select uid from
users_users where department in (select name from appform_view_secrity where  attribute=''group'' and  appform_view_secrity.uid=" + uid + @" )   '

exec ('  select uid, displayname  from users_users where  uid  in ('+@sql+')    ')

exec ('  select id,fromdate,todate,appuid, username+apptext+reason as reason, department,displayname,FromDate,ToDate,TotalHour,apptext, reason as reason1  from appform_leavelists where   process<>2 and process<>4  and fromdate>=''" + startdate.ToString() + @"''  and appuid in ('+@sql+')  order by  appform_leavelists.fromdate asc   ')

 ";
        DataSet ds = DBHelper.Instance.ExeDataSet(cmdstr);
        return ds;
    }

    //计算现在有多少个待批准的，证明他能批准的，或者以下的
    public static int GetAuditCount(int uid)
    {
        string sql = "";

        // Only requests still at process 1 and unapproved count, and only if this uid has an
        // unprocessed log entry for that request.
        sql = @" select count(*) from appform_leavelists  where  auditstatus=0 and  process=1  
 and  id in (  select appid from appform_log where toid=" + uid + @" and isprocess=0 and apptype='leave');  ";
        sql += @" select  count(*) from appform_overtimelists  where  auditstatus=0 and  process=1  
 and  id in(  select appid from appform_log where toid=" + uid + @" and isprocess=0  and apptype='overtime' )    ;" ;
        DataSet ds = DBHelper.Instance.ExeDataSet(sql);
        // Both tables come from count(*), so a row is always there and int.Parse sees no NULL
        // here.
        int num = int.Parse(ds.Tables[0].Rows[0][0].ToString());
        int num2 = int.Parse(ds.Tables[1].Rows[0][0].ToString());
        int num3 = num + num2;
        return num3;
    }

    public static DataSet GetAllLeaveList(int uid, bool isHideCancel)
    {
        string cmdstr = @" 
               Declare @Staffcode Nvarchar(100)
               Select @StaffCode=StaffCode From Users_users Where Uid=" + uid + @"
               Select Id, Fromdate, Todate, (totalhour/60.0) as TotalHour, Username, StaffCode,AppStaffCode, 
               DisplayName,  Reason, AuditStatus, Process, AppUsername,  Cnleavetype as AppText   
               From Appform_Leavelists  Where 1=1  
               And  (Staffcode=@Staffcode or AppStaffCode=@Staffcode) ";



        if (isHideCancel)
        {
            cmdstr += " And (Process=1) ";
        }

        cmdstr += "  Order By Id Desc ";
        DataSet ds = DBHelper.Instance.ExeDataSet(cmdstr);
        return ds;
    }

    public static DataSet GetAllOvertimeList(int uid, bool isHideCancel)
    {
        string cmdstr = @" 
               Declare @Staffcode Nvarchar(100)
               Select @StaffCode=StaffCode From Users_users Where Uid=" + uid + @"
               Select Id, Fromdate, Todate, (totalhour/60.0) as TotalHour, Username, StaffCode,AppStaffCode, 
               DisplayName,  Reason, AuditStatus, Process, AppUsername, PayType, OvertimeType   
               From Appform_Overtimelists  Where 1=1  
               And  (Staffcode=@Staffcode or AppStaffCode=@Staffcode) ";



        if (isHideCancel)
        {
            cmdstr += " And (Process=1) ";
        }

        cmdstr += "  Order By Id Desc ";
        DataSet ds = DBHelper.Instance.ExeDataSet(cmdstr);
        return ds;
    }


    public static void BindAuditUser(System.Web.UI.WebControls.DropDownList ddl_to)
    {
        string auditfile = "~/app_data/audit_text_cn.txt";
        if (LngHelper.IsEn)
            auditfile = "~/app_data/audit_text_en.txt";

        // The file must have at least four lines; lines one to four become the headings of the
        // four groups.
        String[] tips = System.IO.File.ReadAllLines(System.Web.HttpContext.Current.Server.MapPath(auditfile));
        //绑定干系人列表
        DataSet ds = AppformHelper.GetAuditUser(UserHelper.GetUserId);
        DataTable dt = ds.Tables[0];
        DataTable dt2 = ds.Tables[1];
        DataTable dt3 = ds.Tables[2];
        DataTable dt4 = ds.Tables[3];
        // The headings have an empty value, so a check for an empty choice can tell them apart
        // from users.
        System.Web.UI.WebControls.ListItem tp = new System.Web.UI.WebControls.ListItem(tips[0], "");
        tp.Attributes.Add("style", "color:orange");
        ddl_to.Items.Add(tp);
        foreach (DataRow r in dt.Rows)
        {
            ddl_to.Items.Add(new System.Web.UI.WebControls.ListItem(r["displayname"].ToString(), r["uid"].ToString()));
        }
        tp = new System.Web.UI.WebControls.ListItem(tips[1], "");
        tp.Attributes.Add("style", "color:orange");
        ddl_to.Items.Add(tp);
        foreach (DataRow r in dt2.Rows)
        {
            ddl_to.Items.Add(new System.Web.UI.WebControls.ListItem(r["displayname"].ToString(), r["uid"].ToString()));
        }
        tp = new System.Web.UI.WebControls.ListItem(tips[2], "");
        tp.Attributes.Add("style", "color:orange");
        ddl_to.Items.Add(tp);
        foreach (DataRow r in dt3.Rows)
        {
            ddl_to.Items.Add(new System.Web.UI.WebControls.ListItem(r["displayname"].ToString(), r["uid"].ToString()));
        }
        tp = new System.Web.UI.WebControls.ListItem(tips[3], "");
        tp.Attributes.Add("style", "color:orange");
        ddl_to.Items.Add(tp);
        foreach (DataRow r in dt4.Rows)
        {
            ddl_to.Items.Add(new System.Web.UI.WebControls.ListItem(r["displayname"].ToString(), r["uid"].ToString()));
        }
    }
    //  显示流程： 审批的全部日记列表
    public static DataSet BindProcessLog( AppType apptype, int appid)
    {
        DataSet ds = new DataSet();
        if (apptype == AppType.leave)
        {
            ds = DBHelper.Instance.ExeDataSet(" select * from appform_log where apptype='leave' and  appid=" + appid + "   ");
        }
        else
        {
            ds = DBHelper.Instance.ExeDataSet(" select * from appform_log where apptype='overtime' and  appid=" + appid + "   ");
        }
        return ds;
    }
    //读取审批流程list 
    // uid 每个人都可以通过这个方法拿到自己审批列表,uid=-1代表admin
    public static DataSet GetAuditList(int uid,string process)
    {
        string cmdstr0 = @" select  id, fromdate, todate,displayname, totalhour/60.0 as totalhour, username, email, staffcode,department,reason,cnleavetype as apptext
from appform_leavelists   ";
        string cmdstr02 = @"
select  id, fromdate, todate,displayname, totalhour/60.0 as totalhour, username, email, staffcode,department,reason, overtimetype+'/'+paytype as apptext
from appform_overtimelists
";


        string sql = "";

        // -1 is only treated as admin here; it skips the log filter and returns every pending
        // request.
        if (uid == -1)  //管理员强行读取全部列表 
        {
            sql = cmdstr0 + " where  auditstatus=0 and  process=1 order by id desc";
            sql += cmdstr02 + " where  auditstatus=0 and  process=1  order by id desc ";
        }
        else
        {
            int processValue;
            // If process is not a number, TryParse leaves processValue at 0, so the query looks
            // for unprocessed log entries.
            int.TryParse(process, out processValue);
            sql = cmdstr0 + @" where  auditstatus=0 and  process=1 
             and  id in  (   select appid from appform_log where toid=" + uid + @" and isprocess=" + processValue + @" and apptype='leave'  )  order by id desc ;";
            sql += cmdstr02 + @" where  auditstatus=0 and  process=1  
             and  id in
            (  select appid from appform_log where toid=" + uid + @" and isprocess=" + processValue + @" and apptype='overtime'
            )  order by id desc ;" ;
        }

        // The result always holds two tables: leave first, then overtime.
        DataSet ds = DBHelper.Instance.ExeDataSet(sql);
        return ds;
    }

    public static DataSet GetMyAuditedList(int uid, AppType apptype)
    {
        string cmdstr0 = @" select process, auditstatus ,id, fromdate, todate,displayname, totalhour/60.0 as totalhour, username, email, staffcode,department,reason,apptext
from appform_leavelists   ";
        string cmdstr02 = @"select  process, auditstatus ,id, fromdate, todate,displayname, totalhour/60.0 as totalhour, username, email, staffcode,department,reason
from appform_overtimelists
";


        // Only the admin view filters by status; for other users every request they were ever sent
        // is listed, whatever its state.
        if (uid == -1)  //管理员强行读取全部列表 
        {
            cmdstr0 = cmdstr0 + " where  auditstatus<>0 and  process<>'2' and process<>'4'  order by id desc";
            cmdstr02 = cmdstr02 + " where  auditstatus<>0 and  process<>'2' and process<>'4'  order by id desc ";
        }
        else
        {
            cmdstr0 = cmdstr0 + @" where     id in ( select appid from appform_log where toid=" + uid + @"   and apptype='leave' )  order by id desc ;";
            cmdstr02 = cmdstr02 + @" where    id in (  select appid from appform_log where toid=" + uid + @"    and apptype='overtime' )  order by id desc ; ";
        }
        // Both query strings are built, but only the one for the requested type is run.
        if (apptype == AppType.overtime)
        {
            return DBHelper.Instance.ExeDataSet(cmdstr02);
        }
        return DBHelper.Instance.ExeDataSet(cmdstr0);
    }


}




public class AppLeaveConst
{
    public AppLeaveConst()
    {

    }
    public static string Admin = "administrators";
    /// <summary>
    /// Role names are separated by semicolons, and each role appears in only one single string.
    /// </summary>
    public static string PowerUser ="administrators;hr operator;hr manager;powerusers";
    public static string Audit = "administrators;hr operator;hr manager;powerusers;manager;supervisor";


}

public class AppformConst
{
    public AppformConst()
    {

    }
    public static string Admin = "administrators";
    public static string PowerUser = "administrators;hr operator;hr manager;poweruser;supervisor;manager;general manager;supervisor";
}
