<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>请假加班系统 登录</h3>
        <p>
            用户名：<asp:TextBox ID="txt_username" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txt_username" ErrorMessage="请输入用户名" Display="Dynamic" />
        </p>
        <p>
            密码：<asp:TextBox ID="txt_pwd" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txt_pwd" ErrorMessage="请输入密码" Display="Dynamic" />
        </p>
        <asp:Button ID="Button1" runat="server" Text="登录" OnClick="Button1_Click" />
    </form>
</body>
</html>
