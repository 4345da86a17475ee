<%@ Page Title="صرف وتوريد مخزني" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_add_adj2" %>
<%@ Register Src="~/userControls/adj2_edit.ascx" TagPrefix="uc" TagName="adj2_edit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <uc:adj2_edit ID="adj2_edit1" runat="server" />
</asp:Content>
