<%@ Page Title="Task Details" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.TaskDetails" %>
<%@ Register Src="~/UserControls/Develop/TaskDetails.ascx" TagPrefix="uc" TagName="TaskDetails" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:TaskDetails ID="TaskDetails1" runat="server" />
</asp:Content>
