<%@ Page Title="Schedule Input" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.ScheduleInput" %>
<%@ Register Src="~/UserControls/Develop/ScheduleInput.ascx" TagPrefix="uc" TagName="ScheduleInput" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ScheduleInput ID="ScheduleInput1" runat="server" />
</asp:Content>
