<%@ Page Language="C#" MasterPageFile="Admin.master" AutoEventWireup="true" Inherits="Book.Admin.Emailconfig" Title="邮件设置" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>邮件设置 (SMTP)</h3>
    <table>
        <tr><td>发送邮件</td><td><asp:CheckBox ID="cb_issendmail" runat="server" Text="启用邮件通知" /></td></tr>
        <tr><td>用户名</td><td><asp:TextBox ID="txt_username" runat="server" /></td></tr>
        <tr><td>密码</td><td><asp:TextBox ID="txt_pwd" runat="server" /></td></tr>
        <tr><td>SMTP 服务器</td><td><asp:TextBox ID="txt_smtp" runat="server" /></td></tr>
        <tr><td>发件地址</td><td><asp:TextBox ID="txt_mail" runat="server" /></td></tr>
        <tr><td>发件人名称</td><td><asp:TextBox ID="txt_friendlyname" runat="server" /></td></tr>
    </table>
    <asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
    <asp:Button ID="Button2" runat="server" Text="发送测试邮件到发件地址" OnClick="Button2_Click" />
</asp:Content>
