namespace Automation.Interface.UserControls.Admin
{
    public partial class Design
    {
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Panel PanelEmailConfig;
        protected global::Telerik.Web.UI.RadComboBox rcbSkin;
        protected global::System.Web.UI.WebControls.CheckBox cbCustomTitleImage;
        protected global::System.Web.UI.WebControls.FileUpload fuPicture;
        protected global::System.Web.UI.WebControls.Button btnUpload;
        protected global::System.Web.UI.WebControls.Image ImageCustom;
        protected global::Telerik.Web.UI.RadTextBox rtbTitle;
        protected global::System.Web.UI.WebControls.LinkButton lbApplyTitle;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
