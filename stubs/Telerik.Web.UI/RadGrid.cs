// Part of the stand-in for Telerik UI for ASP.NET AJAX (Telerik.Web.UI): RadGrid, a data grid
// rendered as an HTML table. It binds through NeedDataSource (or DataSource/DataSourceID), keeps
// its data keys and edit state in view state so the rows and their template controls are rebuilt
// on postback, opens edit and insert forms on the Edit/InitInsert commands, raises Update/Insert/
// Item commands, and posts a RowDrop event when a row is dragged onto another.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    [ParseChildren(true), PersistChildren(false)]
    public class RadGrid : RadWebControl, INamingContainer, IPostBackEventHandler
    {
        private string[] autoColumnNames = new string[0];
        private List<GridColumn> autoColumns;
        private bool bound, restored;

        public RadGrid() : base(HtmlTextWriterTag.Div)
        {
            MasterTableView = new GridTableView(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridTableView MasterTableView { get; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridClientSettings ClientSettings { get; } = new GridClientSettings();

        /// <summary>An IEnumerable or IListSource; usually set in the NeedDataSource handler.</summary>
        [Browsable(false)]
        public object DataSource { get; set; }

        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? string.Empty; }
            set { ViewState["DataSourceID"] = value; }
        }

        /// <summary>Adds a bound column for every simple field of the data (true by default, as in
        /// the real grid).</summary>
        public bool AutoGenerateColumns { get; set; } = true;
        /// <summary>Accepted from markup and ignored (no paging, sorting or selection).</summary>
        public bool AllowPaging { get; set; }
        public int PageSize { get; set; } = 10;
        public bool AllowSorting { get; set; }
        public bool AllowMultiRowSelection { get; set; }

        /// <summary>The data rows, by item index.</summary>
        [Browsable(false)]
        public GridDataItemCollection Items { get; } = new GridDataItemCollection();

        public event GridNeedDataSourceEventHandler NeedDataSource;
        public event GridItemEventHandler ItemCreated;
        public event GridItemEventHandler ItemDataBound;
        public event GridCommandEventHandler ItemCommand;
        public event GridCommandEventHandler UpdateCommand;
        public event GridCommandEventHandler InsertCommand;
        public event GridCommandEventHandler DeleteCommand;
        public event GridCommandEventHandler EditCommand;
        public event GridCommandEventHandler CancelCommand;
        public event GridDragDropEventHandler RowDrop;

        internal List<object[]> KeyRows { get; private set; } = new List<object[]>();
        /// <summary>The item index of the row whose edit form is open, or -1.</summary>
        internal int EditIndex { get; set; } = -1;
        internal bool Inserting { get; set; }

        protected override string BaseCssClass => "RadGrid";

        /// <summary>
        /// Dragging also turns on when a RowDrop handler is attached, while Telerik's grid drags
        /// rows only when ClientSettings.AllowRowsDragDrop is true. Only one row is dragged at a
        /// time here, where the real grid can drag all selected rows together.
        /// </summary>
        private bool DragEnabled => ClientSettings.AllowRowsDragDrop || RowDrop != null;

        /// <summary>The markup's columns followed by the auto-generated ones.</summary>
        internal IList<GridColumn> EffectiveColumns
        {
            get
            {
                if (autoColumns == null)
                    autoColumns = autoColumnNames.Select(n => (GridColumn)new GridBoundColumn { DataField = n, HeaderText = n }).ToList();
                return MasterTableView.Columns.Concat(autoColumns).ToList();
            }
        }

        /// <summary>Raises NeedDataSource and binds again (closing nothing: an open form stays open).</summary>
        public void Rebind()
        {
            OnNeedDataSource(new GridNeedDataSourceEventArgs());
            BindData();
        }

        /// <summary>Binds DataSource (or DataSourceID); when neither is set, asks NeedDataSource.</summary>
        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            if (DataSource == null && string.IsNullOrEmpty(DataSourceID))
                OnNeedDataSource(new GridNeedDataSourceEventArgs());
            BindData();
        }

        protected virtual void OnNeedDataSource(GridNeedDataSourceEventArgs e) => NeedDataSource?.Invoke(this, e);
        protected virtual void OnItemCreated(GridItemEventArgs e) => ItemCreated?.Invoke(this, e);
        protected virtual void OnItemDataBound(GridItemEventArgs e) => ItemDataBound?.Invoke(this, e);
        protected virtual void OnRowDrop(GridDragDropEventArgs e) => RowDrop?.Invoke(this, e);

        private void BindData()
        {
            IEnumerable data = DataSourceHelper.GetData(this, DataSource, DataSourceID);
            var list = new List<object>();
            if (data != null) foreach (object o in data) list.Add(o);
            PropertyDescriptorCollection props = DataSourceHelper.GetItemProperties(data, list);

            if (MasterTableView.AutoGenerateColumns)
            {
                var declared = new HashSet<string>(MasterTableView.Columns.Select(c => c.UniqueName));
                autoColumnNames = props.Cast<PropertyDescriptor>()
                    .Where(p => IsSimple(p.PropertyType) && !declared.Contains(p.Name))
                    .Select(p => p.Name).ToArray();
            }
            else autoColumnNames = new string[0];
            autoColumns = null;

            string[] keys = MasterTableView.DataKeyNames;
            KeyRows = list.Select(o => keys.Select(k => Normalize(DataBinder.Eval(o, k))).ToArray()).ToList();
            if (EditIndex >= list.Count) EditIndex = -1;
            BuildItems(list, props);
            bound = true;
            ChildControlsCreated = true;
        }

        private static object Normalize(object v) => v is DBNull ? null : v;

        private static bool IsSimple(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid);
        }

        /// <summary>Builds the rows: from data when binding, or from view state (data == null) on
        /// postback, in the same order so each row's controls get their view state back.</summary>
        private void BuildItems(IList<object> data, PropertyDescriptorCollection props)
        {
            Controls.Clear();
            Items.Clear();
            GridTableView view = MasterTableView;
            IList<GridColumn> cols = EffectiveColumns;
            int span = Math.Max(1, cols.Count(c => c.Visible));
            bool cmdTop = view.CommandItemDisplay == GridCommandItemDisplay.Top || view.CommandItemDisplay == GridCommandItemDisplay.TopAndBottom;
            bool cmdBottom = view.CommandItemDisplay == GridCommandItemDisplay.Bottom || view.CommandItemDisplay == GridCommandItemDisplay.TopAndBottom;
            object insertData = data == null ? null : new GridInsertionObject(props,
                cols.OfType<GridBoundColumn>().Select(c => c.DataField).Concat(view.DataKeyNames));

            if (view.ShowHeader)
            {
                var header = new GridHeaderItem(view) { ID = "hdr", CssClass = "rgHeaderRow" };
                foreach (GridColumn col in cols)
                {
                    var cell = new TableHeaderCell();
                    header.Cells.Add(cell);
                    header.CellsByName[col.UniqueName] = cell;
                    col.InitializeCell(cell, header);
                    if (cell.Controls.Count == 0) cell.Text = string.IsNullOrEmpty(col.HeaderText) ? "&nbsp;" : col.HeaderText;
                    cell.ApplyStyle(col.HeaderStyle);
                    if (!string.IsNullOrEmpty(col.HeaderTooltip)) cell.ToolTip = col.HeaderTooltip;
                    cell.Visible = col.Visible;
                }
                AddItem(header, data, null);
            }
            if (cmdTop) AddItem(CreateCommandItem("cmdTop", span), data, null);
            if (Inserting && view.InsertItemDisplay == GridInsertItemDisplay.Top)
                AddEditForm(new GridEditFormInsertItem(view) { ID = "ins" }, span, data, insertData);

            int count = data?.Count ?? KeyRows.Count;
            for (int i = 0; i < count; i++)
            {
                var item = new GridDataItem(view, i % 2 == 0 ? GridItemType.Item : GridItemType.AlternatingItem, i)
                {
                    ID = "r" + i,
                    CssClass = i % 2 == 0 ? "rgRow" : "rgAltRow",
                    DataItem = data?[i]
                };
                foreach (GridColumn col in cols)
                {
                    var cell = new TableCell();
                    item.Cells.Add(cell);
                    if (!item.CellsByName.ContainsKey(col.UniqueName)) item.CellsByName[col.UniqueName] = cell;
                    cell.ApplyStyle(col.ItemStyle);
                    cell.Visible = col.Visible;
                    col.InitializeCell(cell, item);
                }
                if (DragEnabled)
                {
                    item.Attributes["draggable"] = "true";
                    item.Attributes["data-rgi"] = i.ToString();
                }
                Items.Add(item);
                AddItem(item, data, it => { foreach (GridColumn col in cols) col.BindCell(((GridDataItem)it).CellsByName[col.UniqueName], it); });
                if (EditIndex == i) AddEditForm(new GridEditFormItem(view, i) { ID = "ef" + i }, span, data, data?[i]);
            }

            if (Inserting && view.InsertItemDisplay == GridInsertItemDisplay.Bottom)
                AddEditForm(new GridEditFormInsertItem(view) { ID = "ins" }, span, data, insertData);
            if (count == 0)
            {
                var none = new GridNoRecordsItem(view) { ID = "nr", CssClass = "rgNoRecords" };
                none.Cells.Add(new TableCell { ColumnSpan = span, Text = HttpUtility.HtmlEncode(view.NoMasterRecordsText) });
                AddItem(none, data, null);
            }
            if (cmdBottom) AddItem(CreateCommandItem("cmdBottom", span), data, null);
        }

        private void AddItem(GridItem item, IList<object> data, Action<GridItem> afterBind)
        {
            Controls.Add(item);
            OnItemCreated(new GridItemEventArgs(item));
            if (data == null) return;
            item.DataBind();
            afterBind?.Invoke(item);
            OnItemDataBound(new GridItemEventArgs(item));
        }

        private GridCommandItem CreateCommandItem(string id, int span)
        {
            var item = new GridCommandItem(MasterTableView) { ID = id, CssClass = "rgCommandRow" };
            var cell = new TableCell { ColumnSpan = span };
            item.Cells.Add(cell);
            if (MasterTableView.CommandItemTemplate != null) MasterTableView.CommandItemTemplate.InstantiateIn(cell);
            else
            {
                GridCommandItemSettings s = MasterTableView.CommandItemSettings;
                if (s.ShowAddNewRecordButton)
                    cell.Controls.Add(new LinkButton { ID = "InitInsertButton", CommandName = "InitInsert", CausesValidation = false, Text = HttpUtility.HtmlEncode(s.AddNewRecordText), CssClass = "rgAdd" });
                if (s.ShowRefreshButton)
                    cell.Controls.Add(new LinkButton { ID = "RebindGridButton", CommandName = "RebindGrid", CausesValidation = false, Text = HttpUtility.HtmlEncode(s.RefreshText), CssClass = "rgRefresh" });
            }
            return item;
        }

        private void AddEditForm(GridEditFormItem form, int span, IList<object> data, object dataItem)
        {
            form.CssClass = "rgEditForm";
            form.DataItem = dataItem;
            var cell = new TableCell { ColumnSpan = span };
            form.Cells.Add(cell);
            form.EditFormCell = cell;
            GridEditFormSettings s = MasterTableView.EditFormSettings;
            bool insert = form is GridEditFormInsertItem;
            List<GridBoundColumn> editable = null;
            if (s.FormTemplate != null && s.EditFormType != GridEditFormType.AutoGenerated) s.FormTemplate.InstantiateIn(cell);
            else
            {
                // No template: a text box per editable bound column, then Update/Insert and Cancel.
                editable = EffectiveColumns.OfType<GridBoundColumn>().Where(c => !c.ReadOnly && !string.IsNullOrEmpty(c.DataField)).ToList();
                var table = new Table { CssClass = "rgEditTable" };
                foreach (GridBoundColumn c in editable)
                {
                    var row = new TableRow();
                    row.Cells.Add(new TableCell { Text = HttpUtility.HtmlEncode(c.HeaderText ?? c.DataField) + ":" });
                    var editorCell = new TableCell();
                    editorCell.Controls.Add(new TextBox { ID = GridEditFormItem.AutoEditorPrefix + c.UniqueName });
                    row.Cells.Add(editorCell);
                    table.Rows.Add(row);
                }
                cell.Controls.Add(table);
                cell.Controls.Add(new LinkButton { ID = "UpdateButton", CommandName = insert ? "PerformInsert" : "Update", Text = insert ? "Insert" : "Update" });
                cell.Controls.Add(new LiteralControl("&nbsp;"));
                cell.Controls.Add(new LinkButton { ID = "CancelButton", CommandName = "Cancel", Text = "Cancel", CausesValidation = false });
            }
            AddItem(form, data, f =>
            {
                if (editable == null || insert || dataItem == null) return;
                foreach (GridBoundColumn c in editable)
                    if (f.FindControl(GridEditFormItem.AutoEditorPrefix + c.UniqueName) is TextBox tb)
                        tb.Text = Convert.ToString(Normalize(DataBinder.Eval(dataItem, c.DataField)));
            });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!bound && !restored) Rebind();
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), EditIndex, Inserting, KeyRows.Cast<object>().ToArray(), autoColumnNames };
        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState is object[] a && a.Length == 5)
            {
                base.LoadViewState(a[0]);
                EditIndex = (int)a[1];
                Inserting = (bool)a[2];
                KeyRows = ((object[])a[3] ?? new object[0]).Select(r => (object[])r ?? new object[0]).ToList();
                autoColumnNames = (string[])a[4] ?? new string[0];
                autoColumns = null;
                BuildItems(null, null);
                restored = true;
                ChildControlsCreated = true;
            }
            else base.LoadViewState(savedState);
        }

        /// <summary>Handles the commands bubbled from rows and forms: ItemCommand first, then the
        /// grid's own action unless a handler set Canceled.</summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            if (!(args is CommandEventArgs ce)) return false;
            GridItem item = null;
            for (Control c = source as Control; c != null && c != this; c = c.Parent)
                if (c is GridItem gi) { item = gi; break; }
            var e = new GridCommandEventArgs(item, source, ce);
            ItemCommand?.Invoke(this, e);
            if (e.Canceled) return true;
            switch (ce.CommandName)
            {
                case "Edit":
                    EditCommand?.Invoke(this, e);
                    // Only one row's edit form is open at a time in this stub. Telerik's grid can
                    // keep several open when AllowMultiRowEdit is true.
                    if (!e.Canceled && item is GridDataItem d) { EditIndex = d.ItemIndex; Inserting = false; Rebind(); }
                    break;
                case "InitInsert":
                    Inserting = true; EditIndex = -1; Rebind();
                    break;
                case "Cancel":
                    CancelCommand?.Invoke(this, e);
                    if (!e.Canceled) { EditIndex = -1; Inserting = false; Rebind(); }
                    break;
                case "Update":
                    UpdateCommand?.Invoke(this, e);
                    if (!e.Canceled) { EditIndex = -1; Rebind(); }
                    break;
                case "PerformInsert":
                    InsertCommand?.Invoke(this, e);
                    if (!e.Canceled) { Inserting = false; Rebind(); }
                    break;
                case "Delete":
                    // Unlike Update and PerformInsert, Delete does not rebind in this stub.
                    // Telerik's grid rebinds by itself after a delete when it is bound through
                    // NeedDataSource.
                    DeleteCommand?.Invoke(this, e);
                    break;
                case "RebindGrid":
                    Rebind();
                    break;
            }
            return true;
        }

        /// <summary>"RowDrop:dragIndex:destIndex:Above|Below", posted by the row drag script.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            string[] p = (eventArgument ?? string.Empty).Split(':');
            if (p.Length == 4 && p[0] == "RowDrop" && int.TryParse(p[1], out int from) && int.TryParse(p[2], out int to)
                && from >= 0 && from < Items.Count && to >= -1 && to < Items.Count)
            {
                OnRowDrop(new GridDragDropEventArgs(new List<GridDataItem> { Items[from] }, to >= 0 ? Items[to] : null,
                    p[3] == "Above" ? GridItemDropPosition.Above : GridItemDropPosition.Below));
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (DragEnabled && Items.Count > 0 && Page != null)
            {
                Page.ClientScript.GetPostBackEventReference(this, string.Empty);
                Page.ClientScript.RegisterClientScriptBlock(typeof(RadGrid), "RadGridRowDrop", RowDropScript, true);
                Page.ClientScript.RegisterStartupScript(typeof(RadGrid), "RowDrop_" + ClientID,
                    "RadGridRowDrop('" + ClientID + "_table','" + RenderUtil.Js(UniqueID) + "');", true);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_table");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, ("rgMasterTable " + MasterTableView.CssClass).Trim());
            if (!MasterTableView.Width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, MasterTableView.Width.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            RenderChildren(writer);
            writer.RenderEndTag();
        }

        private const string RowDropScript = @"function RadGridRowDrop(tid, uid) {
  var t = document.getElementById(tid), from = -1; if (!t) return;
  function row(e) { for (var n = e.target; n && n !== t; n = n.parentNode) if (n.tagName === 'TR' && n.hasAttribute('data-rgi')) return n; return null; }
  t.addEventListener('dragstart', function (e) { var r = row(e); if (!r) return; from = +r.getAttribute('data-rgi');
    e.dataTransfer.effectAllowed = 'move'; e.dataTransfer.setData('text/plain', String(from)); });
  t.addEventListener('dragover', function (e) { if (from >= 0 && row(e)) e.preventDefault(); });
  t.addEventListener('dragend', function () { from = -1; });
  t.addEventListener('drop', function (e) { var r = row(e); if (!r || from < 0) return; e.preventDefault();
    var to = +r.getAttribute('data-rgi'), b = r.getBoundingClientRect(), f = from; from = -1; if (to === f) return;
    __doPostBack(uid, 'RowDrop:' + f + ':' + to + ':' + (e.clientY < b.top + b.height / 2 ? 'Above' : 'Below')); });
}";
    }
}
