/*
 * Fills lblError with the errorMessage query value or a default access-denied text, each followed
 * by a request to contact the administrator.
 */
using System;

namespace Automation.Interface.Pages.Setup
{
    public class AccessDenied : System.Web.UI.Page
    {
        const string contact = "<br/>Please contact your system administrator.";
        protected System.Web.UI.WebControls.Label lblError;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["errorMessage"] != null)
            {
                // The query value is HTML-encoded, but the appended contact text keeps its raw br
                // tag so it renders a line break.
                lblError.Text = Server.HtmlEncode(Request.QueryString["errorMessage"].ToString()) + contact;
            }
            else
            {
                lblError.Text = "Access is denied." + "<br/>" + "Please contact your system administrator.";
            }
        }
    }
}
