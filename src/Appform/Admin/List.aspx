<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.AnnualLeave_List" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>年假和病假</h3>
    <p>年份：<asp:DropDownList ID="ddl_year" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_year_SelectedIndexChanged" />
        部门：<asp:DropDownList ID="ddl_dept" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_dept_SelectedIndexChanged" />
        姓名：<asp:TextBox ID="txt_name" runat="server" Columns="10" />
        <asp:CheckBox ID="cb_remain" runat="server" Text="只显示有剩余年假的" AutoPostBack="true" OnCheckedChanged="cb_remain_CheckedChanged" />
        <asp:Button ID="search" runat="server" Text="查询" OnClick="search_Click" />
        <asp:Button ID="btn_export" runat="server" Text="导出" OnClick="btn_export_Click" />
        <a href="Add.aspx">设置天数</a></p>
    <asp:ListView ID="ListView1" runat="server" OnItemCommand="ListView1_ItemCommand" OnItemEditing="ListView1_ItemEditing"
        OnItemCanceling="ListView1_ItemCanceling" OnItemUpdating="ListView1_ItemUpdating" OnPagePropertiesChanging="ListView1_PagePropertiesChanging">
        <LayoutTemplate>
            <table class="list">
                <tr><th>工号</th><th>姓名</th><th>部门</th><th>用户名</th><th>年假（天）</th><th>病假（天）</th><th>剩余年假（天）</th><th>年份</th><th></th></tr>
                <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><%# Eval("Staffcode") %></td><td><%# Eval("Displayname") %></td><td><%# Eval("Dept") %></td><td><%# Eval("Username") %></td>
                <td><%# Eval("AnnualDay") %></td><td><%# Eval("SickDay") %></td><td><%# Eval("RemainAnnualDay") %></td><td><%# Eval("Year") %></td>
                <td><asp:LinkButton ID="btn_edit" runat="server" CommandName="Edit" Text="编辑" />
                    <asp:LinkButton ID="btn_del" runat="server" CommandName="del" CommandArgument='<%# Eval("Staffcode") %>' Text="删除" OnClientClick="return confirm('删除这一年的天数？');" /></td>
            </tr>
        </ItemTemplate>
        <EditItemTemplate>
            <tr>
                <td><asp:Label ID="editstaffcodeLabel" runat="server" Text='<%# Eval("Staffcode") %>' /></td><td><%# Eval("Displayname") %></td><td><%# Eval("Dept") %></td>
                <td><asp:Label ID="editusernameLabel" runat="server" Text='<%# Eval("Username") %>' /></td>
                <td><asp:TextBox ID="editannualhoursLabel" runat="server" Columns="5" Text='<%# Eval("AnnualDay") %>' /></td>
                <td><asp:TextBox ID="editsickhoursLabel" runat="server" Columns="5" Text='<%# Eval("SickDay") %>' /></td>
                <td><%# Eval("RemainAnnualDay") %></td>
                <td><asp:Label ID="edityearLabel" runat="server" Text='<%# Eval("Year") %>' /></td>
                <td><asp:LinkButton ID="btn_update" runat="server" CommandName="Update" Text="保存" />
                    <asp:LinkButton ID="btn_cancel" runat="server" CommandName="Cancel" Text="取消" /></td>
            </tr>
        </EditItemTemplate>
        <EmptyDataTemplate><p>没有记录</p></EmptyDataTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager1" runat="server" PagedControlID="ListView1" PageSize="30">
        <Fields><asp:NumericPagerField /></Fields>
    </asp:DataPager>
</asp:Content>
