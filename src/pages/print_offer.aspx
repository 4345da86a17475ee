<%@ Page Title="طباعة عرض سعر" Language="C#" MasterPageFile="~/LightMaster2.Master" AutoEventWireup="true" Inherits="pages_print_offer" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>طباعة عرض سعر</h2>
</asp:Content>
