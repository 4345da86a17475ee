<%@ Page Title="تصميم منتج" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_add_design" %>
<%@ Register Src="~/userControls/design_edit.ascx" TagPrefix="uc" TagName="design_edit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <uc:design_edit ID="design_edit1" runat="server" />
</asp:Content>
