/*
 * Hosts a Log user control and marks the History entry of the master page's navigation menu as
 * selected.
 */
using System;
using System.Linq;

using Telerik.Web.UI;

namespace Automation.Interface.Pages.History
{
    public class Log : System.Web.UI.Page 
    {
        protected Automation.Interface.UserControls.History.Log Log1;
        protected RadAjaxManagerProxy RadAjaxManagerProxy1;

        /// <summary>
        /// First throws unless some top-level item's text is exactly "History"; without an
        /// rmNavigate control, the Items access throws.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {          
            ((RadMenu)Page.Master.FindControl("rmNavigate")).Items.First(m => (m.Text == "History")).Selected = true;
        }
    }
}
