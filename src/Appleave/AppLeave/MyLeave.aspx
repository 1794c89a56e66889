<%@ Page Language="C#" MasterPageFile="~/Appform/Appform/Appform.master" AutoEventWireup="true" Inherits="Appleave.AppLeave.MyLeave" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lbl_bannertitle" runat="server" Text="我的请假" /></h3>
    <asp:CheckBox ID="cb_hidecancel" runat="server" Text="隐藏已取消的请假单" AutoPostBack="true" OnCheckedChanged="cb_hidecancel_CheckedChanged" />
    <asp:ListView ID="lv_lists" runat="server" DataKeyNames="id" OnItemDataBound="lv_lists_ItemDataBound"
        OnItemCommand="lv_lists_ItemCommand" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging">
        <LayoutTemplate>
            <table border="1" cellpadding="4" style="border-collapse:collapse">
                <tr><th>ID</th><th>姓名</th><th>类别</th><th>开始</th><th>结束</th><th>时长</th><th>原因</th><th>状态</th><th>审批</th><th>操作</th></tr>
                <tr id="itemPlaceholder" runat="server" />
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Eval("id") %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("displayname")) %><%# IsBehalfOf(Eval("appusername"), Eval("appstaffcode"), Eval("staffcode")) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("apptext")) %></td>
                <td><%# Eval("fromdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("todate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><asp:Label ID="lbl_totalhour" runat="server" /></td>
                <td><%# HttpUtility.HtmlEncode(Eval("reason")) %></td>
                <td><asp:Label ID="lbl_process" runat="server" /></td>
                <td><asp:Label ID="lbl_auditstatus" runat="server" /></td>
                <td>
                    <asp:Button ID="btn_view" runat="server" Text="查看" />
                    <asp:Button ID="btn_print" runat="server" Text="打印" />
                    <asp:Button ID="btn_del" runat="server" Text="取消" CommandName="del" CommandArgument='<%# Eval("id") %>' />
                </td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate><p>没有请假记录。 No leave form.</p></EmptyDataTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_lists" PageSize="15">
        <Fields><asp:NextPreviousPagerField ShowFirstPageButton="true" ShowLastPageButton="true" FirstPageText="|&lt;" PreviousPageText="&lt;" NextPageText="&gt;" LastPageText="&gt;|" /></Fields>
    </asp:DataPager>
</asp:Content>
