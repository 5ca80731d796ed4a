// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A table: Position is its top-left corner, rows run down and columns right. Row heights, column
    /// widths and the cells' values and formats are kept in plain lists (cells row by row); Row, Column,
    /// Cell and CellRange are views on them. A new table has one row and one column.
    /// </summary>
    public class Table : BlockReference
    {
        private const double DefaultTextHeight = 2.5;

        private List<double> rowHeights = new List<double> { 10 };
        private List<double> columnWidths = new List<double> { 40 };
        private List<string> texts = new List<string> { "" };
        private List<int> alignments = new List<int> { -1 };
        private List<ObjectId> textStyles = new List<ObjectId> { ObjectId.Null };
        private List<double> textHeights = new List<double> { -1 };
        private List<ObjectId> blocks = new List<ObjectId> { ObjectId.Null };
        private List<int> contentLayouts = new List<int> { 0 };
        private List<bool> autoScales = new List<bool> { true };
        private List<double> marginsLeft = new List<double> { -1 };
        private List<double> marginsTop = new List<double> { -1 };
        private List<double> marginsRight = new List<double> { -1 };
        private List<double> marginsBottom = new List<double> { -1 };
        private List<int> mergeTop = new List<int>();
        private List<int> mergeLeft = new List<int>();
        private List<int> mergeBottom = new List<int>();
        private List<int> mergeRight = new List<int>();
        private ObjectId tableStyle;
        private double verticalCellMargin = 1.5;
        private double horizontalCellMargin = 1.5;

        public Table() { }

        public ObjectId TableStyle
        {
            get { return tableStyle; }
            set { tableStyle = value; }
        }

        public double VerticalCellMargin
        {
            get { return verticalCellMargin; }
            set { verticalCellMargin = value; }
        }

        public double HorizontalCellMargin
        {
            get { return horizontalCellMargin; }
            set { horizontalCellMargin = value; }
        }

        public RowsCollection Rows { get { return new RowsCollection(this); } }

        public ColumnsCollection Columns { get { return new ColumnsCollection(this); } }

        /// <summary>All the cells; Cells[row, column] is one cell.</summary>
        public CellRange Cells
        {
            get { return CellRange.Create(this, 0, 0, RowCount - 1, ColumnCount - 1); }
        }

        internal int RowCount { get { return rowHeights.Count; } }
        internal int ColumnCount { get { return columnWidths.Count; } }

        /// <summary>
        /// In this stub Height can only be read, unlike AutoCAD's Table.Height, which can also be
        /// set.
        /// </summary>
        public double Height
        {
            get { double h = 0; foreach (double r in rowHeights) h += r; return h; }
        }

        internal double Width
        {
            get { double w = 0; foreach (double c in columnWidths) w += c; return w; }
        }

        public double ColumnWidth(int column)
        {
            CheckColumn(column);
            return columnWidths[column];
        }

        internal double GetRowHeight(int row) { CheckRow(row); return rowHeights[row]; }

        internal void SetRowHeightAt(int row, double height)
        {
            CheckRow(row);
            if (!(height > 0)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            rowHeights[row] = height;
        }

        internal void SetColumnWidthAt(int column, double width)
        {
            CheckColumn(column);
            if (!(width > 0)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            columnWidths[column] = width;
        }

        /// <summary>Gives every row this height.</summary>
        public void SetRowHeight(double height)
        {
            for (int r = 0; r < rowHeights.Count; r++) SetRowHeightAt(r, height);
        }

        /// <summary>Gives every column this width.</summary>
        public void SetColumnWidth(double width)
        {
            for (int c = 0; c < columnWidths.Count; c++) SetColumnWidthAt(c, width);
        }

        public void InsertRows(int row, double height, int rows)
        {
            if (row < 0 || row > RowCount || rows < 1) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            int oldRows = RowCount, cols = ColumnCount;
            Reshape(oldRows + rows, cols, (r, c) => r < row ? r * cols + c : (r >= row + rows ? (r - rows) * cols + c : -1));
            for (int i = 0; i < rows; i++) rowHeights.Insert(row, height);
            ShiftMerges(mergeTop, mergeBottom, row, rows);
        }

        public void InsertColumns(int column, double width, int columns)
        {
            if (column < 0 || column > ColumnCount || columns < 1) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            int rows = RowCount, oldCols = ColumnCount;
            Reshape(rows, oldCols + columns, (r, c) => c < column ? r * oldCols + c : (c >= column + columns ? r * oldCols + c - columns : -1));
            for (int i = 0; i < columns; i++) columnWidths.Insert(column, width);
            ShiftMerges(mergeLeft, mergeRight, column, columns);
        }

        public void DeleteRows(int row, int rows)
        {
            if (row < 0 || rows < 1 || row + rows > RowCount) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            if (rows >= RowCount) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable);
            int cols = ColumnCount;
            Reshape(RowCount - rows, cols, (r, c) => (r < row ? r : r + rows) * cols + c);
            rowHeights.RemoveRange(row, rows);
            DropMerges(mergeTop, mergeBottom, row, rows);
        }

        public void DeleteColumns(int column, int columns)
        {
            if (column < 0 || columns < 1 || column + columns > ColumnCount) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            if (columns >= ColumnCount) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable);
            int oldCols = ColumnCount;
            Reshape(RowCount, oldCols - columns, (r, c) => r * oldCols + (c < column ? c : c + columns));
            columnWidths.RemoveRange(column, columns);
            DropMerges(mergeLeft, mergeRight, column, columns);
        }

        /// <summary>Merges the range into one cell (the top-left one keeps its content).</summary>
        public void MergeCells(CellRange range)
        {
            if (range == null) throw new ArgumentNullException("range");
            for (int i = mergeTop.Count - 1; i >= 0; i--)
            {
                bool overlaps = mergeTop[i] <= range.BottomRow && mergeBottom[i] >= range.TopRow
                             && mergeLeft[i] <= range.RightColumn && mergeRight[i] >= range.LeftColumn;
                if (overlaps) RemoveMerge(i);
            }
            if (range.TopRow == range.BottomRow && range.LeftColumn == range.RightColumn) return;
            mergeTop.Add(range.TopRow); mergeLeft.Add(range.LeftColumn);
            mergeBottom.Add(range.BottomRow); mergeRight.Add(range.RightColumn);
        }

        /// <summary>The merged range a cell belongs to, or null.</summary>
        internal CellRange MergeRangeOf(int row, int column)
        {
            for (int i = 0; i < mergeTop.Count; i++)
                if (row >= mergeTop[i] && row <= mergeBottom[i] && column >= mergeLeft[i] && column <= mergeRight[i])
                    return CellRange.Create(this, mergeTop[i], mergeLeft[i], mergeBottom[i], mergeRight[i]);
            return null;
        }

        public void SetMargin(int row, int column, CellMargins nFlag, double value)
        {
            int i = Index(row, column);
            if ((nFlag & CellMargins.Left) != 0) marginsLeft[i] = value;
            if ((nFlag & CellMargins.Top) != 0) marginsTop[i] = value;
            if ((nFlag & CellMargins.Right) != 0) marginsRight[i] = value;
            if ((nFlag & CellMargins.Bottom) != 0) marginsBottom[i] = value;
        }

        /// <summary>
        /// Rebuilds the table's graphics block. The stand-in has no graphics: a table's geometry is
        /// always worked out from its lists, so there is nothing to rebuild.
        /// </summary>
        public void ResetBlock() { }

        // ---- cell storage ----

        internal int Index(int row, int column)
        {
            CheckRow(row);
            CheckColumn(column);
            return row * ColumnCount + column;
        }

        private void CheckRow(int row)
        {
            if (row < 0 || row >= RowCount) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
        }

        private void CheckColumn(int column)
        {
            if (column < 0 || column >= ColumnCount) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
        }

        internal string GetText(int i) { return texts[i]; }
        internal void SetText(int i, string value) { texts[i] = value ?? ""; }
        internal CellAlignment? GetAlignment(int i) { return alignments[i] < 0 ? (CellAlignment?)null : (CellAlignment)alignments[i]; }
        internal void SetAlignment(int i, CellAlignment? value) { alignments[i] = value.HasValue ? (int)value.Value : -1; }
        internal ObjectId? GetTextStyle(int i) { return textStyles[i].IsNull ? (ObjectId?)null : textStyles[i]; }
        internal void SetTextStyle(int i, ObjectId? value) { textStyles[i] = value ?? ObjectId.Null; }
        /// <summary>
        /// In this stub an unset height, stored as -1, always reads as the fixed 2.5, whatever
        /// TableStyle is set to; in AutoCAD the table style supplies that height.
        /// </summary>
        internal double? GetTextHeight(int i) { return textHeights[i] > 0 ? textHeights[i] : DefaultTextHeight; }
        internal void SetTextHeight(int i, double? value) { textHeights[i] = value.HasValue ? value.Value : -1; }
        internal ObjectId GetBlock(int i) { return blocks[i]; }
        internal void SetBlock(int i, ObjectId value) { blocks[i] = value; }
        internal CellContentLayout? GetContentLayout(int i) { return contentLayouts[i] == 0 ? (CellContentLayout?)null : (CellContentLayout)contentLayouts[i]; }
        internal void SetContentLayout(int i, CellContentLayout? value) { contentLayouts[i] = value.HasValue ? (int)value.Value : 0; }
        internal bool GetAutoScale(int i) { return autoScales[i]; }
        internal void SetAutoScale(int i, bool value) { autoScales[i] = value; }

        /// <summary>
        /// Rebuilds every cell list for a new size; oldIndex gives, for a new cell, the old cell it
        /// comes from (-1 for a new, empty cell).
        /// </summary>
        private void Reshape(int rows, int cols, Func<int, int, int> oldIndex)
        {
            texts = Remap(texts, rows, cols, oldIndex, "");
            alignments = Remap(alignments, rows, cols, oldIndex, -1);
            textStyles = Remap(textStyles, rows, cols, oldIndex, ObjectId.Null);
            textHeights = Remap(textHeights, rows, cols, oldIndex, -1.0);
            blocks = Remap(blocks, rows, cols, oldIndex, ObjectId.Null);
            contentLayouts = Remap(contentLayouts, rows, cols, oldIndex, 0);
            autoScales = Remap(autoScales, rows, cols, oldIndex, true);
            marginsLeft = Remap(marginsLeft, rows, cols, oldIndex, -1.0);
            marginsTop = Remap(marginsTop, rows, cols, oldIndex, -1.0);
            marginsRight = Remap(marginsRight, rows, cols, oldIndex, -1.0);
            marginsBottom = Remap(marginsBottom, rows, cols, oldIndex, -1.0);
        }

        private static List<T> Remap<T>(List<T> list, int rows, int cols, Func<int, int, int> oldIndex, T empty)
        {
            var result = new List<T>(rows * cols);
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    int o = oldIndex(r, c);
                    result.Add(o >= 0 && o < list.Count ? list[o] : empty);
                }
            return result;
        }

        private static void ShiftMerges(List<int> first, List<int> last, int at, int count)
        {
            for (int i = 0; i < first.Count; i++)
            {
                if (first[i] >= at) first[i] += count;
                if (last[i] >= at) last[i] += count;
            }
        }

        private void DropMerges(List<int> first, List<int> last, int at, int count)
        {
            for (int i = first.Count - 1; i >= 0; i--)
            {
                int f = first[i], l = last[i];
                int newF = f >= at + count ? f - count : (f >= at ? at : f);
                int newL = l >= at + count ? l - count : (l >= at ? at - 1 : l);
                if (newL < newF) { RemoveMerge(i); continue; }
                first[i] = newF; last[i] = newL;
                if (mergeTop[i] == mergeBottom[i] && mergeLeft[i] == mergeRight[i]) RemoveMerge(i);
            }
        }

        private void RemoveMerge(int i)
        {
            mergeTop.RemoveAt(i); mergeLeft.RemoveAt(i); mergeBottom.RemoveAt(i); mergeRight.RemoveAt(i);
        }

        // ---- geometry ----

        internal override Extents3d? ComputeExtents()
        {
            var corners = new List<Point3d>();
            double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
            Point3d p = Position;
            double w = Width, h = Height;
            foreach (double x in new[] { 0.0, w })
                foreach (double y in new[] { 0.0, -h })
                    corners.Add(new Point3d(p.X + x * c - y * s, p.Y + x * s + y * c, p.Z));
            return SegMath.Box(corners);
        }

        internal override void CollectSegments(List<Seg> segments)
        {
            // The outline and the grid lines between rows and columns.
            double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
            Point3d p = Position;
            Func<double, double, Point3d> at = (x, y) => new Point3d(p.X + x * c - y * s, p.Y + x * s + y * c, p.Z);
            double w = Width, h = Height;
            double y0 = 0;
            segments.Add(Seg.Line(at(0, 0), at(w, 0), 0, 1));
            foreach (double rh in rowHeights) { y0 -= rh; segments.Add(Seg.Line(at(0, y0), at(w, y0), 0, 1)); }
            double x0 = 0;
            segments.Add(Seg.Line(at(0, 0), at(0, -h), 0, 1));
            foreach (double cw in columnWidths) { x0 += cw; segments.Add(Seg.Line(at(x0, 0), at(x0, -h), 0, 1)); }
        }

        public override void TransformBy(Matrix3d transform)
        {
            double scale = SegMath.ScaleOf(transform);
            Position = Position.TransformBy(transform);
            Rotation = SegMath.TransformAngle(Rotation, transform);
            for (int i = 0; i < rowHeights.Count; i++) rowHeights[i] *= scale;
            for (int i = 0; i < columnWidths.Count; i++) columnWidths[i] *= scale;
            for (int i = 0; i < textHeights.Count; i++) if (textHeights[i] > 0) textHeights[i] *= scale;
            verticalCellMargin *= scale;
            horizontalCellMargin *= scale;
        }
    }

    /// <summary>The rows of a table.</summary>
    public class RowsCollection
    {
        private readonly Table table;
        internal RowsCollection(Table table) { this.table = table; }
        public int Count { get { return table.RowCount; } }
        public Row this[int index]
        {
            get
            {
                if (index < 0 || index >= table.RowCount) throw new ArgumentOutOfRangeException("index");
                return new Row(table, index);
            }
        }
    }

    /// <summary>The columns of a table.</summary>
    public class ColumnsCollection
    {
        private readonly Table table;
        internal ColumnsCollection(Table table) { this.table = table; }
        public int Count { get { return table.ColumnCount; } }
        public Column this[int index]
        {
            get
            {
                if (index < 0 || index >= table.ColumnCount) throw new ArgumentOutOfRangeException("index");
                return new Column(table, index);
            }
        }
    }

    /// <summary>One row of a table.</summary>
    public class Row
    {
        private readonly Table table;
        private readonly int index;
        internal Row(Table table, int index) { this.table = table; this.index = index; }
        public double Height
        {
            get { return table.GetRowHeight(index); }
            set { table.SetRowHeightAt(index, value); }
        }
    }

    /// <summary>One column of a table.</summary>
    public class Column
    {
        private readonly Table table;
        private readonly int index;
        internal Column(Table table, int index) { this.table = table; this.index = index; }
        public double Width
        {
            get { return table.ColumnWidth(index); }
            set { table.SetColumnWidthAt(index, value); }
        }
    }

    /// <summary>A rectangle of cells of a table (rows TopRow..BottomRow, columns LeftColumn..RightColumn).</summary>
    public class CellRange
    {
        private readonly Table table;

        private CellRange(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            this.table = table;
            TopRow = topRow; LeftColumn = leftColumn; BottomRow = bottomRow; RightColumn = rightColumn;
        }

        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            if (table == null) throw new ArgumentNullException("table");
            if (topRow < 0 || leftColumn < 0 || bottomRow < topRow || rightColumn < leftColumn
                || bottomRow >= table.RowCount || rightColumn >= table.ColumnCount)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            return new CellRange(table, topRow, leftColumn, bottomRow, rightColumn);
        }

        internal int TopRow { get; private set; }
        internal int LeftColumn { get; private set; }
        internal int BottomRow { get; private set; }
        internal int RightColumn { get; private set; }

        /// <summary>The cell at a row and column of the table.</summary>
        public Cell this[int row, int column]
        {
            get
            {
                table.Index(row, column);
                return new Cell(table, row, column);
            }
        }
    }

    /// <summary>One cell of a table; its properties read and write the table's lists.</summary>
    public class Cell
    {
        private readonly Table table;
        private readonly int row;
        private readonly int column;

        internal Cell(Table table, int row, int column)
        {
            this.table = table;
            this.row = row;
            this.column = column;
        }

        private int I { get { return table.Index(row, column); } }

        public string TextString
        {
            get { return table.GetText(I); }
            set { table.SetText(I, value); }
        }

        /// <summary>
        /// This stub stores every value as text in the current culture, so the getter returns a
        /// string, where AutoCAD's Cell.Value gives back the typed value, for example a double
        /// stays a double.
        /// </summary>
        public object Value
        {
            get { return table.GetText(I); }
            set { table.SetText(I, value == null ? "" : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture)); }
        }

        public CellAlignment? Alignment
        {
            get { return table.GetAlignment(I); }
            set { table.SetAlignment(I, value); }
        }

        public ObjectId? TextStyleId
        {
            get { return table.GetTextStyle(I); }
            set { table.SetTextStyle(I, value); }
        }

        public double? TextHeight
        {
            get { return table.GetTextHeight(I); }
            set { table.SetTextHeight(I, value); }
        }

        /// <summary>The block shown in the cell (null when none).</summary>
        public ObjectId BlockTableRecordId
        {
            get { return table.GetBlock(I); }
            set { table.SetBlock(I, value); }
        }

        public CellContentLayout? ContentLayout
        {
            get { return table.GetContentLayout(I); }
            set { table.SetContentLayout(I, value); }
        }

        public CellContentsCollection Contents
        {
            get { return new CellContentsCollection(table, I); }
        }
    }

    /// <summary>The contents of a cell: one content when it holds a block or text, none when empty.</summary>
    public class CellContentsCollection
    {
        private readonly Table table;
        private readonly int index;

        internal CellContentsCollection(Table table, int index) { this.table = table; this.index = index; }

        public int Count
        {
            get { return !table.GetBlock(index).IsNull || table.GetText(index).Length > 0 ? 1 : 0; }
        }

        public CellContent this[int i]
        {
            get
            {
                if (i < 0 || i >= Count) throw new ArgumentOutOfRangeException("i");
                return new CellContent(table, index);
            }
        }
    }

    /// <summary>One content of a cell.</summary>
    public class CellContent
    {
        private readonly Table table;
        private readonly int index;

        internal CellContent(Table table, int index) { this.table = table; this.index = index; }

        /// <summary>Whether a block content is scaled to fit the cell.</summary>
        public bool IsAutoScale
        {
            get { return table.GetAutoScale(index); }
            set { table.SetAutoScale(index, value); }
        }
    }

    public enum CellAlignment
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
    }

    [Flags]
    public enum CellMargins
    {
        Top = 1,
        Left = 2,
        Bottom = 4,
        Right = 8,
    }

    [Flags]
    public enum CellContentLayout
    {
        Flow = 1,
        StackedHorizontal = 2,
        StackedVertical = 4,
        BlockCentered = 8,
    }
}
