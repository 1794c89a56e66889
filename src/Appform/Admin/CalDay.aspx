<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Admin.CalDay" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>节假日调整</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="gv_list" runat="server" AutoGenerateColumns="true" CellPadding="3" EmptyDataText="这一年没有调整的日期" />
    </form>
</body>
</html>
