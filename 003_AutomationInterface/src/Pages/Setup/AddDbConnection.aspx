<%@ Page Title="Database Connection" Language="C#" MasterPageFile="~/Setup.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Setup.AddDbConnection" %>
<%@ Register Src="~/UserControls/Setup/AddDbConnection.ascx" TagPrefix="uc" TagName="AddDbConnection" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:AddDbConnection ID="AddDbConnection1" runat="server" />
</asp:Content>
