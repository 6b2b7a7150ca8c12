<%@ Page Title="Product information" Language="C#" MasterPageFile="~/Interface.Master" AutoEventWireup="true" Inherits="Automation.Interface.Pages.Admin.ProductInfo" %>
<%@ Register Src="~/UserControls/Admin/ProductInfo.ascx" TagPrefix="uc" TagName="ProductInfo" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:ProductInfo ID="ProductInfo1" runat="server" />
</asp:Content>
