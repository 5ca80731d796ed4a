/*
 * Draws the 255 palette cells on a panel, maps clicks back to a colour index and keeps the choice
 * in SelectedColor, which ShowSelected mirrors in the label, the preview swatch and the highlight.
 * CellOf is the single layout rule: painting calls it for each index and hit-testing scans it for
 * the cell under the mouse, so a layout change there changes both. SelectedColor and byLayer must
 * be set before the form is shown, because Shown reads them once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelroVex
{
    /// <summary>
    /// Picks an AutoCAD colour index (1..255) from the palette. With byLayer set, the "По слою"
    /// button is offered too, and choosing it sets isLayer. The caller reads SelectedColor and
    /// isLayer in its FormClosing handler when DialogResult is OK.
    /// </summary>
    public partial class FrmColorSelect : Form
    {
        public byte SelectedColor = 7;
        public bool byLayer;
        public bool isLayer;

        // Palette layout: the nine standard colours in the first row, 10..249 in 24 columns and
        // the greys 250..255 in the last row.
        private const int CellSize = 16;
        private const int Columns = 24;
        private const int GridTop = 2 * CellSize;
        /// <summary>
        /// GreyTop is 32 + 160 + 16 = 208: ten grid rows below GridTop plus one empty row, so the
        /// panel's 224 pixels end with the grey row.
        /// </summary>
        private const int GreyTop = GridTop + 10 * CellSize + CellSize;

        public FrmColorSelect()
        {
            InitializeComponent();
        }

        private void FrmColorSelect_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            btnByLayer.Visible = byLayer;
            ShowSelected();
        }

        /// <summary>
        /// The cell rectangle of a colour index inside pnlPalette.
        /// </summary>
        private static Rectangle CellOf(int index)
        {
            if (index >= 1 && index <= 9)
                return new Rectangle((index - 1) * CellSize, 0, CellSize, CellSize);
            // Index 35 gives i = 25, which is column 1 and row 1, so its cell starts at x 16, y
            // 48.
            if (index >= 10 && index <= 249)
            {
                int i = index - 10;
                return new Rectangle((i % Columns) * CellSize, GridTop + (i / Columns) * CellSize, CellSize, CellSize);
            }
            // Every other index is placed in the grey row: 250 lands at x 0 and 255 at x 80, both
            // at y 208.
            return new Rectangle((index - 250) * CellSize, GreyTop, CellSize, CellSize);
        }

        private static Color ColorOf(int index)
        {
            StructRGB rgb = UtilsGraphic.ColorByte_To_RGB((byte)index);
            return Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        }

        private int IndexAt(Point pt)
        {
            // This is a linear scan, and 0 means the point fell in a gap, such as one of the empty
            // rows or the space right of the ninth standard colour.
            for (int index = 1; index <= 255; index++)
            {
                if (CellOf(index).Contains(pt))
                    return index;
            }
            return 0;
        }

        private void PnlPalette_Paint(object sender, PaintEventArgs e)
        {
            for (int index = 1; index <= 255; index++)
            {
                Rectangle cell = CellOf(index);
                using (SolidBrush brush = new SolidBrush(ColorOf(index)))
                {
                    e.Graphics.FillRectangle(brush, cell);
                }
                // Outlines use Width - 1 because DrawRectangle covers one pixel more than the
                // rectangle's width.
                e.Graphics.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
            }
            Rectangle sel = CellOf(SelectedColor);
            e.Graphics.DrawRectangle(Pens.Black, sel.X, sel.Y, sel.Width - 1, sel.Height - 1);
            // The selected cell gets a black outline with a white one inside it.
            e.Graphics.DrawRectangle(Pens.White, sel.X + 1, sel.Y + 1, sel.Width - 3, sel.Height - 3);
        }

        private void PnlPalette_MouseClick(object sender, MouseEventArgs e)
        {
            int index = IndexAt(e.Location);
            if (index == 0)
                return;
            SelectedColor = (byte)index;
            ShowSelected();
        }

        private void PnlPalette_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (IndexAt(e.Location) == 0)
                return;
            // The first click of the pair has already run MouseClick and set SelectedColor, so
            // this accepts that colour.
            BtnOk_Click(sender, e);
        }

        private void ShowSelected()
        {
            lblColor.Text = "Цвет: " + SelectedColor.ToString();
            pnlPreview.BackColor = ColorOf(SelectedColor);
            pnlPalette.Invalidate();
        }

        private void BtnByLayer_Click(object sender, EventArgs e)
        {
            isLayer = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // Choosing from the palette clears any isLayer set by an earlier pick.
            isLayer = false;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void FrmColorSelect_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                BtnClose_Click(sender, e);
        }
    }
}
