<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.appform_nextsteps" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script>
        function nextStep() {
            var hr = document.getElementById('<%= rbl_hr.ClientID %>').checked;
            document.getElementById('<%= ddl_audit.ClientID %>').disabled = hr;
            document.getElementById('<%= ddl_hr.ClientID %>').disabled = !hr;
        }
    </script>
    <h3><asp:Literal ID="lt_nexttip" runat="server" Text="请选择下一步审批人，或者转交人事归档" /></h3>
    <p>申请编号：<%= HttpUtility.HtmlEncode(appids) %></p>
    <p>
        <asp:RadioButton ID="rbl_audit" runat="server" GroupName="nextstep" Text="提交审批" onclick="nextStep()" />
        <asp:DropDownList ID="ddl_audit" runat="server" />
        <asp:Label ID="lt_tip1" runat="server" Text="如需继续审批，请选择审批人" />
    </p>
    <p>
        <asp:RadioButton ID="rbl_hr" runat="server" GroupName="nextstep" Text="转交人事归档" onclick="nextStep()" />
        <asp:DropDownList ID="ddl_hr" runat="server" />
        <asp:Label ID="lt_tip2" runat="server" Text="审批完成时，请转交人事归档" />
        <asp:Label ID="lbl_hr_auto" runat="server" Text="自动审批通过" ForeColor="Green" />
    </p>
    <p>留言：<asp:TextBox ID="txt_msg" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
    <p><asp:Button ID="btn_submit" runat="server" Text="提交" OnClick="btn_submit_Click" /></p>
</asp:Content>
