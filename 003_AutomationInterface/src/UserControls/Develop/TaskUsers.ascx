<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.TaskUsers" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<p>
    User <telerik:RadComboBox ID="rcbUsers" runat="server" DataTextField="name" DataValueField="UserID" />
    <asp:Button ID="btnAddUser" runat="server" Text="Add user" OnClick="btnAddUser_Click" />
</p>
<p><asp:Label ID="lblError" runat="server" CssClass="error" /></p>
<telerik:RadGrid ID="rgUsers" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgUsers_NeedDataSource" OnItemDataBound="rgUsers_ItemDataBound">
    <MasterTableView DataKeyNames="UserID" AutoGenerateColumns="false" NoMasterRecordsText="No users for this task.">
        <Columns>
            <telerik:GridBoundColumn DataField="Name" HeaderText="User" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="CanRun" HeaderText="Can run">
                <ItemTemplate><asp:CheckBox ID="cbCanRun" runat="server" Checked='<%# Eval("CanRun") %>' AutoPostBack="true" OnCheckedChanged="cbCanRun_CheckedChanged" /></ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="NotifyOnStart" HeaderText="Notify on start">
                <ItemTemplate><asp:CheckBox ID="cbNotifyOnStart" runat="server" Checked='<%# Eval("NotifyOnStart") %>' AutoPostBack="true" OnCheckedChanged="cbNotifyOnStart_CheckedChanged" /></ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="NotifyOnSuccess" HeaderText="Notify on success">
                <ItemTemplate><asp:CheckBox ID="cbNotifyOnSuccess" runat="server" Checked='<%# Eval("NotifyOnSuccess") %>' AutoPostBack="true" OnCheckedChanged="cbNotifyOnSuccess_CheckedChanged" /></ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="NotifyOnFailure" HeaderText="Notify on failure">
                <ItemTemplate><asp:CheckBox ID="cbNotifyOnFailure" runat="server" Checked='<%# Eval("NotifyOnFailure") %>' AutoPostBack="true" OnCheckedChanged="cbNotifyOnFailure_CheckedChanged" /></ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Remove" CommandName="Delete" CommandArgument='<%# Eval("UserID") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<p><asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" /></p>
