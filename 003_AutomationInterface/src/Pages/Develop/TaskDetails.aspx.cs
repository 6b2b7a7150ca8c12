/*
 * Web page that only hosts a TaskDetails user control; its load handler does nothing.
 */
using System;

namespace Automation.Interface.Pages.Develop
{
    public class TaskDetails : System.Web.UI.Page
    {
        protected Automation.Interface.UserControls.Develop.TaskDetails TaskDetails1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
