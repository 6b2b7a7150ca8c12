namespace Automation.Interface.UserControls.History
{
  public partial class TaskDetails
  {
    protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;

    protected global::System.Web.UI.WebControls.LinkButton lbRestart;

    protected global::System.Web.UI.WebControls.LinkButton lbKillTask;

    protected global::System.Web.UI.WebControls.LinkButton lbKillSubmittedTask;

    protected global::Telerik.Web.UI.RadGrid rgParameters;

    protected global::System.Web.UI.WebControls.LinkButton lbOpenInput;

    protected global::System.Web.UI.WebControls.LinkButton lbOpenOutput;

    protected global::System.Web.UI.WebControls.Label lblOutput;
  }
}
