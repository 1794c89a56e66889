<%@ Page Language="C#" MasterPageFile="~/Appform/Appform/Appform.master" AutoEventWireup="true" Inherits="Appleave.AppLeave.Auditing" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hf_logid" runat="server" />
    <asp:HiddenField ID="hf_appuid" runat="server" />
    <asp:HiddenField ID="hf_appemail" runat="server" />
    <asp:HiddenField ID="hf_appusername" runat="server" />
    <h3>审批<asp:Label ID="lbl_type" runat="server" /></h3>
    <asp:Panel ID="pnl_leave" runat="server"><p>请假申请</p></asp:Panel>
    <asp:Panel ID="pnl_overtime" runat="server"><p>加班申请</p></asp:Panel>
    <table border="1" cellspacing="0" cellpadding="3">
        <tr><th>部门</th><td><asp:Label ID="lbl_dept" runat="server" /></td></tr>
        <tr><th>姓名</th><td><asp:Label ID="lbl_username" runat="server" /></td></tr>
        <tr><th>Email</th><td><asp:Label ID="lbl_email" runat="server" /></td></tr>
        <tr><th>申请时间</th><td><asp:Label ID="lbl_createdate" runat="server" /></td></tr>
        <tr id="tr_apptext" runat="server"><th>类别</th><td><asp:Label ID="lbl_apptext" runat="server" /></td></tr>
        <tr><th>开始</th><td><asp:Label ID="lbl_fromdate" runat="server" /></td></tr>
        <tr><th>结束</th><td><asp:Label ID="lbl_todate" runat="server" /></td></tr>
        <tr><th>事由</th><td><asp:Label ID="lbl_reason" runat="server" /></td></tr>
        <tr><th>审批人</th><td><asp:TextBox ID="txt_auditname" runat="server" ReadOnly="true" /></td></tr>
        <tr><th>审批意见</th><td><asp:TextBox ID="txt_auidtnote" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></td></tr>
    </table>
    <p>
        <asp:Button ID="pass" runat="server" Text="同意" OnClick="pass_Click" />
        <asp:Button ID="deny" runat="server" Text="拒绝" OnClick="deny_Click" OnClientClick="return confirm('拒绝该申请？');" />
        <asp:Button ID="passandfinish" runat="server" Text="同意并完成" Visible="false" />
    </p>
</asp:Content>
