<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.ShowCodeSnippet" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadTextBox ID="rtbCodeSnippet" runat="server" TextMode="MultiLine" Rows="35" Width="98%" ReadOnly="true" />
