<%@ Page Language="C#" AutoEventWireup="true" Inherits="Dotnet.Admin.Users_Xfpinyin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>拼音首字母</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>重新计算所有用户显示名的拼音首字母</h3>
        <asp:Button ID="btn_fix_pin" runat="server" Text="重新计算" OnClick="btn_fix_pin_Click" />
    </form>
</body>
</html>
