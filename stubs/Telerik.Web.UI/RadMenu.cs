// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadMenu, a menu rendered
// as nested lists of links; items come from markup (<Items>) or code and honour Visible, Enabled
// and Selected (class "selected").
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;

namespace Telerik.Web.UI
{
    [ParseChildren(true), PersistChildren(false)]
    public class RadMenuItem
    {
        public RadMenuItem() { }
        public RadMenuItem(string text) { Text = text; }
        public RadMenuItem(string text, string navigateUrl) { Text = text; NavigateUrl = navigateUrl; }

        public string Text { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        /// <summary>Resolved as a HyperLink's NavigateUrl ("~/", or relative to the menu's file).</summary>
        public string NavigateUrl { get; set; } = string.Empty;
        public string Target { get; set; }
        public string ToolTip { get; set; }
        public string CssClass { get; set; }
        public bool Selected { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool IsSeparator { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public RadMenuItemCollection Items { get; } = new RadMenuItemCollection();
    }

    public class RadMenuItemCollection : Collection<RadMenuItem>
    {
        public RadMenuItem FindItemByText(string text)
        {
            foreach (RadMenuItem i in this) if (i.Text == text) return i;
            return null;
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class RadMenu : RadWebControl
    {
        public RadMenu() : base(HtmlTextWriterTag.Ul) { }

        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public RadMenuItemCollection Items { get; } = new RadMenuItemCollection();

        /// <summary>Accepted from markup and ignored.</summary>
        public string Flow { get; set; }
        public bool EnableRoundedCorners { get; set; }

        protected override string BaseCssClass => "RadMenu rmRootGroup";

        protected override void RenderContents(HtmlTextWriter writer) => RenderItems(writer, Items);

        private void RenderItems(HtmlTextWriter writer, RadMenuItemCollection items)
        {
            foreach (RadMenuItem item in items)
            {
                if (!item.Visible) continue;
                string cls = "rmItem" + (item.Selected ? " selected" : string.Empty) + (item.IsSeparator ? " rmSeparator" : string.Empty)
                    + (string.IsNullOrEmpty(item.CssClass) ? string.Empty : " " + item.CssClass);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, cls);
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (!item.IsSeparator)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rmLink");
                    if (item.Enabled && !string.IsNullOrEmpty(item.NavigateUrl)) writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(item.NavigateUrl));
                    if (!string.IsNullOrEmpty(item.Target)) writer.AddAttribute(HtmlTextWriterAttribute.Target, item.Target);
                    if (!string.IsNullOrEmpty(item.ToolTip)) writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.WriteEncodedText(item.Text);
                    writer.RenderEndTag();
                }
                // Child groups are always written out as nested lists, with no script to show or
                // hide them, unlike Telerik's menu, which opens them as flyouts.
                if (item.Items.Count > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rmGroup");
                    writer.RenderBeginTag(HtmlTextWriterTag.Ul);
                    RenderItems(writer, item.Items);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }
}
