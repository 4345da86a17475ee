<%@ Page Title="الصرف والتوريد المخزني" Language="C#" MasterPageFile="~/MainMaster.Master" AutoEventWireup="true" Inherits="pages_report_adj2" %>
<%@ Register Src="~/userControls/adj2_list.ascx" TagPrefix="uc" TagName="adj2_list" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h2>الصرف والتوريد المخزني</h2>
    <uc:adj2_list ID="adj2_list1" runat="server" />
</asp:Content>
