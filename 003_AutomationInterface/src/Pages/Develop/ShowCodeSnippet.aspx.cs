/*
 * Web page that only hosts a ShowCodeSnippet user control; its load handler does nothing.
 */
using System;

namespace Automation.Interface.Pages.Develop
{
    public class ShowCodeSnippet : System.Web.UI.Page
    {
        protected Automation.Interface.UserControls.Develop.ShowCodeSnippet CodeSnippet1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
