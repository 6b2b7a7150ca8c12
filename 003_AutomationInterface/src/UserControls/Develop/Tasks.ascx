<%@ Control Language="C#" AutoEventWireup="true" Inherits="Automation.Interface.UserControls.Develop.Tasks" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Automation.Foundation.Data" %>
<script runat="server">
    // The task grid's data: the tasks of the chosen category. It is given here, in the markup,
    // because Mono's LinqDataSource lists the whole table and ignores Where.
    protected void rgTasks_NeedDataSource(object sender, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
    {
        int categoryID;
        int.TryParse(rcbCategory.SelectedValue, out categoryID);
        using (AutomationDataContext context = new AutomationDataContext(ConnString.Automation))
        {
            rgTasks.DataSource = context.Tasks.Where(m => m.CategoryID == categoryID).OrderBy(m => m.TaskName)
                .Select(m => new { m.TaskID, m.TaskName, m.ContractName, m.TaskDescription }).ToList();
        }
    }
</script>
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
<h2>Tasks</h2>
<p>
    <asp:Label ID="Label1" runat="server" Text="Category" AssociatedControlID="rcbCategory" />
    <telerik:RadComboBox ID="rcbCategory" runat="server" DataTextField="CategoryName" DataValueField="CategoryID" AutoPostBack="true" OnSelectedIndexChanged="rcbCategory_SelectedIndexChanged" />
    <asp:LinkButton ID="lbNewCategory" runat="server" Text="New" OnClick="lbNewCategory_Click" />
    <asp:LinkButton ID="lbEditCategory" runat="server" Text="Edit" OnClick="lbEditCategory_Click" />
    <asp:LinkButton ID="lbDeleteCategory" runat="server" Text="Delete" OnClick="lbDeleteCategory_Click" OnClientClick="return confirm('Delete this category?');" />
</p>
<p>
    <asp:Label ID="lblCategoryName" runat="server" Text="Name" AssociatedControlID="rtbCategoryName" />
    <telerik:RadTextBox ID="rtbCategoryName" runat="server" Width="200px" />
    <asp:Label ID="lblCategoryDescription" runat="server" Text="Description" AssociatedControlID="rtbCategoryDescription" />
    <telerik:RadTextBox ID="rtbCategoryDescription" runat="server" Width="300px" />
    <asp:LinkButton ID="lbAddCategory" runat="server" Text="Add" OnClick="lbAddCategory_Click" />
    <asp:LinkButton ID="lbCancel" runat="server" Text="Cancel" OnClick="lbCancel_Click" />
</p>
<p><asp:Label ID="lblError" runat="server" CssClass="error" /></p>
<p>
    <asp:Button ID="btnAdd" runat="server" Text="Add task" OnClick="btnAdd_Click" />
    <asp:LinkButton ID="lbUploadTask" runat="server" Text="Upload task files" OnClick="lbUploadTask_Click" />
</p>
<telerik:RadGrid ID="rgTasks" runat="server" AutoGenerateColumns="false" OnNeedDataSource="rgTasks_NeedDataSource" OnItemDataBound="rgTasks_ItemDataBound">
    <MasterTableView DataKeyNames="TaskID" AutoGenerateColumns="false" NoMasterRecordsText="No tasks in this category.">
        <Columns>
            <telerik:GridBoundColumn DataField="TaskName" HeaderText="Task" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="ContractName" HeaderText="Contract" HtmlEncode="true" />
            <telerik:GridBoundColumn DataField="TaskDescription" HeaderText="Description" HtmlEncode="true" />
            <telerik:GridTemplateColumn UniqueName="Actions">
                <ItemTemplate>
                    <asp:LinkButton ID="ibOpenTaskDetails" runat="server" Text="Details" CommandName="OpenDetails" CommandArgument='<%# Eval("TaskID") %>' OnCommand="ibOpenTaskDetails_Command" />
                    <asp:LinkButton ID="lbParams" runat="server" Text="Parameters" CommandName="OpenParams" CommandArgument='<%# Eval("TaskID") %>' OnCommand="lbParams_Command" />
                    <asp:LinkButton ID="lbUsers" runat="server" Text="Users" CommandName="OpenUsers" CommandArgument='<%# Eval("TaskID") %>' OnCommand="lbUsers_Command" />
                    <asp:LinkButton ID="lbInput" runat="server" Text="Input" CommandName="OpenInput" CommandArgument='<%# Eval("TaskID") %>' OnCommand="lbInput_Command" />
                    <asp:LinkButton ID="ibCodeTemplate" runat="server" Text="Code" CommandName="OpenSnippet" CommandArgument='<%# Eval("TaskID") %>' OnCommand="ibCodeTemplate_Command" />
                    <asp:LinkButton ID="lbDelete" runat="server" Text="Delete" CommandName="Delete" CommandArgument='<%# Eval("TaskID") %>' OnCommand="lbDelete_Command" />
                </ItemTemplate>
            </telerik:GridTemplateColumn>
        </Columns>
    </MasterTableView>
</telerik:RadGrid>
<telerik:RadWindowManager ID="RadWindowManager1" runat="server">
    <Windows>
        <telerik:RadWindow ID="rwTasks" runat="server" Title="Task" Modal="true" OnClientClose="ConfirmTrue" />
        <telerik:RadWindow ID="rwPickList" runat="server" Title="Pick List" Modal="true" OnClientClose="RefreshChild" />
    </Windows>
</telerik:RadWindowManager>
