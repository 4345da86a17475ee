<%@ Page Title="أمر إنتاج" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_add_manu" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>أمر إنتاج</h2>
</asp:Content>
