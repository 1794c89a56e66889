<%@ Page Language="C#" MasterPageFile="m.master" AutoEventWireup="true" Inherits="Appform.M.Leave_New" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>请假申请 / Leave</h3>
    <p>
        姓名 / Name: <asp:Literal ID="lt_displayname" runat="server" /> (<asp:Literal ID="lt_loginname" runat="server" />)<br />
        工号 / Staff code: <asp:Literal ID="lt_staffcode" runat="server" /><br />
        部门 / Dept: <asp:Literal ID="lt_dept" runat="server" /><br />
        邮箱 / Email: <asp:Literal ID="lt_email" runat="server" />
    </p>
    <p>
        剩余年假 / Annual leave left: <asp:Label ID="lt_remain" runat="server" /> 小时 / hours<br />
        剩余调休 / Days off left: <asp:Label ID="lt_workingdayoff" runat="server" /> 天 / days
    </p>
    <p>类别 / Type<br /><asp:DropDownList ID="ddl_type" runat="server" /></p>
    <p>开始 / From<br /><input type="text" id="dt1" name="dt1" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form["dt1"] ?? initdt1) %>" onchange="calc()" /></p>
    <p>结束 / To<br /><input type="text" id="dt2" name="dt2" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form["dt2"] ?? initdt2) %>" onchange="calc()" /></p>
    <p>共计 / Total<br /><input type="text" id="total" name="total" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form["total"] ?? "") %>" size="6" /> 小时 / hours</p>
    <p>原因 / Reason<br /><asp:TextBox ID="txt_reason" runat="server" TextMode="MultiLine" Rows="3" Columns="30" /></p>
    <p><button type="button" onclick="post()"><asp:Literal ID="lt_submits" runat="server" Text="提交" /></button></p>
    <p>
        附件 / Attachments<br />
        <input type="file" name="attach1" /><br />
        <input type="file" name="attach2" /><br />
        <asp:Button ID="btn_submit" runat="server" Text="带附件提交 / Submit with attachments" OnClick="btn_submit_Click" />
    </p>
    <script>
        function val(id) { return document.getElementById(id).value; }
        function calc() {
            var x = new XMLHttpRequest();
            x.onreadystatechange = function () {
                var h = parseFloat(x.responseText) / 60;
                if (x.readyState == 4 && x.status == 200 && !isNaN(h)) document.getElementById('total').value = Math.round(h * 100) / 100;
            };
            x.open('GET', '../Appform/CalLeaveTime.ashx?cmd=CalLeaveTimeSpan&dt1=' + encodeURIComponent(val('dt1')) + '&dt2=' + encodeURIComponent(val('dt2'))
                + '&staffcode=' + encodeURIComponent('<%= HttpUtility.JavaScriptStringEncode(lt_staffcode.Text) %>'), true);
            x.send();
        }
        function post() {
            var type = document.getElementById('<%= ddl_type.ClientID %>');
            var remain = parseFloat('<%= lt_remain.Text %>');
            if (type.selectedIndex == 0 && parseFloat(val('total')) > remain) {
                alert('年休假不足，您还有' + remain / 8 + '天年休假');
                return;
            }
            var f = {
                dt1: val('dt1'), dt2: val('dt2'), total: val('total'), attach: '',
                appuid: '<%= uid %>',
                appusername: '<%= HttpUtility.JavaScriptStringEncode(lt_loginname.Text) %>',
                appemail: '<%= HttpUtility.JavaScriptStringEncode(lt_email.Text) %>',
                appdisplayname: '<%= HttpUtility.JavaScriptStringEncode(lt_displayname.Text) %>',
                appstaffcode: '<%= HttpUtility.JavaScriptStringEncode(lt_staffcode.Text) %>',
                appdept: '<%= HttpUtility.JavaScriptStringEncode(lt_dept.Text) %>',
                appindex: type.value, apptext: type.value,
                reason: val('<%= txt_reason.ClientID %>')
            };
            var body = [];
            for (var k in f) body.push(k + '=' + encodeURIComponent(f[k]));
            var x = new XMLHttpRequest();
            x.onreadystatechange = function () {
                if (x.readyState != 4) return;
                var id = parseInt(x.responseText, 10);
                if (x.status == 200 && id > 0) location.href = 'appform_nextstep.aspx?id=' + id + '&init=1';
                else alert('提交失败，请检查时间和小时数 / Not submitted: check the times and hours');
            };
            x.open('POST', 'ajax/leave_new_post.ashx', true);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(body.join('&'));
        }
        if (val('total') == '') calc();
    </script>
</asp:Content>
