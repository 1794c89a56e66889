/*
 * Static data-access helpers for the leave and overtime application forms. Each method builds a
 * SQL text by joining its arguments into it, runs it in one call through
 * DBHelper.Instance.ExeDataSet, and either returns the DataSet or turns it into a number, list
 * items or script text. Several methods send two statements in one batch and read them back as
 * Tables[0] and Tables[1], so the order of the statements fixes which table holds which result.
 * Pending work is found by matching leave and overtime ids against appform_log rows addressed to a
 * uid, and in two methods a uid of -1 selects the unfiltered admin view.
 */
using DNHelper;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
public class AppformBLLHelper
{
    #region 
    /// <summary>
    /// 根据员工工号获取调休先剩余小时
    /// </summary>
    /// <param name="StaffCode"></param>
    /// <returns></returns>
    public static float GetWorkingDayOff(string StaffCode)
    {
        // Null becomes an empty code, and each single quote is doubled so the value stays inside
        // the quoted SQL literal it is pasted into.
        string safeStaffCode = (StaffCode ?? "").Replace("'", "''");
        // Earned time: approved overtime rows paid as time off (either the Chinese or the English
        // pay type) whose process is 1, 3 or 5; the sum of TotalHour is divided by 480.0, so a sum
        // of 960 gives 2.0.
        string sql_workdayoff = " select sum(TotalHour)/480.0 from appform_overtimelists where (paytype='调休'  or paytype='Working days off') and process in (1,3,5) and auditstatus=1 and staffcode='" + safeStaffCode + "' ";

        // Used time: leave rows flagged app_workingoffleave=1 in process 1, 3 or 5, counting
        // pending (auditstatus 0) as well as approved ones, so time still awaiting approval is
        // already deducted.
        string sql_leave_dayoff = " select SUM(TotalHour)/480.0  from appform_leavelists where process in (1,3,5)  and  (auditstatus=1 or  auditstatus=0) and  app_workingoffleave=1 and staffcode='" + safeStaffCode + "'";

        // Both statements go in one batch; Tables[0] holds the earned sum and Tables[1] the used
        // sum.
        DataSet ds = DBHelper.Instance.ExeDataSet(sql_workdayoff + sql_leave_dayoff);

        float work_day_off = 0;
        float leave_dayoff = 0;
        // SUM over no rows gives NULL, which ToString turns into an empty string; float.Parse then
        // throws and the catch falls back to 0.
        try
        {
            work_day_off = float.Parse(ds.Tables[0].Rows[0][0].ToString());
        }
        catch
        {
            work_day_off = 0;
        }

        try
        {
            leave_dayoff = float.Parse(ds.Tables[1].Rows[0][0].ToString());
        }
        catch
        {
            leave_dayoff = 0;
        }
        // The balance can be negative when more is taken or requested than earned, e.g. 2.0 - 2.5
        // = -0.5.
        return work_day_off - leave_dayoff;
    }
    /// <summary>
    /// 将请假类型绑定到DropDownList 或者其它list控制上
    /// </summary>
    /// <param name="li"></param>
    /// <returns></returns>
    public static string BindList(System.Web.UI.WebControls.ListControl li, bool isen)
    {
        // Two JavaScript array literals are built alongside the list items, one entry per leave
        // type in the same order, so index i of tips and attachs matches the i-th item this call
        // adds.
        string tips = "var tips=[";//提示信息，及上传附件，这里一起做了。
        string attachs = "var attachs=[";
        //绑定请假类型 从数据库中
        DataSet ds = DBHelper.Instance.ExeDataSet(" select * from appform_leavetypes order by id asc ");
        // Rows come ordered by id ascending, which fixes the order of the items and of both
        // arrays.
        foreach (DataRow dr in ds.Tables[0].Rows)
        {
            if (isen)
            {
                li.Items.Add(new System.Web.UI.WebControls.ListItem(dr["enname"].ToString(), dr["id"].ToString()));
                // ASCII apostrophes become a typographic quote so the tip cannot close the
                // single-quoted JavaScript string.
                tips += " '" + dr["entip"].ToString().Replace("'", "‘") + "',";
                attachs += " '" + dr["needattach"].ToString() + "',";
            }
            else
            {
                li.Items.Add(new System.Web.UI.WebControls.ListItem(dr["cnname"].ToString(), dr["id"].ToString()));
                tips += " '" + dr["cntip"].ToString().Replace("'", "‘") + "',";
                attachs += " '" + dr["needattach"].ToString() + "',";
            }

        }
        // A fixed last entry follows the trailing comma left by the loop, so each array holds one
        // more element than there are leave types; with no rows it holds only this entry.
        tips += " 'portal.example ' ";
        tips += "]; ";
        attachs += " 'portal.example ' ";
        attachs += "]; ";
        // Returns script text of the form var tips=[...]; var attachs=[...]; for the caller to
        // place in the page.
        return (tips + attachs);
    }
    /// <summary>
    /// 获取用户可看到的用户，以及请假信息
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="startdate"></param>
    /// <returns></returns>
    public static DataSet GetDeptUsersAndApp(int uid, DateTime startdate)
    {
        string sql = "";

        #region sql
        // The batch builds @sql as a UNION of uid sources: the caller's own department (only while
        // allowdeptaccess is 1, the default when the user has no appform_view_setting row), users
        // named in appform_view_secrity rows with attribute 'user', and members of departments
        // named in rows with attribute 'group'. Each earlier piece ends in union so the group
        // query can always close it.
        sql = @"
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

exec ('  select id,fromdate,todate,appuid, username+apptext+reason as reason, department,displayname,FromDate,ToDate,TotalHour,apptext, reason as reason1  from appform_leavelists where   process<>2 and process<>4  and fromdate>=''" + startdate + @"''  and appuid in ('+@sql+')  order by  appform_leavelists.fromdate asc   ')

 ";
        #endregion

        // Returns Tables[0], the visible users (uid, displayname), and Tables[1], their leave rows
        // with process other than 2 or 4 starting on or after startdate, earliest first.
        DataSet ds = DBHelper.Instance.ExeDataSet(sql);
        return ds;
    }
    /// <summary>
    /// 获取审核个数
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static int GetAuditCount(int uid)
    {
        string sql = "";
        //请假//审批中，还有需要审核的记录
        sql = @" select count(*) from appform_leavelists  where  auditstatus=0 and  process=1  
 and  id in (  select appid from appform_log where toid=" + uid + @" and isprocess=0 and apptype='leave');  ";
        //加班
        sql += @" select  count(*) from appform_overtimelists  where  auditstatus=0 and  process=1  
 and  id in(  select appid from appform_log where toid=" + uid + @" and isprocess=0  and apptype='overtime' )    ;";
        DataSet ds = DBHelper.Instance.ExeDataSet(sql);
        // COUNT never returns NULL, so both parses get a number; the result is their sum, e.g. 3
        // leave plus 2 overtime gives 5.
        int applycnt = int.Parse(ds.Tables[0].Rows[0][0].ToString());
        int overtimecnt = int.Parse(ds.Tables[1].Rows[0][0].ToString());
        int count = applycnt + overtimecnt;
        return count;
    }
    /// <summary>
    ///  查看全部申请记录
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="isHideCancel"></param>
    /// <returns></returns>
    public static DataSet GetAllLeaveList(int uid, bool isHideCancel)
    {
        // The uid is first turned into a staff code, then rows match where the user is either the
        // staff member or the one who applied (AppStaffCode); totalhour is divided by 60.0, so 90
        // becomes 1.5.
        string strsql = @" 
               Declare @Staffcode Nvarchar(100)
               Select @StaffCode=StaffCode From Users_users Where Uid=" + uid + @"
               Select Id, Fromdate, Todate, (totalhour/60.0) as TotalHour, Username, StaffCode,AppStaffCode, 
               DisplayName,  Reason, AuditStatus, Process, AppUsername,  Cnleavetype as AppText   
               From Appform_Leavelists  Where 1=1  
               And  (Staffcode=@Staffcode or AppStaffCode=@Staffcode) ";
        // Hiding keeps only process 1; the filter must be added before the ORDER BY appended next.
        if (isHideCancel)
        {
            strsql += " And (Process=1) ";
        }
        strsql += "  Order By Id Desc ";

        return DBHelper.Instance.ExeDataSet(strsql);
    }
    /// <summary>
    /// 查看全部加班记录
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="isHideCancel"></param>
    /// <returns></returns>
    public static System.Data.DataSet  GetAllOvertimeList(int uid, bool isHideCancel)
    {
        // Same shape as GetAllLeaveList but on the overtime table, returning PayType and
        // OvertimeType in place of the leave type.
        string strsql = @" 
               Declare @Staffcode Nvarchar(100)
               Select @StaffCode=StaffCode From Users_users Where Uid=" + uid + @"
               Select Id, Fromdate, Todate, (totalhour/60.0) as TotalHour, Username, StaffCode,AppStaffCode, 
               DisplayName,  Reason, AuditStatus, Process, AppUsername, PayType, OvertimeType   
               From Appform_Overtimelists  Where 1=1  
               And  (Staffcode=@Staffcode or AppStaffCode=@Staffcode) ";
        if (isHideCancel)
        {
            strsql += " And (Process=1) ";
        }
        strsql += "  Order By Id Desc ";

        return DBHelper.Instance.ExeDataSet(strsql);
    }
    /// <summary>
    /// 供部门level 1 使用
    /// </summary>
    /// <param name="ddl_to"></param>
    public static void BindAuditUser(System.Web.UI.WebControls.DropDownList ddl_to)
    {
        //根据当前用户内容，决定绑定那个文件
        string txtfilename = @"~/app_data/audit_text_cn.txt";
        // The text file supplies the four group headings in the current language; it needs at
        // least four lines or the indexing below throws.
        if (LngHelper.IsEn)
        {
            txtfilename = "~/app_data/audit_text_en.txt";
        }
        string[] audittext = System.IO.File.ReadAllLines(HttpContext.Current.Server.MapPath(txtfilename));
        // The result is read as four tables, one per group of users this user may send to, in the
        // order of the headings.
        DataSet ds = AppformHelper.GetAuditUser(UserHelper.GetUserId);//当前用户可审核用户

        System.Data.DataTable first = ds.Tables[0];
        System.Data.DataTable sec = ds.Tables[1];
        System.Data.DataTable third = ds.Tables[2];
        System.Data.DataTable fourth = ds.Tables[3];

        // Each group starts with an orange heading item whose value is empty, so a chosen heading
        // can be told apart from a uid; the users that follow carry their uid as value.
        System.Web.UI.WebControls.ListItem li1 = new System.Web.UI.WebControls.ListItem(audittext[0], "");
        li1.Attributes.Add("style", "color:orange");
        ddl_to.Items.Add(li1);

        foreach (DataRow dr in first.Rows)
        {
            ddl_to.Items.Add(new System.Web.UI.WebControls.ListItem(dr["displayname"].ToString(), dr["uid"].ToString()));
        }

        System.Web.UI.WebControls.ListItem lis = new System.Web.UI.WebControls.ListItem(audittext[1], "");
        lis.Attributes.Add("style", "color:orange");
        ddl_to.Items.Add(lis);

        foreach (DataRow dr in sec.Rows)
        {
            ddl_to.Items.Add(new System.Web.UI.WebControls.ListItem(dr["displayname"].ToString(), dr["uid"].ToString()));
        }

        System.Web.UI.WebControls.ListItem lith = new System.Web.UI.WebControls.ListItem(audittext[2], "");
        lith.Attributes.Add("style", "color:orange");
        ddl_to.Items.Add(lith);

        foreach (DataRow dr in third.Rows)
        {
            ddl_to.Items.Add(new System.Web.UI.WebControls.ListItem(dr["displayname"].ToString(), dr["uid"].ToString()));
        }
        System.Web.UI.WebControls.ListItem lif = new System.Web.UI.WebControls.ListItem(audittext[3], "");
        lif.Attributes.Add("style", "color:orange");
        ddl_to.Items.Add(lif);

        foreach (DataRow dr in fourth.Rows)
        {
            ddl_to.Items.Add(new System.Web.UI.WebControls.ListItem(dr["displayname"].ToString(), dr["uid"].ToString()));
        }
    }
    /// <summary>
    /// 绑定日志
    /// </summary>
    /// <param name="apptype"></param>
    /// <param name="appid"></param>
    /// <returns></returns>
    public static DataSet BindProcessLog(AppType apptype, int appid)
    {
        DataSet ds = new DataSet();
        // Any apptype other than leave reads the overtime log; the DataSet created above is always
        // replaced by the query result.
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

    /// <summary>
    /// 审核列表
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="process">审批或抄送</param>
    /// <returns></returns>
    public static DataSet GetAuditList(int uid, string process)
    {
        // Leave and overtime rows come back as Tables[0] and Tables[1] with matching columns;
        // totalhour is divided by 60.0 and apptext is the leave type or overtimetype and paytype
        // joined by a slash.
        string sqlleave = " select  id, fromdate, todate,displayname, totalhour/60.0 as totalhour, username, email, staffcode,department,reason,cnleavetype as apptext\r\n" +
                "from appform_leavelists   ";
        string sqlover = "\r\n"+
                "select  id, fromdate, todate,displayname, totalhour/60.0 as totalhour, username, email, staffcode,department,reason, overtimetype+'/'+paytype as apptext\r\n" +
                "from appform_overtimelists\r\n";

        // process is compared to isprocess as a quoted string with single quotes doubled; null
        // becomes an empty string.
        string safeProcess = "'" + (process ?? "").Replace("'", "''") + "'";
        string sql = "";
        // uid -1 lists every pending row without looking at appform_log; the overtime text starts
        // with a line break, which keeps the two statements apart.
        if (uid == -1)
        {
            sql = sqlleave + " where  auditstatus=0 and  process=1 order by id desc";
            sql += sqlover + " where  auditstatus=0 and  process=1  order by id desc ";
        }
        else
        {
            // Otherwise only rows with a log entry addressed to uid whose isprocess equals process
            // are kept.
            sql = sqlleave + " where  auditstatus=0 and  process=1 \r\n" +
                "             and  id in  (   select appid from appform_log where toid=" + uid + " and isprocess=" + safeProcess + " and apptype='leave'  )  order by id desc ;";
            sql += sqlover + " where  auditstatus=0 and  process=1  \r\n" +
                "             and  id in\r\n" +
                "            (  select appid from appform_log where toid=" + uid + " and isprocess=" + safeProcess + " and apptype='overtime'\r\n" +
                "            )  order by id desc ;";
        }
        DataSet ds = DBHelper.Instance.ExeDataSet(sql);

        return ds;
    }
    /// <summary>
    /// 已审核的内容保存在
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static DataSet GetMyAuditedList(int uid, AppType apptype)
    {
        string sqlleave = " select process, auditstatus ,id, fromdate, todate,displayname, totalhour/60.0 as totalhour, username, email, staffcode,department,reason,apptext\r\n" +
                "from appform_leavelists   ";
        string sqlover = "select  process, auditstatus ,id, fromdate, todate,displayname, totalhour/60.0 as totalhour, username, email, staffcode,department,reason\r\n" +
                 "from appform_overtimelists\r\n";
        // uid -1 lists all decided rows (auditstatus not 0) outside process 2 and 4.
        if (uid == -1)//admin page
        {
            sqlleave = sqlleave + " where  auditstatus<>0 and  process<>'2' and process<>'4'  order by id desc";
            sqlover = sqlover + " where  auditstatus<>0 and  process<>'2' and process<>'4'  order by id desc ";
        }
        else
        {
            // For a user, each row with any log entry addressed to them is listed, whatever its
            // status or isprocess, so pending rows appear too.
            sqlleave = sqlleave + " where     id in ( select appid from appform_log where toid=" + uid + "   and apptype='leave' )  order by id desc ;";
            sqlover = sqlover + " where    id in (  select appid from appform_log where toid=" + uid + "    and apptype='overtime' )  order by id desc ; ";
        }

        // Only one of the two queries runs; any apptype other than overtime yields the leave
        // query, whose columns include apptext while the overtime ones do not.
        if (apptype == AppType.overtime)
        {
            return DBHelper.Instance.ExeDataSet(sqlover);
        }
        else
        {
            return DBHelper.Instance.ExeDataSet(sqlleave);
        }
    }
    #endregion
}
