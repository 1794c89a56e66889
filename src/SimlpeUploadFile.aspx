<%@ Page Language="C#" AutoEventWireup="true" Inherits="SimlpeUploadFile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>上传附件</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <p>文件：<asp:FileUpload ID="f" runat="server" /></p>
        <p>附件名称：<asp:TextBox ID="TextBox1" runat="server" Columns="30" />（可不填）</p>
        <p><asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" /></p>
    </form>
</body>
</html>
