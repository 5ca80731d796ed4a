// Replacement for the ObjectListView library (namespace BrightIdeasSoftware), written for this project.
// ObjectListView: a WinForms ListView in Details view that shows the objects handed to it, one row
// per object, each cell taken from the row object by its OLVColumn. Rows are real ListView items
// (OLVListItem, carrying the row object); VirtualMode is kept as a setting only. Cells can be
// edited in place (double click, single click or F2, as CellEditActivation says); the edited text
// is written back into the row object through the column's AspectName.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>A list row: the ListViewItem that shows one row object.</summary>
    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject)
        {
            RowObject = rowObject;
        }

        /// <summary>The model object this row shows.</summary>
        public object RowObject { get; private set; }

        /// <summary>Depth of the row in a tree list (0 for top-level rows).</summary>
        internal int IndentLevel { get; set; }
    }

    public class ObjectListView : ListView, ISupportInitialize
    {
        public enum CellEditActivateMode
        {
            None = 0,
            SingleClick = 1,
            DoubleClick = 2,
            F2Only = 3,
            SingleClickAlways = 4,
        }

        private readonly List<OLVColumn> allColumns = new List<OLVColumn>();
        private IEnumerable objects;
        private int initDepth;
        private bool building;
        private bool selectionChangePending;
        private TextBox cellEditor;
        private OLVListItem editItem;
        private OLVColumn editColumn;

        public ObjectListView()
        {
            View = View.Details;
            FullRowSelect = true;
        }

        /// <summary>Every column of the list, shown or hidden.</summary>
        [Browsable(false)]
        public List<OLVColumn> AllColumns => allColumns;

        /// <summary>What starts the editing of a cell.</summary>
        public CellEditActivateMode CellEditActivation { get; set; } = CellEditActivateMode.None;

        /// <summary>Default for columns: the cell editor covers the whole cell.</summary>
        public bool CellEditUseWholeCell { get; set; }

        /// <summary>
        /// Kept as a setting only: the rows here are always real ListView items, so Items[i] is the
        /// OLVListItem of the i-th shown row whatever this says.
        /// </summary>
        public new bool VirtualMode { get; set; }

        /// <summary>Raised once after the selected rows have changed.</summary>
        public event EventHandler SelectionChanged;

        /// <summary>The objects the list shows; setting it rebuilds the rows.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IEnumerable Objects
        {
            get => objects ?? new object[0];
            set => SetObjects(value);
        }

        /// <summary>Shows these objects, one row each.</summary>
        protected virtual void SetObjects(IEnumerable collection)
        {
            objects = collection;
            BuildList();
        }

        /// <summary>The row object of the first selected row, or null. Setting it selects that row.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedObject
        {
            get
            {
                if (SelectedIndices.Count == 0)
                    return null;
                return (Items[SelectedIndices[0]] as OLVListItem)?.RowObject;
            }
            set => SelectObject(value, true);
        }

        /// <summary>The row objects of all selected rows.</summary>
        private IList SelectedObjects
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (int index in SelectedIndices)
                {
                    if (Items[index] is OLVListItem item)
                        list.Add(item.RowObject);
                }
                return list;
            }
        }

        /// <summary>Selects the row of the model alone (none when the model is not shown).</summary>
        private void SelectObject(object model, bool setFocus)
        {
            SelectedIndices.Clear();
            OLVListItem item = ModelToItem(model);
            if (item == null)
                return;
            item.Selected = true;
            item.Focused = true;
            item.EnsureVisible();
            if (setFocus && CanFocus)
                Focus();
        }

        /// <summary>Whether the row of this model is selected.</summary>
        public bool IsSelected(object model)
        {
            OLVListItem item = model as OLVListItem ?? ModelToItem(model);
            return item != null && item.ListView == this && item.Selected;
        }

        /// <summary>Index among the shown rows of the row of this model, or -1.</summary>
        public int IndexOf(object model)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] is OLVListItem item && ReferenceEquals(item.RowObject, model))
                    return i;
            }
            return -1;
        }

        /// <summary>The shown row of this model, or null.</summary>
        private OLVListItem ModelToItem(object model)
        {
            int index = IndexOf(model);
            return index < 0 ? null : (OLVListItem)Items[index];
        }

        /// <summary>Shows the model's current values again.</summary>
        protected virtual void RefreshObject(object model)
        {
            BuildList();
        }

        /// <summary>
        /// Rebuilds the rows from the objects, keeping the selection of the objects still shown.
        /// </summary>
        protected void BuildList()
        {
            if (initDepth > 0)
                return;
            CancelCellEdit();
            List<object> selected = SelectedObjects.Cast<object>().ToList();
            object focused = (FocusedItem as OLVListItem)?.RowObject;
            building = true;
            BeginUpdate();
            try
            {
                Items.Clear();
                List<ListViewItem> items = new List<ListViewItem>();
                foreach (KeyValuePair<object, int> row in GetRows())
                    items.Add(MakeItem(row.Key, row.Value));
                Items.AddRange(items.ToArray());
                foreach (OLVListItem item in Items)
                {
                    if (selected.Any(m => ReferenceEquals(m, item.RowObject)))
                        item.Selected = true;
                    if (focused != null && ReferenceEquals(focused, item.RowObject))
                        item.Focused = true;
                }
            }
            finally
            {
                EndUpdate();
                building = false;
            }
        }

        /// <summary>The rows to show, in order: each row object with its depth.</summary>
        protected virtual IEnumerable<KeyValuePair<object, int>> GetRows()
        {
            foreach (object model in Objects)
                yield return new KeyValuePair<object, int>(model, 0);
        }

        /// <summary>Text put before the first cell of a row (the tree's indent and expander).</summary>
        protected virtual string GetFirstCellPrefix(object model, int level)
        {
            return "";
        }

        private OLVListItem MakeItem(object model, int level)
        {
            OLVListItem item = new OLVListItem(model);
            item.IndentLevel = level;
            bool first = true;
            foreach (ColumnHeader header in Columns.Cast<ColumnHeader>().OrderBy(h => h.Index))
            {
                string text = header is OLVColumn column ? column.GetStringValue(model) : "";
                if (first)
                {
                    item.Text = GetFirstCellPrefix(model, level) + text;
                    first = false;
                }
                else
                    item.SubItems.Add(text);
            }
            return item;
        }

        /// <summary>Shows the visible columns of AllColumns, in their order.</summary>
        internal void RebuildColumns()
        {
            if (initDepth > 0)
                return;
            BeginUpdate();
            try
            {
                Columns.Clear();
                Columns.AddRange(allColumns.Where(c => c.IsVisible).Cast<ColumnHeader>().ToArray());
            }
            finally
            {
                EndUpdate();
            }
            BuildList();
        }

        void ISupportInitialize.BeginInit()
        {
            initDepth++;
        }

        void ISupportInitialize.EndInit()
        {
            if (initDepth > 0 && --initDepth == 0 && objects != null)
                BuildList();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (building || selectionChangePending)
                return;
            // The ListView reports each row that changes; the list reports the change once,
            // after the pending row changes have been handled.
            if (IsHandleCreated)
            {
                selectionChangePending = true;
                BeginInvoke((MethodInvoker)delegate
                {
                    selectionChangePending = false;
                    OnSelectionChanged(EventArgs.Empty);
                });
            }
            else
                OnSelectionChanged(EventArgs.Empty);
        }

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        #region Cell editing

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left &&
                (CellEditActivation == CellEditActivateMode.SingleClick || CellEditActivation == CellEditActivateMode.SingleClickAlways))
                StartCellEditAt(e.Location);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button == MouseButtons.Left && CellEditActivation == CellEditActivateMode.DoubleClick)
                StartCellEditAt(e.Location);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && e.KeyCode == Keys.F2 && CellEditActivation != CellEditActivateMode.None && FocusedItem is OLVListItem item)
            {
                OLVColumn column = Columns.Cast<ColumnHeader>().OrderBy(h => h.DisplayIndex).OfType<OLVColumn>().FirstOrDefault(c => c.CanPutValue(item.RowObject));
                if (column != null)
                {
                    StartCellEdit(item, column);
                    e.Handled = true;
                }
            }
        }

        /// <summary>The shown column under the x position (client coordinates), or null.</summary>
        protected ColumnHeader ColumnAt(int x)
        {
            int left = GetRowLeft();
            foreach (ColumnHeader header in Columns.Cast<ColumnHeader>().OrderBy(h => h.DisplayIndex))
            {
                if (x >= left && x < left + header.Width)
                    return header;
                left += header.Width;
            }
            return null;
        }

        /// <summary>Left edge of a column in client coordinates.</summary>
        protected int ColumnLeft(ColumnHeader column)
        {
            int left = GetRowLeft();
            foreach (ColumnHeader header in Columns.Cast<ColumnHeader>().OrderBy(h => h.DisplayIndex))
            {
                if (header == column)
                    break;
                left += header.Width;
            }
            return left;
        }

        private int GetRowLeft()
        {
            // Rows start at the left edge of the first row's bounds, which moves with horizontal
            // scrolling.
            if (Items.Count > 0)
                return Items[0].GetBounds(ItemBoundsPortion.Entire).Left;
            return 0;
        }

        private void StartCellEditAt(Point location)
        {
            ListViewItem hit = GetItemAt(location.X, location.Y);
            if (!(hit is OLVListItem item))
                return;
            OLVColumn column = ColumnAt(location.X) as OLVColumn;
            if (column == null || !column.CanPutValue(item.RowObject))
                return;
            StartCellEdit(item, column);
        }

        /// <summary>Opens a text editor over the cell of the row and column.</summary>
        private void StartCellEdit(OLVListItem item, OLVColumn column)
        {
            CancelCellEdit();
            Rectangle row = item.GetBounds(ItemBoundsPortion.Entire);
            Rectangle cell = new Rectangle(ColumnLeft(column), row.Top, column.Width, row.Height);
            editItem = item;
            editColumn = column;
            cellEditor = new TextBox();
            cellEditor.BorderStyle = BorderStyle.FixedSingle;
            cellEditor.Font = Font;
            cellEditor.Text = column.GetStringValue(item.RowObject);
            cellEditor.Bounds = cell;
            cellEditor.KeyDown += CellEditor_KeyDown;
            cellEditor.LostFocus += CellEditor_LostFocus;
            Controls.Add(cellEditor);
            cellEditor.Focus();
            cellEditor.SelectAll();
        }

        private void CellEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                FinishCellEdit();
                e.Handled = e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                CancelCellEdit();
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        private void CellEditor_LostFocus(object sender, EventArgs e)
        {
            FinishCellEdit();
        }

        /// <summary>Writes the edited text into the row object and shows the rows again.</summary>
        private void FinishCellEdit()
        {
            if (cellEditor == null)
                return;
            OLVListItem item = editItem;
            OLVColumn column = editColumn;
            string text = cellEditor.Text;
            CloseEditor();
            if (column.PutValue(item.RowObject, text))
                RefreshObject(item.RowObject);
            Focus();
        }

        /// <summary>Closes the cell editor without changing the row object.</summary>
        private void CancelCellEdit()
        {
            if (cellEditor != null)
                CloseEditor();
        }

        private void CloseEditor()
        {
            TextBox editor = cellEditor;
            cellEditor = null;
            editItem = null;
            editColumn = null;
            editor.LostFocus -= CellEditor_LostFocus;
            editor.KeyDown -= CellEditor_KeyDown;
            Controls.Remove(editor);
            editor.Dispose();
        }

        #endregion
    }
}
