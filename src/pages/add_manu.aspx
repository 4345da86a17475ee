<%@ Page Title="أمر إنتاج" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_add_manu" %>
<%@ Register Src="~/userControls/manu_edit.ascx" TagPrefix="uc" TagName="manu_edit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <uc:manu_edit ID="manu_edit1" runat="server" />
</asp:Content>
