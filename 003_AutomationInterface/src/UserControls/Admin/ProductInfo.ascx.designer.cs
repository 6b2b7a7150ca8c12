namespace Automation.Interface.UserControls.Admin
{
    public partial class ProductInfo
    {
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Panel PanelEmailConfig;
        protected global::System.Web.UI.WebControls.Label lbProductId;
        protected global::System.Web.UI.WebControls.TextBox tbxToken;
        protected global::System.Web.UI.WebControls.Label lbStutus;
        protected global::System.Web.UI.WebControls.Label lbExpirationDate;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
