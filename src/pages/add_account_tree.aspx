<%@ Page Title="دليل الحسابات" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" %>
<%@ Register Src="~/userControls/account_tree.ascx" TagPrefix="uc" TagName="account_tree" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>دليل الحسابات</h2>
    <uc:account_tree ID="account_tree1" runat="server" />
</asp:Content>
