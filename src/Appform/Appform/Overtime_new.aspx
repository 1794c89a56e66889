<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Overtime_new" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lbl_bannertitle" runat="server" Text="加班申请" /></h3>
    <asp:PlaceHolder ID="pnl_batch_cn" runat="server"><p><a href="Batchovertime_new.aspx">批量加班（Excel导入）</a></p></asp:PlaceHolder>
    <asp:PlaceHolder ID="pnl_batch_en" runat="server"><p><a href="Batchovertime_new.aspx">Batch overtime (Excel)</a></p></asp:PlaceHolder>
    <table>
        <tr><th colspan="2" align="left"><asp:Literal ID="lt_userinfo" runat="server" Text="1.加班人信息" /></th></tr>
        <tr><td>Dept / 部门</td><td><asp:TextBox ID="txt_dept" runat="server" /></td></tr>
        <tr><td>Login / 登录名</td><td><asp:TextBox ID="txt_loginname" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txt_loginname" ErrorMessage="*" Display="Dynamic" /></td></tr>
        <tr><td>Name / 姓名</td><td><asp:TextBox ID="txt_displayname" runat="server" />
            <asp:RequiredFieldValidator ID="cnnameRequiredFieldValidator" runat="server" ControlToValidate="txt_displayname" ErrorMessage="*" Display="Dynamic" /></td></tr>
        <tr><td>Email / 邮箱</td><td><asp:TextBox ID="txt_email" runat="server" /></td></tr>
        <tr><td>Staff code / 工号</td><td><asp:TextBox ID="txt_staffcode" runat="server" />
            <asp:RequiredFieldValidator ID="rfv_staffcode" runat="server" ControlToValidate="txt_staffcode" ErrorMessage="必须填写工号" Display="Dynamic" /></td></tr>
        <tr><th colspan="2" align="left"><asp:Literal ID="lt_overtimeInfo" runat="server" Text="2.加班信息" /></th></tr>
        <tr><td><asp:Literal ID="lt_from" runat="server" Text="开始" /></td><td><asp:TextBox ID="txt_startdate" runat="server" onchange="calc()" /> <asp:DropDownList ID="ddl_starttime" runat="server" onchange="calc()" /> (yyyy-MM-dd)</td></tr>
        <tr><td><asp:Literal ID="lt_to" runat="server" Text="结束" /></td><td><asp:TextBox ID="txt_enddate" runat="server" onchange="calc()" /> <asp:DropDownList ID="ddl_endtime" runat="server" onchange="calc()" /></td></tr>
        <tr><td><asp:Literal ID="lt_total" runat="server" Text="共计" /></td><td><asp:TextBox ID="txt_hours" runat="server" /> <asp:Literal ID="lt_unit" runat="server" Text="小时" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_hours" ErrorMessage="必须填写加班小时数" Display="Dynamic" /></td></tr>
        <tr><td><asp:Literal ID="lt_type" runat="server" Text="加班类别" /></td><td><asp:RadioButtonList ID="rbl_type" runat="server" RepeatDirection="Horizontal" />
            <asp:RequiredFieldValidator ID="rf_type" runat="server" ControlToValidate="rbl_type" ErrorMessage="必须选择加班类别" Display="Dynamic" /></td></tr>
        <tr><td><asp:Literal ID="lt_pay" runat="server" Text="结算方式" /></td><td><asp:RadioButtonList ID="rbl_pay" runat="server" RepeatDirection="Horizontal" />
            <asp:RequiredFieldValidator ID="rf_pay" runat="server" ControlToValidate="rbl_pay" ErrorMessage="必须选择结算方式" Display="Dynamic" />
            <span id="remain_dayoff"></span></td></tr>
        <tr><td><asp:Literal ID="lt_reason" runat="server" Text="原因" /></td><td><asp:TextBox ID="txt_reason" runat="server" TextMode="MultiLine" Rows="4" Columns="50" /></td></tr>
    </table>
    <asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" />
    <script>
        function val(id) { return document.getElementById(id).value; }
        function get(url, done) {
            var x = new XMLHttpRequest();
            x.onreadystatechange = function () { if (x.readyState == 4 && x.status == 200) done(x.responseText); };
            x.open('GET', url, true);
            x.send();
        }
        function parse(d, t) {
            var p = (d + ' ' + t).split(/[-: \/]/);
            return new Date(p[0], p[1] - 1, p[2], p[3], p[4]);
        }
        function calc() {
            var d1 = parse(val('<%= txt_startdate.ClientID %>'), val('<%= ddl_starttime.ClientID %>'));
            var d2 = parse(val('<%= txt_enddate.ClientID %>'), val('<%= ddl_endtime.ClientID %>'));
            var h = (d2 - d1) / 3600000;
            if (!isNaN(h) && h > 0) document.getElementById('<%= txt_hours.ClientID %>').value = h;
            get('CalOvertimeType.ashx?dt1=' + encodeURIComponent(val('<%= txt_startdate.ClientID %>')) + '&staffcode=' + encodeURIComponent(val('<%= txt_staffcode.ClientID %>')), function (t) {
                var inputs = document.getElementById('<%= rbl_type.ClientID %>').getElementsByTagName('input');
                var i = parseInt(t, 10);
                if (i >= 0 && i < inputs.length) inputs[i].checked = true;
            });
        }
        get('UserHandler.ashx?cmd=GetWorkingDayOff&StaffCode=' + encodeURIComponent(val('<%= txt_staffcode.ClientID %>')),
            function (t) { document.getElementById('remain_dayoff').innerHTML = '（剩余调休 / Days off left: ' + t + '）'; });
        if (val('<%= txt_hours.ClientID %>') == '') calc();
    </script>
</asp:Content>
