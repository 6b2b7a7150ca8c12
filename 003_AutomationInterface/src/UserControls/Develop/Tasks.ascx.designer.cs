namespace Automation.Interface.UserControls.Develop
{
    public partial class Tasks
    {
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::Telerik.Web.UI.RadComboBox rcbCategory;
        protected global::System.Web.UI.WebControls.LinkButton lbDeleteCategory;
        protected global::System.Web.UI.WebControls.LinkButton lbEditCategory;
        protected global::System.Web.UI.WebControls.LinkButton lbNewCategory;
        protected global::System.Web.UI.WebControls.Label lblCategoryName;
        protected global::Telerik.Web.UI.RadTextBox rtbCategoryName;
        protected global::System.Web.UI.WebControls.LinkButton lbAddCategory;
        protected global::System.Web.UI.WebControls.LinkButton lbCancel;
        protected global::System.Web.UI.WebControls.Label lblCategoryDescription;
        protected global::Telerik.Web.UI.RadTextBox rtbCategoryDescription;
        protected global::System.Web.UI.WebControls.LinkButton lbUploadTask;
        protected global::Telerik.Web.UI.RadGrid rgTasks;
        protected global::Telerik.Web.UI.RadWindowManager RadWindowManager1;
        protected global::Telerik.Web.UI.RadWindow rwTasks;
        protected global::Telerik.Web.UI.RadWindow rwPickList;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
