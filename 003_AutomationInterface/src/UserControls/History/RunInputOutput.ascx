<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.History.RunInputOutput" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<asp:Label ID="lblError" runat="server" CssClass="error" />
<telerik:RadTextBox ID="rtbRunInputOutput" runat="server" TextMode="MultiLine" Rows="30" Width="98%" ReadOnly="true" />
<p><asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" /></p>
