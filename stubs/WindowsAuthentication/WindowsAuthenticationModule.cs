// Stand-in for IIS Windows authentication: gives each request the user DOMAIN\name, where DOMAIN
// is the machine name and name comes from the request's Basic authorization header (the password
// is not checked), else from the account that runs the web host.
using System;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace WindowsAuthentication
{
    public class WindowsAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) =>
            {
                HttpContext context = ((HttpApplication)sender).Context;
                string name = Environment.UserName;
                string header = context.Request.Headers["Authorization"];
                if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    int colon = credentials.IndexOf(':');
                    name = colon < 0 ? credentials : credentials.Substring(0, colon);
                    int slash = name.LastIndexOf('\\');
                    if (slash >= 0) name = name.Substring(slash + 1);
                }
                context.User = new GenericPrincipal(new GenericIdentity(Environment.MachineName + "\\" + name, "Windows"), new string[0]);
            };
        }

        public void Dispose()
        {
        }
    }
}
