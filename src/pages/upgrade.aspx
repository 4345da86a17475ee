<%@ Page Title="تحديثات البرنامج" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_upgrade" %>
<%@ Register Src="~/userControls/upgrade_uc.ascx" TagPrefix="uc" TagName="upgrade_uc" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>تحديثات البرنامج</h2>
    <uc:upgrade_uc ID="upgrade_uc1" runat="server" />
</asp:Content>
