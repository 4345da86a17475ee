<%@ Page Title="أسعار الأصناف" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_item_price" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>أسعار الأصناف</h2>
</asp:Content>
