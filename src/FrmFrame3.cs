/*
 * Shows a dialog that collects the title-block fields of a drawing sheet and a sheet format, then
 * inserts a frame block into the active AutoCAD drawing. The text boxes named TB… hold the values.
 * The same names serve as keys in the .rct3 template files that the toolbar buttons read and
 * write, and in the ValueList handed to Rep_Select when the frame is drawn. The format, multiplier
 * and orientation combos keep each other consistent through their change handlers. The multiplier
 * list is empty after construction and is filled only when the Shown handler selects a format.
 * Insert builds a new block definition inside one transaction, lets the user place it with a jig,
 * and closes the form on every path.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Text;
using System.IO;
using System.Linq;
using System.Drawing;

namespace TelroVex
{
    /// <summary>
    /// IsFrame and ReportName are read only in the Shown handler, so they take effect only when set
    /// before the form is shown. MaxX, MaxY, format, ValueList and ReportDirection are written by
    /// the insert handler.
    /// </summary>
    public class FrmFrame3 : Form
    {
        /// <summary>
        /// Name/value pairs keyed by text box name. The insert handler appends to this list and
        /// passes it to Rep_Select for both drawing and attribute filling.
        /// </summary>
        public List<ClassValueList> ValueList = new List<ClassValueList>();
        /// <summary>
        /// Sheet width in millimetres per ISO 216, set by the insert handler from the format
        /// combos. For example, A3 with multiplier index 0 gives 420 wide by 297 high, swapped to
        /// 297 by 420 when vertical orientation is chosen.
        /// </summary>
        public int MaxX;
        public int MaxY;
        /// <summary>
        /// True draws and inserts a frame and hides the direction controls. False shows the
        /// direction controls, and the insert handler then erases the new block definition and
        /// returns without drawing.
        /// </summary>
        public bool IsFrame = true;
        /// <summary>
        /// Copied into TB4 when the form is shown.
        /// </summary>
        public string ReportName = "";
        /// <summary>
        /// Sheet label built by the insert handler and passed to Frame_Draw, such as "Формат A3",
        /// or "Формат A3х3" with a multiplier of 3.
        /// </summary>
        public string format = "";
        /// <summary>
        /// Index selected in cmbDirection at insert time: 0 for the first item, 1 for the second,
        /// -1 if nothing is selected.
        /// </summary>
        public int ReportDirection;

        /// <summary>
        /// Never assigned in InitializeComponent, so Dispose skips it while it stays null.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Holds the bottom title-block fields TB1 to TB136 inside nested table layouts.
        /// </summary>
        private GroupBox gbBottom;
        private TableLayoutPanel tableLayoutPanel8;
        private TextBox TB1;
        private TableLayoutPanel tableLayoutPanel9;
        private TextBox textBox77;
        private TextBox textBox78;
        private TextBox textBox79;
        private TextBox textBox80;
        private TextBox textBox81;
        private TextBox textBox82;
        private TextBox TB64;
        private TextBox TB54;
        private TextBox TB44;
        private TextBox TB34;
        private TextBox TB24;
        private TextBox TB14;
        private TextBox TB63;
        private TextBox TB53;
        private TextBox TB23;
        private TextBox TB13;
        private TextBox TB33;
        private TextBox TB43;
        private TableLayoutPanel tableLayoutPanel10;
        private TextBox TB115;
        private TextBox TB105;
        private TextBox TB135;
        private TextBox TB125;
        private TextBox TB124;
        private TextBox TB114;
        private TextBox TB104;
        private TextBox TB103;
        private TextBox TB122;
        private TextBox TB112;
        private TextBox TB102;
        private TextBox TB121;
        private TextBox TB101;
        private TextBox TB111;
        private TextBox TB113;
        private TextBox TB123;
        /// <summary>
        /// Holds the side-panel fields TB211 to TB272.
        /// </summary>
        private GroupBox gbLeft;
        private TextBox textBox1;
        private TableLayoutPanel tableLayoutPanel1;
        private TextBox TB231;
        private TextBox TB221;
        private TextBox TB211;
        private TextBox textBox16;
        private TextBox textBox29;
        private TextBox textBox30;
        private Label label1;
        /// <summary>
        /// Multiplier list, rebuilt whenever cmbFormat1 changes. Its first item is always "1", and
        /// the insert handler treats index 0 as a plain sheet with no multiplier.
        /// </summary>
        private ComboBox cmbFormat2;
        /// <summary>
        /// Sheet size A0 to A4; its index picks the dimensions in the insert handler.
        /// </summary>
        private ComboBox cmbFormat1;
        private TableLayoutPanel tableLayoutPanel2;
        private TextBox TB272;
        private TextBox TB262;
        private TextBox TB252;
        private TextBox TB242;
        private TextBox TB251;
        private TextBox TB241;
        private TextBox TB261;
        private TextBox TB271;
        private TextBox textBox2;
        private Panel panel1;
        private Button btnClose;
        private Button btnInsert;
        private ToolStrip toolStrip1;
        private ToolStripButton btnOpen;
        private ToolStripButton btnSave;
        /// <summary>
        /// Orientation: index 0 is horizontal and index 1 vertical. Vertical swaps MaxX and MaxY in
        /// the insert handler.
        /// </summary>
        private ComboBox comboBox1;
        private Label label2;
        /// <summary>
        /// Report direction, preset from Globals.ReportDirectionRight when the form is shown.
        /// </summary>
        private ComboBox cmbDirection;
        private Label lblDirection;
        private TextBox TB134;
        private TextBox TB133;
        private TextBox TB132;
        private TextBox TB131;
        private TableLayoutPanel tableLayoutPanel3;
        private TextBox TB8;
        private TableLayoutPanel tableLayoutPanel7;
        private TextBox TB5;
        private TextBox TB6;
        private TextBox TB7;
        private TextBox textBox70;
        private TextBox textBox71;
        private TextBox textBox72;
        private TextBox TB4;
        private TextBox TB3;
        private TextBox TB116;
        private TextBox TB106;
        private TextBox TB136;
        private TextBox TB126;
        private TextBox TB2;
        private TextBox TB62;
        private TextBox TB52;
        private TextBox TB42;
        private TextBox TB32;
        private TextBox TB22;
        private TextBox TB12;
        private TextBox TB61;
        private TextBox TB51;
        private TextBox TB41;
        private TextBox TB31;
        private TextBox TB21;
        private TextBox TB11;

        public FrmFrame3()
        {
            InitializeComponent();
            // cmbFormat1 has no selection yet, so the handler only clears the designer's
            // multiplier items and returns. The list is filled later, when the Shown handler
            // selects A3.
            CmbFormat1_SelectedIndexChanged(null, null);
        }


        /// <summary>
        /// Applies defaults each time the form is shown: horizontal orientation, A3 with no
        /// multiplier, TB4 from ReportName, and the direction from the global setting.
        /// </summary>
        private void FrmFrame_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;
            comboBox1.SelectedIndex = 0;
            // Selecting a format fires CmbFormat1_SelectedIndexChanged, which rebuilds cmbFormat2.
            // The multiplier must therefore be chosen after this line, or the rebuild would
            // replace that choice.
            cmbFormat1.SelectedIndex = 3;
            cmbFormat2.SelectedIndex = 0;
            TB4.Text = ReportName;
            // Keeps SelectedIndex 1 in range should the direction list hold fewer than two items.
            if (cmbDirection.Items.Count >= 2)
            {
                if (Globals.ReportDirectionRight)
                {
                    cmbDirection.SelectedIndex = 0;
                }
                else
                {
                    cmbDirection.SelectedIndex = 1;
                }
            }

            // The direction combo and its label are hidden and disabled when a frame is inserted,
            // and shown otherwise.
            if (IsFrame)
            {
                cmbDirection.Visible = false;
                cmbDirection.Enabled = false;
                lblDirection.Visible = false;
                lblDirection.Enabled = false;
            }
            else
            {
                cmbDirection.Visible = true;
                cmbDirection.Enabled = true;
                lblDirection.Visible = true;
                lblDirection.Enabled = true;
            }
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so Escape reaches this handler even while a
        /// text box has focus.
        /// </summary>
        private void FrmFrame_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }


        /// <summary>
        /// When the form is shown modally, the button's DialogResult of Cancel also becomes the
        /// form's result.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Reads a .rct3 template and copies each NAME###value line into the control of that name.
        /// FORM, SIZE and ORIENT lines set the three format combos instead. Cancelling the dialog
        /// changes nothing.
        /// </summary>
        private void BtnLoadTemplate_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.InitialDirectory = Globals.install_path + "\\Templates\\";
                openFileDialog.Filter = "rct3 files (*.rct3)|*.rct3";
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string fileName = openFileDialog.FileName;
                    string lineT;
                    // Code page 1251 (Windows Cyrillic) must match the encoding used by the save
                    // handler, or non-Latin text would not round-trip.
                    Encoding encoding = Encoding.GetEncoding(1251);

                    TextBox lastTB = null;
                    using (StreamReader file = new StreamReader(fileName, encoding))
                    {
                        while ((lineT = file.ReadLine()) != null)
                        {
                            // A line without the separator continues the multi-line value of the
                            // text box read just before it; a TextBox breaks lines with CRLF.
                            if (lastTB != null && !lineT.Contains("###"))
                            {
                                lastTB.Text += "\r\n" + lineT;
                                continue;
                            }
                            // Any line with the separator ends the previous continuation, even
                            // when its name matches no text box.
                            lastTB = null;
                            // Splitting "TB11###text" on '#' yields "TB11", "", "" and "text", so
                            // the name is element 0 and the value is element 3.
                            string[] output = lineT.Split(new[] { '#' });
                            if (output.Count() >= 3)
                            {
                                string TBname = output[0];
                                string TBvalue = output[3];

                                // Selecting the format rebuilds the multiplier list. The save
                                // handler writes FORM before SIZE, so the SIZE line then finds its
                                // item in the new list. A value missing from the list leaves the
                                // selection unchanged.
                                if (TBname == "FORM")
                                {
                                    var aa = cmbFormat1.Items.IndexOf(TBvalue);
                                    if (aa >= 0)
                                    {
                                        cmbFormat1.SelectedIndex = aa;
                                    }
                                }

                                // Choosing any multiplier but the first fires
                                // cmbFormat2_SelectedIndexChanged, which resets orientation to
                                // horizontal.
                                if (TBname == "SIZE")
                                {
                                    var bb = cmbFormat2.Items.IndexOf(TBvalue);
                                    if (bb >= 0)
                                    {
                                        cmbFormat2.SelectedIndex = bb;
                                    }
                                }

                                // A VER line read after a multiplied SIZE makes
                                // comboBox1_SelectedIndexChanged reset the multiplier to its first
                                // item. No designer control is named FORM or SIZE, so those lines
                                // pass through the else branch without effect.
                                if (TBname == "ORIENT")
                                {
                                    if (TBvalue == "HOR") { comboBox1.SelectedIndex = 0; }
                                    else if (TBvalue == "VER") { comboBox1.SelectedIndex = 1; }
                                }
                                else
                                {
                                    // The search is recursive because the text boxes sit inside
                                    // group boxes and table layouts. A name matching no control,
                                    // or matching a control that isn't a TextBox, is ignored.
                                    Control[] cc = Controls.Find(TBname, true);
                                    var cc1 = cc.FirstOrDefault();

                                    if (cc1 is TextBox)
                                    {
                                        ((TextBox)cc1).Text = TBvalue;
                                        // Remembering the box lets the following lines without a
                                        // separator extend its text.
                                        lastTB = (TextBox)cc1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes each data text box as NAME###text in code page 1251, then the format, multiplier
        /// and orientation. Multi-line text is written with its line breaks, which become
        /// continuation lines that the load handler appends back to the same box.
        /// </summary>
        private void BtnSaveTemplate_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.InitialDirectory = Globals.install_path + "\\Templates\\";
                saveFileDialog.Filter = "rct files (*.rct3)|*.rct3";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string fileName = saveFileDialog.FileName;
                    Encoding encoding = Encoding.GetEncoding(1251);

                    // FileMode.Create replaces any existing file's contents.
                    using (StreamWriter writer = new StreamWriter(File.Open(fileName, FileMode.Create), encoding))
                    {
                        writer.WriteLine("TB1###" + TB1.Text);
                        writer.WriteLine("TB2###" + TB2.Text);
                        writer.WriteLine("TB3###" + TB3.Text);
                        writer.WriteLine("TB4###" + TB4.Text);
                        writer.WriteLine("TB5###" + TB5.Text);
                        writer.WriteLine("TB6###" + TB6.Text);
                        writer.WriteLine("TB7###" + TB7.Text);
                        writer.WriteLine("TB8###" + TB8.Text);

                        writer.WriteLine("TB11###" + TB11.Text);
                        writer.WriteLine("TB12###" + TB12.Text);
                        writer.WriteLine("TB13###" + TB13.Text);
                        writer.WriteLine("TB14###" + TB14.Text);
                        writer.WriteLine("TB21###" + TB21.Text);
                        writer.WriteLine("TB22###" + TB22.Text);
                        writer.WriteLine("TB23###" + TB23.Text);
                        writer.WriteLine("TB24###" + TB24.Text);
                        writer.WriteLine("TB31###" + TB31.Text);
                        writer.WriteLine("TB32###" + TB32.Text);
                        writer.WriteLine("TB33###" + TB33.Text);
                        writer.WriteLine("TB34###" + TB34.Text);
                        writer.WriteLine("TB41###" + TB41.Text);
                        writer.WriteLine("TB42###" + TB42.Text);
                        writer.WriteLine("TB43###" + TB43.Text);
                        writer.WriteLine("TB44###" + TB44.Text);
                        writer.WriteLine("TB51###" + TB51.Text);
                        writer.WriteLine("TB52###" + TB52.Text);
                        writer.WriteLine("TB53###" + TB53.Text);
                        writer.WriteLine("TB54###" + TB54.Text);
                        writer.WriteLine("TB61###" + TB61.Text);
                        writer.WriteLine("TB62###" + TB62.Text);
                        writer.WriteLine("TB63###" + TB63.Text);
                        writer.WriteLine("TB64###" + TB64.Text);
                        writer.WriteLine("TB101###" + TB101.Text);
                        writer.WriteLine("TB102###" + TB102.Text);
                        writer.WriteLine("TB103###" + TB103.Text);
                        writer.WriteLine("TB104###" + TB104.Text);
                        writer.WriteLine("TB105###" + TB105.Text);
                        writer.WriteLine("TB106###" + TB106.Text);
                        writer.WriteLine("TB111###" + TB111.Text);
                        writer.WriteLine("TB112###" + TB112.Text);
                        writer.WriteLine("TB113###" + TB113.Text);
                        writer.WriteLine("TB114###" + TB114.Text);
                        writer.WriteLine("TB115###" + TB115.Text);
                        writer.WriteLine("TB116###" + TB116.Text);
                        writer.WriteLine("TB121###" + TB121.Text);
                        writer.WriteLine("TB122###" + TB122.Text);
                        writer.WriteLine("TB123###" + TB123.Text);
                        writer.WriteLine("TB124###" + TB124.Text);
                        writer.WriteLine("TB125###" + TB125.Text);
                        writer.WriteLine("TB126###" + TB126.Text);
                        writer.WriteLine("TB131###" + TB131.Text);
                        writer.WriteLine("TB132###" + TB132.Text);
                        writer.WriteLine("TB133###" + TB133.Text);
                        writer.WriteLine("TB134###" + TB134.Text);
                        writer.WriteLine("TB135###" + TB135.Text);
                        writer.WriteLine("TB136###" + TB136.Text);
                        writer.WriteLine("TB211###" + TB211.Text);
                        writer.WriteLine("TB221###" + TB221.Text);
                        writer.WriteLine("TB231###" + TB231.Text);
                        writer.WriteLine("TB241###" + TB241.Text);
                        writer.WriteLine("TB242###" + TB242.Text);
                        writer.WriteLine("TB251###" + TB251.Text);
                        writer.WriteLine("TB252###" + TB252.Text);
                        writer.WriteLine("TB261###" + TB261.Text);
                        writer.WriteLine("TB262###" + TB262.Text);
                        writer.WriteLine("TB271###" + TB271.Text);
                        writer.WriteLine("TB272###" + TB272.Text);

                        // Items are written as their display text, such as "A3" and "3", which the
                        // load handler looks up with IndexOf.
                        if (cmbFormat1.SelectedIndex >= 0)
                        { writer.WriteLine("FORM###" + cmbFormat1.Items[cmbFormat1.SelectedIndex]?.ToString()); }
                        if (cmbFormat1.SelectedIndex >= 0)
                        { writer.WriteLine("SIZE###" + cmbFormat2.Items[cmbFormat2.SelectedIndex]?.ToString()); }
                        // No ORIENT line is written when no orientation is selected.
                        if (comboBox1.SelectedIndex == 0)
                        { writer.WriteLine("ORIENT###HOR"); }
                        if (comboBox1.SelectedIndex == 1)
                        { writer.WriteLine("ORIENT###VER"); }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the form and builds a fresh block definition for the frame. It then works out the
        /// sheet size and gathers the field values. For a frame, it draws the definition, inserts a
        /// reference at the origin, and lets the user place it with a jig. All database work runs
        /// in one transaction under a document lock, and the finally block closes the form after
        /// returns and exceptions too.
        /// </summary>
        private void BtnInsert_Click(object sender, EventArgs e)
        {
            // The controls are still read below, so the form is only hidden here and is closed in
            // the finally block.
            Visible = false;
            ReportDirection = cmbDirection.SelectedIndex;
            try
            {
                Document doc = Acad.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                RXClass rxBlockRef = RXObject.GetClass(typeof(BlockReference));
                // Drawing parameters are looked up by the document's file name; their Scale is
                // passed to the jig.
                StructDwgParam dwgParam = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
                double Scale = dwgParam.Scale;
                string FrameBlockName = Globals.KeyReport + Rep_Select.GenerateID();

                // The lock is held for the whole transaction, including the interactive jig.
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // Cleared only by the catch block, and decides between Commit and Abort.
                        // Early returns bypass both, so the transaction is disposed uncommitted
                        // and its changes are discarded.
                        bool flag1 = true;
                        try
                        {
                            BlockTable btAll = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                            // A definition already stored under this name is erased before the new
                            // one is added.
                            if (btAll.Has(FrameBlockName))
                            {
                                BlockTableRecord btrt = (BlockTableRecord)tr.GetObject(btAll[FrameBlockName], OpenMode.ForWrite);
                                btrt.Erase();
                                btrt.Dispose();
                            }

                            using (BlockTableRecord btrFrame = new BlockTableRecord())
                            {
                                btrFrame.Name = FrameBlockName;

                                // The block table was opened for read, and Add requires it open
                                // for write.
                                btAll.UpgradeOpen();
                                ObjectId objId = btAll.Add(btrFrame);
                                // Registers the new record with the transaction so it is committed
                                // or discarded along with it.
                                tr.AddNewlyCreatedDBObject(btrFrame, true);
                                // Index 0 of cmbFormat2 is a single sheet whose width is the long
                                // ISO side, for example A1 at 841 by 594. Any other index
                                // multiplies the short side by the selected number and keeps the
                                // long side as height. For example, A3 with "3" gives 297 × 3 =
                                // 891 wide by 420 high.
                                switch (cmbFormat2.SelectedIndex)
                                {
                                    case 0:
                                        switch (cmbFormat1.SelectedIndex)
                                        {
                                            case 0:
                                                format = "Формат A0";
                                                MaxX = 1189;
                                                MaxY = 841;
                                                break;
                                            case 1:
                                                format = "Формат A1";
                                                MaxX = 841;
                                                MaxY = 594;
                                                break;
                                            case 2:
                                                format = "Формат A2";
                                                MaxX = 594;
                                                MaxY = 420;
                                                break;
                                            case 3:
                                                format = "Формат A3";
                                                MaxX = 420;
                                                MaxY = 297;
                                                break;
                                            case 4:
                                                format = "Формат A4";
                                                MaxX = 297;
                                                MaxY = 210;
                                                break;
                                            case 5:
                                                format = "Формат A5";
                                                MaxX = 210;
                                                MaxY = 148;
                                                break;
                                            // With no format selected the method returns without
                                            // committing, so the new record is discarded and the
                                            // form closes.
                                            default: return;
                                        }
                                        break;
                                    default:
                                        int DimX;

                                        // Items are digit strings added by
                                        // CmbFormat1_SelectedIndexChanged, so int.Parse receives a
                                        // number; an empty item falls back to 1.
                                        string t1 = (string)cmbFormat2.Items[cmbFormat2.SelectedIndex];

                                        if (t1 != "")
                                        {
                                            DimX = int.Parse(t1);
                                        }
                                        else
                                        {
                                            DimX = 1;
                                        }

                                        switch (cmbFormat1.SelectedIndex)
                                        {
                                            case 0:
                                                format = "Формат A0х" + DimX.ToString();
                                                MaxX = 841 * DimX;
                                                MaxY = 1189;
                                                break;
                                            case 1:
                                                format = "Формат A1х" + DimX.ToString();
                                                MaxX = 594 * DimX;
                                                MaxY = 841;
                                                break;
                                            case 2:
                                                format = "Формат A2х" + DimX.ToString();
                                                MaxX = 420 * DimX;
                                                MaxY = 594;
                                                break;
                                            case 3:
                                                format = "Формат A3х" + DimX.ToString();
                                                MaxX = 297 * DimX;
                                                MaxY = 420;
                                                break;
                                            case 4:
                                                format = "Формат A4х" + DimX.ToString();
                                                MaxX = 210 * DimX;
                                                MaxY = 297;
                                                break;
                                            default: return;
                                        }
                                        break;
                                }

                                // Vertical orientation swaps the two sides, so A3 at 420 by 297
                                // becomes 297 by 420. The combo handlers reset one choice when the
                                // other conflicts, which pairs vertical with multiplier index 0.
                                if (comboBox1.SelectedIndex == 1)
                                {
                                    int SS = MaxY;
                                    MaxY = MaxX;
                                    MaxX = SS;
                                }

                                // The same text style id is used both for drawing the definition
                                // and for filling attributes.
                                ObjectId IdTextStyle = BaseUtils.IdTextStyle(db);

                                // Each entry pairs a text box name with its current text, using
                                // the same names as the template keys. The caption boxes such as
                                // textBox70 hold fixed labels and are not included.
                                ValueList.Add(new ClassValueList("TB1", TB1.Text));
                                ValueList.Add(new ClassValueList("TB2", TB2.Text));
                                ValueList.Add(new ClassValueList("TB3", TB3.Text));
                                ValueList.Add(new ClassValueList("TB4", TB4.Text));
                                ValueList.Add(new ClassValueList("TB5", TB5.Text));
                                ValueList.Add(new ClassValueList("TB6", TB6.Text));
                                ValueList.Add(new ClassValueList("TB7", TB7.Text));
                                ValueList.Add(new ClassValueList("TB8", TB8.Text));

                                ValueList.Add(new ClassValueList("TB11", TB11.Text));
                                ValueList.Add(new ClassValueList("TB12", TB12.Text));
                                ValueList.Add(new ClassValueList("TB13", TB13.Text));
                                ValueList.Add(new ClassValueList("TB14", TB14.Text));

                                ValueList.Add(new ClassValueList("TB21", TB21.Text));
                                ValueList.Add(new ClassValueList("TB22", TB22.Text));
                                ValueList.Add(new ClassValueList("TB23", TB23.Text));
                                ValueList.Add(new ClassValueList("TB24", TB24.Text));

                                ValueList.Add(new ClassValueList("TB31", TB31.Text));
                                ValueList.Add(new ClassValueList("TB32", TB32.Text));
                                ValueList.Add(new ClassValueList("TB33", TB33.Text));
                                ValueList.Add(new ClassValueList("TB34", TB34.Text));

                                ValueList.Add(new ClassValueList("TB41", TB41.Text));
                                ValueList.Add(new ClassValueList("TB42", TB42.Text));
                                ValueList.Add(new ClassValueList("TB43", TB43.Text));
                                ValueList.Add(new ClassValueList("TB44", TB44.Text));

                                ValueList.Add(new ClassValueList("TB51", TB51.Text));
                                ValueList.Add(new ClassValueList("TB52", TB52.Text));
                                ValueList.Add(new ClassValueList("TB53", TB53.Text));
                                ValueList.Add(new ClassValueList("TB54", TB54.Text));

                                ValueList.Add(new ClassValueList("TB61", TB61.Text));
                                ValueList.Add(new ClassValueList("TB62", TB62.Text));
                                ValueList.Add(new ClassValueList("TB63", TB63.Text));
                                ValueList.Add(new ClassValueList("TB64", TB64.Text));

                                // These boxes are added in layout-row order: TB101, TB111, TB121
                                // and TB131 share the first row of tableLayoutPanel10. The save
                                // handler writes them column by column instead.
                                ValueList.Add(new ClassValueList("TB101", TB101.Text));
                                ValueList.Add(new ClassValueList("TB111", TB111.Text));
                                ValueList.Add(new ClassValueList("TB121", TB121.Text));
                                ValueList.Add(new ClassValueList("TB131", TB131.Text));

                                ValueList.Add(new ClassValueList("TB102", TB102.Text));
                                ValueList.Add(new ClassValueList("TB112", TB112.Text));
                                ValueList.Add(new ClassValueList("TB122", TB122.Text));
                                ValueList.Add(new ClassValueList("TB132", TB132.Text));

                                ValueList.Add(new ClassValueList("TB103", TB103.Text));
                                ValueList.Add(new ClassValueList("TB113", TB113.Text));
                                ValueList.Add(new ClassValueList("TB123", TB123.Text));
                                ValueList.Add(new ClassValueList("TB133", TB133.Text));

                                ValueList.Add(new ClassValueList("TB104", TB104.Text));
                                ValueList.Add(new ClassValueList("TB114", TB114.Text));
                                ValueList.Add(new ClassValueList("TB124", TB124.Text));
                                ValueList.Add(new ClassValueList("TB134", TB134.Text));

                                ValueList.Add(new ClassValueList("TB105", TB105.Text));
                                ValueList.Add(new ClassValueList("TB115", TB115.Text));
                                ValueList.Add(new ClassValueList("TB125", TB125.Text));
                                ValueList.Add(new ClassValueList("TB135", TB135.Text));

                                ValueList.Add(new ClassValueList("TB106", TB106.Text));
                                ValueList.Add(new ClassValueList("TB116", TB116.Text));
                                ValueList.Add(new ClassValueList("TB126", TB126.Text));
                                ValueList.Add(new ClassValueList("TB136", TB136.Text));

                                ValueList.Add(new ClassValueList("TB211", TB211.Text));
                                ValueList.Add(new ClassValueList("TB221", TB221.Text));
                                ValueList.Add(new ClassValueList("TB231", TB231.Text));
                                ValueList.Add(new ClassValueList("TB241", TB241.Text));
                                ValueList.Add(new ClassValueList("TB242", TB242.Text));
                                ValueList.Add(new ClassValueList("TB251", TB251.Text));
                                ValueList.Add(new ClassValueList("TB252", TB252.Text));
                                ValueList.Add(new ClassValueList("TB261", TB261.Text));
                                ValueList.Add(new ClassValueList("TB262", TB262.Text));
                                ValueList.Add(new ClassValueList("TB271", TB271.Text));
                                ValueList.Add(new ClassValueList("TB272", TB272.Text));

                                if (IsFrame)
                                {
                                    if (btAll.Has(FrameBlockName))
                                    {
                                        // The reference goes into whichever space is current,
                                        // opened for write so the entity can be appended.
                                        BlockTableRecord btrCurr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                                        BlockTableRecord btrDef = (BlockTableRecord)tr.GetObject(btAll[FrameBlockName], OpenMode.ForRead);

                                        // заполняем атрибуты основной надписи
                                        Rep_Select.Frame_Draw(doc.Database, tr, btrDef, MaxX, MaxY, IdTextStyle, ValueList, format);

                                        // Создаём вхождение блока с основной надписью
                                        BlockReference br = new BlockReference(new Point3d(0, 0, 0), btrDef.ObjectId);

                                        // Layer settings are read from XML under the frames key.
                                        // The layer is assigned only when BaseUtils.CheckLayer
                                        // returns true for that name.
                                        StructLayer st1 = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                        if (BaseUtils.CheckLayer(doc.Database, tr, st1.LayerName))
                                        {
                                            br.Layer = st1.LayerName;
                                        }
                                        // Color index 256 means ByLayer.
                                        br.ColorIndex = 256;
                                        btrCurr.AppendEntity(br);
                                        tr.AddNewlyCreatedDBObject(br, true);

                                        // The jig starts from the origin where the reference was
                                        // placed and uses the drawing's Scale from dwgParam.
                                        MoveRotationScaleJig myEntityJig = new MoveRotationScaleJig(new Point3d(0, 0, 0), 1, Scale);
                                        myEntityJig.AddEntity(br);

                                        // Attributes are filled after the reference has been
                                        // appended and registered with the transaction, and before
                                        // the user drags it.
                                        Rep_Select.BigFrame_FillAtributes(doc.Database, tr, br, IdTextStyle, ValueList, MaxX);

                                        // Cancelling the jig returns without committing, so both
                                        // the definition and the reference are discarded.
                                        if (myEntityJig.Jig())
                                        {
                                            myEntityJig.TransformEntities();
                                        }
                                        else
                                        {
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a frame, the definition just added is erased and the
                                    // method returns before Commit.
                                    if (btAll.Has(FrameBlockName))
                                    {
                                        BlockTableRecord btrErase = (BlockTableRecord)tr.GetObject(btAll[FrameBlockName], OpenMode.ForWrite);
                                        btrErase.Erase();
                                        btrErase.Dispose();
                                    }

                                    return;
                                }
                            }
                        }
                        catch
                        {
                            // Any exception from the database work is swallowed here. The
                            // transaction is aborted and the finally block still closes the form.
                            flag1 = false;
                        }

                        if (flag1)
                        {
                            tr.Commit();
                        }
                        else
                        {
                            tr.Abort();
                        }
                    }
                }
            }
            finally
            {
                // Runs on every path, including returns from deep inside the transaction.
                Close();
            }
        }

        /// <summary>
        /// Rebuilds the multiplier list for the selected sheet size and selects its first item,
        /// "1", which the insert handler treats as a single sheet. For example, A3 offers 1, 3, 4,
        /// 5, 6 and 7, the largest giving 297 × 7 = 2079 by 420.
        /// </summary>
        private void CmbFormat1_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbFormat2.Items.Clear();

            switch (cmbFormat1.SelectedIndex)
            {
                case 0:
                    cmbFormat2.Items.Add("1"); cmbFormat2.Items.Add("2"); cmbFormat2.Items.Add("3");
                    break;
                case 1:
                    cmbFormat2.Items.Add("1"); cmbFormat2.Items.Add("3"); cmbFormat2.Items.Add("4");
                    break;
                case 2:
                    cmbFormat2.Items.Add("1"); cmbFormat2.Items.Add("3"); cmbFormat2.Items.Add("4"); cmbFormat2.Items.Add("5");
                    break;
                case 3:
                    cmbFormat2.Items.Add("1"); cmbFormat2.Items.Add("3"); cmbFormat2.Items.Add("4");
                    cmbFormat2.Items.Add("5"); cmbFormat2.Items.Add("6"); cmbFormat2.Items.Add("7");
                    break;
                case 4:
                    cmbFormat2.Items.Add("1"); cmbFormat2.Items.Add("3"); cmbFormat2.Items.Add("4");
                    cmbFormat2.Items.Add("5"); cmbFormat2.Items.Add("6"); cmbFormat2.Items.Add("7");
                    cmbFormat2.Items.Add("8"); cmbFormat2.Items.Add("9");
                    break;
                // With no format selected the list is left empty and nothing is selected.
                default: return;
            }

            if (cmbFormat2.Items.Count > 0)
            { cmbFormat2.SelectedIndex = 0; }
        }

        /// <summary>
        /// A multiplied sheet forces horizontal orientation. Setting index 0 fires comboBox1's
        /// handler, which does nothing because vertical is not selected, so the two handlers cannot
        /// loop.
        /// </summary>
        private void cmbFormat2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbFormat2.SelectedIndex != 0 && comboBox1.Items.Count > 0)
            { comboBox1.SelectedIndex = 0; }
        }

        /// <summary>
        /// Mirror rule: choosing vertical resets the multiplier to the first item. That fires
        /// cmbFormat2's handler, which leaves orientation alone at index 0.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox1.SelectedIndex == 1 && cmbFormat2.SelectedIndex != 0 && cmbFormat2.Items.Count > 0)
            { cmbFormat2.SelectedIndex = 0; }
        }

        /// <summary>
        /// Disposes the designer container when present, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control and wires the combo, button, toolbar, Shown and
        /// KeyDown handlers. Each text box's Name equals its field name, which the template loader
        /// relies on when it calls Controls.Find. It also sets KeyPreview and makes btnInsert the
        /// AcceptButton. The designer's multiplier items are cleared again by the constructor's
        /// call to CmbFormat1_SelectedIndexChanged.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmFrame3));
            gbBottom = new GroupBox();
            TB3 = new TextBox();
            tableLayoutPanel3 = new TableLayoutPanel();
            TB8 = new TextBox();
            tableLayoutPanel7 = new TableLayoutPanel();
            TB5 = new TextBox();
            TB6 = new TextBox();
            TB7 = new TextBox();
            textBox70 = new TextBox();
            textBox71 = new TextBox();
            textBox72 = new TextBox();
            TB4 = new TextBox();
            tableLayoutPanel8 = new TableLayoutPanel();
            TB2 = new TextBox();
            TB1 = new TextBox();
            tableLayoutPanel9 = new TableLayoutPanel();
            TB62 = new TextBox();
            TB52 = new TextBox();
            TB42 = new TextBox();
            TB32 = new TextBox();
            TB22 = new TextBox();
            TB12 = new TextBox();
            TB61 = new TextBox();
            TB51 = new TextBox();
            TB41 = new TextBox();
            TB31 = new TextBox();
            TB21 = new TextBox();
            TB11 = new TextBox();
            textBox77 = new TextBox();
            textBox78 = new TextBox();
            textBox79 = new TextBox();
            textBox80 = new TextBox();
            textBox81 = new TextBox();
            textBox82 = new TextBox();
            TB64 = new TextBox();
            TB54 = new TextBox();
            TB44 = new TextBox();
            TB34 = new TextBox();
            TB24 = new TextBox();
            TB14 = new TextBox();
            TB63 = new TextBox();
            TB53 = new TextBox();
            TB23 = new TextBox();
            TB33 = new TextBox();
            TB43 = new TextBox();
            TB13 = new TextBox();
            tableLayoutPanel10 = new TableLayoutPanel();
            TB116 = new TextBox();
            TB106 = new TextBox();
            TB136 = new TextBox();
            TB126 = new TextBox();
            TB115 = new TextBox();
            TB105 = new TextBox();
            TB135 = new TextBox();
            TB125 = new TextBox();
            TB134 = new TextBox();
            TB124 = new TextBox();
            TB114 = new TextBox();
            TB104 = new TextBox();
            TB133 = new TextBox();
            TB103 = new TextBox();
            TB132 = new TextBox();
            TB122 = new TextBox();
            TB112 = new TextBox();
            TB102 = new TextBox();
            TB131 = new TextBox();
            TB101 = new TextBox();
            TB111 = new TextBox();
            TB113 = new TextBox();
            TB123 = new TextBox();
            TB121 = new TextBox();
            gbLeft = new GroupBox();
            textBox2 = new TextBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            TB272 = new TextBox();
            TB262 = new TextBox();
            TB252 = new TextBox();
            TB242 = new TextBox();
            TB251 = new TextBox();
            TB241 = new TextBox();
            TB261 = new TextBox();
            TB271 = new TextBox();
            textBox1 = new TextBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            TB231 = new TextBox();
            TB221 = new TextBox();
            TB211 = new TextBox();
            textBox16 = new TextBox();
            textBox29 = new TextBox();
            textBox30 = new TextBox();
            label1 = new Label();
            cmbFormat2 = new ComboBox();
            cmbFormat1 = new ComboBox();
            panel1 = new Panel();
            btnClose = new Button();
            btnInsert = new Button();
            toolStrip1 = new ToolStrip();
            btnOpen = new ToolStripButton();
            btnSave = new ToolStripButton();
            comboBox1 = new ComboBox();
            label2 = new Label();
            cmbDirection = new ComboBox();
            lblDirection = new Label();
            gbBottom.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel7.SuspendLayout();
            tableLayoutPanel8.SuspendLayout();
            tableLayoutPanel9.SuspendLayout();
            tableLayoutPanel10.SuspendLayout();
            gbLeft.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // gbBottom
            // 
            gbBottom.Controls.Add(TB3);
            gbBottom.Controls.Add(tableLayoutPanel3);
            gbBottom.Controls.Add(TB4);
            gbBottom.Controls.Add(tableLayoutPanel8);
            gbBottom.Controls.Add(tableLayoutPanel9);
            gbBottom.Controls.Add(tableLayoutPanel10);
            gbBottom.Location = new Point(10, 36);
            gbBottom.Name = "gbBottom";
            gbBottom.Size = new Size(807, 289);
            gbBottom.TabIndex = 1;
            gbBottom.TabStop = false;
            gbBottom.Text = "Заполнение нижней надписи";
            // 
            // TB3
            // 
            TB3.BackColor = SystemColors.Info;
            TB3.BorderStyle = BorderStyle.FixedSingle;
            TB3.Location = new Point(311, 132);
            TB3.Margin = new Padding(0);
            TB3.Multiline = true;
            TB3.Name = "TB3";
            TB3.Size = new Size(242, 69);
            TB3.TabIndex = 53;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel3.Controls.Add(TB8, 0, 1);
            tableLayoutPanel3.Controls.Add(tableLayoutPanel7, 0, 0);
            tableLayoutPanel3.Location = new Point(553, 132);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 2;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 30.30303F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 69.69697F));
            tableLayoutPanel3.Size = new Size(244, 138);
            tableLayoutPanel3.TabIndex = 52;
            // 
            // TB8
            // 
            TB8.BackColor = SystemColors.Info;
            TB8.BorderStyle = BorderStyle.FixedSingle;
            TB8.Dock = DockStyle.Fill;
            TB8.Location = new Point(0, 41);
            TB8.Margin = new Padding(0);
            TB8.Multiline = true;
            TB8.Name = "TB8";
            TB8.Size = new Size(244, 97);
            TB8.TabIndex = 51;
            // 
            // tableLayoutPanel7
            // 
            tableLayoutPanel7.ColumnCount = 3;
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 67F));
            tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 66F));
            tableLayoutPanel7.Controls.Add(TB5, 0, 1);
            tableLayoutPanel7.Controls.Add(TB6, 0, 1);
            tableLayoutPanel7.Controls.Add(TB7, 0, 1);
            tableLayoutPanel7.Controls.Add(textBox70, 0, 0);
            tableLayoutPanel7.Controls.Add(textBox71, 0, 0);
            tableLayoutPanel7.Controls.Add(textBox72, 0, 0);
            tableLayoutPanel7.Dock = DockStyle.Fill;
            tableLayoutPanel7.Location = new Point(0, 0);
            tableLayoutPanel7.Margin = new Padding(0);
            tableLayoutPanel7.Name = "tableLayoutPanel7";
            tableLayoutPanel7.RowCount = 2;
            tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel7.Size = new Size(244, 41);
            tableLayoutPanel7.TabIndex = 47;
            // 
            // TB5
            // 
            TB5.BackColor = SystemColors.Info;
            TB5.BorderStyle = BorderStyle.FixedSingle;
            TB5.Dock = DockStyle.Fill;
            TB5.Location = new Point(0, 20);
            TB5.Margin = new Padding(0);
            TB5.Multiline = true;
            TB5.Name = "TB5";
            TB5.Size = new Size(111, 21);
            TB5.TabIndex = 3;
            // 
            // TB6
            // 
            TB6.BackColor = SystemColors.Info;
            TB6.BorderStyle = BorderStyle.FixedSingle;
            TB6.Dock = DockStyle.Fill;
            TB6.Location = new Point(111, 20);
            TB6.Margin = new Padding(0);
            TB6.Multiline = true;
            TB6.Name = "TB6";
            TB6.Size = new Size(67, 21);
            TB6.TabIndex = 4;
            // 
            // TB7
            // 
            TB7.BackColor = SystemColors.Info;
            TB7.BorderStyle = BorderStyle.FixedSingle;
            TB7.Dock = DockStyle.Fill;
            TB7.Location = new Point(178, 20);
            TB7.Margin = new Padding(0);
            TB7.Multiline = true;
            TB7.Name = "TB7";
            TB7.Size = new Size(66, 21);
            TB7.TabIndex = 5;
            // 
            // textBox70
            // 
            textBox70.BackColor = SystemColors.Info;
            textBox70.BorderStyle = BorderStyle.FixedSingle;
            textBox70.Dock = DockStyle.Fill;
            textBox70.Location = new Point(111, 0);
            textBox70.Margin = new Padding(0);
            textBox70.Multiline = true;
            textBox70.Name = "textBox70";
            textBox70.Size = new Size(67, 20);
            textBox70.TabIndex = 1;
            textBox70.Text = "Лист";
            textBox70.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox71
            // 
            textBox71.BackColor = SystemColors.Info;
            textBox71.BorderStyle = BorderStyle.FixedSingle;
            textBox71.Dock = DockStyle.Fill;
            textBox71.Location = new Point(0, 0);
            textBox71.Margin = new Padding(0);
            textBox71.Multiline = true;
            textBox71.Name = "textBox71";
            textBox71.Size = new Size(111, 20);
            textBox71.TabIndex = 0;
            textBox71.Text = "Стадия";
            textBox71.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox72
            // 
            textBox72.BackColor = SystemColors.Info;
            textBox72.BorderStyle = BorderStyle.FixedSingle;
            textBox72.Dock = DockStyle.Fill;
            textBox72.Location = new Point(178, 0);
            textBox72.Margin = new Padding(0);
            textBox72.Multiline = true;
            textBox72.Name = "textBox72";
            textBox72.Size = new Size(66, 20);
            textBox72.TabIndex = 2;
            textBox72.Text = "Листов";
            textBox72.TextAlign = HorizontalAlignment.Center;
            // 
            // TB4
            // 
            TB4.BackColor = SystemColors.Info;
            TB4.BorderStyle = BorderStyle.FixedSingle;
            TB4.Location = new Point(311, 201);
            TB4.Margin = new Padding(0);
            TB4.Multiline = true;
            TB4.Name = "TB4";
            TB4.Size = new Size(242, 69);
            TB4.TabIndex = 51;
            // 
            // tableLayoutPanel8
            // 
            tableLayoutPanel8.ColumnCount = 1;
            tableLayoutPanel8.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel8.Controls.Add(TB2, 0, 1);
            tableLayoutPanel8.Controls.Add(TB1, 0, 0);
            tableLayoutPanel8.Location = new Point(311, 21);
            tableLayoutPanel8.Name = "tableLayoutPanel8";
            tableLayoutPanel8.RowCount = 2;
            tableLayoutPanel8.RowStyles.Add(new RowStyle(SizeType.Absolute, 44F));
            tableLayoutPanel8.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel8.Size = new Size(486, 111);
            tableLayoutPanel8.TabIndex = 9;
            // 
            // TB2
            // 
            TB2.BackColor = SystemColors.Info;
            TB2.BorderStyle = BorderStyle.FixedSingle;
            TB2.Dock = DockStyle.Fill;
            TB2.Location = new Point(0, 44);
            TB2.Margin = new Padding(0);
            TB2.Multiline = true;
            TB2.Name = "TB2";
            TB2.Size = new Size(486, 67);
            TB2.TabIndex = 2;
            // 
            // TB1
            // 
            TB1.BackColor = SystemColors.Info;
            TB1.BorderStyle = BorderStyle.FixedSingle;
            TB1.Dock = DockStyle.Fill;
            TB1.Location = new Point(0, 0);
            TB1.Margin = new Padding(0);
            TB1.Multiline = true;
            TB1.Name = "TB1";
            TB1.Size = new Size(486, 44);
            TB1.TabIndex = 1;
            // 
            // tableLayoutPanel9
            // 
            tableLayoutPanel9.ColumnCount = 6;
            tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 42F));
            tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 42F));
            tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 42F));
            tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 42F));
            tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 72F));
            tableLayoutPanel9.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 62F));
            tableLayoutPanel9.Controls.Add(TB62, 5, 1);
            tableLayoutPanel9.Controls.Add(TB52, 4, 1);
            tableLayoutPanel9.Controls.Add(TB42, 3, 1);
            tableLayoutPanel9.Controls.Add(TB32, 2, 1);
            tableLayoutPanel9.Controls.Add(TB22, 1, 1);
            tableLayoutPanel9.Controls.Add(TB12, 0, 1);
            tableLayoutPanel9.Controls.Add(TB61, 5, 0);
            tableLayoutPanel9.Controls.Add(TB51, 4, 0);
            tableLayoutPanel9.Controls.Add(TB41, 3, 0);
            tableLayoutPanel9.Controls.Add(TB31, 2, 0);
            tableLayoutPanel9.Controls.Add(TB21, 1, 0);
            tableLayoutPanel9.Controls.Add(TB11, 0, 0);
            tableLayoutPanel9.Controls.Add(textBox77, 5, 4);
            tableLayoutPanel9.Controls.Add(textBox78, 4, 4);
            tableLayoutPanel9.Controls.Add(textBox79, 3, 4);
            tableLayoutPanel9.Controls.Add(textBox80, 2, 4);
            tableLayoutPanel9.Controls.Add(textBox81, 1, 4);
            tableLayoutPanel9.Controls.Add(textBox82, 0, 4);
            tableLayoutPanel9.Controls.Add(TB64, 5, 3);
            tableLayoutPanel9.Controls.Add(TB54, 4, 3);
            tableLayoutPanel9.Controls.Add(TB44, 3, 3);
            tableLayoutPanel9.Controls.Add(TB34, 2, 3);
            tableLayoutPanel9.Controls.Add(TB24, 1, 3);
            tableLayoutPanel9.Controls.Add(TB14, 0, 3);
            tableLayoutPanel9.Controls.Add(TB63, 5, 2);
            tableLayoutPanel9.Controls.Add(TB53, 4, 2);
            tableLayoutPanel9.Controls.Add(TB23, 1, 2);
            tableLayoutPanel9.Controls.Add(TB33, 2, 2);
            tableLayoutPanel9.Controls.Add(TB43, 3, 2);
            tableLayoutPanel9.Controls.Add(TB13, 0, 2);
            tableLayoutPanel9.Location = new Point(11, 21);
            tableLayoutPanel9.Margin = new Padding(0);
            tableLayoutPanel9.Name = "tableLayoutPanel9";
            tableLayoutPanel9.RowCount = 5;
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel9.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel9.Size = new Size(302, 111);
            tableLayoutPanel9.TabIndex = 8;
            // 
            // TB62
            // 
            TB62.BackColor = SystemColors.Info;
            TB62.BorderStyle = BorderStyle.FixedSingle;
            TB62.Dock = DockStyle.Fill;
            TB62.Location = new Point(240, 22);
            TB62.Margin = new Padding(0);
            TB62.Multiline = true;
            TB62.Name = "TB62";
            TB62.Size = new Size(62, 22);
            TB62.TabIndex = 41;
            // 
            // TB52
            // 
            TB52.BackColor = SystemColors.Info;
            TB52.BorderStyle = BorderStyle.FixedSingle;
            TB52.Dock = DockStyle.Fill;
            TB52.Location = new Point(168, 22);
            TB52.Margin = new Padding(0);
            TB52.Multiline = true;
            TB52.Name = "TB52";
            TB52.Size = new Size(72, 22);
            TB52.TabIndex = 40;
            // 
            // TB42
            // 
            TB42.BackColor = SystemColors.Info;
            TB42.BorderStyle = BorderStyle.FixedSingle;
            TB42.Dock = DockStyle.Fill;
            TB42.Location = new Point(126, 22);
            TB42.Margin = new Padding(0);
            TB42.Multiline = true;
            TB42.Name = "TB42";
            TB42.Size = new Size(42, 22);
            TB42.TabIndex = 39;
            // 
            // TB32
            // 
            TB32.BackColor = SystemColors.Info;
            TB32.BorderStyle = BorderStyle.FixedSingle;
            TB32.Dock = DockStyle.Fill;
            TB32.Location = new Point(84, 22);
            TB32.Margin = new Padding(0);
            TB32.Multiline = true;
            TB32.Name = "TB32";
            TB32.Size = new Size(42, 22);
            TB32.TabIndex = 38;
            // 
            // TB22
            // 
            TB22.BackColor = SystemColors.Info;
            TB22.BorderStyle = BorderStyle.FixedSingle;
            TB22.Dock = DockStyle.Fill;
            TB22.Location = new Point(42, 22);
            TB22.Margin = new Padding(0);
            TB22.Multiline = true;
            TB22.Name = "TB22";
            TB22.Size = new Size(42, 22);
            TB22.TabIndex = 37;
            // 
            // TB12
            // 
            TB12.BackColor = SystemColors.Info;
            TB12.BorderStyle = BorderStyle.FixedSingle;
            TB12.Dock = DockStyle.Fill;
            TB12.Location = new Point(0, 22);
            TB12.Margin = new Padding(0);
            TB12.Multiline = true;
            TB12.Name = "TB12";
            TB12.Size = new Size(42, 22);
            TB12.TabIndex = 36;
            // 
            // TB61
            // 
            TB61.BackColor = SystemColors.Info;
            TB61.BorderStyle = BorderStyle.FixedSingle;
            TB61.Dock = DockStyle.Fill;
            TB61.Location = new Point(240, 0);
            TB61.Margin = new Padding(0);
            TB61.Multiline = true;
            TB61.Name = "TB61";
            TB61.Size = new Size(62, 22);
            TB61.TabIndex = 35;
            // 
            // TB51
            // 
            TB51.BackColor = SystemColors.Info;
            TB51.BorderStyle = BorderStyle.FixedSingle;
            TB51.Dock = DockStyle.Fill;
            TB51.Location = new Point(168, 0);
            TB51.Margin = new Padding(0);
            TB51.Multiline = true;
            TB51.Name = "TB51";
            TB51.Size = new Size(72, 22);
            TB51.TabIndex = 34;
            // 
            // TB41
            // 
            TB41.BackColor = SystemColors.Info;
            TB41.BorderStyle = BorderStyle.FixedSingle;
            TB41.Dock = DockStyle.Fill;
            TB41.Location = new Point(126, 0);
            TB41.Margin = new Padding(0);
            TB41.Multiline = true;
            TB41.Name = "TB41";
            TB41.Size = new Size(42, 22);
            TB41.TabIndex = 33;
            // 
            // TB31
            // 
            TB31.BackColor = SystemColors.Info;
            TB31.BorderStyle = BorderStyle.FixedSingle;
            TB31.Dock = DockStyle.Fill;
            TB31.Location = new Point(84, 0);
            TB31.Margin = new Padding(0);
            TB31.Multiline = true;
            TB31.Name = "TB31";
            TB31.Size = new Size(42, 22);
            TB31.TabIndex = 32;
            // 
            // TB21
            // 
            TB21.BackColor = SystemColors.Info;
            TB21.BorderStyle = BorderStyle.FixedSingle;
            TB21.Dock = DockStyle.Fill;
            TB21.Location = new Point(42, 0);
            TB21.Margin = new Padding(0);
            TB21.Multiline = true;
            TB21.Name = "TB21";
            TB21.Size = new Size(42, 22);
            TB21.TabIndex = 31;
            // 
            // TB11
            // 
            TB11.BackColor = SystemColors.Info;
            TB11.BorderStyle = BorderStyle.FixedSingle;
            TB11.Dock = DockStyle.Fill;
            TB11.Location = new Point(0, 0);
            TB11.Margin = new Padding(0);
            TB11.Multiline = true;
            TB11.Name = "TB11";
            TB11.Size = new Size(42, 22);
            TB11.TabIndex = 30;
            // 
            // textBox77
            // 
            textBox77.BackColor = SystemColors.Info;
            textBox77.BorderStyle = BorderStyle.FixedSingle;
            textBox77.Dock = DockStyle.Fill;
            textBox77.Location = new Point(240, 88);
            textBox77.Margin = new Padding(0);
            textBox77.Multiline = true;
            textBox77.Name = "textBox77";
            textBox77.Size = new Size(62, 23);
            textBox77.TabIndex = 29;
            textBox77.Text = "Дата";
            textBox77.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox78
            // 
            textBox78.BackColor = SystemColors.Info;
            textBox78.BorderStyle = BorderStyle.FixedSingle;
            textBox78.Dock = DockStyle.Fill;
            textBox78.Location = new Point(168, 88);
            textBox78.Margin = new Padding(0);
            textBox78.Multiline = true;
            textBox78.Name = "textBox78";
            textBox78.Size = new Size(72, 23);
            textBox78.TabIndex = 28;
            textBox78.Text = "Подп.";
            textBox78.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox79
            // 
            textBox79.BackColor = SystemColors.Info;
            textBox79.BorderStyle = BorderStyle.FixedSingle;
            textBox79.Dock = DockStyle.Fill;
            textBox79.Location = new Point(126, 88);
            textBox79.Margin = new Padding(0);
            textBox79.Multiline = true;
            textBox79.Name = "textBox79";
            textBox79.Size = new Size(42, 23);
            textBox79.TabIndex = 27;
            textBox79.Tag = "";
            textBox79.Text = "№док.";
            textBox79.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox80
            // 
            textBox80.BackColor = SystemColors.Info;
            textBox80.BorderStyle = BorderStyle.FixedSingle;
            textBox80.Dock = DockStyle.Fill;
            textBox80.Location = new Point(84, 88);
            textBox80.Margin = new Padding(0);
            textBox80.Multiline = true;
            textBox80.Name = "textBox80";
            textBox80.Size = new Size(42, 23);
            textBox80.TabIndex = 26;
            textBox80.Text = "Лист";
            textBox80.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox81
            // 
            textBox81.BackColor = SystemColors.Info;
            textBox81.BorderStyle = BorderStyle.FixedSingle;
            textBox81.Dock = DockStyle.Fill;
            textBox81.Location = new Point(42, 88);
            textBox81.Margin = new Padding(0);
            textBox81.Multiline = true;
            textBox81.Name = "textBox81";
            textBox81.Size = new Size(42, 23);
            textBox81.TabIndex = 25;
            textBox81.Text = "Кол. у";
            textBox81.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox82
            // 
            textBox82.BackColor = SystemColors.Info;
            textBox82.BorderStyle = BorderStyle.FixedSingle;
            textBox82.Dock = DockStyle.Fill;
            textBox82.Location = new Point(0, 88);
            textBox82.Margin = new Padding(0);
            textBox82.Multiline = true;
            textBox82.Name = "textBox82";
            textBox82.Size = new Size(42, 23);
            textBox82.TabIndex = 24;
            textBox82.Text = "Изм.";
            textBox82.TextAlign = HorizontalAlignment.Center;
            // 
            // TB64
            // 
            TB64.BackColor = SystemColors.Info;
            TB64.BorderStyle = BorderStyle.FixedSingle;
            TB64.Dock = DockStyle.Fill;
            TB64.Location = new Point(240, 66);
            TB64.Margin = new Padding(0);
            TB64.Multiline = true;
            TB64.Name = "TB64";
            TB64.Size = new Size(62, 22);
            TB64.TabIndex = 23;
            // 
            // TB54
            // 
            TB54.BackColor = SystemColors.Info;
            TB54.BorderStyle = BorderStyle.FixedSingle;
            TB54.Dock = DockStyle.Fill;
            TB54.Location = new Point(168, 66);
            TB54.Margin = new Padding(0);
            TB54.Multiline = true;
            TB54.Name = "TB54";
            TB54.Size = new Size(72, 22);
            TB54.TabIndex = 22;
            // 
            // TB44
            // 
            TB44.BackColor = SystemColors.Info;
            TB44.BorderStyle = BorderStyle.FixedSingle;
            TB44.Dock = DockStyle.Fill;
            TB44.Location = new Point(126, 66);
            TB44.Margin = new Padding(0);
            TB44.Multiline = true;
            TB44.Name = "TB44";
            TB44.Size = new Size(42, 22);
            TB44.TabIndex = 21;
            // 
            // TB34
            // 
            TB34.BackColor = SystemColors.Info;
            TB34.BorderStyle = BorderStyle.FixedSingle;
            TB34.Dock = DockStyle.Fill;
            TB34.Location = new Point(84, 66);
            TB34.Margin = new Padding(0);
            TB34.Multiline = true;
            TB34.Name = "TB34";
            TB34.Size = new Size(42, 22);
            TB34.TabIndex = 20;
            // 
            // TB24
            // 
            TB24.BackColor = SystemColors.Info;
            TB24.BorderStyle = BorderStyle.FixedSingle;
            TB24.Dock = DockStyle.Fill;
            TB24.Location = new Point(42, 66);
            TB24.Margin = new Padding(0);
            TB24.Multiline = true;
            TB24.Name = "TB24";
            TB24.Size = new Size(42, 22);
            TB24.TabIndex = 19;
            // 
            // TB14
            // 
            TB14.BackColor = SystemColors.Info;
            TB14.BorderStyle = BorderStyle.FixedSingle;
            TB14.Dock = DockStyle.Fill;
            TB14.Location = new Point(0, 66);
            TB14.Margin = new Padding(0);
            TB14.Multiline = true;
            TB14.Name = "TB14";
            TB14.Size = new Size(42, 22);
            TB14.TabIndex = 18;
            // 
            // TB63
            // 
            TB63.BackColor = SystemColors.Info;
            TB63.BorderStyle = BorderStyle.FixedSingle;
            TB63.Dock = DockStyle.Fill;
            TB63.Location = new Point(240, 44);
            TB63.Margin = new Padding(0);
            TB63.Multiline = true;
            TB63.Name = "TB63";
            TB63.Size = new Size(62, 22);
            TB63.TabIndex = 17;
            // 
            // TB53
            // 
            TB53.BackColor = SystemColors.Info;
            TB53.BorderStyle = BorderStyle.FixedSingle;
            TB53.Dock = DockStyle.Fill;
            TB53.Location = new Point(168, 44);
            TB53.Margin = new Padding(0);
            TB53.Multiline = true;
            TB53.Name = "TB53";
            TB53.Size = new Size(72, 22);
            TB53.TabIndex = 16;
            // 
            // TB23
            // 
            TB23.BackColor = SystemColors.Info;
            TB23.BorderStyle = BorderStyle.FixedSingle;
            TB23.Dock = DockStyle.Fill;
            TB23.Location = new Point(42, 44);
            TB23.Margin = new Padding(0);
            TB23.Multiline = true;
            TB23.Name = "TB23";
            TB23.Size = new Size(42, 22);
            TB23.TabIndex = 13;
            // 
            // TB33
            // 
            TB33.BackColor = SystemColors.Info;
            TB33.BorderStyle = BorderStyle.FixedSingle;
            TB33.Dock = DockStyle.Fill;
            TB33.Location = new Point(84, 44);
            TB33.Margin = new Padding(0);
            TB33.Multiline = true;
            TB33.Name = "TB33";
            TB33.Size = new Size(42, 22);
            TB33.TabIndex = 14;
            // 
            // TB43
            // 
            TB43.BackColor = SystemColors.Info;
            TB43.BorderStyle = BorderStyle.FixedSingle;
            TB43.Dock = DockStyle.Fill;
            TB43.Location = new Point(126, 44);
            TB43.Margin = new Padding(0);
            TB43.Multiline = true;
            TB43.Name = "TB43";
            TB43.Size = new Size(42, 22);
            TB43.TabIndex = 15;
            // 
            // TB13
            // 
            TB13.BackColor = SystemColors.Info;
            TB13.BorderStyle = BorderStyle.FixedSingle;
            TB13.Dock = DockStyle.Fill;
            TB13.Location = new Point(0, 44);
            TB13.Margin = new Padding(0);
            TB13.Multiline = true;
            TB13.Name = "TB13";
            TB13.Size = new Size(42, 22);
            TB13.TabIndex = 12;
            // 
            // tableLayoutPanel10
            // 
            tableLayoutPanel10.ColumnCount = 4;
            tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 84F));
            tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 84F));
            tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 72F));
            tableLayoutPanel10.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 62F));
            tableLayoutPanel10.Controls.Add(TB116, 0, 5);
            tableLayoutPanel10.Controls.Add(TB106, 0, 5);
            tableLayoutPanel10.Controls.Add(TB136, 0, 5);
            tableLayoutPanel10.Controls.Add(TB126, 0, 5);
            tableLayoutPanel10.Controls.Add(TB115, 0, 4);
            tableLayoutPanel10.Controls.Add(TB105, 0, 4);
            tableLayoutPanel10.Controls.Add(TB135, 0, 4);
            tableLayoutPanel10.Controls.Add(TB125, 0, 4);
            tableLayoutPanel10.Controls.Add(TB134, 3, 3);
            tableLayoutPanel10.Controls.Add(TB124, 2, 3);
            tableLayoutPanel10.Controls.Add(TB114, 1, 3);
            tableLayoutPanel10.Controls.Add(TB104, 0, 3);
            tableLayoutPanel10.Controls.Add(TB133, 3, 2);
            tableLayoutPanel10.Controls.Add(TB103, 0, 2);
            tableLayoutPanel10.Controls.Add(TB132, 3, 1);
            tableLayoutPanel10.Controls.Add(TB122, 2, 1);
            tableLayoutPanel10.Controls.Add(TB112, 1, 1);
            tableLayoutPanel10.Controls.Add(TB102, 0, 1);
            tableLayoutPanel10.Controls.Add(TB131, 3, 0);
            tableLayoutPanel10.Controls.Add(TB101, 0, 0);
            tableLayoutPanel10.Controls.Add(TB111, 1, 0);
            tableLayoutPanel10.Controls.Add(TB113, 1, 2);
            tableLayoutPanel10.Controls.Add(TB123, 2, 2);
            tableLayoutPanel10.Controls.Add(TB121, 2, 0);
            tableLayoutPanel10.Location = new Point(11, 132);
            tableLayoutPanel10.Margin = new Padding(0);
            tableLayoutPanel10.Name = "tableLayoutPanel10";
            tableLayoutPanel10.RowCount = 6;
            tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Percent, 20F));
            tableLayoutPanel10.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel10.Size = new Size(302, 138);
            tableLayoutPanel10.TabIndex = 7;
            // 
            // TB116
            // 
            TB116.BackColor = SystemColors.Info;
            TB116.BorderStyle = BorderStyle.FixedSingle;
            TB116.Dock = DockStyle.Fill;
            TB116.Location = new Point(84, 115);
            TB116.Margin = new Padding(0);
            TB116.Multiline = true;
            TB116.Name = "TB116";
            TB116.Size = new Size(84, 23);
            TB116.TabIndex = 21;
            // 
            // TB106
            // 
            TB106.BackColor = SystemColors.Info;
            TB106.BorderStyle = BorderStyle.FixedSingle;
            TB106.Dock = DockStyle.Fill;
            TB106.Location = new Point(0, 115);
            TB106.Margin = new Padding(0);
            TB106.Multiline = true;
            TB106.Name = "TB106";
            TB106.Size = new Size(84, 23);
            TB106.TabIndex = 20;
            // 
            // TB136
            // 
            TB136.BackColor = SystemColors.Info;
            TB136.BorderStyle = BorderStyle.FixedSingle;
            TB136.Dock = DockStyle.Fill;
            TB136.Location = new Point(240, 115);
            TB136.Margin = new Padding(0);
            TB136.Multiline = true;
            TB136.Name = "TB136";
            TB136.Size = new Size(62, 23);
            TB136.TabIndex = 23;
            // 
            // TB126
            // 
            TB126.BackColor = SystemColors.Info;
            TB126.BorderStyle = BorderStyle.FixedSingle;
            TB126.Dock = DockStyle.Fill;
            TB126.Location = new Point(168, 115);
            TB126.Margin = new Padding(0);
            TB126.Multiline = true;
            TB126.Name = "TB126";
            TB126.Size = new Size(72, 23);
            TB126.TabIndex = 22;
            // 
            // TB115
            // 
            TB115.BackColor = SystemColors.Info;
            TB115.BorderStyle = BorderStyle.FixedSingle;
            TB115.Dock = DockStyle.Fill;
            TB115.Location = new Point(84, 92);
            TB115.Margin = new Padding(0);
            TB115.Multiline = true;
            TB115.Name = "TB115";
            TB115.Size = new Size(84, 23);
            TB115.TabIndex = 17;
            // 
            // TB105
            // 
            TB105.BackColor = SystemColors.Info;
            TB105.BorderStyle = BorderStyle.FixedSingle;
            TB105.Dock = DockStyle.Fill;
            TB105.Location = new Point(0, 92);
            TB105.Margin = new Padding(0);
            TB105.Multiline = true;
            TB105.Name = "TB105";
            TB105.Size = new Size(84, 23);
            TB105.TabIndex = 16;
            // 
            // TB135
            // 
            TB135.BackColor = SystemColors.Info;
            TB135.BorderStyle = BorderStyle.FixedSingle;
            TB135.Dock = DockStyle.Fill;
            TB135.Location = new Point(240, 92);
            TB135.Margin = new Padding(0);
            TB135.Multiline = true;
            TB135.Name = "TB135";
            TB135.Size = new Size(62, 23);
            TB135.TabIndex = 19;
            // 
            // TB125
            // 
            TB125.BackColor = SystemColors.Info;
            TB125.BorderStyle = BorderStyle.FixedSingle;
            TB125.Dock = DockStyle.Fill;
            TB125.Location = new Point(168, 92);
            TB125.Margin = new Padding(0);
            TB125.Multiline = true;
            TB125.Name = "TB125";
            TB125.Size = new Size(72, 23);
            TB125.TabIndex = 18;
            // 
            // TB134
            // 
            TB134.BackColor = SystemColors.Info;
            TB134.BorderStyle = BorderStyle.FixedSingle;
            TB134.Dock = DockStyle.Fill;
            TB134.Location = new Point(240, 69);
            TB134.Margin = new Padding(0);
            TB134.Multiline = true;
            TB134.Name = "TB134";
            TB134.Size = new Size(62, 23);
            TB134.TabIndex = 15;
            // 
            // TB124
            // 
            TB124.BackColor = SystemColors.Info;
            TB124.BorderStyle = BorderStyle.FixedSingle;
            TB124.Dock = DockStyle.Fill;
            TB124.Location = new Point(168, 69);
            TB124.Margin = new Padding(0);
            TB124.Multiline = true;
            TB124.Name = "TB124";
            TB124.Size = new Size(72, 23);
            TB124.TabIndex = 14;
            // 
            // TB114
            // 
            TB114.BackColor = SystemColors.Info;
            TB114.BorderStyle = BorderStyle.FixedSingle;
            TB114.Dock = DockStyle.Fill;
            TB114.Location = new Point(84, 69);
            TB114.Margin = new Padding(0);
            TB114.Multiline = true;
            TB114.Name = "TB114";
            TB114.Size = new Size(84, 23);
            TB114.TabIndex = 13;
            // 
            // TB104
            // 
            TB104.BackColor = SystemColors.Info;
            TB104.BorderStyle = BorderStyle.FixedSingle;
            TB104.Dock = DockStyle.Fill;
            TB104.Location = new Point(0, 69);
            TB104.Margin = new Padding(0);
            TB104.Multiline = true;
            TB104.Name = "TB104";
            TB104.Size = new Size(84, 23);
            TB104.TabIndex = 12;
            // 
            // TB133
            // 
            TB133.BackColor = SystemColors.Info;
            TB133.BorderStyle = BorderStyle.FixedSingle;
            TB133.Dock = DockStyle.Fill;
            TB133.Location = new Point(240, 46);
            TB133.Margin = new Padding(0);
            TB133.Multiline = true;
            TB133.Name = "TB133";
            TB133.Size = new Size(62, 23);
            TB133.TabIndex = 11;
            // 
            // TB103
            // 
            TB103.BackColor = SystemColors.Info;
            TB103.BorderStyle = BorderStyle.FixedSingle;
            TB103.Dock = DockStyle.Fill;
            TB103.Location = new Point(0, 46);
            TB103.Margin = new Padding(0);
            TB103.Multiline = true;
            TB103.Name = "TB103";
            TB103.Size = new Size(84, 23);
            TB103.TabIndex = 8;
            // 
            // TB132
            // 
            TB132.BackColor = SystemColors.Info;
            TB132.BorderStyle = BorderStyle.FixedSingle;
            TB132.Dock = DockStyle.Fill;
            TB132.Location = new Point(240, 23);
            TB132.Margin = new Padding(0);
            TB132.Multiline = true;
            TB132.Name = "TB132";
            TB132.Size = new Size(62, 23);
            TB132.TabIndex = 7;
            // 
            // TB122
            // 
            TB122.BackColor = SystemColors.Info;
            TB122.BorderStyle = BorderStyle.FixedSingle;
            TB122.Dock = DockStyle.Fill;
            TB122.Location = new Point(168, 23);
            TB122.Margin = new Padding(0);
            TB122.Multiline = true;
            TB122.Name = "TB122";
            TB122.Size = new Size(72, 23);
            TB122.TabIndex = 6;
            // 
            // TB112
            // 
            TB112.BackColor = SystemColors.Info;
            TB112.BorderStyle = BorderStyle.FixedSingle;
            TB112.Dock = DockStyle.Fill;
            TB112.Location = new Point(84, 23);
            TB112.Margin = new Padding(0);
            TB112.Multiline = true;
            TB112.Name = "TB112";
            TB112.Size = new Size(84, 23);
            TB112.TabIndex = 5;
            // 
            // TB102
            // 
            TB102.BackColor = SystemColors.Info;
            TB102.BorderStyle = BorderStyle.FixedSingle;
            TB102.Dock = DockStyle.Fill;
            TB102.Location = new Point(0, 23);
            TB102.Margin = new Padding(0);
            TB102.Multiline = true;
            TB102.Name = "TB102";
            TB102.Size = new Size(84, 23);
            TB102.TabIndex = 4;
            // 
            // TB131
            // 
            TB131.BackColor = SystemColors.Info;
            TB131.BorderStyle = BorderStyle.FixedSingle;
            TB131.Dock = DockStyle.Fill;
            TB131.Location = new Point(240, 0);
            TB131.Margin = new Padding(0);
            TB131.Multiline = true;
            TB131.Name = "TB131";
            TB131.Size = new Size(62, 23);
            TB131.TabIndex = 3;
            // 
            // TB101
            // 
            TB101.BackColor = SystemColors.Info;
            TB101.BorderStyle = BorderStyle.FixedSingle;
            TB101.Dock = DockStyle.Fill;
            TB101.Location = new Point(0, 0);
            TB101.Margin = new Padding(0);
            TB101.Multiline = true;
            TB101.Name = "TB101";
            TB101.Size = new Size(84, 23);
            TB101.TabIndex = 0;
            // 
            // TB111
            // 
            TB111.BackColor = SystemColors.Info;
            TB111.BorderStyle = BorderStyle.FixedSingle;
            TB111.Dock = DockStyle.Fill;
            TB111.Location = new Point(84, 0);
            TB111.Margin = new Padding(0);
            TB111.Multiline = true;
            TB111.Name = "TB111";
            TB111.Size = new Size(84, 23);
            TB111.TabIndex = 1;
            // 
            // TB113
            // 
            TB113.BackColor = SystemColors.Info;
            TB113.BorderStyle = BorderStyle.FixedSingle;
            TB113.Dock = DockStyle.Fill;
            TB113.Location = new Point(84, 46);
            TB113.Margin = new Padding(0);
            TB113.Multiline = true;
            TB113.Name = "TB113";
            TB113.Size = new Size(84, 23);
            TB113.TabIndex = 9;
            // 
            // TB123
            // 
            TB123.BackColor = SystemColors.Info;
            TB123.BorderStyle = BorderStyle.FixedSingle;
            TB123.Dock = DockStyle.Fill;
            TB123.Location = new Point(168, 46);
            TB123.Margin = new Padding(0);
            TB123.Multiline = true;
            TB123.Name = "TB123";
            TB123.Size = new Size(72, 23);
            TB123.TabIndex = 10;
            // 
            // TB121
            // 
            TB121.BackColor = SystemColors.Info;
            TB121.BorderStyle = BorderStyle.FixedSingle;
            TB121.Dock = DockStyle.Fill;
            TB121.Location = new Point(168, 0);
            TB121.Margin = new Padding(0);
            TB121.Multiline = true;
            TB121.Name = "TB121";
            TB121.Size = new Size(72, 23);
            TB121.TabIndex = 2;
            // 
            // gbLeft
            // 
            gbLeft.Controls.Add(textBox2);
            gbLeft.Controls.Add(tableLayoutPanel2);
            gbLeft.Controls.Add(textBox1);
            gbLeft.Controls.Add(tableLayoutPanel1);
            gbLeft.Location = new Point(11, 331);
            gbLeft.Name = "gbLeft";
            gbLeft.Size = new Size(806, 124);
            gbLeft.TabIndex = 2;
            gbLeft.TabStop = false;
            gbLeft.Text = "Заполнение боковой панели";
            // 
            // textBox2
            // 
            textBox2.BackColor = SystemColors.Info;
            textBox2.BorderStyle = BorderStyle.FixedSingle;
            textBox2.Location = new Point(312, 38);
            textBox2.Margin = new Padding(0);
            textBox2.Multiline = true;
            textBox2.Name = "textBox2";
            textBox2.Size = new Size(484, 28);
            textBox2.TabIndex = 1;
            textBox2.Text = "Согласовано";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 4;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25.37424F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 24.91039F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 24.7101F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25.00528F));
            tableLayoutPanel2.Controls.Add(TB272, 3, 1);
            tableLayoutPanel2.Controls.Add(TB262, 2, 1);
            tableLayoutPanel2.Controls.Add(TB252, 1, 1);
            tableLayoutPanel2.Controls.Add(TB242, 0, 1);
            tableLayoutPanel2.Controls.Add(TB251, 1, 0);
            tableLayoutPanel2.Controls.Add(TB241, 0, 0);
            tableLayoutPanel2.Controls.Add(TB261, 2, 0);
            tableLayoutPanel2.Controls.Add(TB271, 3, 0);
            tableLayoutPanel2.Location = new Point(312, 66);
            tableLayoutPanel2.Margin = new Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel2.Size = new Size(484, 45);
            tableLayoutPanel2.TabIndex = 46;
            // 
            // TB272
            // 
            TB272.BackColor = SystemColors.Info;
            TB272.BorderStyle = BorderStyle.FixedSingle;
            TB272.Dock = DockStyle.Fill;
            TB272.Location = new Point(361, 22);
            TB272.Margin = new Padding(0);
            TB272.Multiline = true;
            TB272.Name = "TB272";
            TB272.Size = new Size(123, 23);
            TB272.TabIndex = 11;
            // 
            // TB262
            // 
            TB262.BackColor = SystemColors.Info;
            TB262.BorderStyle = BorderStyle.FixedSingle;
            TB262.Dock = DockStyle.Fill;
            TB262.Location = new Point(242, 22);
            TB262.Margin = new Padding(0);
            TB262.Multiline = true;
            TB262.Name = "TB262";
            TB262.Size = new Size(119, 23);
            TB262.TabIndex = 10;
            // 
            // TB252
            // 
            TB252.BackColor = SystemColors.Info;
            TB252.BorderStyle = BorderStyle.FixedSingle;
            TB252.Dock = DockStyle.Fill;
            TB252.Location = new Point(122, 22);
            TB252.Margin = new Padding(0);
            TB252.Multiline = true;
            TB252.Name = "TB252";
            TB252.Size = new Size(120, 23);
            TB252.TabIndex = 9;
            // 
            // TB242
            // 
            TB242.BackColor = SystemColors.Info;
            TB242.BorderStyle = BorderStyle.FixedSingle;
            TB242.Dock = DockStyle.Fill;
            TB242.Location = new Point(0, 22);
            TB242.Margin = new Padding(0);
            TB242.Multiline = true;
            TB242.Name = "TB242";
            TB242.Size = new Size(122, 23);
            TB242.TabIndex = 8;
            // 
            // TB251
            // 
            TB251.BackColor = SystemColors.Info;
            TB251.BorderStyle = BorderStyle.FixedSingle;
            TB251.Dock = DockStyle.Fill;
            TB251.Location = new Point(122, 0);
            TB251.Margin = new Padding(0);
            TB251.Multiline = true;
            TB251.Name = "TB251";
            TB251.Size = new Size(120, 22);
            TB251.TabIndex = 5;
            // 
            // TB241
            // 
            TB241.BackColor = SystemColors.Info;
            TB241.BorderStyle = BorderStyle.FixedSingle;
            TB241.Dock = DockStyle.Fill;
            TB241.Location = new Point(0, 0);
            TB241.Margin = new Padding(0);
            TB241.Multiline = true;
            TB241.Name = "TB241";
            TB241.Size = new Size(122, 22);
            TB241.TabIndex = 4;
            // 
            // TB261
            // 
            TB261.BackColor = SystemColors.Info;
            TB261.BorderStyle = BorderStyle.FixedSingle;
            TB261.Dock = DockStyle.Fill;
            TB261.Location = new Point(242, 0);
            TB261.Margin = new Padding(0);
            TB261.Multiline = true;
            TB261.Name = "TB261";
            TB261.Size = new Size(119, 22);
            TB261.TabIndex = 6;
            // 
            // TB271
            // 
            TB271.BackColor = SystemColors.Info;
            TB271.BorderStyle = BorderStyle.FixedSingle;
            TB271.Dock = DockStyle.Fill;
            TB271.Location = new Point(361, 0);
            TB271.Margin = new Padding(0);
            TB271.Multiline = true;
            TB271.Name = "TB271";
            TB271.Size = new Size(123, 22);
            TB271.TabIndex = 7;
            // 
            // textBox1
            // 
            textBox1.BackColor = SystemColors.Info;
            textBox1.BorderStyle = BorderStyle.None;
            textBox1.Location = new Point(10, 19);
            textBox1.Margin = new Padding(0);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(786, 32);
            textBox1.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 49.4382F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 106F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 91F));
            tableLayoutPanel1.Controls.Add(TB231, 2, 1);
            tableLayoutPanel1.Controls.Add(TB221, 1, 1);
            tableLayoutPanel1.Controls.Add(TB211, 0, 1);
            tableLayoutPanel1.Controls.Add(textBox16, 0, 0);
            tableLayoutPanel1.Controls.Add(textBox29, 1, 0);
            tableLayoutPanel1.Controls.Add(textBox30, 2, 0);
            tableLayoutPanel1.Location = new Point(10, 53);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new Size(302, 58);
            tableLayoutPanel1.TabIndex = 11;
            // 
            // TB231
            // 
            TB231.BackColor = SystemColors.Info;
            TB231.BorderStyle = BorderStyle.FixedSingle;
            TB231.Dock = DockStyle.Fill;
            TB231.Location = new Point(211, 24);
            TB231.Margin = new Padding(0);
            TB231.Multiline = true;
            TB231.Name = "TB231";
            TB231.Size = new Size(91, 34);
            TB231.TabIndex = 5;
            // 
            // TB221
            // 
            TB221.BackColor = SystemColors.Info;
            TB221.BorderStyle = BorderStyle.FixedSingle;
            TB221.Dock = DockStyle.Fill;
            TB221.Location = new Point(105, 24);
            TB221.Margin = new Padding(0);
            TB221.Multiline = true;
            TB221.Name = "TB221";
            TB221.Size = new Size(106, 34);
            TB221.TabIndex = 4;
            // 
            // TB211
            // 
            TB211.BackColor = SystemColors.Info;
            TB211.BorderStyle = BorderStyle.FixedSingle;
            TB211.Dock = DockStyle.Fill;
            TB211.Location = new Point(0, 24);
            TB211.Margin = new Padding(0);
            TB211.Multiline = true;
            TB211.Name = "TB211";
            TB211.Size = new Size(105, 34);
            TB211.TabIndex = 3;
            // 
            // textBox16
            // 
            textBox16.BackColor = SystemColors.Info;
            textBox16.BorderStyle = BorderStyle.FixedSingle;
            textBox16.Dock = DockStyle.Fill;
            textBox16.Location = new Point(0, 0);
            textBox16.Margin = new Padding(0);
            textBox16.Multiline = true;
            textBox16.Name = "textBox16";
            textBox16.Size = new Size(105, 24);
            textBox16.TabIndex = 0;
            textBox16.Text = "Инв. № подл.";
            textBox16.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox29
            // 
            textBox29.BackColor = SystemColors.Info;
            textBox29.BorderStyle = BorderStyle.FixedSingle;
            textBox29.Location = new Point(105, 0);
            textBox29.Margin = new Padding(0);
            textBox29.Multiline = true;
            textBox29.Name = "textBox29";
            textBox29.Size = new Size(106, 24);
            textBox29.TabIndex = 1;
            textBox29.Text = "Подп. и дата";
            textBox29.TextAlign = HorizontalAlignment.Center;
            // 
            // textBox30
            // 
            textBox30.BackColor = SystemColors.Info;
            textBox30.BorderStyle = BorderStyle.FixedSingle;
            textBox30.Dock = DockStyle.Fill;
            textBox30.Location = new Point(211, 0);
            textBox30.Margin = new Padding(0);
            textBox30.Multiline = true;
            textBox30.Name = "textBox30";
            textBox30.Size = new Size(91, 24);
            textBox30.TabIndex = 2;
            textBox30.Text = "Взам. инв. №";
            textBox30.TextAlign = HorizontalAlignment.Center;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Bottom;
            label1.AutoSize = true;
            label1.Location = new Point(423, 467);
            label1.Name = "label1";
            label1.Size = new Size(12, 13);
            label1.TabIndex = 2;
            label1.Text = "x";
            // 
            // cmbFormat2
            // 
            cmbFormat2.Anchor = AnchorStyles.Bottom;
            cmbFormat2.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbFormat2.FormattingEnabled = true;
            cmbFormat2.Items.AddRange(new object[] { "1", "3", "4", "5", "6", "7" });
            cmbFormat2.Location = new Point(443, 461);
            cmbFormat2.Name = "cmbFormat2";
            cmbFormat2.Size = new Size(62, 21);
            cmbFormat2.TabIndex = 1;
            cmbFormat2.SelectedIndexChanged += new EventHandler(cmbFormat2_SelectedIndexChanged);
            // 
            // cmbFormat1
            // 
            cmbFormat1.Anchor = AnchorStyles.Bottom;
            cmbFormat1.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbFormat1.FormattingEnabled = true;
            cmbFormat1.Items.AddRange(new object[] { "A0", "A1", "A2", "A3", "A4" });
            cmbFormat1.Location = new Point(352, 461);
            cmbFormat1.Name = "cmbFormat1";
            cmbFormat1.Size = new Size(62, 21);
            cmbFormat1.TabIndex = 0;
            cmbFormat1.SelectedIndexChanged += new EventHandler(CmbFormat1_SelectedIndexChanged);
            // 
            // panel1
            // 
            panel1.Controls.Add(btnClose);
            panel1.Controls.Add(btnInsert);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 491);
            panel1.Name = "panel1";
            panel1.Size = new Size(822, 37);
            panel1.TabIndex = 0;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(701, 5);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(107, 27);
            btnClose.TabIndex = 2;
            btnClose.Text = "Отмена";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += new EventHandler(BtnClose_Click);
            // 
            // btnInsert
            // 
            btnInsert.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnInsert.DialogResult = DialogResult.OK;
            btnInsert.Location = new Point(588, 5);
            btnInsert.Name = "btnInsert";
            btnInsert.Size = new Size(107, 27);
            btnInsert.TabIndex = 0;
            btnInsert.Text = "Установить";
            btnInsert.UseVisualStyleBackColor = true;
            btnInsert.Click += new EventHandler(BtnInsert_Click);
            // 
            // toolStrip1
            // 
            toolStrip1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            toolStrip1.AutoSize = false;
            toolStrip1.Dock = DockStyle.None;
            toolStrip1.Items.AddRange(new ToolStripItem[] { btnOpen, btnSave });
            toolStrip1.Location = new Point(10, 8);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(816, 25);
            toolStrip1.TabIndex = 45;
            toolStrip1.Text = "toolStrip1";
            // 
            // btnOpen
            // 
            btnOpen.AutoSize = false;
            btnOpen.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnOpen.Image = (System.Drawing.Image)resources.GetObject("btnOpen.Image");
            btnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new Size(30, 22);
            btnOpen.Text = "Загрузить шаблон...";
            btnOpen.Click += new EventHandler(BtnLoadTemplate_Click);
            // 
            // btnSave
            // 
            btnSave.AutoSize = false;
            btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnSave.Image = (System.Drawing.Image)resources.GetObject("btnSave.Image");
            btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(30, 22);
            btnSave.Text = "Сохранить шаблон...";
            btnSave.Click += new EventHandler(BtnSaveTemplate_Click);
            // 
            // comboBox1
            // 
            comboBox1.Anchor = AnchorStyles.Bottom;
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Items.AddRange(new object[] { "Горизонтальный", "Вертикальный" });
            comboBox1.Location = new Point(101, 461);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new Size(235, 21);
            comboBox1.TabIndex = 5;
            comboBox1.SelectedIndexChanged += new EventHandler(comboBox1_SelectedIndexChanged);
            // 
            // label2
            // 
            label2.Anchor = AnchorStyles.Bottom;
            label2.AutoSize = true;
            label2.Location = new Point(12, 465);
            label2.Name = "label2";
            label2.Size = new Size(84, 13);
            label2.TabIndex = 46;
            label2.Text = "Формат листа:";
            // 
            // cmbDirection
            // 
            cmbDirection.Anchor = AnchorStyles.Bottom;
            cmbDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDirection.FormattingEnabled = true;
            cmbDirection.Items.AddRange(new object[] { "Направо", "Вниз" });
            cmbDirection.Location = new Point(718, 461);
            cmbDirection.Name = "cmbDirection";
            cmbDirection.Size = new Size(97, 21);
            cmbDirection.TabIndex = 48;
            // 
            // lblDirection
            // 
            lblDirection.Anchor = AnchorStyles.Bottom;
            lblDirection.AutoSize = true;
            lblDirection.Location = new Point(553, 465);
            lblDirection.Name = "lblDirection";
            lblDirection.Size = new Size(161, 13);
            lblDirection.TabIndex = 49;
            lblDirection.Text = "Направление вывода отчётов:";
            // 
            // FrmFrame3
            // 
            AcceptButton = btnInsert;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(822, 528);
            Controls.Add(lblDirection);
            Controls.Add(cmbDirection);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(comboBox1);
            Controls.Add(cmbFormat2);
            Controls.Add(toolStrip1);
            Controls.Add(cmbFormat1);
            Controls.Add(panel1);
            Controls.Add(gbLeft);
            Controls.Add(gbBottom);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmFrame3";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "TelroVex - Создание и заполнение основной надписи чертежа";
            Shown += new EventHandler(FrmFrame_Shown);
            KeyDown += new KeyEventHandler(FrmFrame_KeyDown);
            gbBottom.ResumeLayout(false);
            gbBottom.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel7.ResumeLayout(false);
            tableLayoutPanel7.PerformLayout();
            tableLayoutPanel8.ResumeLayout(false);
            tableLayoutPanel8.PerformLayout();
            tableLayoutPanel9.ResumeLayout(false);
            tableLayoutPanel9.PerformLayout();
            tableLayoutPanel10.ResumeLayout(false);
            tableLayoutPanel10.PerformLayout();
            gbLeft.ResumeLayout(false);
            gbLeft.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            panel1.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
