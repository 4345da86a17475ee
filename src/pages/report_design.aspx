<%@ Page Title="تصميمات المنتجات وأوامر الإنتاج" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_report_design" %>
<%@ Register Src="~/userControls/design_list.ascx" TagPrefix="uc" TagName="design_list" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>تصميمات المنتجات وأوامر الإنتاج</h2>
    <uc:design_list ID="design_list1" runat="server" />
</asp:Content>
