<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.New.ScheduleDetails" %>
<%@ Register Src="~/UserControls/Common/TaskParameters.ascx" TagPrefix="uc" TagName="TaskParameters" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<table>
    <tr>
        <td>Name</td>
        <td><telerik:RadTextBox ID="rtbScheduleName" runat="server" Width="300px" /></td>
    </tr>
    <tr>
        <td>Enabled</td>
        <td><asp:CheckBox ID="cbEnabled" runat="server" Checked="true" /></td>
    </tr>
    <tr>
        <td>Priority</td>
        <td><telerik:RadComboBox ID="rcbPriority" runat="server" DataTextField="PriorityName" DataValueField="PriorityID" /></td>
    </tr>
    <tr>
        <td>Comment</td>
        <td><telerik:RadTextBox ID="rtbComment" runat="server" TextMode="MultiLine" Rows="3" Width="400px" /></td>
    </tr>
</table>
<uc:TaskParameters ID="ucTaskParameters" runat="server" />
<h3>Triggers</h3>
<telerik:RadGrid ID="rgSchedules" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgSchedule_NeedDataSource" OnItemDataBound="rgSchedules_ItemDataBound">
    <MasterTableView DataKeyNames="ScheduleID" AutoGenerateColumns="false" NoMasterRecordsText="No triggers.">
        <Columns>
            <telerik:GridBoundColumn DataField="TriggerName" HeaderText="Trigger" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="TriggerDescription" HeaderText="Occurs" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="ibOpenTriggerDetails" runat="server" Text="Edit" CommandName="OpenDetails" CommandArgument='<%# Eval("ScheduleID") %>' OnCommand="ibOpenTriggerDetails_Command" />
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Delete" CommandName="DeleteSchedule" CommandArgument='<%# Eval("ScheduleID") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<asp:Button ID="btnAddTrigger" runat="server" Text="Add trigger" OnClick="btnAddTrigger_Click" />
<p>
    <asp:Label ID="lblScheduleError" runat="server" CssClass="error" />
</p>
<asp:Button ID="btnSchedule" runat="server" Text="Save" OnClick="btnSchedule_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
