<%@ Page Title="Error" Language="C#" MasterPageFile="~/Setup.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Error.Message" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Error</h2>
    <asp:Label ID="lblError" runat="server" CssClass="error" />
</asp:Content>
