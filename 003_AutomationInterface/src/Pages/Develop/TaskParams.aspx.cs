/*
 * Web page that only hosts a TaskParams user control; its load handler does nothing.
 */
using System;

namespace Automation.Interface.Pages.Develop
{
    public class TaskParams : System.Web.UI.Page
    {
        protected Automation.Interface.UserControls.Develop.TaskParams TaskParams1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
