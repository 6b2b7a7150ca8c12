<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.New.Schedule" %>
<%@ Register Src="~/UserControls/Common/CategoryTasks.ascx" TagPrefix="uc" TagName="CategoryTasks" %>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>Schedules</h2>
<uc:CategoryTasks ID="ucCategoryTasks" runat="server" />
<asp:Label ID="lblTaskSubmitted" runat="server" />
<telerik:RadGrid ID="rgSchedules" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgSchedules_NeedDataSource" OnItemDataBound="rgSchedules_ItemDataBound">
    <MasterTableView DataKeyNames="ScheduleTaskID" AutoGenerateColumns="false" NoMasterRecordsText="No schedules.">
        <Columns>
            <telerik:GridBoundColumn DataField="ScheduleTaskName" HeaderText="Schedule" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="Enabled" HeaderText="Enabled" />
            <telerik:GridBoundColumn DataField="LastScheduleRun" HeaderText="Last run" />
            <telerik:GridBoundColumn DataField="UserName" HeaderText="Owner" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="ibOpenScheduleDetails" runat="server" Text="Details" CommandName="OpenDetails" CommandArgument='<%# Eval("ScheduleTaskID") %>' OnCommand="ibOpenScheduleDetails_Command" />
                    <asp:LinkButton ID="lbSubmit" runat="server" Text="Submit now" CommandName="SubmitSchedule" CommandArgument='<%# Eval("ScheduleTaskID") %>' OnCommand="lbSubmit_Command" />
                    <asp:LinkButton ID="lbUsers" runat="server" Text='<%# "Users (" + Eval("UserCount") + ")" %>' CommandName="OpenUsers" CommandArgument='<%# Eval("ScheduleTaskID") %>' OnCommand="lbUsers_Command" />
                    <asp:LinkButton ID="lbLinkedSchedules" runat="server" Text='<%# "Linked (" + Eval("LinkedScheduleCount") + ")" %>' CommandName="OpenLinkedSchedules" CommandArgument='<%# Eval("ScheduleTaskID") %>' OnCommand="lbLinkedSchedules_Command" />
                    <asp:LinkButton ID="lbInput" runat="server" Text='<%# Eval("InputName") + " input" %>' CommandName="OpenInput" CommandArgument='<%# Eval("ScheduleTaskID") %>' OnCommand="lbInput_Command" />
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Delete" CommandName="DeleteSchedule" CommandArgument='<%# Eval("ScheduleTaskID") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<asp:Button ID="btnAddSchedule" runat="server" Text="Add schedule" OnClick="btnAddSchedule_Click" />
<telerik:RadWindowManager ID="RadWindowManager1" runat="server">
    <Windows>
        <telerik:RadWindow ID="rwSchedules" runat="server" Title="Schedule" Modal="true" OnClientClose="ConfirmTrue" />
        <telerik:RadWindow ID="rwScheduleUsers" runat="server" Title="Schedule" Modal="true" OnClientClose="ConfirmTrue" />
    </Windows>
</telerik:RadWindowManager>
