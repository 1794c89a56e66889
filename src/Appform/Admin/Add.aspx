<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.Annual_Add" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script>
        // Each row "username;staffcode;annual days;sick days;year" goes into hf_data, rows ended by '!'; an empty
        // days field takes the default days.
        function addRow() {
            var tr = document.getElementById('tbl_rows').insertRow(-1);
            tr.innerHTML = '<td><input name="r_user" /></td><td><input name="r_code" /></td><td><input name="r_annual" size="5" /></td><td><input name="r_sick" size="5" /></td>';
        }
        function buildData() {
            var users = document.getElementsByName('r_user'), codes = document.getElementsByName('r_code'),
                annual = document.getElementsByName('r_annual'), sick = document.getElementsByName('r_sick'), data = '';
            var year = document.getElementById('<%= txtyear.ClientID %>').value;
            var da = document.getElementById('<%= defaultAnnualDay.ClientID %>').value, ds = document.getElementById('<%= defaultSickDay.ClientID %>').value;
            for (var i = 0; i < users.length; i++) {
                if (users[i].value == '' || codes[i].value == '') { continue; }
                data += users[i].value + ';' + codes[i].value + ';' + (annual[i].value || da) + ';' + (sick[i].value || ds) + ';' + year + '!';
            }
            document.getElementById('hf_data').value = data;
            if (data == '') { alert('请填写用户名和工号'); return false; }
            return true;
        }
    </script>
    <h3>设置年假和病假天数</h3>
    <p>年份：<asp:TextBox ID="txtyear" runat="server" Columns="6" />
        默认年假天数：<asp:TextBox ID="defaultAnnualDay" runat="server" Columns="5" Text="5" />
        默认病假天数：<asp:TextBox ID="defaultSickDay" runat="server" Columns="5" Text="5" /></p>
    <table id="tbl_rows" class="list">
        <tr><th>用户名</th><th>工号</th><th>年假（天）</th><th>病假（天）</th></tr>
    </table>
    <script>for (var i = 0; i < 5; i++) { addRow(); }</script>
    <p><input type="button" value="添加一行" onclick="addRow()" />
        <input type="hidden" id="hf_data" name="hf_data" />
        <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" OnClientClick="return buildData();" /></p>
</asp:Content>
