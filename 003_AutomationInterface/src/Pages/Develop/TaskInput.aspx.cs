/*
 * Web page that only hosts a TaskInput user control; its load handler does nothing.
 */
using System;

namespace Automation.Interface.Pages.Develop
{
    public class TaskInput : System.Web.UI.Page
    {
        protected Automation.Interface.UserControls.Develop.TaskInput TaskInput1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
