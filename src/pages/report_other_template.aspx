<%@ Page Title="تقرير مخصص" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_report_other_template" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>تقرير مخصص</h2>
</asp:Content>
