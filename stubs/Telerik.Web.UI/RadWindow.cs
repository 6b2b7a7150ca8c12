// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadWindow, a box over the
// page with a title bar and an iframe showing NavigateUrl, rendered while VisibleOnPageLoad is
// true; closing it (its close link, or window.frameElement.radWindow.close(arg) from the page in
// the frame) hides it and, at the next postback, sets VisibleOnPageLoad to false. RadWindowManager
// holds windows declared in its Windows collection.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    [Flags]
    public enum WindowBehaviors
    {
        None = 0,
        Resize = 1,
        Minimize = 2,
        Close = 4,
        Pin = 8,
        Maximize = 16,
        Move = 32,
        Reload = 64,
        Default = Resize | Minimize | Close | Pin | Maximize | Move | Reload
    }

    public class RadWindow : RadWebControl, IPostBackDataHandler
    {
        public RadWindow() : base(HtmlTextWriterTag.Div)
        {
            Width = Unit.Pixel(300);
            Height = Unit.Pixel(300);
        }

        public string NavigateUrl
        {
            get { return (string)ViewState["NavigateUrl"] ?? string.Empty; }
            set { ViewState["NavigateUrl"] = value; }
        }

        /// <summary>The window shows on every page load while this is true.</summary>
        public bool VisibleOnPageLoad
        {
            get { return (bool?)ViewState["VisibleOnPageLoad"] ?? false; }
            set { ViewState["VisibleOnPageLoad"] = value; }
        }

        public string Title
        {
            get { return (string)ViewState["Title"] ?? string.Empty; }
            set { ViewState["Title"] = value; }
        }

        /// <summary>Only Close is honoured (it shows the close link).</summary>
        public WindowBehaviors Behaviors
        {
            get { return (WindowBehaviors?)ViewState["Behaviors"] ?? WindowBehaviors.Default; }
            set { ViewState["Behaviors"] = value; }
        }

        /// <summary>Shows a shade over the page behind the window.</summary>
        public bool Modal
        {
            get { return (bool?)ViewState["Modal"] ?? false; }
            set { ViewState["Modal"] = value; }
        }

        /// <summary>The name of a client function called as f(window, args) when the window closes;
        /// args.get_argument() gives the argument passed to close(arg).</summary>
        public string OnClientClose { get; set; }
        /// <summary>Accepted from markup and ignored.</summary>
        public bool VisibleStatusbar { get; set; }
        public bool ReloadOnShow { get; set; }
        public bool ShowContentDuringLoad { get; set; }
        public bool DestroyOnClose { get; set; }
        public bool KeepInScreenBounds { get; set; }
        public bool AutoSize { get; set; }

        protected override string BaseCssClass => "RadWindow";

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // A close on the client clears VisibleOnPageLoad in this stub. In Telerik's window the
            // property stays true, so the window shows again after every postback until server
            // code sets it to false.
            if (postCollection[postDataKey] == "closed") VisibleOnPageLoad = false;
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (VisibleOnPageLoad && Page != null)
                Page.ClientScript.RegisterClientScriptBlock(typeof(RadWindow), "RadWindowScript", Script, true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // A hidden window writes no markup at all, so no script can open it later. Telerik's
            // window renders its client object and can be shown from script.
            if (!VisibleOnPageLoad) return;
            if (Modal)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_modal");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rwModal");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.RenderEndTag();
            }
            if (!string.IsNullOrEmpty(OnClientClose)) writer.AddAttribute("data-onclose", OnClientClose);
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_state");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, "open");
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rwTitlebar");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rwTitle");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.WriteEncodedText(Title);
            writer.RenderEndTag();
            if ((Behaviors & WindowBehaviors.Close) != 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rwClose");
                writer.AddAttribute(HtmlTextWriterAttribute.Title, "Close");
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "RadWindowClose('" + ClientID + "');return false;");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write("&times;");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_frame");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, ID ?? ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "rwContent");
            writer.AddAttribute(HtmlTextWriterAttribute.Src, string.IsNullOrEmpty(NavigateUrl) ? "about:blank" : ResolveClientUrl(NavigateUrl));
            writer.AddAttribute("frameborder", "0");
            writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.Write("<script type=\"text/javascript\">RadWindowAttach('" + ClientID + "');</script>");
        }

        private const string Script = @"function RadWindowClose(id, arg) {
  var d = document.getElementById(id); if (!d || d.style.display === 'none') return;
  d.style.display = 'none';
  var s = document.getElementById(id + '_state'); if (s) s.value = 'closed';
  var m = document.getElementById(id + '_modal'); if (m) m.style.display = 'none';
  var f = d.getAttribute('data-onclose');
  if (f && typeof window[f] === 'function') window[f](RadWindowObject(id), { get_argument: function () { return arg; } });
}
function RadWindowObject(id) {
  return { BrowserWindow: window, close: function (arg) { RadWindowClose(id, arg); }, get_id: function () { return id; } };
}
function RadWindowAttach(id) { var f = document.getElementById(id + '_frame'); if (f) f.radWindow = RadWindowObject(id); }";
    }

    /// <summary>The windows of a RadWindowManager; adding one makes it a child of the manager.</summary>
    public class RadWindowCollection : Collection<RadWindow>
    {
        private readonly RadWindowManager owner;
        internal RadWindowCollection(RadWindowManager owner) { this.owner = owner; }

        protected override void InsertItem(int index, RadWindow item)
        {
            base.InsertItem(index, item);
            owner.Controls.Add(item);
        }
    }

    /// <summary>Holds windows declared in &lt;Windows&gt; and renders them.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class RadWindowManager : RadWebControl
    {
        public RadWindowManager() : base(HtmlTextWriterTag.Div)
        {
            Windows = new RadWindowCollection(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public RadWindowCollection Windows { get; }

        /// <summary>Accepted from markup and ignored.</summary>
        public bool VisibleStatusbar { get; set; }
        /// <summary>
        /// Modal and Behaviors here are not passed on to the windows in Windows. In Telerik, a
        /// window takes the manager's settings unless it sets its own.
        /// </summary>
        public bool Modal { get; set; }
        public WindowBehaviors Behaviors { get; set; } = WindowBehaviors.Default;
        public bool ReloadOnShow { get; set; }
        public bool ShowContentDuringLoad { get; set; }

        protected override void Render(HtmlTextWriter writer) => RenderChildren(writer);
    }
}
