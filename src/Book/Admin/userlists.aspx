<%@ Page Language="C#" MasterPageFile="Admin.master" AutoEventWireup="true" Inherits="Book.Admin.Userlists" Title="用户列表" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>用户列表</h3>
    <p>关键字：<asp:TextBox ID="txtsearchname" runat="server" /> <asp:Button ID="Button1" runat="server" Text="搜索" OnClick="Button1_Click" /></p>
    <asp:ListView ID="lv_lists" runat="server" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging1">
        <LayoutTemplate>
            <table border="1" cellpadding="4" style="border-collapse:collapse">
                <tr><th>UID</th><th>登录名</th><th>姓名</th><th>员工号</th><th>部门</th><th>邮件</th></tr>
                <tr id="itemPlaceholder" runat="server" />
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><asp:Label ID="lbl_id" runat="server" Text='<%# Eval("uid") %>' /></td>
                <td><%# HttpUtility.HtmlEncode(Eval("username")) %></td>
                <td><%# HttpUtility.HtmlEncode(Eval("displayname")) %></td>
                <td><asp:TextBox ID="txt_staffcode" runat="server" Text='<%# Eval("staffcode") %>' Columns="10" /></td>
                <td><asp:TextBox ID="txt_dept" runat="server" Text='<%# Eval("department") %>' Columns="12" /></td>
                <td><%# HttpUtility.HtmlEncode(Eval("email")) %></td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate><p>没有用户。</p></EmptyDataTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_lists" PageSize="20">
        <Fields><asp:NumericPagerField ButtonCount="10" /></Fields>
    </asp:DataPager>
    <p>
        <asp:Button ID="btn_updatestaffcode" runat="server" Text="保存员工号" OnClick="btn_updatestaffcode_Click" />
        <asp:Button ID="btn_updatedept" runat="server" Text="保存部门" OnClick="btn_updatedept_Click" />
    </p>
</asp:Content>
