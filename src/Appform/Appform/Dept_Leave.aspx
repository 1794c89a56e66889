<%@ Page Language="C#" MasterPageFile="Appform.master" AutoEventWireup="true" Inherits="Appform.Appform.Dept_Leave" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <style>
        .cal td, .cal th { border: 1px solid #999; padding: 2px; text-align: center; }
        .cal .weekday { background: #eee; }
        .cal .cellred { background: red; }
        .cal .cellblue { background: blue; }
        .btn-success { font-weight: bold; }
    </style>
</asp:Content>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>
        年份：<asp:DropDownList ID="ddl_year" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_year_SelectedIndexChanged" />
        部门：<asp:DropDownList ID="ddl_dept" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_dept_SelectedIndexChanged" />
        <asp:RadioButtonList ID="rbl_types" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="cbl_types_SelectedIndexChanged">
            <asp:ListItem Value="leave" Text="请假" Selected="True" />
            <asp:ListItem Value="overtime" Text="加班" />
        </asp:RadioButtonList>
        <asp:CheckBox ID="cb_showonlyapp" runat="server" Text="只显示有申请的人" AutoPostBack="true" OnCheckedChanged="cb_showall_CheckedChanged" />
    </p>
    <p>
        <asp:PlaceHolder ID="ph_month" runat="server">
            <asp:LinkButton ID="lb_m1" runat="server" CommandArgument="1" Text="1月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m2" runat="server" CommandArgument="2" Text="2月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m3" runat="server" CommandArgument="3" Text="3月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m4" runat="server" CommandArgument="4" Text="4月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m5" runat="server" CommandArgument="5" Text="5月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m6" runat="server" CommandArgument="6" Text="6月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m7" runat="server" CommandArgument="7" Text="7月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m8" runat="server" CommandArgument="8" Text="8月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m9" runat="server" CommandArgument="9" Text="9月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m10" runat="server" CommandArgument="10" Text="10月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m11" runat="server" CommandArgument="11" Text="11月" OnClick="lbm_click" />
            <asp:LinkButton ID="lb_m12" runat="server" CommandArgument="12" Text="12月" OnClick="lbm_click" />
        </asp:PlaceHolder>
    </p>
    <div class="cal"><table id="tbl_cal" runat="server" cellspacing="0"></table></div>
</asp:Content>
