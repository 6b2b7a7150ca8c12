<%@ Page Title="Service" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Admin.ConfigService" %>
<%@ Register Src="~/UserControls/Admin/ConfigService.ascx" TagPrefix="uc" TagName="ConfigService" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ConfigService ID="ConfigService1" runat="server" />
</asp:Content>
