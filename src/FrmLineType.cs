/*
 * Dialog for entering a new cable's attributes, optionally prefilled from a template picked out of
 * the shared equipment XML. When the form is shown, the template list is loaded from the cable
 * nodes, and choosing one copies that node's attributes into the text boxes. Edits to the required
 * boxes decide whether Add is enabled. Add closes the form, which reports the OK result set on
 * that button.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace TelroVex
{
    public partial class FrmLineType : Form
    {
        public FrmLineType()
        {
            InitializeComponent();
        }
        
        private void FrmCabelType_Shown(object sender, EventArgs e)
        {
            this.Icon = TelroVex.Properties.Resources.favicon;
            
            CmbTemplate.SelectedIndex = -1;
            // The size selectors start on their first entry, the cross-section variant, while no
            // template is selected.
            cmbCoreArea.SelectedIndex = 0;
            cmbCabelArea.SelectedIndex = 0;

            CmbTemplate.DisplayMember = "Text";
            CmbTemplate.ValueMember = "Value";

            var cabelNodes = Globals.xmlEquipment.SelectNodes("//cable");
            if (cabelNodes != null)
            {
                CmbTemplate.Items.Clear();
                CmbTemplate.BeginUpdate();
                try
                {
                    foreach (XmlNode cabelNode in cabelNodes)
                    {
                        string name = XmlUtils.GetAttributValue(cabelNode, "name");
                        string id = XmlUtils.GetAttributValue(cabelNode, "id");
                        
                        // Cable nodes whose id is "0" are left out of the template list.
                        if (id != "0")
                        {
                            // Each item holds the name to show and the id that
                            // CmbTemplate_SelectedIndexChanged uses to find the node again.
                            CmbTemplate.Items.Add(new CItemWithValue(name, id));
                        }
                    }
                }
                finally { CmbTemplate.EndUpdate(); }
            }
            
        }
        
        private void FrmCabelType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }

        private void CmbTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            var id = (CmbTemplate.Items[CmbTemplate.SelectedIndex] as CItemWithValue).Value;
            if (id != "")
            {
                // The id is inserted into an XPath predicate, and only the first matching cable
                // node is used. If nothing matches, the boxes keep their current text.
                var cabelNode = Globals.xmlEquipment.SelectSingleNode("//cable[@id='" + id + "']");

                if (cabelNode != null)
                {
                    edtCabelName.Text = XmlUtils.GetAttributValue(cabelNode, "name");
                    edtGroupCount.Text = XmlUtils.GetAttributValue(cabelNode, "group_сount");
                    edtCoreCount.Text = XmlUtils.GetAttributValue(cabelNode, "cores_count");
                    edtCoreArea.Text = XmlUtils.GetAttributValue(cabelNode, "core_area");
                    edtCabelArea.Text = XmlUtils.GetAttributValue(cabelNode, "cable_area");
                    // The "tag" attribute fills the brand box and the "brand" attribute fills the
                    // manufacturer box.
                    edtBrend.Text = XmlUtils.GetAttributValue(cabelNode, "tag");
                    edtManufacturer.Text = XmlUtils.GetAttributValue(cabelNode, "brand");
                    edtStandard.Text = XmlUtils.GetAttributValue(cabelNode, "standard");
                    edtArticle.Text = XmlUtils.GetAttributValue(cabelNode, "article");
                }

            }
        }

        private void Common_TextChanged(object sender, EventArgs e)
        {
            // Name, core count, core size, brand and manufacturer must all be non-empty.
            // Whitespace still counts as filled, and the remaining boxes are optional.
            BtnAdd.Enabled = (edtCabelName.Text != "") && (edtCoreCount.Text != "") && (edtCoreArea.Text != "") && (edtCoreArea.Text != "") && (edtBrend.Text != "") && (edtManufacturer.Text != "");
        }

        /// <summary>
        /// Returns the largest cable id, skipping empty ids, or 0 when none exist. For example, ids
        /// "3", "" and "7" give 7. A non-numeric id makes int.Parse throw.
        /// </summary>
        private int GetMaxID()
        {
            int result = 0;
            var cableNodes = Globals.xmlEquipment.SelectNodes("//cable");
            if (cableNodes != null)
            {
                foreach(XmlNode node in cableNodes)
                {
                    string val = XmlUtils.GetAttributValue(node, "id");
                    if (val != "")
                    {
                        int id = int.Parse(val);
                        if (id > result)
                        {
                            result = id;
                        }
                    }
                }
            }
            return result;
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            Visible = false;

            Close();
        }
    }
}
