namespace Automation.Interface.UserControls.Develop
{
    public partial class TaskInput
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::Telerik.Web.UI.RadTextBox rtbTaskInput;

        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
