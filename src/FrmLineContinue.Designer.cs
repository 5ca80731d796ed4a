using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using XmlUtils = TelroVex.XmlUtils;
using Autodesk.AutoCAD.ApplicationServices.Core;
using TelroVex.Properties;
using TelroVex.Utils;

namespace TelroVex
{
    public partial class FrmLineContinue : Form
    {
        public Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        public Point3d StartPoint;
        public string Segs_DwgID = "";
        public List<StructSelectedLine> LinesList = new List<StructSelectedLine>();
        public ObjectId[] ids;
        private System.Xml.XmlDocument docxml = new System.Xml.XmlDocument();

        public FrmLineContinue()
        {
            InitializeComponent();
        }

        private void FrmCabelContinue_Shown(object sender, EventArgs e)
        {
            Icon = Resources.favicon;
            List <CabelRecord> SegsList = new List<CabelRecord>();
            try
            {
                foreach (ObjectId id in ids)
                {
                    foreach (CabelRecord seg in Globals.LineList)
                    {
                        if (seg.Handle == id.Handle.Value.ToString() || seg.SegID == id)
                        {
                            if (seg.DwgID == Segs_DwgID || Segs_DwgID == "" )
                            {
                                SegsList.Add(seg);
                            }
                        }
                    }
                }

                //Сортируем по имени кабеля, для обеспечения коррекной работы встроенной сортировки
                SegsList.Sort(delegate (CabelRecord Cab1, CabelRecord Cab2) { return Cab1.lsName.CompareTo(Cab2.lsName); });

                foreach (CabelRecord seg in SegsList)
                {
                    docxml.LoadXml(seg.XmlContent);
                    System.Xml.XmlNode root = docxml.DocumentElement;
                    string name = XmlUtils.GetAttributValue(root, "line_name", "");
                    string typeName = XmlUtils.GetAttributValue(root, "type", "");
                    string configurationId = XmlUtils.GetAttributValue(root, "id", "");
                    if (configurationId == "")
                    {
                        configurationId = "0";
                    }
                    StructCabel cabelInfo = XmlUtils.GetDefaultDataCabel(configurationId, typeName);
                    if (!FindCabelByTypeAndName(typeName, name))
                        dgvCabList.Rows.Add(new object[] { false, name, cabelInfo.Visual_name, cabelInfo.FullName, typeName,
                        cabelInfo.Layer, seg.Path, "", "" , seg.SegID, seg.DwgID, seg.Handle , configurationId});
                }
            }
            finally
            {
                SegsList = null;
            }

        }

        private void BtnCheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i <= dgvCabList.Rows.Count - 1; i++)
            {
                dgvCabList.Rows[i].Cells["Flag"].Value = true;
            }
            // Mono's grid has no editor to refresh for a check cell (RefreshEdit throws) and would
            // commit its edit's old state over the current row: the edit is cancelled.
            dgvCabList.CancelEdit();
            dgvCabList.RefreshEdit();
        }

        private void BtnUnCheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i <= dgvCabList.Rows.Count - 1; i++)
            {
                dgvCabList.Rows[i].Cells["Flag"].Value = false;
            }
            dgvCabList.CancelEdit();
            dgvCabList.RefreshEdit();
        }

        private bool FindCabelByTypeAndName(string Type, string LsName)
        {
            bool isFind = false;
            foreach (DataGridViewRow row in dgvCabList.Rows)
            {
                string lsname = row.Cells["NameLC"].Value.ToString();
                string type = row.Cells["LineType"].Value.ToString();
                if (type == Type && lsname == LsName)
                {
                    isFind = true;
                    break;
                }
            }
            return isFind;
        }

        private void FrmCabelContinue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void DgvCabList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            dgvCabList.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void DgvCabList_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            bool isChek = false;
            foreach (DataGridViewRow row in dgvCabList.Rows)
            {
                if (row.Cells["flag"].Value.ToString() == "True")
                {
                    isChek = true;
                    break;
                }
            }
            btnDraw.Enabled = isChek;
        }

        private ObjectId GetCabelID(string str_id)
        {
            ObjectId res = ObjectId.Null;
            foreach (ObjectId id in ids)
            {
                if (id.ToString() == str_id)
                {
                    res = id;
                    break;
                }
            }
            return res;
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BtnDraw_Click(object sender, EventArgs e)
        {
            Visible = false;
            foreach (DataGridViewRow row in dgvCabList.Rows)
            {
                if (row.Cells["flag"].Value.ToString() == "True")
                {
                    string StrID = row.Cells["id"].Value.ToString();
                    StructSelectedLine line = new StructSelectedLine();
                    line.DwgID = row.Cells["DwgID"].Value.ToString();
                    line.ID = GetCabelID(StrID);
                    line.SelectedLineName = row.Cells["NameLC"].Value.ToString();
                    line.SelectedLineType = row.Cells["LineType"].Value.ToString();
                    line.SelectedLineLayer = row.Cells["Layer"].Value.ToString();
                    line.Path = row.Cells["FirstNumber"].Value.ToString();
                    line.Path = row.Cells["Path"].Value.ToString();
                    line.Cabel_ID = row.Cells["Cabel_ID"].Value.ToString();

                    StructLineName structLineName = LineUtils.DecodeLineName(line.SelectedLineName);
                    line.FirstNumber = structLineName.UGO_number;
                    line.SecondNumber = structLineName.Line_number;

                    if (row.Cells["Cabeldescription"].Value is CItemWithValue)
                    {
                        line.CabelDescription = (row.Cells["CabelDescription"].Value as CItemWithValue).Value;
                    }
                    else
                    {
                        line.CabelDescription = row.Cells["CabelDescription"].Value.ToString();
                    }
                    LinesList.Add(line);
                }
            }
            Close();
            LinkObjects.DrawCabel_Continue(doc, StartPoint, LinesList);
        }
    }
}
