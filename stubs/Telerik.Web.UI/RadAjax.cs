// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadAjaxManager (the
// page's postback channel for client script: the global function ajaxRequest(arg) posts back to it
// and it raises AjaxRequest), RadAjaxManagerProxy, their AjaxSettings (kept, otherwise no-ops:
// every request is a full postback) and RadScriptManager (a ScriptManager).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class AjaxRequestEventArgs : EventArgs
    {
        public AjaxRequestEventArgs(string argument) { Argument = argument; }
        public string Argument { get; }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class AjaxUpdatedControl
    {
        public AjaxUpdatedControl() { }
        public AjaxUpdatedControl(string controlId, string loadingPanelId) { ControlID = controlId; LoadingPanelID = loadingPanelId; }
        public string ControlID { get; set; }
        public string LoadingPanelID { get; set; }
        public Unit UpdatePanelHeight { get; set; }
    }

    public class AjaxUpdatedControlsCollection : Collection<AjaxUpdatedControl> { }

    [ParseChildren(true), PersistChildren(false)]
    public class AjaxSetting
    {
        public AjaxSetting() { }
        public AjaxSetting(string ajaxControlId) { AjaxControlID = ajaxControlId; }
        public string AjaxControlID { get; set; }
        public string EventName { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public AjaxUpdatedControlsCollection UpdatedControls { get; } = new AjaxUpdatedControlsCollection();
    }

    /// <summary>Which controls would be updated by which: stored only, since every request here is a
    /// full postback.</summary>
    public class AjaxSettingsCollection : Collection<AjaxSetting>
    {
        public void AddAjaxSetting(Control ajaxifiedControl, Control updatedControl) =>
            AddAjaxSetting(ajaxifiedControl, updatedControl, null);

        public void AddAjaxSetting(Control ajaxifiedControl, Control updatedControl, string loadingPanelId)
        {
            if (ajaxifiedControl == null || updatedControl == null) return;
            AjaxSetting s = this.FirstOrDefault(x => x.AjaxControlID == ajaxifiedControl.ID);
            if (s == null) Add(s = new AjaxSetting(ajaxifiedControl.ID));
            if (!s.UpdatedControls.Any(u => u.ControlID == updatedControl.ID))
                s.UpdatedControls.Add(new AjaxUpdatedControl(updatedControl.ID, loadingPanelId));
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public abstract class RadAjaxControl : Control
    {
        public delegate void AjaxRequestDelegate(object sender, AjaxRequestEventArgs e);

        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public AjaxSettingsCollection AjaxSettings { get; } = new AjaxSettingsCollection();

        /// <summary>Accepted from markup and ignored.</summary>
        public bool EnableAJAX { get; set; } = true;
        public string DefaultLoadingPanelID { get; set; }
        public bool EnablePageHeadUpdate { get; set; }
        public bool EnableHistory { get; set; }
    }

    /// <summary>The page's AJAX manager. It defines the client functions ajaxRequest(argument) and
    /// ajaxRequestWithTarget(target, argument): the first posts back to this manager, which raises
    /// AjaxRequest with the argument. A page in a RadWindow can call parent.ajaxRequest(arg).</summary>
    public class RadAjaxManager : RadAjaxControl, IPostBackEventHandler
    {
        private static readonly object CurrentKey = new object();

        public event AjaxRequestDelegate AjaxRequest;

        /// <summary>The page's manager (the first one initialized), or null.</summary>
        public static RadAjaxManager GetCurrent(Page page) => page?.Items[CurrentKey] as RadAjaxManager;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null && Page.Items[CurrentKey] == null) Page.Items[CurrentKey] = this;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page == null || GetCurrent(Page) != this) return;
            Page.ClientScript.GetPostBackEventReference(this, string.Empty);
            Page.ClientScript.RegisterClientScriptBlock(typeof(RadAjaxManager), "ajaxRequest",
                "window.ajaxRequest = function (arg) { __doPostBack('" + RenderUtil.Js(UniqueID) + "', arg == null ? '' : String(arg)); };\n" +
                "window.ajaxRequestWithTarget = function (target, arg) { __doPostBack(target, arg == null ? '' : String(arg)); };", true);
        }

        public void RaisePostBackEvent(string eventArgument) => OnAjaxRequest(new AjaxRequestEventArgs(eventArgument ?? string.Empty));

        protected virtual void OnAjaxRequest(AjaxRequestEventArgs e) => AjaxRequest?.Invoke(this, e);
    }

    /// <summary>Stands in for a manager in a content page or user control; does nothing.</summary>
    public class RadAjaxManagerProxy : RadAjaxControl { }

    /// <summary>A ScriptManager (UpdatePanels need one on the page).</summary>
    public class RadScriptManager : ScriptManager { }
}
