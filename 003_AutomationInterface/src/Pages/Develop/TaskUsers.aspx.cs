/*
 * Web page that only hosts a TaskUsers user control; its load handler does nothing.
 */
using System;

namespace Automation.Interface.Pages.Develop
{
    public class TaskUsers : System.Web.UI.Page
    {
        protected Automation.Interface.UserControls.Develop.TaskUsers TaskUsers1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
