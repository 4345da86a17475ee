<%@ Page Title="تقارير أخرى" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_reports_others" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>تقارير أخرى</h2>
</asp:Content>
