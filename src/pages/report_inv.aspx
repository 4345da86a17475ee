<%@ Page Title="الجرد المخزني" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" %>
<%@ Register Src="~/userControls/inv_list.ascx" TagPrefix="uc" TagName="inv_list" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>الجرد المخزني</h2>
    <uc:inv_list ID="inv_list1" runat="server" />
</asp:Content>
