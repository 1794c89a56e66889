<%@ Page Language="C#" MasterPageFile="~/Dotnet/Admin/Admin.Master" AutoEventWireup="true" Inherits="Vote.Admin.Default" Title="系统设置" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table>
        <tr><td>公司名称</td><td><asp:TextBox ID="txt_companyname" runat="server" Columns="40" /></td></tr>
        <tr><td>批量请假</td><td><asp:CheckBox ID="cb_allow_batch_leave" runat="server" Text="允许批量请假" /></td></tr>
        <tr><td>批量加班</td><td><asp:CheckBox ID="cb_allow_batch_overtime" runat="server" Text="允许批量加班" /></td></tr>
    </table>
    <p><asp:Button ID="btn_companyname" runat="server" Text="保存" OnClick="btn_companyname_Click" /></p>
    <p>版本：<asp:Label ID="lt_copyright" runat="server" /><br />路径：<asp:Label ID="lb_path" runat="server" /></p>
</asp:Content>
