namespace Automation.Interface.UserControls.Common
{
    public partial class CategoryTasks
    {
        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::Telerik.Web.UI.RadComboBox rcbCategory;

        protected global::System.Web.UI.WebControls.Image ImageCategoryInfo;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::Telerik.Web.UI.RadComboBox rcbTask;

        protected global::System.Web.UI.WebControls.Image ImageTaskInfo;

        protected global::Telerik.Web.UI.RadToolTip rttCategory;

        protected global::Telerik.Web.UI.RadToolTip rttTask;

        protected global::Telerik.Web.UI.RadAjaxManagerProxy RadAjaxManagerProxy1;
    }
}
