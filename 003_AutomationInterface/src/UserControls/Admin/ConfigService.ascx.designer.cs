namespace Automation.Interface.UserControls.Admin
{
    public partial class ConfigService
    {
        protected global::System.Web.UI.WebControls.Panel PanelAutomation;
        protected global::Telerik.Web.UI.RadNumericTextBox rntbMaxProcesses;
        protected global::Telerik.Web.UI.RadNumericTextBox rntbPollingF;
        protected global::Telerik.Web.UI.RadTextBox rtbMachineToRun;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
