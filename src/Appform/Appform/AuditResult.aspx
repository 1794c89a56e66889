<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.AuditResult" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lbl_type" runat="server" /></h3>
    <p><a href="AuditResult.aspx">请假</a> | <a href="AuditResult.aspx?t=o">加班</a> | <a href="AuditingList.aspx">待审批</a></p>
    <asp:ListView ID="lv_lists" runat="server" OnItemDataBound="lv_lists_ItemDataBound" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging">
        <LayoutTemplate>
            <table border="1" cellspacing="0" cellpadding="3">
                <tr>
                    <th><asp:Literal ID="lt_id" runat="server" Text="ID" /></th>
                    <th><asp:Literal ID="lt_status" runat="server" Text="状态" /></th>
                    <th><asp:Literal ID="lt_auditstatus" runat="server" Text="审批状态" /></th>
                    <th><asp:Literal ID="lt_username" runat="server" Text="姓名" /></th>
                    <th><asp:Literal ID="lt_begintime" runat="server" Text="开始" /></th>
                    <th><asp:Literal ID="lt_endtime" runat="server" Text="结束" /></th>
                    <th><asp:Literal ID="lt_totalhours" runat="server" Text="小时" /></th>
                    <th><asp:Literal ID="lt_reason" runat="server" Text="事由" /></th>
                    <th><asp:Literal ID="lt_action" runat="server" Text="操作" /></th>
                </tr>
                <tr id="itemPlaceholder" runat="server" />
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Eval("id") %></td>
                <td><asp:Label ID="lbl_process" runat="server" /></td>
                <td><asp:Label ID="lbl_auditstatus" runat="server" /></td>
                <td><%# HttpUtility.HtmlEncode(Eval("displayname").ToString()) %></td>
                <td><%# Eval("fromdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("todate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("totalhour", "{0:0.##}") %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("reason").ToString()) %></td>
                <td><asp:Button ID="btn_view" runat="server" Text="查看" /> <asp:Button ID="btn_audit" runat="server" Text="审批" /></td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate><p>没有记录。</p></EmptyDataTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager2" runat="server" PagedControlID="lv_lists" PageSize="20">
        <Fields><asp:NumericPagerField /></Fields>
    </asp:DataPager>
</asp:Content>
