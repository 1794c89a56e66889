<%@ Page Language="C#" AutoEventWireup="true" Inherits="helpdesk.helpdesk.Export_Data" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>导出数据</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hf_sql" runat="server" />
        <p><a href="?types=leave">请假</a> | <a href="?types=overtime">加班</a> | <a href="?types=users">用户</a> | <a href="?types=dept">部门</a></p>
        <h3><asp:Label ID="lbl_title" runat="server" /></h3>
        <asp:Button ID="Button1" runat="server" Text="导出 Excel" OnClick="Button1_Click" />
        <asp:Button ID="Button2" runat="server" Text="返回" OnClientClick="history.back(); return false;" />
    </form>
</body>
</html>
