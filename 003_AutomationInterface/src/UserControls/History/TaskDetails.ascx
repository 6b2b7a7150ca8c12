<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.History.TaskDetails" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<p>
    <asp:LinkButton ID="lbRestart" runat="server" Text="Restart" OnClick="lbRestart_Click" />
    <asp:LinkButton ID="lbKillTask" runat="server" Text="Kill task" OnClick="lbKillTask_Click" OnClientClick="return confirm('Kill this run?');" />
    <asp:LinkButton ID="lbKillSubmittedTask" runat="server" Text="Kill submitted runs" OnClick="lbKillSubmittedTask_Click" OnClientClick="return confirm('Remove the waiting runs of this task?');" />
    <asp:LinkButton ID="lbOpenInput" runat="server" Text="Input" CommandName="OpenInput" OnCommand="ibOpenRunInputOutput_Command" />
    <asp:LinkButton ID="lbOpenOutput" runat="server" Text="Output" CommandName="OpenOutput" OnCommand="ibOpenRunInputOutput_Command" />
</p>
<telerik:RadGrid ID="rgParameters" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgParameters_NeedDataSource">
    <MasterTableView AutoGenerateColumns="false" NoMasterRecordsText="No parameters.">
        <Columns>
            <telerik:GridBoundColumn DataField="ParameterName" HeaderText="Parameter" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="ParameterDataType" HeaderText="Type" />
            <telerik:GridBoundColumn DataField="ParameterXml" HeaderText="Value" HtmlEncode="true" />
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<div class="output">
    <asp:Label ID="lblOutput" runat="server" />
</div>
