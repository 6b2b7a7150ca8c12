<%@ Page Title="Linked Schedules" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.New.ScheduleLinkedSchedules" %>
<%@ Register Src="~/UserControls/New/ScheduleLinkedSchedules.ascx" TagPrefix="uc" TagName="ScheduleLinkedSchedules" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ScheduleLinkedSchedules ID="ScheduleLinkedSchedules1" runat="server" />
</asp:Content>
