namespace Automation.Interface.UserControls.Running
{
    public partial class Tasks
    {
        protected global::Telerik.Web.UI.RadGrid rgTasks;

        protected global::Telerik.Web.UI.RadWindowManager RadWindowManager1;

        protected global::Telerik.Web.UI.RadWindow rwTaskOutput;

        protected global::Telerik.Web.UI.RadWindow rwRunInputOutput;

        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
