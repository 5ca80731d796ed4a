using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace TelroVex
{
    /// <summary>
    /// Choice of the line to continue from a device (or from a set of cables) while a line is
    /// drawn. The caller fills MainUGO, SelectedLineType, BusyList and, when some ports are
    /// free, FreeList, and shows the dialog modally. On OK, SelectedLineName holds the chosen
    /// line's name and SelectedLineHandle its cable handle as a decimal string ("" for a line
    /// that has no cable yet).
    /// </summary>
    public partial class FrmLineSelect : Form
    {
        public string MainUGO = "";
        public string SelectedLineType = "";
        public List<StructCabel> BusyList = new List<StructCabel>();
        public List<StructCabel> FreeList = new List<StructCabel>();
        public string CabelDesctiption = "";
        public string SelectedLineID = "";

        public string SelectedLineName = "";
        public string SelectedLineHandle = "";

        public FrmLineSelect()
        {
            InitializeComponent();
        }

        private void FrmLineSelect_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            lblDevice.Text = MainUGO != "" ? "Устройство: " + MainUGO : "Линии в точке подключения";
            lblLineType.Text = "Тип линии: " + SelectedLineType;

            lvLines.BeginUpdate();
            try
            {
                if (BusyList != null)
                {
                    foreach (StructCabel rec in BusyList)
                        AddLine(rec, "занята");
                }
                if (FreeList != null)
                {
                    foreach (StructCabel rec in FreeList)
                        AddLine(rec, "свободна");
                }
            }
            finally
            {
                lvLines.EndUpdate();
            }
            if (lvLines.Items.Count > 0)
                lvLines.Items[0].Selected = true;
            btnOk.Enabled = lvLines.SelectedItems.Count > 0;
            lvLines.Focus();
        }

        private void AddLine(StructCabel rec, string state)
        {
            ListViewItem item = new ListViewItem(rec.lsname);
            item.SubItems.Add(state);
            item.Tag = rec;
            lvLines.Items.Add(item);
        }

        private void LvLines_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOk.Enabled = lvLines.SelectedItems.Count > 0;
        }

        private void LvLines_DoubleClick(object sender, EventArgs e)
        {
            if (lvLines.SelectedItems.Count > 0)
                BtnOk_Click(sender, e);
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            StructCabel rec = lvLines.SelectedItems[0].Tag as StructCabel;
            SelectedLineName = rec.lsname;
            SelectedLineHandle = rec.ID != ObjectId.Null ? rec.ID.Handle.Value.ToString() : "";
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void FrmLineSelect_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                BtnClose_Click(sender, e);
        }
    }
}
