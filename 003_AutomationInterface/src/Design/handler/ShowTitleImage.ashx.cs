/*
 * Sends image bytes from SettingsService, and falls back to the logo file on disk when no custom
 * image is stored, so a missing or empty custom image still gets a picture.
 */
using System.Web;
using Automation.Foundation;
using Automation.Foundation.Data;
using Automation.Interface.Properties;

namespace Automation.Interface.Design.handler
{
    /// <summary>
    /// The title image of the masters: the stored custom image when UseCustomImage is set or
    /// "?custom=use" asks for it, else the default logo (Settings.LogoPicture).
    /// </summary>
    public class ShowTitleImage : IHttpHandler
    {
        /// <summary>
        /// Instances can be reused across requests because ProcessRequest keeps all its state in
        /// locals.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            var settings = new SettingsService();
            byte[] image = null;
            // ?custom=use loads the stored image even when UseCustomImage is false or unset.
            if (context.Request.QueryString["custom"] == "use" || settings.GetSetting<bool>(SettingStructure.Application.Column.UseCustomImage, false))
            {
                image = settings.GetSetting<byte[]>(SettingStructure.Application.Column.CustomImage, null);
            }
            if (image != null && image.Length > 0)
            {
                // Falls back to image/png when no content type was saved.
                context.Response.ContentType = settings.GetSetting<string>(SettingStructure.Application.Column.CustomImageContentType, "image/png");
                context.Response.BinaryWrite(image);
            }
            else
            {
                context.Response.ContentType = "image/jpeg";
                // MapPath turns the setting's virtual path into a file path on disk.
                context.Response.WriteFile(context.Server.MapPath(Settings.Default.LogoPicture));
            }
        }
    }
}
