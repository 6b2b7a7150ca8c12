/*
 * Hosts the control that adds an admin user; the page adds nothing on load.
 */
using System;

namespace Automation.Interface.Pages.Setup
{
    public class AddAdmin : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.Setup.AddAdmin AddAdmin1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
