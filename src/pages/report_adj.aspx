<%@ Page Title="التسويات المخزنية" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_report_adj" %>
<%@ Register Src="~/userControls/adj_list.ascx" TagPrefix="uc" TagName="adj_list" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>التسويات المخزنية</h2>
    <uc:adj_list ID="adj_list1" runat="server" />
</asp:Content>
