<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Appform_Nextstep" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="_hf_uid" runat="server" />
    <asp:HiddenField ID="_hf_day" runat="server" />
    <asp:HiddenField ID="_hf_rule" runat="server" />
    <asp:HiddenField ID="_hf_description" runat="server" />
    <asp:HiddenField ID="_hf_myrole" runat="server" />
    <asp:HiddenField ID="_hf_myroles" runat="server" />
    <asp:HiddenField ID="_hf_isforce" runat="server" />
    <h3>下一步</h3>
    <p><asp:Literal ID="lt_nexttip" runat="server" Text="请选择下一步操作。" /></p>
    <p>
        <asp:RadioButton ID="rbl_audit" runat="server" GroupName="nextstep" Text="提交审批" onclick="pick()" />
        <asp:DropDownList ID="ddl_audit" runat="server" />
        <asp:Label ID="lt_tip1" runat="server" Text="如需继续审批，请选择审批人" />
    </p>
    <p>
        <asp:RadioButton ID="rbl_hr" runat="server" GroupName="nextstep" Text="转交HR归档" onclick="pick()" />
        <asp:DropDownList ID="ddl_hr" runat="server" />
        <asp:Label ID="lt_tip2" runat="server" Text="如审批完成，请选择HR归档" />
        <asp:Label ID="lbl_hr_auto" runat="server" Text="（自动审批）" />
    </p>
    <p><asp:Literal ID="lt_msg" runat="server" Text="留言" />：<br />
        <asp:TextBox ID="txt_msg" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
    <asp:Button ID="btn_submit" runat="server" Text="提交" OnClick="btn_submit_Click" />
    <script>
        function pick() {
            var audit = document.getElementById('<%= rbl_audit.ClientID %>').checked;
            document.getElementById('<%= ddl_audit.ClientID %>').disabled = !audit;
            document.getElementById('<%= ddl_hr.ClientID %>').disabled = audit;
        }
    </script>
</asp:Content>
