<%@ Page Title="طباعة حركة نقل" Language="C#" MasterPageFile="~/LightMaster2.Master" AutoEventWireup="true" Inherits="pages_print_move" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>طباعة حركة نقل</h2>
</asp:Content>
