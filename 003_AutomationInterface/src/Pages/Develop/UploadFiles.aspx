<%@ Page Title="Upload Task Files" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.UploadFiles" %>
<%@ Register Src="~/UserControls/Develop/UploadFiles.ascx" TagPrefix="uc" TagName="UploadFiles" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:UploadFiles ID="UploadFiles1" runat="server" />
</asp:Content>
