/*
 * Web page that only hosts an UploadFiles user control; its load handler does nothing.
 */
using System;

namespace Automation.Interface.Pages.Develop 
{
    public class UploadFiles : System.Web.UI.Page 
    {
        protected Automation.Interface.UserControls.Develop.UploadFiles UploadFiles1;

        protected void Page_Load(object sender, EventArgs e) {

        }
    }
}
