/*
 * Hosts the linked schedules control for a schedule; the page adds nothing on load.
 */
using System;

namespace Automation.Interface.Pages.New
{
    public class ScheduleLinkedSchedules : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.New.ScheduleLinkedSchedules ScheduleLinkedSchedules1;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
