namespace Automation.Interface.UserControls.History
{
    public partial class RunInputOutput
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::Telerik.Web.UI.RadTextBox rtbRunInputOutput;

        protected global::System.Web.UI.WebControls.Button btnClose;
    }
}
