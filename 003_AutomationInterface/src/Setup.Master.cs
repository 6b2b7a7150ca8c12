/*
 * Master page for setup pages. It runs no access checks and no code on load.
 */
using System;
using System.Web.UI;

namespace Automation.Interface
{
	public partial class Setup : MasterPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{

		}
	}
}
