<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.AlwaysSendTo" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>总是抄送的邮箱</h3>
    <p>多个邮箱用 ; 分开。hr_maillist：请假和加班都抄送；leave_maillist：请假抄送；overtime_maillist：加班抄送。</p>
    <dnt:PItemsControl ID="PItemsControl1" runat="server" />
</asp:Content>
