// Replacement for the ObjectListView library (namespace BrightIdeasSoftware), written for this project.
// TreeListView: an ObjectListView that shows a tree. Roots are the top-level objects; CanExpandGetter
// tells whether an object has children and ChildrenGetter gives them. The rows are the roots and,
// under each expanded object, its children, indented in the first column behind an expander mark
// ("[+]" collapsed, "[-]" expanded). A click on the mark, Right/Left or +/- expand and collapse.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class TreeListView : ObjectListView
    {
        /// <summary>Whether the model has children to show.</summary>
        public delegate bool CanExpandGetterDelegate(object model);

        /// <summary>The children of the model.</summary>
        public delegate IEnumerable ChildrenGetterDelegate(object model);

        private const string IndentStep = "    ";
        private const string ExpandedMark = "[-] ";
        private const string CollapsedMark = "[+] ";
        private const string LeafMark = "    ";

        private readonly HashSet<object> expanded = new HashSet<object>(new IdentityComparer());
        private IEnumerable roots;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CanExpandGetterDelegate CanExpandGetter { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ChildrenGetterDelegate ChildrenGetter { get; set; }

        /// <summary>The top-level objects; setting them rebuilds the rows.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IEnumerable Roots
        {
            get => roots ?? new object[0];
            set
            {
                roots = value;
                BuildList();
            }
        }

        /// <summary>For a tree list the objects are its roots.</summary>
        public override IEnumerable Objects
        {
            get => Roots;
            set => Roots = value;
        }

        protected override void SetObjects(IEnumerable collection)
        {
            Roots = collection;
        }

        /// <summary>Whether the model can be expanded.</summary>
        private bool CanExpand(object model)
        {
            return model != null && CanExpandGetter != null && CanExpandGetter(model);
        }

        /// <summary>The children of the model (none when it can't expand).</summary>
        private IEnumerable GetChildren(object model)
        {
            if (!CanExpand(model) || ChildrenGetter == null)
                return new object[0];
            return ChildrenGetter(model) ?? new object[0];
        }

        private bool IsExpanded(object model)
        {
            return model != null && expanded.Contains(model);
        }

        /// <summary>Shows the children of the model.</summary>
        public void Expand(object model)
        {
            if (CanExpand(model) && expanded.Add(model))
                BuildList();
        }

        /// <summary>Hides the children of the model.</summary>
        private void Collapse(object model)
        {
            if (model != null && expanded.Remove(model))
                BuildList();
        }

        private void ToggleExpansion(object model)
        {
            if (IsExpanded(model))
                Collapse(model);
            else
                Expand(model);
        }

        /// <summary>Expands every object of the tree that has children.</summary>
        public void ExpandAll()
        {
            Stack<object> pending = new Stack<object>();
            foreach (object root in Roots)
                pending.Push(root);
            HashSet<object> seen = new HashSet<object>(new IdentityComparer());
            while (pending.Count > 0)
            {
                object model = pending.Pop();
                if (model == null || !seen.Add(model) || !CanExpand(model))
                    continue;
                expanded.Add(model);
                foreach (object child in GetChildren(model))
                    pending.Push(child);
            }
            BuildList();
        }

        protected override IEnumerable<KeyValuePair<object, int>> GetRows()
        {
            List<KeyValuePair<object, int>> rows = new List<KeyValuePair<object, int>>();
            HashSet<object> onPath = new HashSet<object>(new IdentityComparer());
            foreach (object root in Roots)
                AddRows(rows, root, 0, onPath);
            return rows;
        }

        private void AddRows(List<KeyValuePair<object, int>> rows, object model, int level, HashSet<object> onPath)
        {
            rows.Add(new KeyValuePair<object, int>(model, level));
            // An object already on the path from its root is not opened again, so a cycle in the
            // children ends there.
            if (!IsExpanded(model) || !onPath.Add(model))
                return;
            foreach (object child in GetChildren(model))
                AddRows(rows, child, level + 1, onPath);
            onPath.Remove(model);
        }

        protected override string GetFirstCellPrefix(object model, int level)
        {
            string mark = CanExpand(model) ? (IsExpanded(model) ? ExpandedMark : CollapsedMark) : LeafMark;
            return new string(' ', level * IndentStep.Length) + mark;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && GetItemAt(e.X, e.Y) is OLVListItem item && CanExpand(item.RowObject))
            {
                ColumnHeader first = Columns.Count > 0 ? Columns[0] : null;
                if (first != null && ColumnAt(e.X) == first)
                {
                    string prefix = GetFirstCellPrefix(item.RowObject, item.IndentLevel);
                    int markRight = ColumnLeft(first) + TextRenderer.MeasureText(prefix, Font).Width;
                    if (e.X < markRight)
                    {
                        ToggleExpansion(item.RowObject);
                        return;
                    }
                }
            }
            base.OnMouseClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            object model = SelectedObject;
            if (model != null && !e.Handled)
            {
                if ((e.KeyCode == Keys.Right || e.KeyCode == Keys.Add) && CanExpand(model) && !IsExpanded(model))
                {
                    Expand(model);
                    e.Handled = true;
                    return;
                }
                if ((e.KeyCode == Keys.Left || e.KeyCode == Keys.Subtract) && IsExpanded(model))
                {
                    Collapse(model);
                    e.Handled = true;
                    return;
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>Compares objects by identity, so equal-looking models stay apart.</summary>
        private sealed class IdentityComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
