<%@ Page Title="Task Input" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.TaskInput" %>
<%@ Register Src="~/UserControls/Develop/TaskInput.ascx" TagPrefix="uc" TagName="TaskInput" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:TaskInput ID="TaskInput1" runat="server" />
</asp:Content>
