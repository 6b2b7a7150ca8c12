/*
 * Lets an admin change the site's look: the skin, a custom title text and a custom title image. On
 * first load the skin list is built from the skins embedded for the grid control, minus a fixed
 * set, and the saved skin is selected. The title and the preview image are filled in as well. Each
 * other control saves its own setting as soon as it is used, with no shared submit. A new skin is
 * saved and then the page is requested again. An uploaded image is checked by content type and
 * passed through the picture helper with the configured logo height. The bytes are then stored
 * along with their content type.
 */
using Automation.Foundation;
using Automation.Foundation.Data;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Telerik.Web;
using Telerik.Web.UI;
using Automation.Foundation.Common;
using Automation.Interface.Properties;

namespace Automation.Interface.UserControls.Admin
{
    public partial class Design : System.Web.UI.UserControl
    {
        SettingsService settings = new SettingsService();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                lblMessage.ForeColor = System.Drawing.Color.Red;
                Fill();
            }
        }

        private void Fill()
        {
            // Passes false as the fallback, so an unsaved flag shows as unchecked.
            cbCustomTitleImage.Checked = settings.GetSetting<bool>(SettingStructure.Application.Column.UseCustomImage, false);

            // The list is taken from the skins embedded for the grid control; the lines below
            // remove a fixed set of names so they cannot be chosen.
            List<string> themeList = SkinRegistrar.GetEmbeddedSkinNames(typeof(RadGrid));
            if (themeList.Contains("Telerik")) { themeList.Remove("Telerik"); };
            if (themeList.Contains("Windows7")) { themeList.Remove("Windows7"); };
            if (themeList.Contains("Office2010Blue")) { themeList.Remove("Office2010Blue"); };           
            if (themeList.Contains("Office2007")) { themeList.Remove("Office2007"); };
            if (themeList.Contains("Office2010Black")) { themeList.Remove("Office2010Black"); };
            if (themeList.Contains("Office2010Silver")) { themeList.Remove("Office2010Silver"); };
            if (themeList.Contains("Material")) { themeList.Remove("Material"); };
            rcbSkin.DataSource = themeList;
            rcbSkin.DataBind();

            string skin = settings.GetSetting<string>(SettingStructure.Application.Column.DesignSkin, SettingStructure.Application.Default.DesignSkin);
            // A saved skin that is not in the list, such as one removed above, is shown as
            // "Default".
            if (!themeList.Contains(skin)) { skin = "Default"; };
            rcbSkin.SelectedValue = skin;

            rtbTitle.Text = settings.GetSetting<string>(SettingStructure.Application.Column.CustomTitle);

            // The preview always points at the handler with custom=use, whatever the checkbox
            // says.
            ImageCustom.ImageUrl = "~/Design/handler/ShowTitleImage.ashx?custom=use";            
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            if (!fuPicture.HasFile)
            {
                lblMessage.Text = "Please select image file to upload";
                return;
            }

            // The check uses the content type reported with the upload; for example, "image/jpeg"
            // passes and "image/bmp" is turned away.
            string type = fuPicture.PostedFile.ContentType.ToLower();

            if (!type.Contains("gif") && !type.Contains("jpeg") && !type.Contains("png"))
            {
                lblMessage.Text = "Please select image file of type jpg, gif or png";
                return;
            }

            // Building the bitmap decodes the stream, so content that is not an image throws here,
            // before anything is saved.
            System.Drawing.Image image = new System.Drawing.Bitmap(fuPicture.PostedFile.InputStream);

            var picture = new Picture();

            // The configured logo height from the application settings is passed along with the
            // decoded image.
            System.Drawing.Image newImage = picture.CreateImage(image, Settings.Default.LogoPictureHeight);

            byte[] newImageBytes = picture.ImageToBytes(newImage);

            // ImageToBytes writes a PNG, so that is the type the handler serves the bytes with.
            settings.SetSetting(SettingStructure.Application.Column.CustomImageContentType, "image/png");

            // The content type is written first, then the image bytes, as two separate settings.
            settings.SetSetting(SettingStructure.Application.Column.CustomImage, newImageBytes);

            // Clears any earlier validation message after a successful save.
            lblMessage.Text = String.Empty;

            // Dispose is reached only if nothing above throws, so the bitmaps are released only on
            // success.
            image.Dispose();
            newImage.Dispose();
        }

        protected void cbCustomTitleImage_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox saves its state immediately, without waiting for an upload or any other
            // action.
            settings.SetSetting(SettingStructure.Application.Column.UseCustomImage, cbCustomTitleImage.Checked);
        }      

        protected void rcbSkin_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            settings.SetSetting(SettingStructure.Application.Column.DesignSkin, rcbSkin.SelectedValue);

            // Requesting the page again after the save makes it render with the new skin.
            Response.Redirect("/Pages/Admin/Design.aspx");
        }

        protected void lbApplyTitle_Click(object sender, EventArgs e)
        {
            // The title is saved only when this link is clicked, not on other postbacks.
            settings.SetSetting(SettingStructure.Application.Column.CustomTitle, rtbTitle.Text);
        }
    }
}
