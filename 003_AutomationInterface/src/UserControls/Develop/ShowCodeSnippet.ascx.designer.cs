namespace Automation.Interface.UserControls.Develop
{
    public partial class ShowCodeSnippet
    {
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

        protected global::Telerik.Web.UI.RadTextBox rtbCodeSnippet;
    }
}
