namespace Automation.Interface.UserControls.Develop
{
    public partial class TaskParams
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::Telerik.Web.UI.RadGrid rgParameters;

        protected global::System.Web.UI.WebControls.Button btnCancel;

        protected global::System.Web.UI.WebControls.HiddenField hfParameterID;

        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
