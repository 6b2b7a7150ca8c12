<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Admin.ProductInfo" %>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>Product Information</h2>
<asp:Panel ID="PanelEmailConfig" runat="server">
    <table>
        <tr>
            <td>Status</td>
            <td><asp:Label ID="lbStutus" runat="server" /></td>
        </tr>
        <tr>
            <td>Expiration date</td>
            <td><asp:Label ID="lbExpirationDate" runat="server" /></td>
        </tr>
        <tr>
            <td>Product ID</td>
            <td><asp:Label ID="lbProductId" runat="server" /></td>
        </tr>
        <tr>
            <td>Token</td>
            <td><asp:TextBox ID="tbxToken" runat="server" ReadOnly="true" Width="400px" OnPreRender="rtbToken_PreRender" /></td>
        </tr>
    </table>
</asp:Panel>
<p><asp:Label ID="lblMessage" runat="server" /></p>
