<%@ Page Title="الشركات والفروع" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" %>
<%@ Register Src="~/userControls/comp_branch.ascx" TagPrefix="uc" TagName="comp_branch" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>الشركات والفروع</h2>
    <uc:comp_branch ID="comp_branch1" runat="server" />
</asp:Content>
