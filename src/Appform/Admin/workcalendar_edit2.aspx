<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.WorkCalendar_Edit2" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <style>
        #tbl_cal td, #tbl_cal th { border: 1px solid #999; width: 70px; height: 48px; vertical-align: top; cursor: pointer; }
        #tbl_cal th { height: auto; }
        .weekend, .day-weekend { color: #c00; }
        .chn { font-size: 12px; color: #666; } .r { color: #c00; }
        .xj, .sb { float: right; font-size: 12px; color: #fff; padding: 0 2px; }
        .xj { background: #c00; } .sb { background: #06c; }
    </style>
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <script>
        // A click on a day marks it as the choice below says, through ajax_xiujia_op.aspx, and shows the mark.
        function markDay(td) {
            var day = td.getAttribute('data-day'), div = td.firstChild, op = 'xj';
            var ops = document.getElementsByName('op');
            for (var i = 0; i < ops.length; i++) { if (ops[i].checked) { op = ops[i].value; } }
            var url = '../../ajax_xiujia_op.aspx?calid=<%= calid %>&dt=' + encodeURIComponent(day)
                + (op == 'clear' ? '&t=xj&isxiujia=0' : '&t=' + op + '&isxiujia=1');
            var x = new XMLHttpRequest();
            x.open('GET', url, true);
            x.onload = function () {
                if (x.status != 200) { alert('操作失败'); return; }
                var old = div.querySelector('.xj,.sb');
                if (old) { div.removeChild(old); }
                if (op != 'clear') {
                    var m = document.createElement('div');
                    m.className = op == 'xj' ? 'xj' : 'sb';
                    m.innerHTML = op == 'xj' ? '休' : '班';
                    div.insertBefore(m, div.firstChild);
                }
            };
            x.send();
        }
        window.onload = function () {
            var tds = document.querySelectorAll('#tbl_cal td[data-day]');
            for (var i = 0; i < tds.length; i++) { tds[i].onclick = function () { markDay(this); }; }
        };
    </script>
    <h3>编辑工作日历</h3>
    <table>
        <tr><th>名称</th><td><asp:TextBox ID="txt_calname" runat="server" Columns="30" /></td></tr>
        <tr><th>上午</th><td><asp:DropDownList ID="ddl_from1" runat="server" /> 至 <asp:DropDownList ID="ddl_to1" runat="server" /></td></tr>
        <tr><th>下午</th><td><asp:DropDownList ID="ddl_from2" runat="server" /> 至 <asp:DropDownList ID="ddl_to2" runat="server" /></td></tr>
    </table>
    <p><asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /> <a href="workcalendar_list.aspx">返回列表</a></p>
    <hr />
    <p><asp:DropDownList ID="ddl_year" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_year_SelectedIndexChanged" /> 年
        <asp:DropDownList ID="ddl_month" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_month_SelectedIndexChanged" /> 月
        点击日期设为：<label><input type="radio" name="op" value="xj" checked="checked" />休假</label>
        <label><input type="radio" name="op" value="sb" />上班</label>
        <label><input type="radio" name="op" value="clear" />取消调整</label>
        <a href="CalDay.aspx?calid=<%= calid %>&amp;year=<%= ddl_year.SelectedValue %>" target="_blank">本年的调整</a></p>
    <asp:Label ID="lbl_calendar" runat="server" />
</asp:Content>
