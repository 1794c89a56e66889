<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" ValidateRequest="false" Inherits="Appform.Admin.ruleconfig" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>请假规定</h3>
    <asp:Panel ID="pnl" runat="server">
        <p><asp:TextBox ID="txt_rule" runat="server" TextMode="MultiLine" Rows="15" Columns="80" /></p>
        <p><asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" /></p>
    </asp:Panel>
</asp:Content>
