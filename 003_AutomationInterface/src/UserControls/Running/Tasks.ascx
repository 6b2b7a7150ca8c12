<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Running.Tasks" %>
<%@ Import Namespace="Automation.Foundation.Data" %>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>Running Tasks</h2>
<p>
    <asp:Button ID="btnRefresh" runat="server" Text="Refresh" OnClick="btnRefresh_Click" />
    <asp:ImageButton ID="ibtnRefresh" runat="server" ImageUrl="~/Design/images/info.png" AlternateText="Refresh" OnClick="ibtnRefresh_Click" />
</p>
<telerik:RadGrid ID="rgTasks" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgTasks_NeedDataSource">
    <MasterTableView DataKeyNames="RunID" AutoGenerateColumns="false" NoMasterRecordsText="No task is queued or running.">
        <Columns>
            <telerik:GridBoundColumn DataField="RunID" HeaderText="Run" />
            <telerik:GridBoundColumn DataField="StatusName" HeaderText="Status" />
            <telerik:GridBoundColumn DataField="CategoryName" HeaderText="Category" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="TaskName" HeaderText="Task" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="ScheduleTaskName" HeaderText="Schedule" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="QueueTime" HeaderText="Queued" />
            <telerik:GridBoundColumn DataField="UserName" HeaderText="Submitted by" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="ibOpenTaskDetails" runat="server" Text="Details" CommandName="OpenDetails" CommandArgument='<%# Eval("RunID") %>' OnCommand="ibOpenTaskDetails_Command" />
                    <asp:LinkButton ID="ibKill" runat="server" Text="Kill" CommandName="KillTask" CommandArgument='<%# Eval("RunID") %>' OnCommand="ibKill_Command"
                        Visible='<%# (byte)Eval("StatusID") == (byte)StatusID.Running %>' OnClientClick="return confirm('Kill this run?');" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<telerik:RadWindowManager ID="RadWindowManager1" runat="server">
    <Windows>
        <telerik:RadWindow ID="rwTaskOutput" runat="server" Title="Task Details" Modal="true" OnClientClose="ConfirmTrue" />
        <telerik:RadWindow ID="rwRunInputOutput" runat="server" Modal="true" OnClientClose="ConfirmTrue" />
    </Windows>
</telerik:RadWindowManager>
