<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.MyProfile" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>用户详情</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>用户详情</h3>
        <table>
            <tr><td>登录名</td><td><asp:TextBox ID="username" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="username" ErrorMessage="请输入登录名" Display="Dynamic" /></td></tr>
            <tr><td>新密码</td><td><asp:TextBox ID="password" runat="server" TextMode="Password" /> （不修改请留空）</td></tr>
            <tr><td>姓名</td><td><asp:TextBox ID="txt_displayname" runat="server" /></td></tr>
            <tr><td>工号</td><td><asp:TextBox ID="txt_staffcode" runat="server" /></td></tr>
            <tr><td>邮箱</td><td><asp:TextBox ID="email" runat="server" />
                <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="email" ValidationExpression="[^@\s]+@[^@\s]+" ErrorMessage="邮箱格式不正确" Display="Dynamic" /></td></tr>
            <tr><td>部门</td><td><asp:TextBox ID="department" runat="server" /></td></tr>
            <tr><td>职位</td><td><asp:TextBox ID="txt_title" runat="server" /></td></tr>
            <tr><td>性别</td><td><asp:DropDownList ID="ddl_sex" runat="server"><asp:ListItem Value="男">男</asp:ListItem><asp:ListItem Value="女">女</asp:ListItem></asp:DropDownList></td></tr>
            <tr><td>手机</td><td><asp:TextBox ID="mobile" runat="server" /></td></tr>
            <tr><td>电话</td><td><asp:TextBox ID="tel" runat="server" /></td></tr>
            <tr><td>传真</td><td><asp:TextBox ID="fax" runat="server" /></td></tr>
            <tr><td>办公室</td><td><asp:TextBox ID="office" runat="server" /></td></tr>
            <tr><td>头像</td><td><asp:TextBox ID="image_small" runat="server" /> <asp:TextBox ID="image_big" runat="server" Visible="false" /></td></tr>
            <tr><td>简介</td><td><asp:TextBox ID="txt_intro" runat="server" TextMode="MultiLine" Rows="3" Columns="40" /></td></tr>
            <tr><td>身份</td><td>
                <asp:CheckBox ID="cb_isstaff" runat="server" Text="员工" Enabled="false" />
                <asp:CheckBox ID="cb_ismgr" runat="server" Text="经理" Enabled="false" />
                <asp:CheckBox ID="cb_issec" runat="server" Text="秘书" Enabled="false" /></td></tr>
        </table>
        <asp:Button ID="submit" runat="server" Text="保存" OnClick="submit_Click" />
    </form>
</body>
</html>
