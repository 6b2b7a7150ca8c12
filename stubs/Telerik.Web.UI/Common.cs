// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): the shared base of the
// stand-in's web controls (Skin and a few attributes accepted for markup compatibility), the data
// source helper used by the grid and the combo box, the skin registry (Telerik.Web.SkinRegistrar)
// and a marker type for the Telerik.Web.UI.GridExcelBuilder namespace.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>Base of the stand-in's WebControls: keeps Skin (the skin itself comes from
    /// RadSkinManager) and merges the control's own CSS class with the user's CssClass.</summary>
    public abstract class RadWebControl : WebControl
    {
        protected RadWebControl(HtmlTextWriterTag tag) : base(tag) { }

        public virtual string Skin
        {
            get { return (string)ViewState["Skin"] ?? string.Empty; }
            set { ViewState["Skin"] = value; }
        }

        /// <summary>Accepted from markup and ignored.</summary>
        public string RenderMode { get; set; }
        /// <summary>Accepted from markup and ignored.</summary>
        public bool EnableEmbeddedSkins { get; set; } = true;

        /// <summary>The CSS class the control always carries, before the user's CssClass.</summary>
        protected virtual string BaseCssClass => null;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            RenderUtil.AddAttributesWithClass(this, BaseCssClass, () => base.AddAttributesToRender(writer));
        }
    }

    internal static class RenderUtil
    {
        /// <summary>Runs the base attribute rendering with CssClass temporarily prefixed by
        /// baseClass (rendering happens after view state is saved, so nothing is persisted).</summary>
        internal static void AddAttributesWithClass(WebControl c, string baseClass, Action render)
        {
            string own = c.CssClass;
            if (!string.IsNullOrEmpty(baseClass)) c.CssClass = (baseClass + " " + own).Trim();
            render();
            c.CssClass = own;
        }

        internal static string Js(string s) => HttpUtility.JavaScriptStringEncode(s ?? string.Empty);
    }

    /// <summary>Resolves DataSource (IEnumerable or IListSource) or DataSourceID (an IDataSource
    /// control found through the naming containers) into an item list.</summary>
    internal static class DataSourceHelper
    {
        internal static IEnumerable GetData(Control owner, object dataSource, string dataSourceId)
        {
            if (!string.IsNullOrEmpty(dataSourceId))
            {
                IDataSource ds = null;
                for (Control c = owner.NamingContainer; c != null && ds == null; c = c.NamingContainer)
                    ds = c.FindControl(dataSourceId) as IDataSource;
                if (ds == null)
                    throw new HttpException("DataSourceID '" + dataSourceId + "' of '" + owner.ID + "' names no data source control.");
                IEnumerable result = null;
                ds.GetView(string.Empty).Select(DataSourceSelectArguments.Empty, d => result = d);
                return result ?? new object[0];
            }
            if (dataSource is IListSource ls)
            {
                IList list = ls.GetList();
                if (ls.ContainsListCollection && list is ITypedList tl && list.Count > 0)
                {
                    var props = tl.GetItemProperties(new PropertyDescriptor[0]);
                    if (props.Count > 0) return props[0].GetValue(list[0]) as IEnumerable;
                }
                return list;
            }
            if (dataSource is string) throw new HttpException("DataSource must be a list, not a string.");
            return dataSource as IEnumerable;
        }

        /// <summary>The properties of the list's items: from ITypedList, the element type of
        /// IEnumerable&lt;T&gt;, or the first item.</summary>
        internal static PropertyDescriptorCollection GetItemProperties(IEnumerable data, IList<object> items)
        {
            if (data is ITypedList tl) return tl.GetItemProperties(new PropertyDescriptor[0]);
            Type t = data?.GetType().GetInterfaces().Concat(new[] { data.GetType() })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                ?.GetGenericArguments()[0];
            if (t != null && t != typeof(object)) return TypeDescriptor.GetProperties(t);
            if (items != null && items.Count > 0 && items[0] != null) return TypeDescriptor.GetProperties(items[0]);
            return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
        }
    }
}

namespace Telerik.Web
{
    /// <summary>The stand-in's embedded skins: each is a stylesheet embedded as
    /// "Telerik.Web.UI.Skins.NAME.css".</summary>
    public static class SkinRegistrar
    {
        private const string Prefix = "Telerik.Web.UI.Skins.";

        /// <summary>The names of the embedded skins (the same set for every control type).</summary>
        public static List<string> GetEmbeddedSkinNames(Type controlType)
        {
            return typeof(SkinRegistrar).Assembly.GetManifestResourceNames()
                .Where(n => n.StartsWith(Prefix, StringComparison.Ordinal) && n.EndsWith(".css", StringComparison.Ordinal))
                .Select(n => n.Substring(Prefix.Length, n.Length - Prefix.Length - 4))
                .OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        /// <summary>The stylesheet of a skin, or null when there is no such skin.</summary>
        internal static string GetSkinCss(string skin)
        {
            if (string.IsNullOrEmpty(skin)) return null;
            using (Stream s = typeof(SkinRegistrar).Assembly.GetManifestResourceStream(Prefix + skin + ".css"))
            {
                if (s == null) return null;
                using (var r = new StreamReader(s)) return r.ReadToEnd();
            }
        }
    }
}

namespace Telerik.Web.UI.GridExcelBuilder
{
    /// <summary>Marks the namespace, which the interface imports but does not use: the stand-in
    /// has no Excel export.</summary>
    public static class ExcelExportSupport
    {
        public const bool Available = false;
    }
}
