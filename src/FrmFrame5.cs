/*
 * A Windows Forms dialog collects the title-block texts, the sheet format, the multiplier and the
 * orientation for a drawing frame, then inserts the frame into the active AutoCAD drawing. The
 * user edits the texts, and the texts and choices can be saved to and loaded from a windows-1251
 * template of "name###value" lines. BtnInsert_Click turns the chosen format into frame sizes and
 * copies every text box into ValueList. It then rebuilds a block named by Globals.KeyReport plus a
 * generated id and hands the sizes and texts to Rep_Select to draw and fill it. The combo-box
 * handlers keep the multiplier list in step with the format and keep extended formats horizontal,
 * so the order in which the combos are set matters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using TelroVex.Properties;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
namespace TelroVex
{
    public partial class FrmFrame5 : Form
    {
        /// <summary>
        /// Name/text pairs of all text boxes, appended in BtnInsert_Click and passed to
        /// Rep_Select.Frame_Draw and Rep_Select.BigFrame_FillAtributes; nothing in this form clears
        /// it.
        /// </summary>
        public List<ClassValueList> ValueList = new List<ClassValueList>();
        /// <summary>
        /// Frame width and height from the format table in BtnInsert_Click, as ISO 216 sheet sides
        /// in millimetres, possibly multiplied, and swapped for a vertical frame.
        /// </summary>
        public int MaxX;
        public int MaxY;
        /// <summary>
        /// Read from cmbDirection.SelectedIndex when Insert is pressed, so it is -1 if nothing is
        /// selected.
        /// </summary>
        public int ReportDirection; //0-направо 1-вниз
        /// <summary>
        /// When false, Insert does not draw a frame and only removes any existing block with the
        /// generated name; FrmFrame_Shown also uses it to show or hide the direction selector.
        /// </summary>
        public bool IsFrame = true; // создается рамка
        /// <summary>
        /// Copied into TB2 when the form is shown, so it must be set before the form is displayed.
        /// </summary>
        public string ReportName = "";
        /// <summary>
        /// Format caption built in BtnInsert_Click, such as "Формат A3" or "Формат A3х3", and
        /// passed to Frame_Draw.
        /// </summary>
        public string format = "";
        public FrmFrame5()
        {
            // Runs the format handler once after the designer code; if no format is selected yet,
            // no case matches and cmbFormat2 is left empty until a format is chosen.
            InitializeComponent();
            CmbFormat1_SelectedIndexChanged(null, null);
        }
        #region "form"
        //==================================================================================================
        //------------------------------------ FORM ----------------------------------------
        //==================================================================================================
        private void FrmFrame_Shown(object sender, EventArgs e)
        {
            // загружаем нужные данные 
            this.Icon = Resources.favicon;

            // Orientation is set before the format: selecting index 0 (horizontal) never resets
            // the multiplier, so the later steps are not undone.
            comboBox1.SelectedIndex = 0; // ориентация рамки
            // A3 is selected before cmbFormat2 because the format handler clears and refills
            // cmbFormat2 (for A3 with 1, 3, 4, 5, 6, 7), and the selection on the next line must
            // apply to the new list.
            cmbFormat1.SelectedIndex = 3; // размер рамки
            cmbFormat2.SelectedIndex = 0;
            TB2.Text = ReportName;
            // The guard keeps the index assignments below from throwing when the direction list
            // has fewer than two entries.
            if (cmbDirection.Items.Count >= 2)
            {
                // Index 0 of cmbDirection means right and index 1 means down, matching the values
                // of ReportDirection.
                if (Globals.ReportDirectionRight)
                {
                    cmbDirection.SelectedIndex = 0;
                }
                else
                {
                    cmbDirection.SelectedIndex = 1;
                }
            }
            // The direction choice only matters when no frame is drawn, so it is hidden and
            // disabled for frames.
            if (IsFrame) 
            { 
                this.cmbDirection.Visible = false;
                this.cmbDirection.Enabled = false;
                this.lblDirection.Visible = false;
                this.lblDirection.Enabled = false;
            }
            else
            {
                this.cmbDirection.Visible = true;
                this.cmbDirection.Enabled = true;
                this.lblDirection.Visible = true;
                this.lblDirection.Enabled = true;
            }
        }
        private void FrmFrame_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the dialog without inserting anything.
            if (e.KeyCode == Keys.Escape) this.Close();
        }
       
        void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Reads a windows-1251 template in the layout written by BtnSaveTemplate_Click and fills
        /// the matching text boxes and combo boxes. A line without "###" right after a text box line
        /// continues that box's text; other lines with fewer than four fields are ignored.
        /// </summary>
        private void BtnLoadTemplate_Click(object sender, EventArgs e) //RCT загрузка шаблона
        {
            // The template folder lies under the install path; RestoreDirectory puts the process's
            // current directory back after the dialog closes.
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.InitialDirectory = Globals.install_path + "\\Templates\\";
                openFileDialog.Filter = "rct5 files (*.rct5)|*.rct5";
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string filePath = openFileDialog.FileName;
                    string line;
                    // windows-1251 matches the encoding BtnSaveTemplate_Click writes with, so
                    // Cyrillic texts come back unchanged.
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1251);  //windows-1251
                    // Remembers the text box filled from the previous line so that continuation
                    // lines of a multi-line value can be appended to it.
                    TextBox lastBox = null;
                    using (System.IO.StreamReader file = new StreamReader(filePath, enc))
                    {
                        while ((line = file.ReadLine()) != null)
                        {
                            // A line without the separator continues the multi-line value of the
                            // text box read just before it; a TextBox breaks lines with CRLF.
                            if (lastBox != null && !line.Contains("###"))
                            {
                                lastBox.Text += "\r\n" + line;
                                continue;
                            }
                            // A line that has a separator ends any multi-line value in progress.
                            lastBox = null;
                            // Splitting "TB1###abc" on single '#' gives "TB1", "", "", "abc", so
                            // the value is the fourth field and any text after a further '#' in
                            // the value is not read.
                            string[] arr = line.Split('#');

                            if (arr.Count() >= 4)
                            {
                                string name = arr[0];
                                string text = arr[3];

                                // FORM must come before SIZE in the file: choosing the format
                                // makes the format handler refill cmbFormat2 and reset it to its
                                // first item, so a size set earlier would be lost.
                                if (name == "FORM")
                                {
                                    // Values not in the list (IndexOf returns -1) leave the
                                    // current selection unchanged.
                                    int i = this.cmbFormat1.Items.IndexOf(text);
                                    if (i >= 0) { this.cmbFormat1.SelectedIndex = i; }
                                }
                                if (name == "SIZE")
                                {
                                    int i = this.cmbFormat2.Items.IndexOf(text);
                                    if (i >= 0) { this.cmbFormat2.SelectedIndex = i; }
                                }

                                // Only ORIENT skips the control lookup; FORM and SIZE lines also
                                // reach the else branch, which changes something only if a TextBox
                                // with that name exists.
                                if (name == "ORIENT")
                                {
                                    if (text == "HOR") { this.comboBox1.SelectedIndex = 0; }
                                    else if (text == "VER") { this.comboBox1.SelectedIndex = 1; }
                                }
                                else
                                {
                                    // Searches nested containers as well, so text boxes inside
                                    // panels or group boxes are found by name.
                                    Control findControl = this.Controls.Find(name, true).FirstOrDefault();
                                    if (findControl is System.Windows.Forms.TextBox)
                                    {
                                        ((TextBox)findControl).Text = text;
                                        lastBox = (TextBox)findControl;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes one "name###text" line per text box, then the format, multiplier and orientation;
        /// the loader depends on this layout and on FORM preceding SIZE.
        /// </summary>
        private void BtnSaveTemplate_Click(object sender, EventArgs e)//RCT Сохранение шаблона
        {
            using (SaveFileDialog saveFileDialog1 = new SaveFileDialog())
            {
                saveFileDialog1.InitialDirectory = Globals.install_path + "\\Templates\\";
                saveFileDialog1.Filter = "rct files (*.rct5)|*.rct5";
                saveFileDialog1.FilterIndex = 1;
                saveFileDialog1.RestoreDirectory = true;
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    string outputFileName = saveFileDialog1.FileName;
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1251);  //windows-1251
                    // FileMode.Create replaces an existing file of the same name.
                    using (StreamWriter sw = new StreamWriter(System.IO.File.Open(outputFileName, FileMode.Create), enc))
                    {
                        // A text box's text is written as is, so multi-line text spills onto
                        // further lines without "###", which the loader appends back to the same
                        // box.
                        sw.WriteLine("TB1" + "###" + TB1.Text); sw.WriteLine("TB2" + "###" + TB2.Text);
                        sw.WriteLine("TB3" + "###" + TB3.Text); sw.WriteLine("TB4" + "###" + TB4.Text);
                        sw.WriteLine("TB5" + "###" + TB5.Text); sw.WriteLine("TB6" + "###" + TB6.Text);
                        sw.WriteLine("TB11" + "###" + TB11.Text); sw.WriteLine("TB12" + "###" + TB12.Text);
                        sw.WriteLine("TB21" + "###" + TB21.Text); sw.WriteLine("TB22" + "###" + TB22.Text);
                        sw.WriteLine("TB31" + "###" + TB31.Text); sw.WriteLine("TB32" + "###" + TB32.Text);
                        sw.WriteLine("TB41" + "###" + TB41.Text); sw.WriteLine("TB42" + "###" + TB42.Text);
                        sw.WriteLine("TB51" + "###" + TB51.Text); sw.WriteLine("TB52" + "###" + TB52.Text);
                        sw.WriteLine("TB61" + "###" + TB61.Text); sw.WriteLine("TB62" + "###" + TB62.Text);
                        sw.WriteLine("TB101" + "###" + TB101.Text);
                        sw.WriteLine("TB102" + "###" + TB102.Text);
                        sw.WriteLine("TB103" + "###" + TB103.Text);
                        sw.WriteLine("TB104" + "###" + TB104.Text);
                        sw.WriteLine("TB105" + "###" + TB105.Text);
                        sw.WriteLine("TB111" + "###" + TB111.Text);
                        sw.WriteLine("TB112" + "###" + TB112.Text);
                        sw.WriteLine("TB113" + "###" + TB113.Text);
                        sw.WriteLine("TB114" + "###" + TB114.Text);
                        sw.WriteLine("TB115" + "###" + TB115.Text);
                        sw.WriteLine("TB121" + "###" + TB121.Text);
                        sw.WriteLine("TB122" + "###" + TB122.Text);
                        sw.WriteLine("TB123" + "###" + TB123.Text);
                        sw.WriteLine("TB124" + "###" + TB124.Text);
                        sw.WriteLine("TB125" + "###" + TB125.Text);
                        sw.WriteLine("TB131" + "###" + TB131.Text);
                        sw.WriteLine("TB132" + "###" + TB132.Text);
                        sw.WriteLine("TB133" + "###" + TB133.Text);
                        sw.WriteLine("TB134" + "###" + TB134.Text);
                        sw.WriteLine("TB135" + "###" + TB135.Text);
                        sw.WriteLine("TB211" + "###" + TB211.Text);
                        sw.WriteLine("TB221" + "###" + TB221.Text);
                        sw.WriteLine("TB231" + "###" + TB231.Text);
                        sw.WriteLine("TB241" + "###" + TB241.Text);
                        sw.WriteLine("TB242" + "###" + TB242.Text);
                        sw.WriteLine("TB251" + "###" + TB251.Text);
                        sw.WriteLine("TB252" + "###" + TB252.Text);
                        sw.WriteLine("TB261" + "###" + TB261.Text);
                        sw.WriteLine("TB262" + "###" + TB262.Text);
                        sw.WriteLine("TB271" + "###" + TB271.Text);
                        sw.WriteLine("TB272" + "###" + TB272.Text);
                        // The combo lines come after all text box lines; if no format is selected
                        // no FORM line is written and loading leaves the format unchanged.
                        if (cmbFormat1.SelectedIndex >= 0)
                        { sw.WriteLine("FORM" + "###" + (cmbFormat1.Items[cmbFormat1.SelectedIndex])?.ToString()); }
                        if (cmbFormat1.SelectedIndex >= 0)
                        { sw.WriteLine("SIZE" + "###" + (cmbFormat2.Items[cmbFormat2.SelectedIndex])?.ToString()); }
                        // An orientation index other than 0 or 1 writes no ORIENT line.
                        if (comboBox1.SelectedIndex == 0) { sw.WriteLine("ORIENT" + "###" + "HOR"); }
                        if (comboBox1.SelectedIndex == 1) { sw.WriteLine("ORIENT" + "###" + "VER"); }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the frame block and lets the user place it; whatever happens, the outer finally
        /// closes the form.
        /// </summary>
        private void BtnInsert_Click(object sender, EventArgs e)
        {
            // The dialog is hidden so the user can work in the drawing while the jig runs.
            this.Visible = false;
            ReportDirection = cmbDirection.SelectedIndex;
            try
            {
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database CurDb = Doc.Database;
                RXClass insertedBlock = RXObject.GetClass(typeof(BlockReference));
                string DwgName = Path.GetFileName(Doc.Name);
                // The drawing's scale factor is looked up by file name and later given to the jig.
                StructDwgParam structDwgParam = XmlUtils.GetDwgParams(DwgName);
                double Scale = structDwgParam.Scale; //Коэффициент умножения вида (объект на чертеже)
                // The block name is the report key plus a generated id; a block already having
                // that name is replaced below.
                string KeyName = Globals.KeyReport + Rep_Select.GenerateID();
                using (Doc.LockDocument())
                {
                    // Decides in the finally below whether the transaction is committed or
                    // aborted; the plain return statements leave it true, so their changes are
                    // committed.
                    bool IsCommitTransaction = true;
                    using (Transaction Tr = CurDb.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            // Открываем таблицу блоков для чтения
                            BlockTable Bt = (BlockTable)Tr.GetObject(CurDb.BlockTableId, OpenMode.ForRead);
                            // An existing definition with the same name is erased first so the new
                            // one can be added under that name.
                            if (Bt.Has(KeyName)) //проверяем наличие блока
                            {
                                BlockTableRecord selectedBlockTableRecord = (BlockTableRecord)Tr.GetObject(Bt[KeyName], OpenMode.ForWrite);// если да - удаляем блок
                                selectedBlockTableRecord.Erase();
                                selectedBlockTableRecord.Dispose();
                            }
                            using (BlockTableRecord newBlockTableRecord = new BlockTableRecord())
                            {
                                // Задаем ему имя и добавляем в таблицу блоков
                                newBlockTableRecord.Name = KeyName;
                                // The block table was opened for read, so it must be upgraded to
                                // write before a record is added.
                                Bt.UpgradeOpen();
                                ObjectId BtrId = Bt.Add(newBlockTableRecord);
                                Tr.AddNewlyCreatedDBObject(newBlockTableRecord, true);

                                // Получаем формат и кратность
                                string ValFormat2;
                                int intFormat2;
                                // Index 0 of cmbFormat2 is the multiplier "1" and means a standard
                                // sheet; any other item is parsed as the multiplier, for example
                                // "3" gives 3.
                                if (cmbFormat2.SelectedIndex == 0) { intFormat2 = 1; }else
                                {
                                    ValFormat2 = (string)cmbFormat2.Items[cmbFormat2.SelectedIndex];
                                    if (ValFormat2 != "") { intFormat2 = int.Parse(ValFormat2); } else { intFormat2 = 1; }
                                }

                                // A standard sheet is landscape with the long side as MaxX, for
                                // example A3 gives 420 x 297.
                                if (cmbFormat2.SelectedIndex == 0)
                                {
                                    switch (cmbFormat1.SelectedIndex)
                                    {
                                        case 0: format = "Формат A0"; MaxX = 1189; MaxY = 841; break;
                                            case 1: format = "Формат A1"; MaxX = 841; MaxY = 594 ; break;
                                            case 2: format = "Формат A2";   MaxX = 594; MaxY = 420; break;
                                            case 3: format = "Формат A3"; MaxX = 420; MaxY = 297; break;
                                            case 4: format = "Формат A4"; MaxX = 297; MaxY = 210; break;
                                            case 5: format = "Формат A5"; MaxX = 210; MaxY = 148; break;
                                            // This return happens with the commit flag still true,
                                            // so the block definition just added is kept without
                                            // content.
                                            default: return;
                                    }
                                }
                                else
                                {
                                    // An extended sheet repeats the short side of the base format
                                    // along X, for example A3 with multiplier 3 gives MaxX = 297 *
                                    // 3 = 891 and MaxY = 420.
                                    switch (cmbFormat1.SelectedIndex)
                                    {
                                        case 0: format = "Формат A0х" + intFormat2.ToString(); MaxX = 841 * intFormat2; MaxY = 1189; break;
                                        case 1: format = "Формат A1х" + intFormat2.ToString(); MaxX = 594 * intFormat2; MaxY = 841; break;
                                        case 2: format = "Формат A2х" + intFormat2.ToString(); MaxX = 420 * intFormat2; MaxY = 594; break;
                                        case 3: format = "Формат A3х" + intFormat2.ToString(); MaxX = 297 * intFormat2; MaxY = 420; break;
                                        case 4: format = "Формат A4х" + intFormat2.ToString(); MaxX = 210 * intFormat2; MaxY = 297; break;
                                        default: return;
                                    }
                                }
                                
                                // A vertical frame swaps the sides, so A3 becomes 297 x 420; the
                                // combo handlers keep extended formats horizontal, so this
                                // normally only applies to standard sheets.
                                if (comboBox1.SelectedIndex == 1) // вертикальная рамка
                                {
                                    int x = MaxY;
                                    MaxY = MaxX;
                                    MaxX = x;
                                }
                                //получаем id текстового стиля для рамки
                                ObjectId FrameTextStyleId = BaseUtils.IdTextStyle(CurDb);

                                // Each entry pairs a control name with its text; the TB1xx boxes
                                // are added column by column (TB101, TB111, TB121, TB131,
                                // TB102...), which differs from the order used in the template
                                // file.
                                ValueList.Add(new ClassValueList("TB1", TB1.Text));
                                ValueList.Add(new ClassValueList("TB2", TB2.Text));
                                ValueList.Add(new ClassValueList("TB3", TB3.Text));
                                ValueList.Add(new ClassValueList("TB4", TB4.Text));
                                ValueList.Add(new ClassValueList("TB5", TB5.Text));
                                ValueList.Add(new ClassValueList("TB6", TB6.Text));
                                ValueList.Add(new ClassValueList("TB11", TB11.Text));
                                ValueList.Add(new ClassValueList("TB12", TB12.Text));
                                ValueList.Add(new ClassValueList("TB21", TB21.Text));
                                ValueList.Add(new ClassValueList("TB22", TB22.Text));
                                ValueList.Add(new ClassValueList("TB31", TB31.Text));
                                ValueList.Add(new ClassValueList("TB32", TB32.Text));
                                ValueList.Add(new ClassValueList("TB41", TB41.Text));
                                ValueList.Add(new ClassValueList("TB42", TB42.Text));
                                ValueList.Add(new ClassValueList("TB51", TB51.Text));
                                ValueList.Add(new ClassValueList("TB52", TB52.Text));
                                ValueList.Add(new ClassValueList("TB61", TB61.Text));
                                ValueList.Add(new ClassValueList("TB62", TB62.Text));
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

                                if (IsFrame) { 
                                // The record was added above under KeyName, so this lookup finds
                                // the new, still empty block definition.
                                if (Bt.Has(KeyName)) 
                                {
                                    // The reference goes into the current space (model or paper),
                                    // opened for write so the entity can be appended.
                                    BlockTableRecord btr = (BlockTableRecord)Tr.GetObject(CurDb.CurrentSpaceId, OpenMode.ForWrite);

                                    // Frame_Draw receives this block definition, the sizes, the
                                    // text style, the values and the format caption to build the
                                    // block content.
                                    BlockTableRecord selectedBlockTableRecord = (BlockTableRecord)Tr.GetObject(Bt[KeyName], OpenMode.ForRead);
                                                //вызываем процедуру заполнения нутрянки блока рамки
                                    Rep_Select.Frame_Draw(Doc.Database, Tr, selectedBlockTableRecord, MaxX, MaxY, FrameTextStyleId, ValueList, format);

                                    // The reference is first placed at the origin; the jig then
                                    // moves it to where the user puts it.
                                    BlockReference klmn = new BlockReference(new Point3d(), selectedBlockTableRecord.ObjectId);
                                    StructLayer structLayer = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                                    // The frames layer from the XML settings is used only when
                                    // CheckLayer returns true; otherwise the reference keeps its
                                    // default layer.
                                    if (BaseUtils.CheckLayer(Doc.Database, Tr, structLayer.LayerName))
                                    {
                                        klmn.Layer = structLayer.LayerName;
                                    }
                                    // Colour index 256 is AutoCAD's ByLayer colour.
                                    klmn.ColorIndex = 256; //по слою

                                            btr.AppendEntity(klmn);
                                    Tr.AddNewlyCreatedDBObject(klmn, true);
                                                //MoveRotationScaleJig выравнивает рамку вдоль базовой точки
                                    MoveRotationScaleJig jig = new MoveRotationScaleJig(new Point3d(0, 0, 0), 1, Scale);
                                    jig.AddEntity(klmn);
                                    // Attributes are filled before the jig runs, so they are
                                    // already present while the user places the frame.
                                    Rep_Select.BigFrame_FillAtributes(Doc.Database, Tr, klmn, FrameTextStyleId, ValueList, MaxX);
                                    // If the user cancels the jig, the transaction is aborted,
                                    // which undoes the new block, the reference and the erasure of
                                    // any earlier block.
                                    if (jig.Jig())
                                    {
                                        jig.TransformEntities();
                                    }
                                    else
                                    {
                                        IsCommitTransaction = false;
                                        return;
                                    }
                                }

                                }
                                else
                                {
                                    // Without a frame, the block just added is erased again; the
                                    // return keeps the commit flag true, so the erasure is
                                    // committed.
                                    if (Bt.Has(KeyName)) 
                                    {
                                        BlockTableRecord selectedBlockTableRecord = (BlockTableRecord)Tr.GetObject(Bt[KeyName], OpenMode.ForWrite);// если да - удаляем блок
                                        selectedBlockTableRecord.Erase();
                                        selectedBlockTableRecord.Dispose();
                                    }
                                    return; // не создаем рамку, выходим
                                }
                            }
                        }
                        catch
                        {
                            // Any exception is swallowed here: the transaction is aborted and the
                            // form simply closes.
                            IsCommitTransaction = false;
                        }
                        finally
                        {
                            if (IsCommitTransaction) Tr.Commit();
                            else Tr.Abort();
                        }
                    }
                }
            }
            finally
            {
                this.Close(); 
            }
        }
        #endregion "form"

        /// <summary>
        /// Refills the multiplier list for the selected format: A0 allows 1, 2, 3; A1 allows 1, 3,
        /// 4; A2 adds 5; A3 adds 6 and 7; A4 goes up to 9; A5 and no selection get no items.
        /// </summary>
        private void CmbFormat1_SelectedIndexChanged(object sender, EventArgs e)
        {
            //тут по данным первого выпадающего списка регулируем доступные значения второго
            cmbFormat2.Items.Clear(); //Сначала очищаем все значения второго выпадающего списка

            switch (cmbFormat1.SelectedIndex)
            {
                case 0: // FormatA0
                    cmbFormat2.Items.Add("1");
                    cmbFormat2.Items.Add("2");
                    cmbFormat2.Items.Add("3");
                    break;
                case 1: //FormatA1
                    cmbFormat2.Items.Add("1");
                    cmbFormat2.Items.Add("3");
                    cmbFormat2.Items.Add("4");
                    break;
                case 2: //FormatA2
                    cmbFormat2.Items.Add("1");
                    cmbFormat2.Items.Add("3");
                    cmbFormat2.Items.Add("4");
                    cmbFormat2.Items.Add("5");
                    break;
                case 3: //FormatA3
                    cmbFormat2.Items.Add("1");
                    cmbFormat2.Items.Add("3");
                    cmbFormat2.Items.Add("4");
                    cmbFormat2.Items.Add("5");
                    cmbFormat2.Items.Add("6");
                    cmbFormat2.Items.Add("7");
                    break;
                case 4: //FormatA4
                    cmbFormat2.Items.Add("1");
                    cmbFormat2.Items.Add("3");
                    cmbFormat2.Items.Add("4");
                    cmbFormat2.Items.Add("5");
                    cmbFormat2.Items.Add("6");
                    cmbFormat2.Items.Add("7");
                    cmbFormat2.Items.Add("8");
                    cmbFormat2.Items.Add("9");
                    break;
            }
            // The first item, "1", is selected so a standard sheet is the default after every
            // format change.
            if (cmbFormat2.Items.Count > 0) cmbFormat2.SelectedIndex = 0;
        }

        /// <summary>
        /// Choosing any multiplier other than the first one forces a horizontal frame.
        /// </summary>
        private void cmbFormat2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbFormat2.SelectedIndex != 0)
            {
                //если выбран удлинённый формат - позиция рамки горизонт.
                if (comboBox1.Items.Count > 0) comboBox1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Together with the handler above, this keeps extended formats horizontal: choosing
        /// vertical puts the multiplier back to "1", and since only index 1 triggers it, the two
        /// handlers do not set each other off in a loop.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            //для вертикальной рамки удлинённый формат сбрасывается
            if (comboBox1.SelectedIndex == 1 && cmbFormat2.SelectedIndex != 0 && cmbFormat2.Items.Count > 0) 
                cmbFormat2.SelectedIndex = 0;
        }
    }
}
