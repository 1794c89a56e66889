<%@ Page Language="C#" MasterPageFile="~/Dotnet/Admin/Admin.Master" AutoEventWireup="true" Inherits="helpdesk.admin.Qywx_Setting" Title="企业微信通知" ValidateRequest="false" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p><asp:CheckBox ID="cb_wx_notice" runat="server" Text="发送企业微信通知" AutoPostBack="true" OnCheckedChanged="cb_wx_notice_CheckedChanged" /></p>
    <p>配置 (app_data/qywx_config.xml)：<br /><asp:TextBox ID="txt_wx_config" runat="server" TextMode="MultiLine" Rows="12" Columns="80" /></p>
    <p><asp:Button ID="btn_save" runat="server" Text="保存配置" OnClick="btn_save_Click" /></p>
    <p>测试接收人（企业微信账号）：<asp:TextBox ID="txt_toUser" runat="server" /> <asp:Button ID="btn_test" runat="server" Text="发送测试通知" OnClick="btn_test_Click" /></p>
</asp:Content>
