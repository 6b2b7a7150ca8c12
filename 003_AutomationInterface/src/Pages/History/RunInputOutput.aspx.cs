/*
 * Hosts the run input and output history control; the page adds nothing on load.
 */
using System;

namespace Automation.Interface.Pages.History
{
    public class RunInputOutput : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.History.RunInputOutput RunInputOutput1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
