<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" ValidateRequest="false" Inherits="Appform.Admin.Audit_Text" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>审批人列表的标题</h3>
    <p>每行一个标题，依次为：本部门主管、人事经理/总经理、其他部门主管、审核人。</p>
    <p>中文：<br /><asp:TextBox ID="txt_cn" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /></p>
    <p>English：<br /><asp:TextBox ID="txt_en" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /></p>
    <p><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></p>
</asp:Content>
