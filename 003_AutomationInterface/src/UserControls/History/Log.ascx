<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.History.Log" %>
<%@ Register Src="~/UserControls/Common/CategoryTasks.ascx" TagPrefix="uc" TagName="CategoryTasks" %>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>History</h2>
<uc:CategoryTasks ID="ucCategoryTasks" runat="server" />
<p>
    <asp:Button ID="btnRefresh" runat="server" Text="Refresh" OnClick="btnRefresh_Click" />
    <asp:ImageButton ID="ibtnRefresh" runat="server" ImageUrl="~/Design/images/info.png" AlternateText="Refresh" OnClick="ibtnRefresh_Click" />
</p>
<telerik:RadGrid ID="rgLog" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgLog_NeedDataSource">
    <MasterTableView DataKeyNames="RunID" AutoGenerateColumns="false" NoMasterRecordsText="No finished runs of this task.">
        <Columns>
            <telerik:GridBoundColumn DataField="RunID" HeaderText="Run" />
            <telerik:GridBoundColumn DataField="StatusName" HeaderText="Status" />
            <telerik:GridBoundColumn DataField="ScheduleTaskName" HeaderText="Schedule" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="QueueTime" HeaderText="Queued" />
            <telerik:GridBoundColumn DataField="EndTime" HeaderText="Ended" />
            <telerik:GridBoundColumn DataField="UserName" HeaderText="Submitted by" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="ibOpenTaskDetails" runat="server" Text="Details" CommandName="OpenDetails" CommandArgument='<%# Eval("RunID") %>' OnCommand="ibOpenTaskDetails_Command" />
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
