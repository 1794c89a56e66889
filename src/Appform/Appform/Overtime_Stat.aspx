<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.Overtime_Stat" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>加班统计</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>年度加班统计（小时）</h3>
        <p>
            年份：<asp:DropDownList ID="ddl_year" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_year_SelectedIndexChanged" />
            部门：<asp:DropDownList ID="ddl_dept" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_dept_SelectedIndexChanged" />
        </p>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="true" AllowPaging="true" PageSize="50" CellPadding="3"
            OnPageIndexChanging="GridView1_PageIndexChanging" OnPreRender="GridView1_PreRender" EmptyDataText="没有数据" />
    </form>
</body>
</html>
