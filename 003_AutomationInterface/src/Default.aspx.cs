/*
 * Sends every request for the default page straight to the running tasks list.
 */
using Automation.Foundation.Data;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Automation.Interface
{
	public partial class Default : System.Web.UI.Page
	{
		#region Events
		protected void Page_Load(object sender, EventArgs e)
		{
			Response.Redirect("/Pages/Running/Tasks.aspx");
		}
		#endregion
	}
}
