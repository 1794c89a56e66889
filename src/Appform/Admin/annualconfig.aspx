<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Admin.importAnnualdays" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>导入年休假天数</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <h3>导入年休假天数</h3>
        <p>Excel 文件（.xls 或 .xlsx）的工作表“员工年休假”，第一行为列名：姓名、员工号、年份、天数。</p>
        <p><asp:FileUpload ID="fudExcel" runat="server" />
            <asp:CheckBox ID="cb_delete" runat="server" Text="先清空手工设置的年假" />
            <asp:Button ID="Button1" runat="server" Text="导入" OnClick="btnUpload_Click" /></p>
    </form>
</body>
</html>
