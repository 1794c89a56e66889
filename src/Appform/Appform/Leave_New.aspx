<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Leave_New" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3><asp:Label ID="lbl_bannertitle" runat="server" Text="请假申请" /></h3>
    <asp:PlaceHolder ID="pnl_batch_cn" runat="server">
        <p><a href="leave_newbatch.aspx">批量请假（Excel导入）</a></p>
    </asp:PlaceHolder>
    <table>
        <tr><th colspan="2" align="left">1.请假人信息</th></tr>
        <tr><td>部门</td><td><asp:TextBox ID="txt_dept" runat="server" /></td></tr>
        <tr><td>登录名</td><td><asp:TextBox ID="txt_loginname" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txt_loginname" ErrorMessage="请填写登录名" Display="Dynamic" /></td></tr>
        <tr><td>姓名</td><td><asp:TextBox ID="txt_displayname" runat="server" />
            <asp:RequiredFieldValidator ID="cnnameRequiredFieldValidator" runat="server" ControlToValidate="txt_displayname" ErrorMessage="请填写姓名" Display="Dynamic" /></td></tr>
        <tr><td>邮箱</td><td><asp:TextBox ID="txt_email" runat="server" /></td></tr>
        <tr><td>工号</td><td><asp:TextBox ID="txt_staffcode" runat="server" />
            <asp:RequiredFieldValidator ID="rfv_staffcode" runat="server" ControlToValidate="txt_staffcode" ErrorMessage="请填写工号" Display="Dynamic" />
            剩余年假：<span id="remain_annual"></span> 天，剩余调休：<span id="remain_dayoff"></span> 天</td></tr>
        <tr><th colspan="2" align="left">2.请假信息</th></tr>
        <tr><td>开始</td><td><asp:TextBox ID="txt_startdate" runat="server" onchange="calc()" /> <asp:DropDownList ID="ddl_starttime" runat="server" onchange="calc()" /> (yyyy-MM-dd)</td></tr>
        <tr><td>结束</td><td><asp:TextBox ID="txt_enddate" runat="server" onchange="calc()" /> <asp:DropDownList ID="ddl_endtime" runat="server" onchange="calc()" /></td></tr>
        <tr><td>共计</td><td><asp:TextBox ID="txt_hours" runat="server" /> 小时
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_hours" ErrorMessage="请填写请假小时数" Display="Dynamic" /></td></tr>
        <tr><td>类别</td><td><asp:RadioButtonList ID="rbl_leavetypes" runat="server" RepeatDirection="Horizontal" RepeatColumns="6" onclick="showtip()" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="rbl_leavetypes" ErrorMessage="请选择请假类别" Display="Dynamic" />
            <div id="leavetip"></div></td></tr>
        <tr><td><asp:Literal ID="lt_attach" runat="server" Text="附件" /></td><td>
            <input type="hidden" name="hfatta_t123" id="hfatta_t123" value="" />
            <div id="attlist_t123"></div>
            <asp:Literal ID="lt_upload" runat="server" Text="上传附件：" />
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
        function get(url, done) {
            var x = new XMLHttpRequest();
            x.onreadystatechange = function () { if (x.readyState == 4 && x.status == 200) done(x.responseText); };
            x.open('GET', url, true);
            x.send();
        }
        function val(id) { return document.getElementById(id).value; }
        function calc() {
            var dt1 = val('<%= txt_startdate.ClientID %>') + ' ' + val('<%= ddl_starttime.ClientID %>');
            var dt2 = val('<%= txt_enddate.ClientID %>') + ' ' + val('<%= ddl_endtime.ClientID %>');
            get('CalLeaveTime.ashx?cmd=CalLeaveTimeSpan&dt1=' + encodeURIComponent(dt1) + '&dt2=' + encodeURIComponent(dt2)
                + '&staffcode=' + encodeURIComponent(val('<%= txt_staffcode.ClientID %>')), function (m) {
                var h = parseFloat(m) / 60;
                if (!isNaN(h)) document.getElementById('<%= txt_hours.ClientID %>').value = Math.round(h * 100) / 100;
            });
            remain();
        }
        function remain() {
            var q = '&LoginName=' + encodeURIComponent(val('<%= txt_loginname.ClientID %>')) + '&StaffCode=' + encodeURIComponent(val('<%= txt_staffcode.ClientID %>'));
            get('UserHandler.ashx?cmd=GetRemainAnnualLeave&fromdate=' + encodeURIComponent(val('<%= txt_startdate.ClientID %>')) + q,
                function (t) { document.getElementById('remain_annual').innerHTML = t; });
            get('UserHandler.ashx?cmd=GetWorkingDayOff' + q, function (t) { document.getElementById('remain_dayoff').innerHTML = t; });
        }
        function showtip() {
            var inputs = document.getElementById('<%= rbl_leavetypes.ClientID %>').getElementsByTagName('input');
            for (var i = 0; i < inputs.length; i++) {
                if (inputs[i].checked && typeof tips != 'undefined') {
                    document.getElementById('leavetip').innerHTML = tips[i] + (attachs[i] == '1' ? ' （需上传附件）' : '');
                }
            }
        }
        if (val('<%= txt_hours.ClientID %>') == '') calc(); else remain();
    </script>
</asp:Content>
