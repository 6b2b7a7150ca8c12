<%@ Page Title="Pick List Items" Language="C#" MasterPageFile="~/PopUp.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Develop.ParameterPickList" %>
<%@ Register Src="~/UserControls/Develop/ParameterPickList.ascx" TagPrefix="uc" TagName="ParameterPickList" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ParameterPickList ID="ParameterPickList1" runat="server" />
</asp:Content>
