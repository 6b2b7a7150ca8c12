/*
 * Hosts the schedule details control; the page adds nothing on load.
 */
using System;

namespace Automation.Interface.Pages.New
{
    public class ScheduleDetails : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.New.ScheduleDetails ScheduleDetails1;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
