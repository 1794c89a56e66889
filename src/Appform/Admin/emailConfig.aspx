<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.Config_Email_EWS" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>邮件设置（Exchange）</h3>
    <table>
        <tr><th>发送邮件</th><td><asp:CheckBox ID="cb_issendmail" runat="server" Text="审批时发送邮件通知" /></td></tr>
        <tr><th>用户名</th><td><asp:TextBox ID="txt_ews_username" runat="server" Columns="40" /></td></tr>
        <tr><th>密码</th><td><asp:TextBox ID="txt_ews_password" runat="server" Columns="40" /></td></tr>
        <tr><th>域</th><td><asp:TextBox ID="txt_ews_domain" runat="server" Columns="40" /></td></tr>
        <tr><th>发件邮箱</th><td><asp:TextBox ID="txt_ews_mail" runat="server" Columns="40" /></td></tr>
        <tr><th>组织者</th><td><asp:TextBox ID="txt_organizer" runat="server" Columns="40" /></td></tr>
        <tr><th>Exchange Web Services 地址</th><td><asp:TextBox ID="txt_ews_exchangewebservice" runat="server" Columns="60" /></td></tr>
        <tr><th>Exchange 版本</th><td><asp:DropDownList ID="ddl_ews_exchangeversion" runat="server">
            <asp:ListItem Value="Exchange2007_SP1" />
            <asp:ListItem Value="Exchange2010" />
            <asp:ListItem Value="Exchange2010_SP1" />
            <asp:ListItem Value="Exchange2010_SP2" />
            <asp:ListItem Value="Exchange2013" />
            <asp:ListItem Value="Exchange2013_SP1" />
        </asp:DropDownList></td></tr>
    </table>
    <p><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></p>
    <p>测试：发送一封测试邮件到 <asp:TextBox ID="txt_text" runat="server" Columns="30" />
        <asp:Button ID="btn_test" runat="server" Text="保存并发送测试邮件" OnClick="btn_test_Click" /></p>
</asp:Content>
