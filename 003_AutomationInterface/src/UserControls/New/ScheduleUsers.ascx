<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.New.ScheduleUsers" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<p>
    <telerik:RadComboBox ID="rcbUsers" runat="server" DataTextField="name" DataValueField="UserID" Width="300px" />
    <asp:Button ID="btnAddUser" runat="server" Text="Add user" OnClick="btnAddUser_Click" />
    <asp:Label ID="lblError" runat="server" CssClass="error" />
</p>
<telerik:RadGrid ID="rgUsers" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgUsers_NeedDataSource" OnItemDataBound="rgUsers_ItemDataBound">
    <MasterTableView DataKeyNames="UserID" AutoGenerateColumns="false" NoMasterRecordsText="No users.">
        <Columns>
            <telerik:GridBoundColumn DataField="Name" HeaderText="User" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="Flags" HeaderText="Can run / notify on start, success, failure">
                <ItemTemplate>
                    <asp:CheckBox ID="cbCanRun" runat="server" Text="Can run" Checked='<%# Eval("CanRun") %>' AutoPostBack="true" OnCheckedChanged="cbCanRun_CheckedChanged" />
                    <asp:CheckBox ID="cbNotifyOnStart" runat="server" Text="Start" Checked='<%# Eval("NotifyOnStart") %>' AutoPostBack="true" OnCheckedChanged="cbNotifyOnStart_CheckedChanged" />
                    <asp:CheckBox ID="cbNotifyOnSuccess" runat="server" Text="Success" Checked='<%# Eval("NotifyOnSuccess") %>' AutoPostBack="true" OnCheckedChanged="cbNotifyOnSuccess_CheckedChanged" />
                    <asp:CheckBox ID="cbNotifyOnFailure" runat="server" Text="Failure" Checked='<%# Eval("NotifyOnFailure") %>' AutoPostBack="true" OnCheckedChanged="cbNotifyOnFailure_CheckedChanged" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Remove" CommandName="Delete" CommandArgument='<%# Eval("UserID") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" />
