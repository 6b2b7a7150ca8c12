<%@ Page Title="Trigger Details" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.New.TriggerDetails" %>
<%@ Register Src="~/UserControls/New/TriggerDetails.ascx" TagPrefix="uc" TagName="TriggerDetails" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:TriggerDetails ID="TriggerDetails1" runat="server" />
</asp:Content>
