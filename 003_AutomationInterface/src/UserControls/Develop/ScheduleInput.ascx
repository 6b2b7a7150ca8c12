<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.ScheduleInput" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<asp:Label ID="lblError" runat="server" CssClass="error" />
<telerik:RadTextBox ID="rtbScheduleInput" runat="server" TextMode="MultiLine" Rows="25" Width="98%" />
<p><asp:Button ID="btnSave" runat="server" Text="Save and close" OnClick="btnSaveAndClose_Click" /></p>
