<%@ Page Title="E-mail" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Admin.ConfigEmail" %>
<%@ Register Src="~/UserControls/Admin/ConfigEmail.ascx" TagPrefix="uc" TagName="ConfigEmail" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ConfigEmail ID="ConfigEmail1" runat="server" />
</asp:Content>
