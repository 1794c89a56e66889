<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appleave.AppLeave.ImportData" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>导入年假和带薪病假</title>
</head>
<body>
    <form id="Form1" runat="server">
        <h3>导入年假和带薪病假</h3>
        <p>上传 .xlsx 文件，第一行为列名：登录名、员工号、所属年份、年休假天数、带薪病假天数。已有的同一人同一年份的记录会被更新。</p>
        <p><asp:FileUpload ID="fudExcel" runat="server" /> <asp:Button ID="Button1" runat="server" Text="导入" OnClick="btnUpload_Click" /></p>
    </form>
</body>
</html>
