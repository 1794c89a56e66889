<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.report_ot_remain" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>调休余额</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>加班调休余额（小时）</h3>
        <asp:SqlDataSource ID="sds" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
            SelectCommand="select displayname as 姓名, staffcode as 员工号, department as 部门,
                convert(decimal(10,1), ot/60.0) as [调休加班], convert(decimal(10,1), used/60.0) as [已调休], convert(decimal(10,1), (ot-used)/60.0) as [剩余]
                from (select u.displayname, u.staffcode, u.department,
                    isnull((select sum(o.TotalHour) from appform_overtimelists o where o.staffcode=u.staffcode and (o.paytype=N'调休' or o.paytype='Working days off') and o.process in (1,3,5) and o.auditstatus=1),0) as ot,
                    isnull((select sum(l.TotalHour) from appform_leavelists l where l.staffcode=u.staffcode and l.app_workingoffleave=1 and l.process in (1,3,5) and (l.auditstatus=1 or l.auditstatus=0)),0) as used
                    from users_users u) t
                where not (ot=0 and used=0)
                order by department, staffcode" />
        <asp:GridView ID="gv_remain" runat="server" DataSourceID="sds" AutoGenerateColumns="true" CellPadding="3" EmptyDataText="没有数据" />
    </form>
</body>
</html>
