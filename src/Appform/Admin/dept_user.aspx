<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Admin.Dept_User" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>通讯录</title>
    <style>table.list { border-collapse: collapse; } table.list td, table.list th { border: 1px solid #999; padding: 2px 4px; }</style>
</head>
<body>
    <form id="form1" runat="server">
        <p><asp:RadioButtonList ID="rbl_types" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rbl_types_SelectedIndexChanged">
            <asp:ListItem Value="dept" Text="按部门" />
            <asp:ListItem Value="office" Text="按办公室" />
            <asp:ListItem Value="title" Text="按职位" />
        </asp:RadioButtonList></p>
        <p>
            <asp:Repeater ID="rpt_cat" runat="server">
                <ItemTemplate><asp:LinkButton ID="lb_cat" runat="server" OnClick="btnFilter" CommandArgument='<%# Eval("name") %>' Text='<%# HttpUtility.HtmlEncode(Eval("name").ToString()) %>' /> </ItemTemplate>
            </asp:Repeater>
        </p>
        <table class="list">
            <tr><th>分类</th><th>姓名</th><th>用户名</th><th>工号</th><th>部门</th><th>邮箱</th><th>电话</th></tr>
            <asp:Repeater ID="rpt_lists" runat="server">
                <ItemTemplate>
                    <tr><td><%# HttpUtility.HtmlEncode(Eval("keys").ToString()) %></td><td><%# HttpUtility.HtmlEncode(Eval("displayname").ToString()) %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("username").ToString()) %></td><td><%# HttpUtility.HtmlEncode(Eval("staffcode").ToString()) %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("dept").ToString()) %></td><td><%# HttpUtility.HtmlEncode(Eval("email").ToString()) %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("tel").ToString()) %></td></tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
    </form>
</body>
</html>
