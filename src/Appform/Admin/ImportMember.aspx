<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.ImportMember" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>导入员工</h3>
    <p>Excel 文件（.xls 或 .xlsx）的工作表“员工模板”，第一行为列名：部门、组别、产品、工序、姓名、员工号、性别、国籍、省、市、区、居住地址、联系电话、班车、站台、档案号、入职日期、转正日期、职位、备注。
        已有的员工号会被更新。</p>
    <p><asp:FileUpload ID="fudExcel" runat="server" />
        <asp:CheckBox ID="cb_deletemember" runat="server" Text="先删除全部员工" />
        <asp:Button ID="Button1" runat="server" Text="导入" OnClick="btnUpload_Click" /></p>
</asp:Content>
