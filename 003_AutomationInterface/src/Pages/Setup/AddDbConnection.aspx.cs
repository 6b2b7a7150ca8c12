/*
 * Hosts the control that adds a database connection; the page adds nothing on load.
 */
using System;

namespace Automation.Interface.Pages.Setup
{
    public class AddDbConnection : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.Setup.AddDbConnection AddDbConnection1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
