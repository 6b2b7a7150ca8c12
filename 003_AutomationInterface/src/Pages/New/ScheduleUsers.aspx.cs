/*
 * Hosts the schedule users control; the page adds nothing on load.
 */
using System;

namespace Automation.Interface.Pages.New
{
    public class ScheduleUsers : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.New.ScheduleUsers ScheduleUsers1;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
