<%@ Page Language="C#" AutoEventWireup="true" Inherits="Dotnet.Admin.User_MoveDept" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>移动部门</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>把所选用户移到部门</h3>
        <p><asp:DropDownList ID="ddl_dept" runat="server" /> <asp:Button ID="Button1" runat="server" Text="移动" OnClick="update_Click" /></p>
    </form>
</body>
</html>
