/*
 * Shows each zone of Globals.ZKPSList as a grid row and keeps the zone object in that row's Tag,
 * so edits go back to the same records. When the form is shown, it loads the hatch combo and then
 * the rows. The colour cell is painted from its index, and double-clicking it opens a palette.
 * Save copies the cells into the records, normalises angle and colour, and rewrites the project
 * file. Delete clears the zone in the drawings, removes it from the list, saves at once and
 * rebuilds the grid, so unsaved edits in other rows are lost.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace TelroVex
{
    /// <summary>
    /// Settings of the project's fire alarm control zones (ЗКПС, Globals.ZKPSList): per zone the
    /// hatch pattern, hatch angle, colour index and the algorithm text of the reports, and how
    /// many devices it holds. Save writes them to the project file as zkps_range entries, which
    /// XmlUtils.GetZKPSList reads; Delete unlinks a zone's devices and erases its hatches and
    /// layer in the project drawings.
    /// </summary>
    public partial class SettingZKPS : Form
    {
        // Hatch patterns offered besides the one a zone already uses.
        private static readonly string[] Patterns = { "ZIGZAG", "ANSI31", "ANSI37", "NET", "DOTS", "CROSS", "SOLID" };

        public SettingZKPS()
        {
            InitializeComponent();
        }

        private void SettingZKPS_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            // The patterns go into Items before FillList adds rows, because a combo cell whose
            // value is not in Items raises DataError.
            colHatch.Items.AddRange(Patterns);
            FillList();
        }

        private void FillList()
        {
            dgvZKPS.Rows.Clear();
            foreach (ZKPSRecord zone in Globals.ZKPSList)
            {
                // A zone's own pattern is added so its cell value is valid. A null or empty hatch
                // shows as a blank cell.
                if (zone.Hatch != null && zone.Hatch != "" && !colHatch.Items.Contains(zone.Hatch))
                    colHatch.Items.Add(zone.Hatch);
                // The cell order must match the grid's column order: name, device count, hatch,
                // angle, colour, algorithm.
                int rowIndex = dgvZKPS.Rows.Add(zone.Name, zone.CountUgo().ToString(), zone.Hatch, zone.Angle, zone.Color, zone.Algorithm);
                // Save and delete read the record back from Tag instead of looking zones up by
                // name.
                dgvZKPS.Rows[rowIndex].Tag = zone;
            }
            btnDelete.Enabled = dgvZKPS.Rows.Count > 0;
        }

        private void DgvZKPS_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The colour cell shows its colour behind the index.
            if (e.RowIndex < 0 || e.ColumnIndex != colColor.Index)
                return;
            // Only an index from 1 to 255 that parses as a byte is coloured. Values such as 0, 256
            // or empty text keep the default style.
            if (byte.TryParse(Convert.ToString(e.Value), out byte index) && index > 0)
            {
                StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(index);
                e.CellStyle.BackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
                // The text colour follows the brightness of the background: (255,255,0) sums to
                // 510 and gets black text, while (0,0,255) sums to 255 and gets white.
                e.CellStyle.ForeColor = (rgb.Red + rgb.Green + rgb.Blue) > 384 ? Color.Black : Color.White;
            }
        }

        private void DgvZKPS_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != colColor.Index)
                return;
            int rowIndex = e.RowIndex;
            FrmColorSelect selectColor = new FrmColorSelect();
            if (byte.TryParse(Convert.ToString(dgvZKPS[colColor.Index, rowIndex].Value), out byte current) && current > 0)
                selectColor.SelectedColor = current;
            selectColor.FormClosing += (s, args) =>
            {
                // The row may have gone by the time the palette closes, so the index is checked
                // again before writing.
                if (selectColor.DialogResult == DialogResult.OK && rowIndex < dgvZKPS.Rows.Count)
                    dgvZKPS[colColor.Index, rowIndex].Value = Convert.ToString(selectColor.SelectedColor);
            };
            // This call blocks until the palette closes, so the FormClosing handler has already
            // stored the choice.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(selectColor);
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Commits a cell still in edit mode so that its typed value is read below.
            dgvZKPS.EndEdit();
            foreach (DataGridViewRow row in dgvZKPS.Rows)
            {
                ZKPSRecord zone = (ZKPSRecord)row.Tag;
                zone.Hatch = Convert.ToString(row.Cells[colHatch.Index].Value);
                // Draw reads the angle with double.TryParse and the colour with Int16.Parse.
                string angle = Convert.ToString(row.Cells[colAngle.Index].Value).Trim();
                // A parsable angle is kept as its trimmed text, so " 45 " becomes "45". Anything
                // else becomes "0".
                zone.Angle = double.TryParse(angle, out _) ? angle : "0";
                // The colour is kept only if it parses as a short from 0 to 256. For example,
                // "300", "-1" or "abc" become "0".
                zone.Color = short.TryParse(Convert.ToString(row.Cells[colColor.Index].Value), out short color) && color >= 0 && color <= 256 ? color.ToString() : "0";
                zone.Algorithm = Convert.ToString(row.Cells[colAlgorithm.Index].Value);
            }
            // The records are already updated in memory at this point, even if the project file is
            // missing and nothing is written.
            SaveToProject();
            Close();
        }

        /// <summary>
        /// Replaces the project file's zkps_range entries with the zones of the list.
        /// </summary>
        private static void SaveToProject()
        {
            string projectFile = Globals.project_path + "\\" + Globals.ProjectFileName;
            if (!File.Exists(projectFile))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(projectFile);
            // Every zkps_range element is removed, wherever it sits. The new ones are appended
            // under the root element.
            foreach (XmlNode old in doc.SelectNodes("//zkps_range"))
                old.ParentNode.RemoveChild(old);
            foreach (ZKPSRecord zone in Globals.ZKPSList)
            {
                XmlElement range = doc.CreateElement("zkps_range");
                AddChild(doc, range, "name", zone.Name);
                AddChild(doc, range, "color", zone.Color);
                AddChild(doc, range, "algorithm", zone.Algorithm);
                AddChild(doc, range, "hatch", zone.Hatch);
                AddChild(doc, range, "angle", zone.Angle);
                doc.DocumentElement.AppendChild(range);
            }
            doc.Save(projectFile);
        }

        private static void AddChild(XmlDocument doc, XmlElement parent, string name, string value)
        {
            XmlElement child = doc.CreateElement(name);
            // A null value is written as an empty element.
            child.InnerText = value ?? "";
            parent.AppendChild(child);
        }

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            if (dgvZKPS.CurrentCell == null)
                return;
            DataGridViewRow row = dgvZKPS.Rows[dgvZKPS.CurrentCell.RowIndex];
            ZKPSRecord zone = (ZKPSRecord)row.Tag;
            if (MessageBox.Show(@"Удалить ЗКПС " + zone.Name + @"? Устройства будут исключены из зоны, штриховки зоны удалены.",
                    @"Сообщение", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            Hide();
            try
            {
                // ClearZKPS gets its own copy of Globals.DwgList, and a null handle is passed as
                // empty text.
                BaseUtils.ClearZKPS(zone.UgoHandle ?? "", zone.Name, new List<string>(Globals.DwgList));
                // The zone is removed and the file saved only if ClearZKPS did not throw. After an
                // error, both stay as they were.
                Globals.ZKPSList.Remove(zone);
                SaveToProject();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The form comes back and is refilled whether or not the delete succeeded.
            Show();
            FillList();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void DgvZKPS_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // A value outside the combo's list is kept as text instead of raising an error.
            e.ThrowException = false;
        }

        private void SettingZKPS_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape while editing a cell cancels the edit instead of closing the form.
            if (e.KeyCode == Keys.Escape && !dgvZKPS.IsCurrentCellInEditMode)
                Close();
        }
    }
}
