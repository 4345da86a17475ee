<%@ Control Language="C#" AutoEventWireup="true" Inherits="userControls_add_cash_account" %>
