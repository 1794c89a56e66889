<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.Query" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>假期查询</title>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>假期查询</h3>
        <p>登录名：<asp:TextBox ID="txt_username" runat="server" ReadOnly="true" />　工号：<asp:TextBox ID="txt_staffcode" runat="server" ReadOnly="true" /></p>
        <h4>年休假（天）</h4>
        <table border="1" cellpadding="4" style="border-collapse:collapse">
            <tr><th>年份</th><th>共有</th><th>已用</th><th>剩余</th></tr>
            <tr><td><asp:Label ID="lbl_year2" runat="server" /></td><td><asp:Label ID="lbl_total2" runat="server" /></td><td><asp:Label ID="lbl_used2" runat="server" /></td><td><asp:Label ID="lbl_remain2" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lbl_year" runat="server" /></td><td><asp:Label ID="lbl_total" runat="server" /></td><td><asp:Label ID="lbl_used" runat="server" /></td><td><asp:Label ID="lbl_remain" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lbl_year_3" runat="server" /></td><td><asp:Label ID="lbl_total_3" runat="server" /></td><td><asp:Label ID="lbl_used_3" runat="server" /></td><td><asp:Label ID="lbl_remain_3" runat="server" /></td></tr>
        </table>
        <h4>请假和加班合计（天）</h4>
        <table border="1" cellpadding="4" style="border-collapse:collapse">
            <tr><th>年份</th><th>请假</th><th>加班</th></tr>
            <tr><td><asp:Label ID="lbl_year4" runat="server" /></td><td><asp:Label ID="lbl_leave4" runat="server" /></td><td><asp:Label ID="lbl_overtime4" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lbl_year3" runat="server" /></td><td><asp:Label ID="lbl_leave3" runat="server" /></td><td><asp:Label ID="lbl_overtime3" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lbl_year_5" runat="server" /></td><td><asp:Label ID="lbl_leave_5" runat="server" /></td><td><asp:Label ID="lbl_overtime_5" runat="server" /></td></tr>
        </table>
    </form>
</body>
</html>
