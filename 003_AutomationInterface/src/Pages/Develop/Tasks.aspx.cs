/*
 * Hosts a Tasks user control and marks the Tasks entry of the master page's navigation menu as
 * selected.
 */
using System;
using System.Linq;

using Telerik.Web.UI;

namespace Automation.Interface.Pages.Develop 
{
    public class Tasks : System.Web.UI.Page
    {
        protected RadAjaxManagerProxy RadAjaxManagerProxy1;
        protected Automation.Interface.UserControls.Develop.Tasks Tasks1;

        /// <summary>
        /// First throws unless some top-level item's text is exactly "Tasks"; without an rmNavigate
        /// control, the Items access throws.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            ((RadMenu)Page.Master.FindControl("rmNavigate")).Items.First(m => (m.Text == "Tasks")).Selected = true;
        }
    }
}
