/*
 * Hosts the task details history control and adds no behaviour of its own on load.
 */
using Automation.Foundation.Support;
using System;

namespace Automation.Interface.Pages.History
{
    public class TaskDetails : System.Web.UI.Page
    {
        protected global::Automation.Interface.UserControls.History.TaskDetails TaskDetails1;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
