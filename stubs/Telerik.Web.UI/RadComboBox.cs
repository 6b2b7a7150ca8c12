// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadComboBox, a drop-down
// list rendered as an HTML select. It binds DataSource/DataSourceID with DataTextField and
// DataValueField, keeps its items and selection in view state, and raises SelectedIndexChanged
// (with AutoPostBack posting at once) when the user picks another item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum RadComboBoxDropDownAutoWidth { Disabled, Enabled }

    [ParseChildren(true), PersistChildren(false)]
    public class RadComboBoxItem
    {
        private bool selected;

        public RadComboBoxItem() { }
        public RadComboBoxItem(string text) { Text = text; }
        public RadComboBoxItem(string text, string value) { Text = text; Value = value; }

        internal RadComboBox Owner { get; set; }

        public string Text { get; set; } = string.Empty;
        /// <summary>Empty unless set (it does not fall back to Text).</summary>
        public string Value { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;
        public string ToolTip { get; set; }

        /// <summary>Setting true selects this item and unselects the others.</summary>
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (value && Owner != null) foreach (RadComboBoxItem i in Owner.Items) i.selected = false;
                selected = value;
            }
        }

        internal void SetSelectedFlag(bool value) => selected = value;
    }

    public class RadComboBoxItemCollection : Collection<RadComboBoxItem>
    {
        private readonly RadComboBox owner;
        internal RadComboBoxItemCollection(RadComboBox owner) { this.owner = owner; }

        public RadComboBoxItem FindItemByText(string text) => this.FirstOrDefault(i => i.Text == text);
        public RadComboBoxItem FindItemByValue(string value) => this.FirstOrDefault(i => i.Value == value);
        public int FindItemIndexByValue(string value) => IndexOf(FindItemByValue(value));
        public int FindItemIndexByText(string text) => IndexOf(FindItemByText(text));
        public void Add(string text) => Add(new RadComboBoxItem(text));

        protected override void InsertItem(int index, RadComboBoxItem item)
        {
            if (item.Selected) foreach (RadComboBoxItem i in this) i.SetSelectedFlag(false);
            item.Owner = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, RadComboBoxItem item)
        {
            item.Owner = owner;
            base.SetItem(index, item);
        }
    }

    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs
    {
        public RadComboBoxSelectedIndexChangedEventArgs(string text, string oldText, string value, string oldValue)
        {
            Text = text; OldText = oldText; Value = value; OldValue = oldValue;
        }
        public string Text { get; }
        public string OldText { get; }
        public string Value { get; }
        public string OldValue { get; }
    }

    public delegate void RadComboBoxSelectedIndexChangedEventHandler(object sender, RadComboBoxSelectedIndexChangedEventArgs e);

    [ParseChildren(true), PersistChildren(false), ValidationProperty("SelectedValue")]
    public class RadComboBox : RadWebControl, IPostBackDataHandler
    {
        private string pendingValue;
        private RadComboBoxItem oldItem;
        private bool bound, restored;

        /// <summary>
        /// Renders a plain HTML select, unlike Telerik, whose RadComboBox renders its own input and
        /// a client-side drop-down list; here each option's value is the item's index, not its
        /// Value.
        /// </summary>
        public RadComboBox() : base(HtmlTextWriterTag.Select)
        {
            Items = new RadComboBoxItemCollection(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty), MergableProperty(false)]
        public RadComboBoxItemCollection Items { get; }

        [Browsable(false)]
        public object DataSource { get; set; }

        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? string.Empty; }
            set { ViewState["DataSourceID"] = value; }
        }

        public string DataTextField { get; set; }
        public string DataValueField { get; set; }
        public string DataTextFormatString { get; set; }
        /// <summary>Keeps the items already present when binding (otherwise they are replaced).</summary>
        public bool AppendDataBoundItems { get; set; }
        public bool AutoPostBack { get; set; }
        public bool CausesValidation { get; set; }
        public string ValidationGroup { get; set; }
        /// <summary>
        /// Stored and never read in this stub, so the list is never widened to fit long items,
        /// unlike Telerik, where Enabled sizes the drop-down to its widest item.
        /// </summary>
        public RadComboBoxDropDownAutoWidth DropDownAutoWidth { get; set; }
        /// <summary>Accepted from markup and ignored.</summary>
        public string EmptyMessage { get; set; }
        /// <summary>
        /// MarkFirstMatch and AllowCustomText are stored and never read here, so the rendered
        /// select offers no typing, no highlighting of the first matching item and no custom text,
        /// unlike Telerik, which gives the combo an editable input for these.
        /// </summary>
        public bool MarkFirstMatch { get; set; }
        public bool AllowCustomText { get; set; }

        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged;

        protected override string BaseCssClass => "RadComboBox";

        /// <summary>The selected item's index; as in the rendered select, the first item counts as
        /// selected when none is (-1 only when there are no items).</summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Items.Count; i++) if (Items[i].Selected) return i;
                return Items.Count > 0 ? 0 : -1;
            }
            set
            {
                for (int i = 0; i < Items.Count; i++) Items[i].SetSelectedFlag(i == value);
            }
        }

        [Browsable(false)]
        public RadComboBoxItem SelectedItem => SelectedIndex >= 0 ? Items[SelectedIndex] : null;

        /// <summary>The selected item's Value ("" when none). Setting it selects the item with that
        /// value; before the items are bound the value is kept and applied after DataBind.</summary>
        [Browsable(false)]
        public string SelectedValue
        {
            get { return SelectedItem?.Value ?? string.Empty; }
            set
            {
                int i = Items.FindItemIndexByValue(value);
                if (i >= 0) { SelectedIndex = i; pendingValue = null; }
                else pendingValue = value;
            }
        }

        /// <summary>The selected item's Text; setting it selects the item with that text.</summary>
        public string Text
        {
            get { return SelectedItem?.Text ?? string.Empty; }
            // Text that matches no item is ignored and leaves the selection as it was, unlike
            // Telerik with AllowCustomText, where any typed text is kept as the combo's Text.
            set { int i = Items.FindItemIndexByText(value); if (i >= 0) SelectedIndex = i; }
        }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);   // evaluates the data-binding expressions (e.g. SelectedValue='<%# Bind("X") %>')
            bound = true;
            IEnumerable data = DataSourceHelper.GetData(this, DataSource, DataSourceID);
            if (data != null)
            {
                if (!AppendDataBoundItems) Items.Clear();
                foreach (object o in data)
                {
                    object text = string.IsNullOrEmpty(DataTextField) ? o : DataBinder.Eval(o, DataTextField);
                    object value = string.IsNullOrEmpty(DataValueField) ? text : DataBinder.Eval(o, DataValueField);
                    string t = string.IsNullOrEmpty(DataTextFormatString)
                        ? Convert.ToString(text, CultureInfo.CurrentCulture)
                        : string.Format(CultureInfo.CurrentCulture, DataTextFormatString, text);
                    Items.Add(new RadComboBoxItem(t, Convert.ToString(value, CultureInfo.CurrentCulture)));
                }
            }
            if (pendingValue != null)
            {
                int i = Items.FindItemIndexByValue(pendingValue);
                if (i >= 0) SelectedIndex = i;
                pendingValue = null;
            }
        }

        protected override object SaveViewState()
        {
            int n = Items.Count;
            var texts = new string[n]; var values = new string[n]; var flags = new int[n];
            for (int i = 0; i < n; i++)
            {
                texts[i] = Items[i].Text; values[i] = Items[i].Value;
                flags[i] = (Items[i].Selected ? 1 : 0) | (Items[i].Enabled ? 0 : 2);
            }
            return new object[] { base.SaveViewState(), texts, values, flags };
        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState is object[] a && a.Length == 4)
            {
                base.LoadViewState(a[0]);
                var texts = (string[])a[1]; var values = (string[])a[2]; var flags = (int[])a[3];
                Items.Clear();
                for (int i = 0; i < texts.Length; i++)
                {
                    var item = new RadComboBoxItem(texts[i], values[i]) { Enabled = (flags[i] & 2) == 0 };
                    Items.Add(item);
                    item.SetSelectedFlag((flags[i] & 1) != 0);
                }
                pendingValue = null;
                restored = true;
            }
            else base.LoadViewState(savedState);
        }

        /// <summary>With DataSourceID, binds by itself when its items did not come from view state.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!bound && !restored && !string.IsNullOrEmpty(DataSourceID)) DataBind();
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            if (!IsEnabled) return false;
            string posted = postCollection[postDataKey];
            if (!int.TryParse(posted, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index)
                || index < 0 || index >= Items.Count || index == SelectedIndex)
                return false;
            oldItem = SelectedItem;
            SelectedIndex = index;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            if (CausesValidation) Page?.Validate(ValidationGroup);
            OnSelectedIndexChanged(new RadComboBoxSelectedIndexChangedEventArgs(
                Text, oldItem?.Text ?? string.Empty, SelectedValue, oldItem?.Value ?? string.Empty));
        }

        protected virtual void OnSelectedIndexChanged(RadComboBoxSelectedIndexChangedEventArgs e) => SelectedIndexChanged?.Invoke(this, e);

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (AutoPostBack && Page != null && IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty), true);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int selected = SelectedIndex;
            for (int i = 0; i < Items.Count; i++)
            {
                RadComboBoxItem item = Items[i];
                writer.WriteBeginTag("option");
                writer.WriteAttribute("value", i.ToString(CultureInfo.InvariantCulture));
                if (i == selected) writer.WriteAttribute("selected", "selected");
                if (!item.Enabled) writer.WriteAttribute("disabled", "disabled");
                if (!string.IsNullOrEmpty(item.ToolTip)) writer.WriteAttribute("title", item.ToolTip, true);
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.WriteEncodedText(item.Text ?? string.Empty);
                writer.WriteEndTag("option");
            }
        }
    }
}
