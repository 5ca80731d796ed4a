using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
    /// <summary>
    /// Radio channel links of the selected radio devices (UgoHandles, decimal handle strings of
    /// the active drawing). An end device ("slave") is linked to a main and a reserve radio
    /// master, a repeater to one master; the masters offered are those SearchRadioMaster finds
    /// around the device. A main unit ("master") is shown with its link and is not changed
    /// here. Apply hands every changed link to LinkObjects.UpdateBeforeCascade as "first;second".
    /// </summary>
    public partial class RadioCannel : Form
    {
        public List<string> UgoHandles = new List<string>();

        /// <summary>
        /// Per row: the shown text of each offered master and its handle.
        /// </summary>
        private class RowData
        {
            public UgoRecord Ugo;
            public string Channel;
            public Dictionary<string, string> Masters = new Dictionary<string, string>();
        }

        public RadioCannel()
        {
            InitializeComponent();
        }

        private static string ChannelText(string channel)
        {
            switch (channel)
            {
                case "master": return "Ведущее";
                case "repeater": return "Ретранслятор";
                case "slave": return "Ведомое";
                default: return channel;
            }
        }

        private void RadioCannel_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            foreach (string handle in UgoHandles)
            {
                UgoRecord ugo = Globals.UgoList.Find(item => item.Handle == handle);
                if (ugo == null)
                    continue;
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(ugo.XmlContent);
                RowData data = new RowData { Ugo = ugo, Channel = XmlUtils.GetAttributValue(xml.DocumentElement, "radiochannel", "") };

                int rowIndex = dgvUgo.Rows.Add();
                DataGridViewRow row = dgvUgo.Rows[rowIndex];
                row.Tag = data;
                row.Cells[colPosition.Index].Value = ugo.PositName;
                row.Cells[colChannel.Index].Value = ChannelText(data.Channel);

                DataGridViewComboBoxCell cell1 = (DataGridViewComboBoxCell)row.Cells[colParent1.Index];
                DataGridViewComboBoxCell cell2 = (DataGridViewComboBoxCell)row.Cells[colParent2.Index];
                cell1.Items.Add("");
                cell2.Items.Add("");
                if (data.Channel == "slave" || data.Channel == "repeater")
                {
                    foreach (CItemWithValue master in BaseUtils.SearchRadioMaster(doc, ugo.Position))
                        AddMaster(data, cell1, cell2, master.Text, master.Value);
                }
                // The current links are offered even when the master is out of reach now.
                AddMaster(data, cell1, cell2, null, ugo.ParentHandle);
                if (data.Channel == "slave")
                    AddMaster(data, cell1, cell2, null, ugo.ParentHandle2);

                cell1.Value = TextOf(data, ugo.ParentHandle);
                cell2.Value = data.Channel == "slave" ? TextOf(data, ugo.ParentHandle2) : "";
                // Only an end device has a reserve master; a main unit's link is not edited here.
                cell1.ReadOnly = data.Channel != "slave" && data.Channel != "repeater";
                cell2.ReadOnly = data.Channel != "slave";
            }
            btnApply.Enabled = dgvUgo.Rows.Count > 0;
        }

        private static void AddMaster(RowData data, DataGridViewComboBoxCell cell1, DataGridViewComboBoxCell cell2, string name, string handle)
        {
            if (string.IsNullOrEmpty(handle) || data.Masters.ContainsValue(handle) || handle == data.Ugo.Handle)
                return;
            if (name == null)
            {
                UgoRecord master = Globals.UgoList.Find(item => item.Handle == handle);
                name = master != null ? master.PositName : "";
            }
            string text = name;
            // Two masters of the same name, or one without a name, are told apart by the handle.
            if (text == "" || data.Masters.ContainsKey(text))
                text = name + " [" + handle + "]";
            data.Masters.Add(text, handle);
            cell1.Items.Add(text);
            cell2.Items.Add(text);
        }

        private static string TextOf(RowData data, string handle)
        {
            foreach (KeyValuePair<string, string> item in data.Masters)
            {
                if (item.Value == handle)
                    return item.Key;
            }
            return "";
        }

        private static string HandleOf(RowData data, object text)
        {
            string key = Convert.ToString(text);
            return key != "" && data.Masters.TryGetValue(key, out string handle) ? handle : "";
        }

        private void BtnApply_Click(object sender, EventArgs e)
        {
            dgvUgo.EndEdit();
            Dictionary<string, string> changes = new Dictionary<string, string>();
            foreach (DataGridViewRow row in dgvUgo.Rows)
            {
                RowData data = (RowData)row.Tag;
                if (data.Channel != "slave" && data.Channel != "repeater")
                    continue;
                string parent1 = HandleOf(data, row.Cells[colParent1.Index].Value);
                string parent2 = data.Channel == "slave" ? HandleOf(data, row.Cells[colParent2.Index].Value) : "";
                string old1 = data.Ugo.ParentHandle ?? "";
                string old2 = data.Channel == "slave" ? (data.Ugo.ParentHandle2 ?? "") : "";
                if (parent1 != old1 || parent2 != old2)
                    changes[data.Ugo.Handle] = parent1 + ";" + parent2;
            }
            Close();
            if (changes.Count == 0)
                return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                LinkObjects.UpdateBeforeCascade(changes, null);
            }
        }

        private void DgvUgo_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A combo choice is committed at once, so Apply sees it without leaving the cell.
            if (dgvUgo.IsCurrentCellDirty)
                dgvUgo.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void RadioCannel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
