<%@ Page Title="Add Administrator" Language="C#" MasterPageFile="~/Setup.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Setup.AddAdmin" %>
<%@ Register Src="~/UserControls/Setup/AddAdmin.ascx" TagPrefix="uc" TagName="AddAdmin" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:AddAdmin ID="AddAdmin1" runat="server" />
</asp:Content>
