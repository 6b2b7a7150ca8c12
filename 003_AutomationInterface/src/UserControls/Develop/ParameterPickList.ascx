<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.ParameterPickList" %>
<telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<p>
    Value <telerik:RadTextBox ID="rtbValue" runat="server" Width="250px" />
    <asp:Button ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
    <asp:LinkButton ID="lbClear" runat="server" Text="Clear all" OnClick="lbClear_Click" OnClientClick="return confirm('Remove every pick list item?');" />
</p>
<p><asp:Label ID="lblError" runat="server" CssClass="error" /></p>
<telerik:RadGrid ID="rgPickListItems" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgPickListItems_NeedDataSource"
    OnItemDataBound="rgPickListItems_ItemDataBound" OnUpdateCommand="rgPickListItems_UpdateCommand" OnRowDrop="rgPickListItems_RowDrop">
    <ClientSettings AllowRowsDragDrop="true" />
    <MasterTableView DataKeyNames="Value" AutoGenerateColumns="false" NoMasterRecordsText="No pick list items.">
        <Columns>
            <telerik:GridBoundColumn DataField="Value" HeaderText="Value" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="lbEdit" runat="server" Text="Edit" CommandName="Edit" />
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Delete" CommandName="Delete" CommandArgument='<%# Eval("Name") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
        <EditFormSettings EditFormType="Template">
            <FormTemplate>
                Value <telerik:RadTextBox ID="rtbEditValue" runat="server" Text='<%# Bind("Value") %>' Width="250px" />
                <asp:LinkButton ID="btnUpdate" runat="server" Text="Update" CommandName="Update" />
                <asp:LinkButton ID="btnCancelEdit" runat="server" Text="Cancel" CommandName="Cancel" CausesValidation="false" />
            </FormTemplate>
        </EditFormSettings>
    </MasterTableView>
</telerik:RadGrid>
<p><asp:Button ID="btnCancel" runat="server" Text="Close" OnClick="btnCancel_Click" /></p>
