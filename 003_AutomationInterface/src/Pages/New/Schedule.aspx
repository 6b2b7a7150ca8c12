<%@ Page Title="Schedule" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.New.Schedule" %>
<%@ Register Src="~/UserControls/New/Schedule.ascx" TagPrefix="uc" TagName="Schedule" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
    <uc:Schedule ID="Schedule1" runat="server" />
</asp:Content>
