/*
 * Shows the errorMessage query value, or "Access is denied." when it is absent, each followed by a
 * line asking the user to contact the administrator.
 */
using System;

namespace Automation.Interface.Pages.Error
{
    public class Message : System.Web.UI.Page
    {
        const string contact = @"<br/>Please contact your system administrator.";        
        protected System.Web.UI.WebControls.Label lblError;

        protected void Page_Load(object sender, EventArgs e) {

            if(Request.QueryString["errorMessage"] != null){
                // The query value is HTML-encoded, so any markup in it shows as text, while the
                // contact suffix's own line break stays markup.
                lblError.Text = Server.HtmlEncode(Request.QueryString["errorMessage"].ToString()) + contact;
            }
            else {
                lblError.Text = "Access is denied." + contact;
            }         
        }        
    }
}
