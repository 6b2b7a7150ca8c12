<%@ Page Title="Tasks" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.Tasks" %>
<%@ Register Src="~/UserControls/Develop/Tasks.ascx" TagPrefix="uc" TagName="Tasks" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
    <uc:Tasks ID="Tasks1" runat="server" />
</asp:Content>
