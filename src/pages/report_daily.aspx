<%@ Page Title="تقرير القيود اليومية" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_report_daily" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>تقرير القيود اليومية</h2>
</asp:Content>
