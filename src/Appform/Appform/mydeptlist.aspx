<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.MydeptList" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>部门日历</h3>
    <p>
        从：<asp:TextBox ID="txt_day" runat="server" Columns="12" />
        <asp:RadioButtonList ID="rbl_types" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rbl_types_SelectedIndexChanged">
            <asp:ListItem Value="1" Text="请假" />
            <asp:ListItem Value="0" Text="加班" />
            <asp:ListItem Value="2" Text="请假和加班" Selected="True" />
        </asp:RadioButtonList>
        <asp:Button ID="txt_search" runat="server" Text="查询" OnClick="txt_search_Click" />
    </p>
    <p><span style="background:#F520C5">&nbsp;&nbsp;&nbsp;</span> 请假 <span style="background:#3C56F5">&nbsp;&nbsp;&nbsp;</span> 加班</p>
    <daypilot:DayPilotCalendar ID="dpc" runat="server" DataTagFields="types" OnBeforeEventRender="DayPilotCalendar1_BeforeEventRender" />
</asp:Content>
