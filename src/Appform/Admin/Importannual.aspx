<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.ImportAnnual" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>导入已休假</h3>
    <p>Excel 文件（.xls 或 .xlsx）的工作表“年假模板”，第一行为列名：员工号、姓名、事假、病假、年休假、婚假、工伤假、丧假、生育假、其它。
        每个不为空的假别导入为一条已审批的请假记录。</p>
    <p><asp:FileUpload ID="fudExcel" runat="server" />
        <asp:CheckBox ID="cb_deleteannual" runat="server" Text="先删除全部请假记录" />
        <asp:Button ID="Button1" runat="server" Text="导入" OnClick="btnUpload_Click" /></p>
</asp:Content>
