/*
 * Hosts the trigger details control, typed only as a plain UserControl, with an empty load.
 */
using Automation.Foundation.Support;
using System;

namespace Automation.Interface.Pages.New
{
    public class TriggerDetails : System.Web.UI.Page
    {
        protected System.Web.UI.UserControl TriggerDetails1;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
