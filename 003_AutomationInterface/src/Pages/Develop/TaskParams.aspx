<%@ Page Title="Task Parameters" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.TaskParams" %>
<%@ Register Src="~/UserControls/Develop/TaskParams.ascx" TagPrefix="uc" TagName="TaskParams" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:TaskParams ID="TaskParams1" runat="server" />
</asp:Content>
