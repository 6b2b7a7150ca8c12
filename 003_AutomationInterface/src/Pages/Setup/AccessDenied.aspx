<%@ Page Title="Access Denied" Language="C#" MasterPageFile="~/Setup.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Setup.AccessDenied" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Access Denied</h2>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
</asp:Content>
