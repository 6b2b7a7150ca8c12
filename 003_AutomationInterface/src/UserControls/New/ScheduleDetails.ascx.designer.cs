namespace Automation.Interface.UserControls.New
{
    public partial class ScheduleDetails
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

        protected global::Telerik.Web.UI.RadTextBox rtbScheduleName;

        protected global::System.Web.UI.WebControls.CheckBox cbEnabled;

        protected global::Automation.Interface.UserControls.Common.TaskParameters ucTaskParameters;

        protected global::Telerik.Web.UI.RadTextBox rtbComment;

        protected global::Telerik.Web.UI.RadComboBox rcbPriority;

        protected global::System.Web.UI.WebControls.Label lblScheduleError;

        protected global::Telerik.Web.UI.RadGrid rgSchedules;

        protected global::System.Web.UI.WebControls.Button btnSchedule;

        protected global::System.Web.UI.WebControls.Button btnCancel;

        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
