<%@ Page Title="Task Users" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.TaskUsers" %>
<%@ Register Src="~/UserControls/Develop/TaskUsers.ascx" TagPrefix="uc" TagName="TaskUsers" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:TaskUsers ID="TaskUsers1" runat="server" />
</asp:Content>
