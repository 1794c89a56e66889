<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Leave_Detail" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>请假单 <asp:Label ID="lbl_id" runat="server" /></h3>
    <table border="1" cellpadding="4" style="border-collapse:collapse">
        <tr><td>部门</td><td><asp:Label ID="txt_deptname" runat="server" /></td><td>登录名</td><td><asp:Label ID="txt_loginname" runat="server" /></td></tr>
        <tr><td>姓名</td><td><asp:Label ID="txt_displayname" runat="server" /></td><td>邮箱</td><td><asp:Label ID="txt_email" runat="server" /></td></tr>
        <tr><td>工号</td><td><asp:Label ID="txt_staffcode" runat="server" /></td><td>申请人</td><td><asp:Label ID="txt_appusername" runat="server" /></td></tr>
        <tr><td>开始</td><td><asp:Label ID="lbl_fromdate" runat="server" /></td><td>结束</td><td><asp:Label ID="lbl_todate" runat="server" /></td></tr>
        <tr><td>共计(小时)</td><td><asp:Label ID="lbl_totalhour" runat="server" /></td><td>类别</td><td><asp:Label ID="lbl_apptext" runat="server" /></td></tr>
        <tr><td>原因</td><td colspan="3"><asp:Label ID="lbl_reason" runat="server" /></td></tr>
        <tr><td>其他</td><td colspan="3"><asp:Label ID="lbl_other" runat="server" /></td></tr>
        <tr><td>附件</td><td colspan="3"><asp:Label ID="lbl_attach" runat="server" /></td></tr>
    </table>
    <h4>审批记录</h4>
    <asp:Repeater ID="rpt_log" runat="server">
        <HeaderTemplate><table border="1" cellpadding="4" style="border-collapse:collapse"><tr><th>时间</th><th>操作人</th><th>操作</th><th>内容</th></tr></HeaderTemplate>
        <ItemTemplate><tr><td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td><td><%# HttpUtility.HtmlEncode(Eval("username")) %></td><td><%# HttpUtility.HtmlEncode(Eval("title")) %></td><td><%# HttpUtility.HtmlEncode(Eval("contents")) %></td></tr></ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <asp:Panel ID="pnl_audit4" runat="server">
        <h4>转给审批人</h4>
        <p>审批人登录名：<asp:TextBox ID="ddl_to" runat="server" /></p>
        <p>留言：<br /><asp:TextBox ID="txt_msg" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
        <asp:Button ID="btn_msg" runat="server" Text="提交" OnClick="btn_msg_Click" />
    </asp:Panel>
</asp:Content>
