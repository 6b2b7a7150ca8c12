using System;

namespace Automation.Interface.Pages.Common
{
    /// <summary>
    /// Redirects to the "url" query value only when it stays on this site. Otherwise the page just
    /// renders.
    /// </summary>
    public class Connecting : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["url"] != null)
            {
                string url = Request.QueryString["url"].ToString();
                if (IsLocalUrl(url))
                {
                    Response.Redirect(url);
                }
            }
        }

        /// <summary>
        /// Absolute URLs must be http or https and point to the current host. A URL starting with "/"
        /// is relative (Mono reads it as an absolute file URI). Relative ones must not start with
        /// "//", "/\" or "\", which browsers treat as another host.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            Uri absolute;
            if (!url.StartsWith("/") && Uri.TryCreate(url, UriKind.Absolute, out absolute))
            {
                return (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(absolute.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }
            return !url.StartsWith("//") && !url.StartsWith("/\\") && !url.StartsWith("\\");
        }
    }
}
