<%@ Page Title="تسوية مخزنية" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_add_adj" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>تسوية مخزنية</h2>
</asp:Content>
