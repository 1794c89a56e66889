<%@ Page Language="C#" MasterPageFile="AdmMaster.master" AutoEventWireup="true" Inherits="Appform.Admin.WorkCalendar_List" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>工作日历</h3>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" DataKeyNames="id" AutoGenerateColumns="false" CssClass="list" EmptyDataText="没有工作日历">
        <Columns>
            <asp:TemplateField HeaderText="默认">
                <ItemTemplate><input type="radio" name="hf_ids" value="<%# Eval("id") %>" <%# Eval("isdefault").ToString() == "1" ? "checked=\"checked\"" : "" %> /></ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="id" HeaderText="ID" />
            <asp:BoundField DataField="calname" HeaderText="名称" />
            <asp:BoundField DataField="dtfrom1" HeaderText="上午上班" />
            <asp:BoundField DataField="dtto1" HeaderText="上午下班" />
            <asp:BoundField DataField="dtfrom2" HeaderText="下午上班" />
            <asp:BoundField DataField="dtto2" HeaderText="下午下班" />
            <asp:TemplateField>
                <ItemTemplate><a href="workcalendar_edit2.aspx?id=<%# Eval("id") %>">编辑</a>
                    <a href="CalDay.aspx?calid=<%# Eval("id") %>&amp;year=<%= DateTime.Today.Year %>" target="_blank">今年的调整</a></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <p><asp:LinkButton ID="lb_setdefault" runat="server" Text="设为默认日历" OnClick="lb_setdefault_click" /></p>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:connectionString %>"
        SelectCommand="select id, calname, dtfrom1, dtto1, dtfrom2, dtto2, isdefault from appform_workcalendar order by id" />
</asp:Content>
