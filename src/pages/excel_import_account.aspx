<%@ Page Title="استيراد الحسابات من Excel" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_excel_import_account" %>
<%@ Register Src="~/userControls/import_account.ascx" TagPrefix="uc" TagName="import_account" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>استيراد الحسابات من Excel</h2>
    <uc:import_account ID="import_account1" runat="server" />
</asp:Content>
