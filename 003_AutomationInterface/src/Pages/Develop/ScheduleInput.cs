/*
 * Web page that only hosts a ScheduleInput user control; its load handler does nothing.
 */
using System;

namespace Automation.Interface.Pages.Develop
{
    public class ScheduleInput : System.Web.UI.Page
    {
        protected Automation.Interface.UserControls.Develop.ScheduleInput ScheduleInput1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
