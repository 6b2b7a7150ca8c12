<%@ Page Title="New Task" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.New.SubmitTask" %>
<%@ Register Src="~/UserControls/New/SubmitTask.ascx" TagPrefix="uc" TagName="SubmitTask" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerProxy1" runat="server" />
    <uc:SubmitTask ID="SubmitTask1" runat="server" />
</asp:Content>
