namespace Automation.Interface
{
	public partial class Interface
	{
		protected global::System.Web.UI.WebControls.ContentPlaceHolder head;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;
		protected global::System.Web.UI.WebControls.Image ImageLogo;
		protected global::System.Web.UI.WebControls.Label lblTitle;
		protected global::System.Web.UI.WebControls.Label lblName;
		protected global::System.Web.UI.WebControls.HyperLink hlFillUserInfo;
		protected global::Telerik.Web.UI.RadMenu rmNavigate;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
		protected global::Telerik.Web.UI.RadSkinManager RadSkinManager1;
	}
}
