<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.TaskInput" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<p>The task's input, given to each run that has no input of its own.</p>
<telerik:RadTextBox ID="rtbTaskInput" runat="server" TextMode="MultiLine" Rows="25" Width="98%" />
<p><asp:Label ID="lblError" runat="server" CssClass="error" /></p>
<p><asp:Button ID="btnSave" runat="server" Text="Save and close" OnClick="btnSaveAndClose_Click" /></p>
