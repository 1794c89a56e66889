<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <eeek:PopupWin ID="popupWin" runat="server" Visible="false" />
    <asp:PlaceHolder ID="pl_cn" runat="server">
        <p>欢迎使用请假加班申请系统。</p>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="pl_en" runat="server">
        <p>Welcome to the leave and overtime forms.</p>
    </asp:PlaceHolder>
    <ul>
        <li><a href="Leave_New.aspx"><asp:Label ID="lbl_leavenew" runat="server" Text="请假申请" /></a></li>
        <li><a href="Leave_My.aspx"><asp:Label ID="lbl_leavelist" runat="server" Text="我的请假" /></a></li>
        <li><a href="Overtime_new.aspx"><asp:Label ID="lbl_overtimenew" runat="server" Text="加班申请" /></a></li>
        <li><a href="MyOvertime.aspx"><asp:Label ID="lbl_overtimelist" runat="server" Text="我的加班" /></a></li>
        <li><a href="query.aspx">假期查询 / Balance</a></li>
    </ul>
</asp:Content>
