namespace Automation.Interface
{
	public partial class PopUp
	{
		protected global::System.Web.UI.WebControls.ContentPlaceHolder head;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
		protected global::Telerik.Web.UI.RadSkinManager RadSkinManager1;
	}
}
