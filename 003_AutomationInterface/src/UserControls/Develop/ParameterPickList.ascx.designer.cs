namespace Automation.Interface.UserControls.Develop
{
    public partial class ParameterPickList
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

        protected global::Telerik.Web.UI.RadTextBox rtbValue;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.LinkButton lbClear;

        protected global::System.Web.UI.WebControls.Label lblError;

        protected global::Telerik.Web.UI.RadGrid rgPickListItems;

        protected global::System.Web.UI.WebControls.Button btnCancel;

        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
