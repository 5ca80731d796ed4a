/*
 * Shows the cables stored as XML on drawing objects in a checkbox grid and collects the user's
 * choice for the caller. The caller fills xmlContents before the form is shown. On Shown, each
 * entry's first cable element becomes a row: the description cell's Tag keeps a CItemWithValue
 * built from the cable XML, and the hidden LineObjectId cell's Tag keeps the object id. The
 * toolbar buttons and checkbox clicks enable Save and Delete only while a row is ticked. Save or
 * Delete turns each ticked row into an EditLineRecord in EditLines or DeleteLines and closes the
 * form, so the caller reads those lists afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using System.Xml;

namespace TelroVex
{
    public partial class FrmLineEdit : Form
    {
        /// <summary>
        /// Maps each drawing object to its XML text. It must be assigned before the form is shown,
        /// since LoadLCommunicationines enumerates it on Shown.
        /// </summary>
        public Dictionary<ObjectId, string> xmlContents;


        /// <summary>
        /// Filled by BtnSave_Click with one record per ticked row. Records are only appended here,
        /// never cleared.
        /// </summary>
        public List<EditLineRecord> EditLines = new List<EditLineRecord>();
        /// <summary>
        /// Filled the same way by btnDelete_Click. Save and Delete each close the form, so one
        /// session fills at most one of the two lists.
        /// </summary>
        public List<EditLineRecord> DeleteLines = new List<EditLineRecord>();

        public FrmLineEdit()
        {
            InitializeComponent();
        }

        private void FrmCabelEdit_Load(object sender, EventArgs e)
        {
            
        }


        /// <summary>
        /// Runs once the form is visible. It picks the first region entry, so the SelectedIndex
        /// stored in each record is 0 unless the user changes it, then fills the grid.
        /// </summary>
        private void FrmCabelEdit_Shown(object sender, EventArgs e)
        {
            this.Icon = Properties.Resources.favicon;
            this.dgvCabList.Columns[0].Width = 26;
            this.dgvCabList.Columns[1].Width = 150;
            this.dgvCabList.Columns[2].Width = 150;
            if (this.cmbRegion.Items.Count > 0)
            {
                this.cmbRegion.SelectedIndex = 0;
            }

            LoadLCommunicationines();
        }

        /// <summary>
        /// Rebuilds the grid from xmlContents, so ticks and picked cables are lost on each call. An
        /// entry whose XML has no cable element adds no row, and the XPath //cable takes the first
        /// cable element at any depth. Returns 0 in every case.
        /// </summary>
        private int LoadLCommunicationines()
        {
            int ret = 0;
            this.dgvCabList.Rows.Clear();
            foreach (ObjectId objId in this.xmlContents.Keys)
            {
                string xmlContent = this.xmlContents[objId];

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlContent);
                XmlNode xRoot = doc.DocumentElement;
                XmlNode cableNode = xRoot.SelectSingleNode("//cable");

                if (cableNode != null)
                {
                    string cName = XmlUtils.GetAttributValue(cableNode, "line_name", "");
                    string cType = XmlUtils.GetAttributValue(cableNode, "type", "");
                    string cId = XmlUtils.GetAttributValue(cableNode, "id", "");
                    // A missing or empty id attribute becomes "0" before the default cable data
                    // lookup.
                    if (cId == "")
                        cId = "0";

                    StructCabel strInfo = XmlUtils.GetDefaultDataCabel(cId, cType);
                    // Values follow the column order Flag, NameLC, LineName, CabelDescription,
                    // button, LineType, Layer, LineObjectId. Flag starts as a bool false, which
                    // the tick checks below read as unticked.
                    int InsRow = this.dgvCabList.Rows.Add(false, cName, strInfo.Visual_name, strInfo.FullName, "...", cType, null, "");

                    // сохраняем имя полное и таблицу
                    this.dgvCabList.Rows[InsRow].Cells[3].Tag = new CItemWithValue(strInfo.FullName, cableNode.OuterXml, cId);
                    // The ObjectId goes in the Tag, while the cell's visible value stays an empty
                    // string.
                    this.dgvCabList.Rows[InsRow].Cells["LineObjectId"].Tag = objId;

                }
            }
            return ret;
        }

        /// <summary>
        /// KeyPreview is set on the form, so Escape reaches this handler even while the grid has
        /// focus.
        /// </summary>
        private void FrmCabelEdit_KeyDown(object sender, KeyEventArgs e)
        {
            ///close on escape button
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private void btnCheckAll_Click(object sender, EventArgs e)
        {
            this.dgvCabList.BeginEdit(true);
            for (int i = 0; i < this.dgvCabList.RowCount; i++)
            {
                // A bool, not the column's TrueValue "1": Mono's cell shows only a bool as ticked,
                // and the later checks take both.
                this.dgvCabList[0, i].Value = true;
            }
            // Mono's grid would commit its edit's old state over the current row: cancelled first.
            this.dgvCabList.CancelEdit();
            this.dgvCabList.EndEdit();
            this.dgvCabList.CommitEdit(DataGridViewDataErrorContexts.Commit);
            this.dgvCabList.RefreshEdit();
            this.btnEdit.Enabled = true;
            this.btnDelete.Enabled = true;
        }

        /// <summary>
        /// Mirrors btnCheckAll_Click with false and disables Save and Delete, since no row stays
        /// ticked.
        /// </summary>
        private void btnUnCheckAll_Click(object sender, EventArgs e)
        {
            this.dgvCabList.BeginEdit(true);
            for (int i = 0; i < this.dgvCabList.RowCount; i++)
            {
                this.dgvCabList[0, i].Value = false;
            }
            this.dgvCabList.CancelEdit();
            this.dgvCabList.EndEdit();
            this.dgvCabList.CommitEdit(DataGridViewDataErrorContexts.Commit);
            this.dgvCabList.RefreshEdit();
            this.btnEdit.Enabled = false;
            this.btnDelete.Enabled = false;
        }

        /// <summary>
        /// Each ticked row yields a record built from its description cell's Tag Value, its hidden
        /// LineType text, the region index and its ObjectId. The form then closes whether or not
        /// any row was ticked.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            if (this.dgvCabList.Rows.Count > 0)
            {
                for (int i = 0; i < this.dgvCabList.Rows.Count; i++)
                {
                    DataGridViewCheckBoxCell checkBoxCell = this.dgvCabList.Rows[i].Cells["Flag"] as DataGridViewCheckBoxCell;
                    // A tick counts if the value is the column's TrueValue "1" or a bool true, so
                    // values set by code and by clicks both match.
                    bool currentValue = checkBoxCell.Value.Equals(checkBoxCell.TrueValue) || checkBoxCell.Value.Equals(true);
                    if (currentValue == true)
                    {
                        // Есть запись о кабеле, сформируем для него запись EditRecord на замену аннотации в dwg файле
                        this.EditLines.Add(new EditLineRecord((this.dgvCabList.Rows[i].Cells["CabelDescription"].Tag as CItemWithValue).Value, this.dgvCabList.Rows[i].Cells["LineType"].Value.ToString(), this.cmbRegion.SelectedIndex, true, (ObjectId)this.dgvCabList.Rows[i].Cells["LineObjectId"].Tag));
                    }
                }
            }

            this.Close();
        }

        private void DgvCabList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Commits first so the clicked checkbox's new value is in the cell before the scan.
            dgvCabList.CommitEdit(DataGridViewDataErrorContexts.Commit);
            int RowNumber = 0;
            if (dgvCabList.RowCount > 0)
            {
                RowNumber = e.RowIndex;
            }
            else
            {
                return;
            }

            bool isActiveFlags = false;

            // Stops at the first ticked row; if none is ticked, the flag ends false and both
            // buttons are disabled. Example: rows false, true, false stop at index 1 and enable
            // both buttons.
            for (int i = 0; i < this.dgvCabList.RowCount; i++)
            {
                DataGridViewCheckBoxCell checkBoxCell = this.dgvCabList.Rows[i].Cells["Flag"] as DataGridViewCheckBoxCell;
                // Mono's cell commits a click as true, not as the column's TrueValue "1".
                bool currentValue = checkBoxCell.Value.Equals(checkBoxCell.TrueValue) || checkBoxCell.Value.Equals(true);
                isActiveFlags = currentValue;
                if (isActiveFlags == true) break;
            }
            this.btnEdit.Enabled = isActiveFlags;
            this.btnDelete.Enabled = isActiveFlags;
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void BtnCabelAdd_Click(object sender, EventArgs e)
        {
            FrmLineType frmCabel = new FrmLineType();
            // Opens the cable type dialog modally through AutoCAD's ShowModalDialog. On OK the
            // grid is rebuilt from xmlContents, so current ticks are lost.
            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(frmCabel) == System.Windows.Forms.DialogResult.OK)
            {
                this.LoadLCommunicationines();
            }
        }

        private void dgvCabList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A click on the "..." button column (index 4) opens a non-modal cable picker. The
            // handler attached to its closing writes the chosen cable's text into the description
            // cell and replaces that cell's Tag, which Save and Delete later read. Closing with no
            // choice leaves the row as it was.
            if (e.ColumnIndex == 4 && e.RowIndex >= 0)
            {
                this.dgvCabList.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
                InsertBLocks dlg = new InsertBLocks("Cabel", "");
                dlg.Show();
                dlg.FormClosed += (object s, FormClosedEventArgs e2) =>
                {
                    if (dlg.cabel != null)
                    {
                        this.dgvCabList.Rows[e.RowIndex].Cells[3].Value = dlg.cabel.Text;
                        this.dgvCabList.Rows[e.RowIndex].Cells[3].Tag = dlg.cabel;
                    }

                };
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Same row scan as BtnSave_Click, but the records go to DeleteLines.
            if (this.dgvCabList.Rows.Count > 0)
            {
                for (int i = 0; i < this.dgvCabList.Rows.Count; i++)
                {
                    DataGridViewCheckBoxCell checkBoxCell = this.dgvCabList.Rows[i].Cells["Flag"] as DataGridViewCheckBoxCell;
                    bool currentValue = checkBoxCell.Value.Equals(checkBoxCell.TrueValue) || checkBoxCell.Value.Equals(true);
                    if (currentValue == true)
                    {
                        this.DeleteLines.Add(new EditLineRecord((this.dgvCabList.Rows[i].Cells["CabelDescription"].Tag as CItemWithValue).Value, this.dgvCabList.Rows[i].Cells["LineType"].Value.ToString(), this.cmbRegion.SelectedIndex, true, (ObjectId)this.dgvCabList.Rows[i].Cells["LineObjectId"].Tag));
                    }
                }
            }

            this.Close();
        }
    }
}
