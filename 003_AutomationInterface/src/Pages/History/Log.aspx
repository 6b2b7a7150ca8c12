<%@ Page Title="History" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.History.Log" %>
<%@ Register Src="~/UserControls/History/Log.ascx" TagPrefix="uc" TagName="Log" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
    <uc:Log ID="Log1" runat="server" />
</asp:Content>
