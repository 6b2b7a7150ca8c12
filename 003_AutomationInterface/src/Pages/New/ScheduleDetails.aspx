<%@ Page Title="Schedule Details" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.New.ScheduleDetails" %>
<%@ Register Src="~/UserControls/New/ScheduleDetails.ascx" TagPrefix="uc" TagName="ScheduleDetails" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ScheduleDetails ID="ScheduleDetails1" runat="server" />
</asp:Content>
