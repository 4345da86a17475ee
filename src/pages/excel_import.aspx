<%@ Page Title="استيراد من Excel" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_excel_import" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>استيراد من Excel</h2>
</asp:Content>
