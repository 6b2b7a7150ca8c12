<%@ Page Title="Design" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Admin.Design" %>
<%@ Register Src="~/UserControls/Admin/Design.ascx" TagPrefix="uc" TagName="Design" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Design ID="Design1" runat="server" />
</asp:Content>
