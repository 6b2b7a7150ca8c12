/*
 * Web page that only hosts a ParameterPickList user control; its load handler does nothing.
 */
using System;

namespace Automation.Interface.Pages.Develop
{
    public class ParameterPickList : System.Web.UI.Page
    {
        protected Automation.Interface.UserControls.Develop.ParameterPickList ParameterPickList1;

        protected void Page_Load(object sender, EventArgs e) {

        }
    }
}
