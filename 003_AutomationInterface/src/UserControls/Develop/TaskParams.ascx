<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.TaskParams" %>
<%@ Import Namespace="Telerik.Web.UI" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<asp:HiddenField ID="hfParameterID" runat="server" />
<p><asp:Label ID="lblError" runat="server" CssClass="error" /></p>
<telerik:RadGrid ID="rgParameters" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgParameters_NeedDataSource"
    OnItemDataBound="rgParameters_ItemDataBound" OnItemCreated="rgParameters_ItemCreated" OnInsertCommand="rgParameters_InsertCommand"
    OnUpdateCommand="rgParameters_UpdateCommand" OnRowDrop="rgParameters_RowDrop">
    <ClientSettings AllowRowsDragDrop="true" />
    <MasterTableView DataKeyNames="ParameterID,InterfaceTypeID" AutoGenerateColumns="false" CommandItemDisplay="Top" NoMasterRecordsText="No parameters.">
        <CommandItemSettings AddNewRecordText="Add parameter" ShowRefreshButton="false" />
        <Columns>
            <telerik:GridBoundColumn DataField="ParameterName" HeaderText="Parameter" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="ObjectMemberName" HeaderText="Member" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="DataTypeName" HeaderText="Data type" />
            <telerik:GridTemplateColumn UniqueName="Required" HeaderText="Required">
                <ItemTemplate>
                    <asp:CheckBox ID="cbRequired" runat="server" Checked='<%# Eval("Required") %>' AutoPostBack="true" OnCheckedChanged="cbRequired_CheckedChanged" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="Locked" HeaderText="Locked">
                <ItemTemplate>
                    <asp:CheckBox ID="cbLocked" runat="server" Checked='<%# Eval("Locked") %>' AutoPostBack="true" OnCheckedChanged="cbLocked_CheckedChanged" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="TextMode" HeaderText="Input">
                <ItemTemplate>
                    <asp:PlaceHolder ID="phTextMode" runat="server" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="PickList" HeaderText="Pick list">
                <ItemTemplate>
                    <asp:LinkButton ID="ibOpenPickList" runat="server" Text='<%# Eval("PickListAction") %>' Visible='<%# Eval("Pickable") %>'
                        CommandName="OpenPickList" CommandArgument='<%# Eval("ParameterID") %>' OnCommand="ibOpenPickList_Command" />
                    <asp:Label ID="lblItemCount" runat="server" Text='<%# Eval("ItemCount") %>' CssClass='<%# (bool)Eval("NoItems") ? "error" : "" %>' />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="lbEdit" runat="server" Text="Edit" CommandName="Edit" />
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Delete" CommandName="Delete" CommandArgument='<%# Eval("ParameterID") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
        <EditFormSettings EditFormType="Template">
            <FormTemplate>
                <table>
                    <tr>
                        <td>Display name</td>
                        <td><telerik:RadTextBox ID="tbxParameterName" runat="server" Text='<%# Bind("ParameterName") %>' Width="250px" /></td>
                    </tr>
                    <tr>
                        <td>Class member name</td>
                        <td><telerik:RadTextBox ID="tbxObjectMemberName" runat="server" Text='<%# Bind("ObjectMemberName") %>' Width="250px" /></td>
                    </tr>
                    <tr>
                        <td>Data type</td>
                        <td><telerik:RadComboBox ID="rcbDataType" runat="server" DataTextField="DataTypeName" DataValueField="DataTypeID" SelectedValue='<%# Bind("DataTypeID") %>' /></td>
                    </tr>
                    <tr>
                        <td>Required</td>
                        <td><asp:CheckBox ID="cbRequired" runat="server" Checked='<%# Bind("Required") %>' /></td>
                    </tr>
                </table>
                <asp:LinkButton ID="btnUpdate" runat="server" Text='<%# (Container is GridEditFormInsertItem) ? "Insert" : "Update" %>'
                    CommandName='<%# (Container is GridEditFormInsertItem) ? "PerformInsert" : "Update" %>' />
                <asp:LinkButton ID="btnCancelEdit" runat="server" Text="Cancel" CommandName="Cancel" CausesValidation="false" />
            </FormTemplate>
        </EditFormSettings>
    </MasterTableView>
</telerik:RadGrid>
<p><asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" /></p>
