<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Admin.Users" %>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>Users</h2>
<p><asp:Label ID="lblError" runat="server" CssClass="error" /></p>
<telerik:RadGrid ID="rgUsers" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgUsers_NeedDataSource"
    OnItemDataBound="rgUsers_ItemDataBound" OnItemCreated="rgUsers_ItemCreated" OnUpdateCommand="rgUsers_UpdateCommand" OnInsertCommand="rgUsers_InsertCommand">
    <MasterTableView DataKeyNames="UserID" AutoGenerateColumns="false" CommandItemDisplay="Top" NoMasterRecordsText="No users.">
        <CommandItemSettings AddNewRecordText="Add user" ShowRefreshButton="false" />
        <Columns>
            <telerik:GridEditCommandColumn />
            <telerik:GridBoundColumn DataField="UserName" HeaderText="User name" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="FirstName" HeaderText="First name" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="LastName" HeaderText="Last name" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="Email" HeaderText="E-mail" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="RoleName" HeaderText="Role" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="Delete">
                <ItemTemplate>
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Delete" CommandName="DeleteCommand" CommandArgument='<%# Eval("UserID") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
        <EditFormSettings EditFormType="Template">
            <FormTemplate>
                <table>
                    <tr>
                        <td>User name</td>
                        <td><telerik:RadTextBox ID="tbxUserName" runat="server" Width="300px" Text='<%# Bind("UserName") %>' /></td>
                    </tr>
                    <tr>
                        <td>First name</td>
                        <td><telerik:RadTextBox ID="tbxFirstName" runat="server" Width="300px" Text='<%# Bind("FirstName") %>' /></td>
                    </tr>
                    <tr>
                        <td>Last name</td>
                        <td><telerik:RadTextBox ID="tbxLastName" runat="server" Width="300px" Text='<%# Bind("LastName") %>' /></td>
                    </tr>
                    <tr>
                        <td>E-mail</td>
                        <td><telerik:RadTextBox ID="tbxEmail" runat="server" Width="300px" Text='<%# Bind("Email") %>' /></td>
                    </tr>
                    <tr>
                        <td>Role</td>
                        <td><telerik:RadComboBox ID="rcbRole" runat="server" DataTextField="RoleName" DataValueField="RoleID" SelectedValue='<%# Bind("RoleID") %>' /></td>
                    </tr>
                </table>
                <asp:Button ID="btnUpdate" runat="server" Text='<%# (Container is Telerik.Web.UI.GridEditFormInsertItem) ? "Insert" : "Update" %>'
                    CommandName='<%# (Container is Telerik.Web.UI.GridEditFormInsertItem) ? "PerformInsert" : "Update" %>' />
                <asp:Button ID="btnCancel" runat="server" Text="Cancel" CommandName="Cancel" CausesValidation="false" />
            </FormTemplate>
        </EditFormSettings>
    </MasterTableView>
</telerik:RadGrid>
