<%@ Page Title="Schedule Users" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.New.ScheduleUsers" %>
<%@ Register Src="~/UserControls/New/ScheduleUsers.ascx" TagPrefix="uc" TagName="ScheduleUsers" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ScheduleUsers ID="ScheduleUsers1" runat="server" />
</asp:Content>
