<%@ Page Language="C#" MasterPageFile="AdmMaster.master" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3>控制中心</h3>
    <p>请从上面的菜单选择要管理的项目。</p>
</asp:Content>
