namespace Automation.Interface.UserControls.Admin
{
    public partial class ConfigEmail
    {
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.CheckBox cbDisableNotifications;
        protected global::System.Web.UI.WebControls.Panel PanelEmailConfig;
        protected global::Telerik.Web.UI.RadTextBox rtbHost;
        protected global::System.Web.UI.WebControls.Button btnSendTestEmail;
        protected global::Telerik.Web.UI.RadNumericTextBox rntbPort;
        protected global::Telerik.Web.UI.RadTextBox rtbLogin;
        protected global::System.Web.UI.WebControls.TextBox rtbPassword;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.CheckBox cbEnableSsl;
        protected global::Telerik.Web.UI.RadTextBox rtbDefaultfromEmail;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected global::Telerik.Web.UI.RadTextBox rtbDefaultToEmail;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
        protected global::Telerik.Web.UI.RadTextBox rtbDefaultErrorEmail;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator3;
        protected global::Telerik.Web.UI.RadTextBox rtbDefaultStartSubject;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvStartSubject;
        protected global::Telerik.Web.UI.RadTextBox rtbDefaultSuccessSubject;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvSuccessSubject;
        protected global::Telerik.Web.UI.RadTextBox rtbDefaultFailureSubject;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvFailureSubject;
        protected global::System.Web.UI.WebControls.CheckBox cbNoTaskLog;
        protected global::System.Web.UI.WebControls.TextBox tbEmailFooter;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    }
}
