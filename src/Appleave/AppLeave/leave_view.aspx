<%@ Page Language="C#" MasterPageFile="~/Appform/Appform/Appform.master" AutoEventWireup="true" Inherits="Appleave.AppLeave.AppLeaveView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hf_hrname" runat="server" />
    <h3>请假单 <asp:Label ID="lbl_id" runat="server" /> <asp:Label ID="lblactivename" runat="server" /></h3>
    <table border="1" cellpadding="4" style="border-collapse:collapse">
        <tr><td>部门</td><td><asp:TextBox ID="txt_deptname" runat="server" ReadOnly="true" /></td>
            <td>登录名</td><td><asp:TextBox ID="txt_loginname" runat="server" ReadOnly="true" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="txt_loginname" ErrorMessage="*" Display="Dynamic" /></td></tr>
        <tr><td>姓名</td><td><asp:TextBox ID="txt_displayname" runat="server" ReadOnly="true" />
            <asp:RequiredFieldValidator ID="cnnameRequiredFieldValidator" runat="server" ControlToValidate="txt_displayname" ErrorMessage="*" Display="Dynamic" /></td>
            <td>邮箱</td><td><asp:TextBox ID="txt_email" runat="server" ReadOnly="true" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txt_email" ErrorMessage="*" Display="Dynamic" /></td></tr>
        <tr><td>工号</td><td><asp:TextBox ID="txt_staffcode" runat="server" ReadOnly="true" />
            <asp:RequiredFieldValidator ID="telRequiredFieldValidator1" runat="server" ControlToValidate="txt_staffcode" ErrorMessage="*" Display="Dynamic" /></td>
            <td>申请人</td><td><asp:TextBox ID="txt_appusername" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>开始</td><td><asp:Label ID="lbl_fromdate" runat="server" /></td><td>结束</td><td><asp:Label ID="lbl_todate" runat="server" /></td></tr>
        <tr><td>共计(分钟)</td><td><asp:Label ID="lbl_totalhour" runat="server" /></td><td>类别</td><td><asp:Label ID="lbl_apptext" runat="server" /></td></tr>
        <tr><td>原因</td><td colspan="3"><asp:Label ID="lbl_reason" runat="server" /></td></tr>
        <tr><td>其他</td><td colspan="3"><asp:Label ID="lbl_other" runat="server" /></td></tr>
    </table>
    <h4>审批记录</h4>
    <asp:Repeater ID="rpt_log" runat="server">
        <HeaderTemplate><table border="1" cellpadding="4" style="border-collapse:collapse"><tr><th>时间</th><th>操作人</th><th>操作</th><th>内容</th></tr></HeaderTemplate>
        <ItemTemplate><tr><td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td><td><%# HttpUtility.HtmlEncode(Eval("username")) %></td><td><%# HttpUtility.HtmlEncode(Eval("title")) %></td><td><%# HttpUtility.HtmlEncode(Eval("contents")) %></td></tr></ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <h4>送审</h4>
    <p>审批人：<asp:DropDownList ID="ddl_to" runat="server" /></p>
    <p>留言：<br /><asp:TextBox ID="txt_msg" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
    <asp:Button ID="btn_msg" runat="server" Text="提交审批" OnClick="btn_msg_Click" CausesValidation="false" />
</asp:Content>
