namespace Automation.Interface.UserControls.Develop
{
    public partial class ScheduleInput
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected global::System.Web.UI.WebControls.Label lblError;
        protected global::Telerik.Web.UI.RadTextBox rtbScheduleInput;
        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
