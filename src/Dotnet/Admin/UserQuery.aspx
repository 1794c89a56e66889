<%@ Page Language="C#" AutoEventWireup="true" Inherits="Dotnet.Admin.UserQuery" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>角色成员</title>
    <script>
        function removeMember(a) {
            if (!confirm('从该角色中移除此用户？')) return false;
            var x = new XMLHttpRequest();
            x.open('GET', a.href, false);
            x.send();
            location.reload();
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr>
                <td valign="top">角色<br /><asp:ListBox ID="lb_lists" runat="server" Rows="15" AutoPostBack="true" /></td>
                <td valign="top">
                    共 <asp:Literal ID="lt_number" runat="server" /> 人
                    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" CellPadding="4">
                        <Columns>
                            <asp:BoundField DataField="uid" HeaderText="UID" />
                            <asp:BoundField DataField="username" HeaderText="登录名" />
                            <asp:BoundField DataField="displayname" HeaderText="姓名" />
                            <asp:BoundField DataField="department" HeaderText="部门" />
                            <asp:BoundField DataField="rolename" HeaderText="角色" />
                            <asp:HyperLinkField Text="角色" DataNavigateUrlFields="uid" DataNavigateUrlFormatString="Users_SetRight.aspx?id={0}" />
                            <asp:TemplateField>
                                <ItemTemplate><a href='UserQuery.aspx?t=del&amp;id=<%# Eval("id") %>' onclick="return removeMember(this);">移除</a></ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                        <EmptyDataTemplate>该角色没有用户。</EmptyDataTemplate>
                    </asp:GridView>
                    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
                        SelectCommand="select r.id, u.uid, u.username, u.displayname, u.department, r.rolename from users_usersinroles r inner join users_users u on u.uid = r.uid where r.rolename = @rolename order by u.username"
                        OnSelected="SqlDataSource1_Selected">
                        <SelectParameters>
                            <asp:ControlParameter Name="rolename" ControlID="lb_lists" PropertyName="SelectedValue" Type="String" ConvertEmptyStringToNull="false" />
                        </SelectParameters>
                    </asp:SqlDataSource>
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
