<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.HR_Overtime_Excel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>加班考勤表</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>导出加班考勤表（不超过31天、两个月）</h3>
        <p>
            开始日期：<asp:TextBox ID="txt_start" runat="server" Columns="12" />
            结束日期：<asp:TextBox ID="txt_end" runat="server" Columns="12" />
            <asp:CheckBox ID="cb_paytype" runat="server" Text="含调休" />
        </p>
        <p>
            <asp:Button ID="Button1" runat="server" Text="导出" OnClick="Button1_Click" />
            <asp:Button ID="Button2" runat="server" Text="返回" OnClientClick="history.back(); return false;" />
        </p>
    </form>
</body>
</html>
