// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadToolTip, a hidden box
// with Text (and any child content) shown while the mouse is over the target control, and
// RadSkinManager, which puts the chosen embedded skin's stylesheet into the page.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web;

namespace Telerik.Web.UI
{
    [ParseChildren(false), PersistChildren(true)]
    public class RadToolTip : RadWebControl
    {
        public RadToolTip() : base(HtmlTextWriterTag.Div) { }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        /// <summary>The ID of the control the tip belongs to (a server ID looked up through the
        /// naming containers, or a client ID when IsClientID is true).</summary>
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? string.Empty; }
            set { ViewState["TargetControlID"] = value; }
        }

        public bool IsClientID { get; set; }
        /// <summary>Shows the tip from the start (it hides when the mouse leaves the target).</summary>
        public bool VisibleOnPageLoad
        {
            get { return (bool?)ViewState["VisibleOnPageLoad"] ?? false; }
            set { ViewState["VisibleOnPageLoad"] = value; }
        }

        protected override string BaseCssClass => "RadToolTip";

        private string TargetClientId()
        {
            string id = TargetControlID;
            if (string.IsNullOrEmpty(id) || IsClientID) return id;
            for (Control c = NamingContainer; c != null; c = c.NamingContainer)
            {
                Control t = c.FindControl(id);
                if (t != null) return t.ClientID;
            }
            return id;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page == null) return;
            Page.ClientScript.RegisterClientScriptBlock(typeof(RadToolTip), "RadToolTipScript", Script, true);
            string target = TargetClientId();
            if (!string.IsNullOrEmpty(target))
                Page.ClientScript.RegisterStartupScript(typeof(RadToolTip), "tip_" + ClientID,
                    "RadToolTipAttach('" + RenderUtil.Js(target) + "','" + ClientID + "');", true);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddStyleAttribute("position", "absolute");
            if (!VisibleOnPageLoad) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text);
            RenderChildren(writer);
        }

        private const string Script = @"function RadToolTipAttach(targetId, tipId) {
  var t = document.getElementById(targetId), tip = document.getElementById(tipId); if (!t || !tip) return;
  if (tip.parentNode !== document.body) document.body.appendChild(tip);
  t.addEventListener('mouseover', function () { var r = t.getBoundingClientRect();
    tip.style.left = (r.left + window.pageXOffset) + 'px'; tip.style.top = (r.bottom + window.pageYOffset + 4) + 'px'; tip.style.display = 'block'; });
  t.addEventListener('mouseout', function () { tip.style.display = 'none'; });
}";
    }

    /// <summary>Puts the stylesheet of Skin (one of SkinRegistrar's embedded skins; "Default" when
    /// unknown) into the page head as a &lt;style&gt; block, or in place when there is no server head.</summary>
    public class RadSkinManager : Control
    {
        private bool addedToHead;

        public string Skin
        {
            get { return (string)ViewState["Skin"] ?? "Default"; }
            set { ViewState["Skin"] = value; }
        }

        /// <summary>Accepted from markup and ignored.</summary>
        public bool ShowChooser { get; set; }

        private string StyleBlock()
        {
            string css = SkinRegistrar.GetSkinCss(Skin) ?? SkinRegistrar.GetSkinCss("Default") ?? string.Empty;
            return "<style type=\"text/css\" id=\"RadSkin_" + HttpUtility.HtmlAttributeEncode(Skin) + "\">\n" + css + "\n</style>";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page?.Header != null)
            {
                Page.Header.Controls.Add(new LiteralControl(StyleBlock()));
                addedToHead = true;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!addedToHead) writer.Write(StyleBlock());
        }
    }
}
