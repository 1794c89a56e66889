/*
 * Shared helpers for leave and overtime forms. They work through DBHelper.Instance and Helper's
 * config readers and keep no state of their own. They insert new forms and return the new id,
 * which the ownership check, the approval-step check and the mail builders later look up by. They
 * compute remaining annual and sick days as the yearly allowance minus leave taken, list approver
 * candidates as label/uid tables, and build notification bodies by filling HTML templates. The
 * rest format numbers, dates, departments and recipient lists for pages, and fetch remote streams,
 * optionally through a configured proxy.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Net;
using System.IO;
using System.Globalization;
public class AppformHelper{
    /// <summary>
    /// Only the exact text "1" turns automatic audit on; any other value, such as "true", leaves it
    /// off.
    /// </summary>
    public static bool IsAutoAudit
    {
        get {
            return Helper.GetWebconfig("is_auto_audit").ToString()=="1";
        }
    }
    /// <summary>
    /// Null, empty and zero all give "0". Zero needs its own test because the "#.#" format renders
    /// zero as empty text. Other values are rounded to one decimal with no leading zero: "2.36"
    /// gives "2.4", "0.36" gives ".4" and "3" gives "3". The zero test parses with the current
    /// culture and the formatting with the invariant one. Text that does not parse throws, since
    /// there is no catch here.
    /// </summary>
    public static string ConvertEmptyStringToZero(object o)
    {
        if (o == null)
        {
            return "0";
        }
        else
        {
            if (o.ToString() == "")
            {
                return "0";
            }
            else
            {
                if (float.Parse(o.ToString()) == 0.0)
                {
                    return "0";
                }
                else
                {
                    return double.Parse(o.ToString(), CultureInfo.InvariantCulture).ToString("#.#");
                }
            }

        }
    }
    /// <summary>
    /// Rounds to a whole number, so "2.6" gives "3". Null, empty, zero and any text that fails to
    /// parse all yield "0", the last through the catch.
    /// </summary>
    public static string FormatInt(object o)
    {
        try
        {
            if (o == null)
                return "0";
            if (string.IsNullOrEmpty(o.ToString()))
            {
                return "0";
            }
            else
            {
                if (float.Parse(o.ToString())==0)
                    return "0";
                else
                return double.Parse(o.ToString()).ToString("#");
            }
        }
        catch
        {
            return "0";
        }
    }
    /// <summary>
    /// A null o throws inside the try and is caught, so it also returns "0". The "0.##" format
    /// keeps a leading zero and up to two decimals: 0.456 gives "0.46" and 2 gives "2".
    /// </summary>
    public static string FormatFloat(object o)
    {
        try
        {
            if (string.IsNullOrEmpty(o.ToString()))
            {
                return "0";
            }
            else
            {
                return double.Parse(o.ToString()).ToString("0.##");
            }
        }
        catch
        {
            return "0";
        }
    }
    /// <summary>
    /// Appends one list item per department, in orderid order, to whatever the literal already
    /// holds, so a second call repeats the list.
    /// </summary>
    public static void SetPopDept(Literal lb_dept)
    {
        DataSet ds = DBHelper.Instance.ExeDataSet(" select catname from users_dept order by orderid asc");
        foreach (DataRow dr in ds.Tables[0].Rows)
        {
            lb_dept.Text += "    <li><a href=# rel=" + dr["catname"].ToString() + ">" + dr["catname"].ToString() + "</a></li>";
        }
    }
    public static string FormatTime(object o)
    {
        DateTime date = DateTime.Today;
        DateTime d=DateTime.Parse(o.ToString());
        // ts is measured from today's midnight, not from now. Example: tomorrow at 09:00 is 1980
        // minutes ahead, which falls in [1440, 2880) and gives the orange label. Every moment
        // before today's midnight, however far back, gives " 昨天 ". Unparsable text throws in
        // DateTime.Parse.
        TimeSpan ts = d.Subtract(date);

        double c = ts.TotalMinutes;
        // 8640 minutes is six days; from then on the plain date is shown instead of a label. Each day
        // starts at its midnight, so a date without a time gets its own day's label.
        if (ts.TotalMinutes >= 8640)
        {
            return d.ToString("yyyy-MM-dd");
        }
        if (ts.TotalMinutes >= 7200)
        {
            return "五天后";
        }
        else if (ts.TotalMinutes >= 5760)
        {
            return "四天后";
        }
        else if (ts.TotalMinutes >= 4320)
        {
            return "三天后";
        }
        else if (ts.TotalMinutes >= 2880)
        {
            return "<font color=blue>后天</font>";
        }
        else if (c>=1440)
        {
            return "<font color=orange>明天</font>";
        }
        else if (1440>c && c>=0)
        {
            return "<font color=red>今天</font>";
        }
        else
            return " 昨天 ";

    }

    /// <summary>
    /// 获取
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static Stream GetResponseStream(string url)
    {
        //如果是使用了代理
        Stream resStream = null;
        // proxy.xml is read on every call, and the port is parsed even when no proxy is used, so a
        // non-numeric port throws in both branches.
        System.Data.DataTable dt_proxy = Helper.ReadConfigXml("~/app_data/proxy.xml");
        bool isuseproxy = Helper.ReadConfigValue(dt_proxy, "isuseproxy").ToString() == "1";
        string ip = Helper.ReadConfigValue(dt_proxy, "ip").ToString();
        int port = int.Parse(Helper.ReadConfigValue(dt_proxy, "port").ToString());
        string username = Helper.ReadConfigValue(dt_proxy, "proxyusername").ToString();
        string pwd = Helper.ReadConfigValue(dt_proxy, "proxypassword").ToString();
        if (isuseproxy)
        {
            WebProxy myProxy = new WebProxy(ip, port);
            myProxy.Credentials = new NetworkCredential(username, pwd);
            myProxy.BypassProxyOnLocal = true;
            // This sets the static default proxy used by later WebRequest.Create calls in the
            // application. It therefore stays in force afterwards, including for requests made in
            // the other branch. The 60000 ms timeout applies only in this branch; the other keeps
            // the default.
            WebRequest.DefaultWebProxy = myProxy;
            var req = WebRequest.Create(url);
            req.Timeout = 60000;
            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            resStream = response.GetResponseStream();
        }
        else
        {
            WebRequest wReq = WebRequest.Create(url);
            wReq.Credentials = CredentialCache.DefaultCredentials;
            HttpWebResponse wResp = (HttpWebResponse)wReq.GetResponse();
            resStream = wResp.GetResponseStream();
        }
        // The caller owns the returned stream and must close it.
        return resStream;

    }

    //是否是hr
    public static bool ishr
    {
        get
        {
       
            // True when the current user holds any role listed in AppLeaveConst.Audit.
            if (UserHelper.IsInAnyRoles(AppLeaveConst.Audit))
            {
                return true;
            }
            else
                return false;
        }
    }

    public static bool isAutoCalAnnualLeave()
    {
        //增加 工作满一年，充值假期是否可调，参数设置 2009-11-30
        if (Helper.GetWebconfig("is_auto_cal_annual_leave") == "1")
        {
            return true;
        }
        else return false;
    }
    /// <summary>
    /// 获取uid对应的hr
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static string GetHRName(int uid)
    {
        // Returns the display name followed by the login name in parentheses, or "" when v_members
        // has no row for uid.
        object o = DBHelper.Instance.ExeScalar(" select displayname+'('+username+')' as names from v_members where uid=" + uid);
        if (o == null || o == System.DBNull.Value)
        {
            return "";
        }
        else
        {
            return o.ToString();
        }
    }

    /// <summary>
    /// Whether the form (a row of appform_leavelists or appform_overtimelists) is the user's own: theirs, or filed by them.
    /// </summary>
    public static bool IsOwnForm(string table, int id, int uid)
    {
        // Only id and uid are bound as parameters. table is inserted as text, so it must be one of
        // the two form table names. A match on either staffcode or appstaffcode counts.
        return DBHelper.Instance.ExeScalar(" select id from " + table + " where id=@id and (staffcode=(select staffcode from users_users where uid=@uid) or appstaffcode=(select staffcode from users_users where uid=@uid))",
            new SqlParameter[] { new SqlParameter("@id", id), new SqlParameter("@uid", uid) }) != null;
    }

    /// <summary>
    /// Whether the log row is the approver's own step of the form, not yet taken.
    /// </summary>
    public static bool IsOpenStep(int logid, int appid, int uid)
    {
        // A step counts only while isprocess is 0. DenyAndStop sets it to 1 for the approver's
        // rows, after which the step is no longer open.
        return DBHelper.Instance.ExeScalar(" select id from appform_log where isprocess=0 and id=@id and appid=@appid and toid=@uid",
            new SqlParameter[] { new SqlParameter("@id", logid), new SqlParameter("@appid", appid), new SqlParameter("@uid", uid) }) != null;
    }

    public static string GetAnnualHour(string username, string staffcode)
    {
        // Uses the current year by the server clock.
        return GetAnnualHour(DateTime.Now.Year, username, staffcode);
    }

    /// <summary>
    /// 得到我剩余的年假时间
    /// </summary>
    /// <returns></returns>
    public static string GetAnnualHour(int year, string username, string staffcode)
    {
        // Quotes are doubled because both values are embedded in the SQL text, and null becomes
        // "".
        username = (username ?? "").Replace("'", "''");
        staffcode = (staffcode ?? "").Replace("'", "''");
        // The batch returns three tables: 0 holds the yearly allowance, 1 the annual leave taken
        // and 2 the sick leave taken. Each hour total is divided by 480.0 to give days. Leave
        // taken counts forms with process 1, 3 or 5 (normal or updated in
        // AppformStatus.GetProcess, not cancelled) that are not denied, so pending forms count
        // too. A form belongs to the year of its fromdate.
        string sql = " select annualhours/480.0 as AnnualDay, sickhours/480.0 as SickDay from leave_data " +
           "  where username='" + username + "' and staffcode='" + staffcode + "' and year=" + year;
        sql += "  select sum(totalhour)/480.0 c from appform_leavelists where username='" + username + "' and staffcode='" + staffcode + "' " +
         "  and process in (1,3,5)  and  app_annulleave=1   and auditstatus<>-1  and year(fromdate)=" + year + " ";
        sql += "  select sum(totalhour)/480.0 c  from appform_leavelists where username='" + username + "' and staffcode='" + staffcode + "' " +
      "  and process in (1,3,5)  and  app_sickleave=1   and auditstatus<>-1   and year(fromdate)=" + year + " ";

        float annualday = 0, sickday = 0, a, b, remain, sremain;
        //年假
        a = 0; b = 0;
        DataSet ds = DBHelper.Instance.ExeDataSet(sql);
        // Each value falls back to 0 when its table has no row or the sum covers no forms; in that
        // case the row holds DBNull, whose empty text fails to parse. A user without a leave_data
        // row gets a zero allowance and a negative remainder once leave is taken.
        if (ds.Tables[0].Rows.Count > 0)
        {
            DataRow dr = ds.Tables[0].Rows[0];
            try { annualday = float.Parse(dr["AnnualDay"].ToString()); }
            catch { annualday = 0; }
            try { sickday = float.Parse(dr["SickDay"].ToString()); }
            catch { sickday = 0; }

        }
        if (ds.Tables[1].Rows.Count > 0)
        {
            DataRow dr = ds.Tables[1].Rows[0];
            try { a = float.Parse(dr["c"].ToString()); }
            catch { a = 0; }

        }
        if (ds.Tables[2].Rows.Count > 0)
        {
            DataRow dr = ds.Tables[2].Rows[0];
            try { b = float.Parse(dr["c"].ToString()); }
            catch { b = 0; }
        }

        // Example: annualhours 4800 with 960 taken gives 10 - 2 = 8 annual days, and sickhours
        // 2400 with none taken gives 5, so the result is "8$5". "0.#" keeps one decimal, so 7.5
        // stays "7.5".
        remain = annualday - a; sremain = sickday - b;
        return remain.ToString("0.#") + "$" + sremain.ToString("0.#");//用特殊的符号分割。因为外面有前台在用
    }
    /// <summary>
    /// 得到标题列表
    /// </summary>
    /// <returns></returns>
    public static DataSet GetTitle()
    {
        // The group by returns each distinct title once.
        string sql = " select title from appform_title group by title ";
        return DBHelper.Instance.ExeDataSet(sql);
    }
    /// <summary>
    /// 获取一个相对路径的完成地址
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string GetFullUrl(string url)
    {
        return Helper.GetFullUrl(url);
    }
    /// <summary>
    /// 获取hr的email
    /// </summary>
    /// <returns></returns>
    public static string HrEmailList()
    {
        // sendtolist.xml is read again on every call to these three list getters.
        DataTable dt = Helper.ReadConfigXml("~/app_data/sendtolist.xml");
        return Helper.ReadConfigValue(dt, "hr_maillist").ToString();
    }
    public static string LeaveEmaillist()
    {
        DataTable dt = Helper.ReadConfigXml("~/app_data/sendtolist.xml");
        return Helper.ReadConfigValue(dt, "leave_maillist").ToString();
    }
    public static string OverTimeEmailList()
    {
        DataTable dt = Helper.ReadConfigXml("~/app_data/sendtolist.xml");
        return Helper.ReadConfigValue(dt, "overtime_maillist").ToString();
    }
    /// <summary>
    /// 得到通知的邮箱列表，前台邮件接受者填写的
    /// </summary>
    /// <returns></returns>
    public static string SendTo(bool isovertime )
    {
        string sendto = "";
        if (isovertime)
        {
            sendto = HrEmailList() + ";" + OverTimeEmailList();
        }
        else
        {
            sendto = HrEmailList() + ";" +  LeaveEmaillist();

        }
         // Full-width commas, ASCII commas and full-width semicolons all become ';', and then one
         // leading and one trailing ';' are removed. Example: lists "a,b" and "" give "a;b;" and
         // then "a;b"; two empty lists give ";" and then "". Only one separator is stripped at
         // each end, so doubled separators, such as those from a list already ending in ';', can
         // remain.
         sendto = sendto.Replace("，", ";").Replace(",",";").Replace("；",";").Trim();
        if (sendto.EndsWith(";"))
        {
            sendto = sendto.Substring(0, sendto.Length - 1);
        }
        if (sendto.StartsWith(";"))
        {
            sendto = sendto.Substring(1, sendto.Length-1);
        }
        return sendto;
    }
    /// <summary>
    /// 新添加的假期
    /// </summary>

    /// <returns></returns>
    public static int AddNewLeave(DateTime fromdate,DateTime todate,int totalhour,
        string department,string username,string displayname,string email,string staffcode,
       string app_casualleave,string app_sickleave,string app_annulleave,string app_marriageleave,string app_workinjuryleave,string app_funeralleave,string app_childbearingleave,string app_other
        ,string app_p, string app_w, string app_t,
        string other,
        string apptext,
   
      string process, string reason, string appuid, string appusername, string appemail, string appstaffcode,
        string attach, string cnleavetype, string enleavetype
        )
    {
        string sql = "";
        sql = @"
INSERT INTO  appform_leavelists
           (
            fromDate,
            ToDate,
            TotalHour,
            
           department,
           username,
           displayname,
           email,
           staffcode

           ,app_casualleave
           ,app_sickleave
           ,app_annulleave
           ,app_marriageleave
           ,app_workinjuryleave
           ,app_funeralleave
           ,app_childbearingleave
           ,app_other


           ,app_pleaveleave
           ,app_workingoffleave
           ,app_travelleave
          
          ,other   
           
           ,apptext
           
              
           ,process
           ,reason

           ,appuid
           ,appusername
           ,appemail
           ,appstaffcode
           ,attach
           ,cnleavetype
           ,enleavetype
           )
     VALUES
           (            
            @fromDate          ,@ToDate    ,@TotalHour,

            @department,@username,@displayname,@email,
            @staffcode
         
           ,@app_casualleave
           ,@app_sickleave
           ,@app_annulleave
           ,@app_marriageleave
           ,@app_workinjuryleave
           ,@app_funeralleave
           ,@app_childbearingleave
           ,@app_other


            ,@app_pleaveleave
           ,@app_workingoffleave
           ,@app_travelleave 
           
          ,@other  

           
         
           ,@apptext
        
              
           ,@process
           ,@reason

           ,@appuid
           ,@appusername
           ,@appemail
           ,@appstaffcode
           ,@attach
           ,@cnleavetype
           ,@enleavetype
           )

select scope_identity() 

";

        // app_p, app_w and app_t fill the app_pleaveleave, app_workingoffleave and app_travelleave
        // columns. A null string argument leaves its parameter without a value, which ADO.NET
        // reports as not supplied, so pass "" rather than null.
        SqlParameter[] parms ={
                              new SqlParameter("@fromDate",fromdate),
                              new SqlParameter("@toDate",todate),
                              new SqlParameter("@TotalHour",totalhour),

                              new SqlParameter("@department",department),
                              new SqlParameter("@username",username),
                              new SqlParameter("@displayname",displayname),
                              new SqlParameter("@email",email),
                              new SqlParameter("@staffcode",staffcode),

                              new SqlParameter("@app_casualleave",app_casualleave ),
                              new SqlParameter("@app_sickleave",app_sickleave ),
                              new SqlParameter("@app_annulleave",app_annulleave ),
                              new SqlParameter("@app_marriageleave",app_marriageleave ),
                              new SqlParameter("@app_workinjuryleave",app_workinjuryleave ),
                              new SqlParameter("@app_funeralleave",app_funeralleave ),
                              new SqlParameter("@app_childbearingleave",app_childbearingleave ),
                              new SqlParameter("@app_other",app_other ),


                              new SqlParameter("@app_pleaveleave",app_p ),
                              new SqlParameter("@app_workingoffleave",app_w ),
                              new SqlParameter("@app_travelleave",app_t ),
                              new SqlParameter("@other",other),

                        

                              new SqlParameter("@apptext",apptext),
                              

                              new SqlParameter("@process",process),
                              new SqlParameter("@reason",reason),
  

                              new SqlParameter("@appuid",appuid),
                              new SqlParameter("@appusername",appusername),
                              new SqlParameter("@appemail",appemail),
                              new SqlParameter("@appstaffcode",appstaffcode),
                              new SqlParameter("@attach",attach),
                              new SqlParameter("@cnleavetype",cnleavetype),
                              new SqlParameter("@enleavetype",enleavetype)

 
  };
        // scope_identity() returns the id of the row just inserted by this batch. A missing result
        // becomes 0, so 0 means no id came back.
        object o = DBHelper.Instance.ExeScalar(sql,parms);
        if (o == null || o == DBNull.Value)
        {
            o = 0;
        }
        return int.Parse(o.ToString());

    }
    public static int AddNewOvertime(
       string department, string username, string displayname, string email, string staffcode,
       DateTime fromdate, DateTime todate, int totalhour, 
       string reason,   string process, 
        int appuid, string appusername, string appemail, string appstaffcode, 
        string overtimetype, string paytype)
    {
        string sql = "";
        sql = @"
INSERT INTO  appform_overtimelists
           (
            department,
            username,
            displayname,
            email,
            staffcode,

           FromDate,
           ToDate,
           TotalHour,
           reason,

            
            process,
          
            
            appuid,
            appusername,
            appemail,
            appstaffcode,
            overtimetype,
            paytype
           )
     VALUES
           (            
            @department,
            @username,
            @displayname,
            @email,
            @staffcode,

           @FromDate,
           @ToDate,
           @TotalHour,
           @reason,

            
          @process,
          
            
            @appuid,
            @appusername,
            @appemail,
            @appstaffcode,
            @overtimetype,
            @paytype
           )

select scope_identity() 

";

        SqlParameter[] parms ={

                                
                              new SqlParameter("@department",department),
                              new SqlParameter("@staffcode",staffcode),
                              new SqlParameter("@email",email),
                              new SqlParameter("@username",username),
                              new SqlParameter("@displayname",displayname),

                              new SqlParameter("@FromDate",fromdate),
                              new SqlParameter("@ToDate",todate),
                              new SqlParameter("@TotalHour",totalhour),
                              new SqlParameter("@reason",reason),
                        

                              new SqlParameter("@process",process),

                              
                              new SqlParameter("@appuid",appuid),
                              new SqlParameter("@appusername",appusername),
                              new SqlParameter("@appemail",appemail),
                              new SqlParameter("@appstaffcode",appstaffcode),
                              new SqlParameter("@overtimetype",overtimetype),
                              new SqlParameter("@paytype",paytype)

 
  };
        // Same contract as AddNewLeave: the new row's id, or 0 when none is returned.
        object o = DBHelper.Instance.ExeScalar(sql, parms);

        if (o == null || o == DBNull.Value)
        {
            o = 0;
        }
        return int.Parse(o.ToString());
    }
    /// <summary>
    /// 得到hr 的领导的选择列表 2010-05-22修改为 和 选择其他部门一样
    /// </summary>
    /// <returns></returns>
    public static DataSet GetHrOperateUser()
    {
        // Each row pairs a "department-displayname" label with the uid, for every holder of the
        // 'hr operator' role.
        string sql = @"  

select  department+'-'+displayname as displayname ,users_users.uid from users_users left join users_usersinroles
on users_users.uid=users_usersinroles.uid
where rolename='hr operator'  
group by displayname ,department  ,users_users.uid  

";
        return DBHelper.Instance.ExeDataSet(sql);


    }

    /// <summary>
    /// 20100116 变成必须三者在一起。
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static DataSet GetAuditUser(int uid)
    {
        object o_dept = "";

        //20100106 修改审批为，选手。 选择
        o_dept = DBHelper.Instance.ExeScalar(@" select department from users_users where uid=" + uid);
        // An unknown uid yields an empty department. Table 0 then lists only users whose
        // department is empty, and table 2 lists all others.
        if (o_dept == null || o_dept == DBNull.Value)
        {
            o_dept = "";
        }
        string dept = o_dept.ToString().Replace("'", "''");
        // Returns four tables in order: 0 managers and supervisors in uid's department, 1 every hr
        // manager and general manager, 2 managers and supervisors of other departments, 3 holders
        // of the 'audit' role. A user with a NULL department is in neither 0 nor 2, and one person
        // can appear in several tables.
        string sql = @"
           
select department+'-'+displayname as displayname ,users_users.uid from users_users left join users_usersinroles
on users_users.uid=users_usersinroles.uid
where (rolename='manager' or rolename='supervisor') and department='" + dept + @"'
group by displayname ,department  ,users_users.uid           
            ";

        sql += @"  

select  department+'-'+displayname as displayname ,users_users.uid from users_users left join users_usersinroles
on users_users.uid=users_usersinroles.uid
where rolename='hr manager' or rolename='general manager'
group by displayname ,department  ,users_users.uid  

";

        sql += @"
           
select department+'-'+displayname as displayname ,users_users.uid from users_users left join users_usersinroles
on users_users.uid=users_usersinroles.uid
where (rolename='manager' or rolename='supervisor') and department<>'" + dept + @"'
group by displayname ,department  ,users_users.uid           
            ";

        sql += @"
           
select department+'-'+displayname as displayname ,users_users.uid from users_users left join users_usersinroles
on users_users.uid=users_usersinroles.uid
where (rolename='audit')  
group by displayname ,department  ,users_users.uid           
            ";


        return DBHelper.Instance.ExeDataSet(sql);
    }

    /// <summary>
    /// 得到审批提示邮件的内容 2009-10-29
    /// </summary>
    /// <returns></returns>
    public static string GetLeaveMailContent(int appid)
    {
      return  GetLeaveMailContent(appid, false);
    }
    /// <summary>
    /// 得到审批提示邮件的内容 2009-10-29
    /// </summary>
    /// <returns></returns>
    public static string GetLeaveMailContent(int appid,bool isInit)
    {
        // Needs a live web request, because HttpContext.Current and Server.MapPath locate the
        // templates, which are read from disk on every call. Rows[0] throws when no form has this
        // id.
        string url =GetFullUrl("appform/auditing.aspx?id=" + appid);
        DataSet ds = DBHelper.Instance.ExeDataSet("select *  from appform_leavelists where id=" + appid);
        DataRow dr = ds.Tables[0].Rows[0];
        string autoaudit = "";
        string nextpeople = "";


        autoaudit = File.ReadAllText(HttpContext.Current.Server.MapPath("~/template/no_audit_template.htm"));
        autoaudit = autoaudit.Replace("$appformtype$", "请假");
        autoaudit = autoaudit.Replace("$id$", appid.ToString());
        autoaudit = autoaudit.Replace("$url$", url);
        // nextpeople is always empty here, so $nextauditpeople$ is blanked out.
        autoaudit = autoaudit.Replace("$nextauditpeople$", nextpeople);


        string body = File.ReadAllText(HttpContext.Current.Server.MapPath("~/template/Mailtemplate_leave.htm"));

        body = body.Replace("$url$", url);
        body = body.Replace("$id$", appid.ToString());
        // Text fields are HTML-encoded because they go into an HTML template.
        body = body.Replace("$deptname$", HttpUtility.HtmlEncode(dr["department"].ToString()));
        body = body.Replace("$loginname$", HttpUtility.HtmlEncode(dr["username"].ToString()));
        body = body.Replace("$displayname$", HttpUtility.HtmlEncode(dr["displayname"].ToString()));
        body = body.Replace("$email$", HttpUtility.HtmlEncode(dr["email"].ToString()));
        body = body.Replace("$staffcode$", HttpUtility.HtmlEncode(dr["staffcode"].ToString()));

        body = body.Replace("$appusername$", HttpUtility.HtmlEncode(dr["appusername"].ToString()));
        body = body.Replace("$fromdate$", DateTime.Parse(dr["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
        body = body.Replace("$todate$", DateTime.Parse(dr["todate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
        // totalhour is divided by 60 and shown with up to two decimals: 90 gives "1.5", while zero
        // gives empty text under "#.##".
        body = body.Replace("$totalhour$", (float.Parse(dr["totalhour"].ToString()) / 60f).ToString("#.##"));

        // $apptext$ is filled from the cnLeaveType column, not from apptext.
        body = body.Replace("$apptext$", HttpUtility.HtmlEncode(dr["cnLeaveType"].ToString()));
        body = body.Replace("$reason$", HttpUtility.HtmlEncode(dr["reason"].ToString()));
       
        // The notice block always precedes the form details.
        return autoaudit + body;
    }


    /// <summary>
    /// 得到审批提示邮件的内容 2009-10-29
    /// </summary>
    /// <returns></returns>
    public static string GetOvertimeMailContent(int appid)
    {
        return GetOvertimeMailContent(appid, false);
    }
    /// <summary>
    /// 得到审批提示邮件的内容 2009-10-29
    /// </summary>
    /// <returns></returns>
    public static string GetOvertimeMailContent(int appid, bool isInit)
    {


        // Differs from the leave version only in the &t=o suffix, the template file, the missing
        // $apptext$ and the added overtimetype and paytype fields. The same request, row and
        // zero-total rules apply.
        string url = GetFullUrl("appform/Auditing.aspx?id=" + appid + "&t=o");
        DataSet ds = DBHelper.Instance.ExeDataSet("select * from appform_overtimelists where id=" + appid);
        DataRow dr = ds.Tables[0].Rows[0];
        string autoaudit = "";
        string nextpeople = "";
        autoaudit = File.ReadAllText(HttpContext.Current.Server.MapPath("~/template/no_audit_template.htm"));//未设置审批
        autoaudit = autoaudit.Replace("$appformtype$", "加班");
        autoaudit = autoaudit.Replace("$id$", appid.ToString());
        autoaudit = autoaudit.Replace("$url$", url);
        autoaudit = autoaudit.Replace("$nextauditpeople$", nextpeople);


        string body = File.ReadAllText(HttpContext.Current.Server.MapPath("~/template/MailTemplate_OverTime.htm"));

        body = body.Replace("$url$", url);
        body = body.Replace("$id$", appid.ToString());
        body = body.Replace("$deptname$", HttpUtility.HtmlEncode(dr["department"].ToString()));
        body = body.Replace("$loginname$", HttpUtility.HtmlEncode(dr["username"].ToString()));
        body = body.Replace("$displayname$", HttpUtility.HtmlEncode(dr["displayname"].ToString()));
        body = body.Replace("$email$", HttpUtility.HtmlEncode(dr["email"].ToString()));
        body = body.Replace("$staffcode$", HttpUtility.HtmlEncode(dr["staffcode"].ToString()));
      
        body = body.Replace("$appusername$", HttpUtility.HtmlEncode(dr["appusername"].ToString()));
        body = body.Replace("$fromdate$", DateTime.Parse(dr["fromdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
        body = body.Replace("$todate$", DateTime.Parse(dr["todate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
        body = body.Replace("$totalhour$", (float.Parse(dr["totalhour"].ToString())/60f).ToString("#.##"));
       
        body = body.Replace("$reason$", HttpUtility.HtmlEncode(dr["reason"].ToString()));
        body = body.Replace("$overtimetype$", HttpUtility.HtmlEncode(dr["overtimetype"].ToString()));
        body = body.Replace("$paytype$", HttpUtility.HtmlEncode(dr["paytype"].ToString()));

        return autoaudit + body;
    }
}
