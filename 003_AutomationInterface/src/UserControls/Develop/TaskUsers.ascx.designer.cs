namespace Automation.Interface.UserControls.Develop
{
    public partial class TaskUsers
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

        protected global::Telerik.Web.UI.RadComboBox rcbUsers;

        protected global::System.Web.UI.WebControls.Button btnAddUser;

        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::Telerik.Web.UI.RadGrid rgUsers;

        protected global::System.Web.UI.WebControls.Button btnCancel;

        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
