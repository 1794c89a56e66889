/*
 * Routes leave and overtime forms through an ordered, hyphen-separated chain of roles, and handles
 * denial. GetMyRole returns a user's roles joined by ';'. GetMyNextStepUser splits that list to
 * find where the user stands in the chain, and IsInAnyRoles compares it against the roles a step
 * requires. GetMyNextStepUser then turns the next role into a comma-separated list of uids. For
 * staff, worker, supervisor and manager that list is limited to the applicant's department.
 * DenyAndStop closes the approver's log rows, marks the form denied, logs the denial and mails
 * everyone GetDenyNoticeEmail collects, while GetPassNoticeEmail returns only the form's own two
 * addresses.
 */
using System;
using System.Web;

public  class AppRuleHelper
{
   // 审批流；manager-hr_agent-manager2-hr_manager-general_manager
   // 申请1:申请人，2经理，3hr_agent,4manager2,5hr_manager,7general_manager
   // 申请编号 是用来查询申请人 是谁。

   // 第一个节点：
   // 申请路线：
   //学生申请，发到老师；
   //老师提交给HRA，然后给到HRM；
   //高层提交给HRM。
   // 20100106修改为:老师给HRA;HRA给HR hr给general


   // 可能会出现的情况。
   //A：学生给老师。
   //B：学生给HRA(老师不可用)
   //C：学生给HRM
   //D：学生给GM

    /// <summary>
    /// 是否在任何一个角色中
    /// </summary>
    /// <param name="shouldroles">当前流程中的节点需要的角色 manager;hr operator</param>
    /// <param name="selroles">用户的角色 manager;hr operator;hr manager;general manager</param>
    /// <returns></returns>
    public static bool IsInAnyRoles(string shouldroles,string selroles)
    {
        // Both lists are lower-cased before comparing, so the match ignores case. Entries are not
        // trimmed, though: "Manager;" matches "hr operator;manager", but "manager" does not match
        // " manager". Empty required entries, such as the one after a trailing ';', are skipped. A
        // null argument throws on the first call made on it.
        string[] shouldrole = shouldroles.ToLower().Split(';');
        string[] selrole = selroles.Split(';');
        foreach (string r in shouldrole)
        {
            if (!string.IsNullOrEmpty(r))
            {
                foreach (string rr in selrole)
                {

                    if (r == rr.ToLower())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 从当前用户开始后面的轮到的人 送出。
    /// </summary>
    /// <param name="appuid"> 请假人ＩＤ</param>
    /// <param name="myid">当前用户ＩＤ</param>
    /// <param name="rule">规则如：manager-hr_agent-manager2-hr_manager-general_manager</param>
    /// <param name="myroles">当前用户属于的角色:如：hr</param>
    /// <returns></returns>
    public static string GetMyNextStepUser(int appuid,int myid,string rule,string myroles)
    {
        string findman = "";
        // When the applicant acts, or myid is 0, the next role is always the second
        // hyphen-separated segment of the rule. A rule with only one segment leaves findman empty,
        // and the method returns "".
        if (appuid == myid|| myid==0)
        {
            //1：从当前用户开始后面的轮到的人
            string[] rs = rule.Split('-');
            int menucount = rs.Length;
            if (menucount > 1)
            {
                findman = rs[1];
            }
        }
        else
        {
            //2：从roles 当前角色开始的
            //出现了兼职的情况。
            string combinerules = ";"+myroles+";";
            //如果含有manager和hr manager 就删除 hr manager
            if (combinerules.Contains(";manager;") && combinerules.Contains(";hr manager;"))
            {
                // The walk below takes the earliest rule position that matches. Dropping "hr
                // manager" therefore only changes the outcome when it appears before "manager" in
                // the rule.
                combinerules = combinerules.Replace(";hr manager;", ";");
            }
            // The ';' added at both ends for the Contains checks leaves empty entries after the
            // split, and the s != "" test skips them.
            string[] myroles2 = combinerules.Split(';');

            string[] rs = rule.Split('-');
            int menucount = rs.Length;
            //开始遍历
            bool complete = false;
            // Walks the rule in order and stops at the first segment equal to any of the user's
            // roles; the segment after it becomes findman. The comparison is exact and
            // case-sensitive, unlike in IsInAnyRoles. Example: rule "manager-hr_agent-hr_manager"
            // with roles "hr_agent" matches at index 1 and yields "hr_manager". A match on the
            // last segment yields nothing.
            for (int i = 0; i < menucount; i++)
            {
                foreach (string s in myroles2)
                {
                    if (s != "")
                    {
                        if (rs[i] == s)
                        {
                            if (i + 1 < menucount)
                            {
                                findman = rs[i + 1];
                                complete = true;
                            }
                            break;
                        }
                    }
                }
                if (complete)
                {
                    break;
                }
            }
        }


        // 得到相应角色的人
        if (findman == "")
        {
            return "";
        }

        string sqladd = "";
        findman = findman.ToLower().Trim();
        // These four roles are looked up only among users in the applicant's department, taken
        // from appuid. Any other role is looked up across all users.
        if (findman == "staff" || findman == "worker" || findman == "supervisor" || findman == "manager")
        {
            // The query prepends each matching uid followed by a comma, so two matches give a
            // string such as "7,3,". With no match, @uid stays '' and the result is "". The group
            // by lists each uid once, and quotes in the role name are doubled before it is
            // embedded.
            sqladd = @"
declare @dept nvarchar(500) 
declare @uid nvarchar(max) 
set @uid=''; 

select @dept=department from users_users where uid=" + appuid + @"
select @uid=CONVERT(nvarchar(50),users_users.uid)+','+@uid    from users_users left join users_usersinroles
 on users_users.uid=users_usersinroles.uid
where  rolename='" + findman.Replace("'", "''") + "' and department=@dept " + @"
group by  users_users.uid 
select @uid

";
        }
        else
        {
            sqladd = " declare @uid nvarchar(max)" + @"
set @uid=''
select  @uid=CONVERT(nvarchar(50),users_users.uid)+','+@uid  from users_users left join users_usersinroles
on users_users.uid=users_usersinroles.uid
where  rolename='" + findman.Replace("'", "''") + "'" + @"
group by  users_users.uid 
select @uid
          ";
        }

        // A null or DBNull result becomes "". Callers therefore get "" both when no role follows
        // the user and when nobody holds that role.
        object o = DBHelper.Instance.ExeScalar(sqladd);
        if (o == null || o == DBNull.Value)
        {
            o = "";
        }

        return o.ToString();
    }
    /// <summary>
    /// 活的自己的角色用;间隔
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static string GetMyRole(int uid)
    {
        // Returns each role followed by ';', for example "manager;hr operator;", or "" when the
        // user has no roles. This is the shape IsInAnyRoles and GetMyNextStepUser split on ';'.
        string myrole = "";
        object o = DBHelper.Instance.ExeScalar(@"
 declare @myrole nvarchar(500)
set @myrole='';
select @myrole=@myrole+rolename+';' from users_usersinroles  where uid=" + uid + " select @myrole ");
        if (o == null || o==DBNull.Value)
        {
            myrole = "";
        }
        else
        {
            myrole = o.ToString();
        }
        return myrole;

    }

    /// <summary>
    /// 得到通过的时候，是谁拿到了这个通知 （目前设计给申请人和他领导）
    /// </summary>
    /// <param name="appid"></param>
    /// <param name="isovertime"></param>
    /// <returns></returns>
    public static string GetPassNoticeEmail(int appid,bool isovertime)
    {
            string sql = "";

        // The result is the form's appemail and email columns joined by a comma, read from the
        // overtime or the leave table depending on isovertime.
        if (isovertime)
        {
            sql = " select appemail+','+email from appform_overtimelists where id=" + appid;
        }
        else
        {
            sql = " select appemail+','+email from appform_leavelists where id=" + appid;
        }
        return  DBHelper.Instance.ExeScalar(sql).ToString();
    
    }
    /// <summary>
    /// 得到拒绝的时候，是谁拿到了这个通知 （目前设计给申请人，和他领导，hr领导，和在审批的人，list依次为申请人，领导，曾经决绝的人）
    /// hr领导指的是在选择领导列表中会有。就是全部selected1
    /// </summary>
    /// <param name="appid"></param>
    /// <param name="isovertime"></param>
    /// <returns></returns>
    public static string GetDenyNoticeEmail(int appid, bool isovertime)
    {
        string emails = "";

        string sql1 = "";
        string sql2 = "";
        if (isovertime)
        {
            sql1 = " select appemail+','+email from appform_overtimelists where id=" + appid;
            //取得溢币拒绝的个人
            sql2 = @" select email from users_users where uid in  (  select toid from appform_log where appid=" + appid + " and apptype='overtime') ";
        }
        else
        {
            sql1 = " select appemail+','+email from appform_leavelists where id=" + appid;
            //取得溢币拒绝的个人
            sql2 = @" select email from users_users where uid in  (  select toid from appform_log where appid=" + appid + " and apptype='leave') ";
        }


        // Adding "" turns a null or DBNull scalar into an empty string instead of throwing. Then
        // the email of each user named as toid in any log row of this form and type is appended
        // after a comma. Duplicates of the first two addresses are kept.
        emails = DBHelper.Instance.ExeScalar(sql1) + "";
        foreach (System.Data.DataRow r in DBHelper.Instance.ExeDataSet(sql2).Tables[0].Rows)
        {
            emails += "," + r["email"];
        }

        return emails;
    }

    public static void DenyAndStop(int uid, int myid, int appid, bool isovertime, string note,bool isen)
    {
        string myname = UserHelper.GetUserName;
        // The recipient list holds the form's two email columns plus every approver in its log,
        // and it passes through Helper.FormatEmail before use.
        string emailnoticelist = GetDenyNoticeEmail(appid, isovertime);
        emailnoticelist = Helper.FormatEmail(emailnoticelist);

        string displayname = "";
        string url = ""; 
        
        // t.ToString() gives the enum name. The log update matches it against apptype, the same
        // 'leave'/'overtime' text that GetDenyNoticeEmail queries.
        AppType t=AppType.leave;
        if (isovertime)
        {
            t=AppType.overtime;
            displayname = DBHelper.Instance.ExeScalar("select displayname from appform_overtimelists where id=" + appid).ToString();
        }
        else
        {
            displayname = DBHelper.Instance.ExeScalar("select displayname from appform_leavelists where id=" + appid).ToString();
        }
         
        // One batch marks this approver's (myid) log rows for the form as processed and sets the
        // form's auditstatus to -1, the value AppformStatus.GetAudit shows as Deny. It runs before
        // logging and mail, so a failure in either of those still leaves the form denied.
        string sql = " update appform_log set isprocess=1 where  " + 
            " toid=" + myid + " and appid=" + appid + " and apptype='"+ t.ToString() + "' ";
        if (isovertime)
        {
            sql += " update appform_overtimelists set  auditstatus=-1 where id=" + appid + " ";
        }
        else
        {
           sql += " update appform_leavelists set  auditstatus=-1 where id=" + appid + " ";
        }
        DBHelper.Instance.ExeNonquery(sql);

        // The log entry is recorded under uid, while the log rows above were closed for myid.
        LogHelper.InsertLog(appid.ToString(), myname, myname + "审批拒绝了该申请,留言为：" + note,
            "审批拒绝", uid.ToString(), "0", t);

        // Mail goes out only when Helper.IsSendmail is set. The detail page depends on the form
        // type. The display name, approver name and note are HTML-encoded because the body is
        // HTML.
        if (Helper.IsSendmail)
        {
            //发送邮件
            if (isovertime)
            {
                url = AppformHelper.GetFullUrl("Appform/Overtime_Detail.aspx?id=" + appid);
            }
            else
            {
                url = AppformHelper.GetFullUrl("Appform/Leave_Detail.aspx?id=" + appid);
            }
            string subject = "审批结果通知：表单ID为" + appid + "的申请已经被拒绝。";

            string body = "审批结果通知 <br>" + HttpUtility.HtmlEncode(displayname) + "申请的假单(ID为" + appid +
                ")已经被" + HttpUtility.HtmlEncode(myname) + "<font color=red>拒绝</font>。原因为:" + HttpUtility.HtmlEncode(note) +
                " 您可以单击<a href=" + url + ">" + url + "</a>查看";
            Helper.Sendmail(emailnoticelist, subject, body);
        }
    }

}
