<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.New.ScheduleLinkedSchedules" %>
<%@ Register Src="~/UserControls/Common/CategoryTasks.ascx" TagPrefix="uc" TagName="CategoryTasks" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<uc:CategoryTasks ID="ucCategoryTasks" runat="server" />
<p>
    Schedule <telerik:RadComboBox ID="rcbScheduleTasks" runat="server" DataTextField="ScheduleTaskName" DataValueField="ScheduleTaskID" />
    runs on <telerik:RadComboBox ID="rcbLinkedScheduleEvents" runat="server" DataTextField="Name" DataValueField="EventID" />
    <asp:Button ID="btnAddLinkedSchedule" runat="server" Text="Add" OnClick="btnAddLinkedSchedule_Click" />
    <asp:Label ID="lblError" runat="server" CssClass="error" />
</p>
<telerik:RadGrid ID="rgLinkedSchedules" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgLinkedSchedules_NeedDataSource" OnItemDataBound="rgLinkedSchedules_ItemDataBound">
    <MasterTableView DataKeyNames="LinkedScheduleTaskID" AutoGenerateColumns="false" NoMasterRecordsText="No linked schedules.">
        <Columns>
            <telerik:GridBoundColumn DataField="ScheduleName" HeaderText="Schedule" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="ScheduleCategory" HeaderText="Category" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="ScheduleTask" HeaderText="Task" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="EventName" HeaderText="On" />
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Remove" CommandName="Delete" CommandArgument='<%# Eval("LinkedScheduleTaskID") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" />
