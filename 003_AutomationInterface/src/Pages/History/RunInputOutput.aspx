<%@ Page Title="Run Input and Output" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.History.RunInputOutput" %>
<%@ Register Src="~/UserControls/History/RunInputOutput.ascx" TagPrefix="uc" TagName="RunInputOutput" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:RunInputOutput ID="RunInputOutput1" runat="server" />
</asp:Content>
