<%@ Page Language="C#" MasterPageFile="~/Appform/Appform/Appform.master" AutoEventWireup="true" Inherits="Appleave.AppLeave.ApplyNew" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lbl_bannertitle" runat="server" Text="请假申请" /></h3>
    <asp:PlaceHolder ID="pnl_batch_cn" runat="server"><p>多人请假请使用批量请假。</p></asp:PlaceHolder>
    <asp:PlaceHolder ID="pnl_batch_en" runat="server"><p>For several people use the batch leave form.</p></asp:PlaceHolder>
    <table>
        <tr><td>部门 Dept</td><td><asp:TextBox ID="txt_dept" runat="server" /></td></tr>
        <tr><td>登录名 Login</td><td><asp:TextBox ID="txt_loginname" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txt_loginname" ErrorMessage="*" Display="Dynamic" /></td></tr>
        <tr><td>姓名 Name</td><td><asp:TextBox ID="txt_displayname" runat="server" />
            <asp:RequiredFieldValidator ID="cnnameRequiredFieldValidator" runat="server" ControlToValidate="txt_displayname" ErrorMessage="*" Display="Dynamic" /></td></tr>
        <tr><td>邮箱 Email</td><td><asp:TextBox ID="txt_email" runat="server" /></td></tr>
        <tr><td>工号 Staff code</td><td><asp:TextBox ID="txt_staffcode" runat="server" />
            <asp:RequiredFieldValidator ID="rfv_staffcode" runat="server" ControlToValidate="txt_staffcode" ErrorMessage="请填写工号" Display="Dynamic" /></td></tr>
        <tr><td><asp:Literal ID="lt_from" runat="server" Text="开始" /></td><td><asp:TextBox ID="txt_startdate" runat="server" /> <asp:DropDownList ID="ddl_starttime" runat="server" /> (yyyy-MM-dd)</td></tr>
        <tr><td><asp:Literal ID="lt_to" runat="server" Text="结束" /></td><td><asp:TextBox ID="txt_enddate" runat="server" /> <asp:DropDownList ID="ddl_endtime" runat="server" /></td></tr>
        <tr><td><asp:Literal ID="lt_total" runat="server" Text="共计" /></td><td><asp:TextBox ID="txt_hours" runat="server" /> <asp:Literal ID="lt_unit" runat="server" Text="小时" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_hours" ErrorMessage="*" Display="Dynamic" /></td></tr>
        <tr><td>类别 Type</td><td><asp:RadioButtonList ID="rbl_leavetypes" runat="server" RepeatDirection="Horizontal" RepeatColumns="6" onclick="showtip()" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="rbl_leavetypes" ErrorMessage="请选择请假类别" Display="Dynamic" />
            <div id="leavetip"></div></td></tr>
        <tr><td><asp:Literal ID="lt_attach" runat="server" Text="附件" /></td><td>
            <input type="hidden" name="hfatta_t123" id="hfatta_t123" value="" />
            <div id="attlist_t123"></div>
            <asp:Label ID="lbl_addattach" runat="server" Text="添加附件" /> <asp:Literal ID="lt_upload" runat="server" Text="上传" />
            <iframe src="../../SimlpeUploadFile.aspx?cid=t123" style="width:420px;height:60px;border:0"></iframe></td></tr>
        <tr><td><asp:Literal ID="lt_reason" runat="server" Text="原因" /></td><td><asp:TextBox ID="txt_reason" runat="server" TextMode="MultiLine" Rows="4" Columns="50" /></td></tr>
    </table>
    <asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" />
    <script>
        var layer = { closeAll: function () { } };
        function AddAttach(cid, divid, url, name) {
            var html = ' <a href="' + url + '">' + name.replace(/</g, '&lt;') + '</a>';
            document.getElementById('hfatta_' + cid).value += html;
            var div = document.createElement('div');
            div.id = divid;
            div.innerHTML = html;
            document.getElementById('attlist_' + cid).appendChild(div);
        }
        function showtip() {
            var inputs = document.getElementById('<%= rbl_leavetypes.ClientID %>').getElementsByTagName('input');
            for (var i = 0; i < inputs.length; i++) {
                if (inputs[i].checked && typeof tips != 'undefined') {
                    document.getElementById('leavetip').innerHTML = tips[i] + (attachs[i] == '1' ? ' *' : '');
                }
            }
        }
    </script>
</asp:Content>
