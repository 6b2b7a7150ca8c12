<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Admin.ConfigService" %>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>Service</h2>
<asp:Panel ID="PanelAutomation" runat="server">
    <table>
        <tr>
            <td>Maximum processes</td>
            <td><telerik:RadNumericTextBox ID="rntbMaxProcesses" runat="server" MinValue="1" Width="100px" /></td>
        </tr>
        <tr>
            <td>Polling period (seconds)</td>
            <td><telerik:RadNumericTextBox ID="rntbPollingF" runat="server" MinValue="1" Width="100px" /></td>
        </tr>
        <tr>
            <td>Machine to run</td>
            <td><telerik:RadTextBox ID="rtbMachineToRun" runat="server" Width="300px" EmptyMessage="any machine" /></td>
        </tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Save" OnClick="btnSubmit_Click" />
</asp:Panel>
<p><asp:Label ID="lblMessage" runat="server" /></p>
