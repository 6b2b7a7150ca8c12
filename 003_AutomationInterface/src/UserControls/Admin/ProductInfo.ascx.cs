/*
 * Shows the product's registration status, which comes from a single call to Product.Check on
 * first load. That call's result fills the status message and colour, the registration code, the
 * token and the activation date. A pre-render handler copies the token into the rendered value
 * attribute of its box.
 */
using Automation.Foundation;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Automation.Interface.UserControls.Admin
{
    public partial class ProductInfo : System.Web.UI.UserControl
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
            CheckInfo productInfo;
            Product.Check(out productInfo);
            lbStutus.Text = productInfo.Message;
            // Only "Red" and "Green" change the colour; any other value leaves the label's colour
            // from the markup.
            if (productInfo.MesageColor == "Red")
            {
                lbStutus.ForeColor = System.Drawing.Color.Red;
            }
            else if (productInfo.MesageColor == "Green")
            {
                lbStutus.ForeColor = System.Drawing.Color.Green;
            }
            lbProductId.Text = productInfo.RegCode;
            tbxToken.Text = productInfo.Token;
            // The activation date is nullable; when it is null the expiration label keeps its
            // markup text.
            if (productInfo.ActiveDate != null)
            {
                lbExpirationDate.Text = ((DateTime)productInfo.ActiveDate).ToShortDateString();
            }
        }

        protected void rtbToken_PreRender(object sender, EventArgs e)
        {
            // Copying the text into the value attribute just before output makes the token appear
            // in the rendered box on every render, postbacks included.
            tbxToken.Attributes["value"] = tbxToken.Text;
        }
    }
}
