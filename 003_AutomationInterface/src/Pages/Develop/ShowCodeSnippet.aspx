<%@ Page Title="Code Snippet" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.ShowCodeSnippet" %>
<%@ Register Src="~/UserControls/Develop/ShowCodeSnippet.ascx" TagPrefix="uc" TagName="ShowCodeSnippet" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ShowCodeSnippet ID="CodeSnippet1" runat="server" />
</asp:Content>
