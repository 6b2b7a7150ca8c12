<%@ Page Title="Users" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Admin.Users" %>
<%@ Register Src="~/UserControls/Admin/Users.ascx" TagPrefix="uc" TagName="Users" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Users ID="Users1" runat="server" />
</asp:Content>
