<%@ Page Title="طباعة كشف حساب" Language="C#" MasterPageFile="~/LightMaster2.Master" AutoEventWireup="true" Inherits="pages_print_account" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>طباعة كشف حساب</h2>
</asp:Content>
