<%@ Page Title="قيد يومية" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_add_daily" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>قيد يومية</h2>
</asp:Content>
