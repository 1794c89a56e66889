<%@ Page Language="C#" AutoEventWireup="true" Inherits="Dotnet.Admin.Users_Dept_Reset" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>重建部门</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>按用户的部门重建部门列表</h3>
        <p>清空部门表，再以所有用户的部门名称重新建立。</p>
        <asp:Button ID="Button2" runat="server" Text="重建部门" OnClick="Button1_Click" OnClientClick="return confirm('重建部门列表？');" />
    </form>
</body>
</html>
