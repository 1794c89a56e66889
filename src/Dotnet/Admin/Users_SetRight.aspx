<%@ Page Language="C#" AutoEventWireup="true" Inherits="Dotnet.Admin.Users_SetRight" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>设置角色</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>设置角色 <asp:Label ID="lbl_username" runat="server" /></h3>
        <p>左边为可选角色，右边为已有角色。</p>
        <dnt:xMover ID="ctlRoles" runat="server" />
        <p>
            <asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
            <asp:Button ID="reset" runat="server" Text="重置角色" OnClick="reset_Click" Visible="false" />
        </p>
    </form>
</body>
</html>
