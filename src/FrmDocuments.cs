/*
 * Shows a dialog for producing one of seven output documents for a drawing project. The user picks
 * the document in a tree, sets its options in a property grid, and chooses source drawings,
 * building sections or areas in a grid, or a frame drawn in AutoCAD. Selecting a tree node resets
 * the option fields and rebuilds the property set. Each edit in the property grid passes through
 * OnPropertyChange into OnValueChange, which turns the option's item ID into the public fields and
 * refills the selection grid. The run button checks preconditions, gathers the checked rows or the
 * frame into SearchList and hides the dialog while the report or its own dialog runs. It then
 * deletes leftover images from the Docs folder and either closes or shows the dialog again.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelroVex
{
    public partial class FrmDocuments : Form
    {
        /// <summary>
        /// The property set bound to propertyGrid1. TreeViewReports_AfterSelect empties and refills
        /// it for each report, and OnValueChange replaces some entries by position, so the order in
        /// which entries are added matters.
        /// </summary>
        private CustomClass myProperties = new CustomClass();

        /// <summary>
        /// Object-source choices. The third constructor argument is the ID that OnPropertyChange
        /// passes on and OnValueChange parses into SearchType, so the last entry yields 4, which
        /// BtnReport_Click treats as a frame drawn in the drawing.
        /// </summary>
        private static List<CItemWithValue> SelectRegionList = new List<CItemWithValue>
        {
            new CItemWithValue("Чертежи проекта", "", "1"),
            new CItemWithValue("Здания/секции", "", "2"),
            new CItemWithValue("Области", "",  "3"),
            new CItemWithValue("Указать рамкой", "",  "4")
        };

        /// <summary>
        /// Output format choices with IDs 1 to 4, parsed into FormatType. Each report offers a
        /// prefix of this list through GetRange: GetRange(0, 4) offers all four, GetRange(0, 3)
        /// drops the last one, and GetRange(0, 1) leaves only the first.
        /// </summary>
        private static List<CItemWithValue> SelectFormat = new List<CItemWithValue>
        {
            new CItemWithValue("Autocad", "", "1"),
            new CItemWithValue("Pdf", "", "2"),
            new CItemWithValue("Exel", "", "3"),
            new CItemWithValue("Word", "", "4")
        };
        
        /// <summary>
        /// Scheme-kind choices. OnValueChange sets IsFull only when the ID is "1", so picking the
        /// second entry, whose ID is "0", gives false.
        /// </summary>
        private static List<CItemWithValue> ShemaTypeList = new List<CItemWithValue>
        {
            new CItemWithValue("Полный", "", "1"),
            new CItemWithValue("Сокращённый", "", "0")
        };
        /// <summary>
        /// Yes/no entries for the IsBreak option. Only the ID "1" counts as yes when OnValueChange
        /// sets UseBreak.
        /// </summary>
        private static List<CItemWithValue> YesNo = new List<CItemWithValue>
        {
            new CItemWithValue("Нет", "", "0"),
            new CItemWithValue("Да", "", "1")
        };
        /// <summary>
        /// Yes/no entries for the IsShkaf option. An ID of "1" sets UseShkaf in OnValueChange.
        /// </summary>
        private static List<CItemWithValue> YesNoShkaf = new List<CItemWithValue>
        {
            new CItemWithValue("Нет", "", "0"),
            new CItemWithValue("Да", "", "1")
        };
        /// <summary>
        /// Yes/no entries for the IsList option. An ID of "1" sets UseList in OnValueChange.
        /// </summary>
        private static List<CItemWithValue> YesNoList = new List<CItemWithValue>
        {
            new CItemWithValue("Нет", "", "0"),
            new CItemWithValue("Да", "", "1")
        };
        /// <summary>
        /// Old/new structural scheme choice. The ID "1" sets New and rebuilds the dependent entries
        /// in OnValueChange.
        /// </summary>
        private static List<CItemWithValue> OldNew = new List<CItemWithValue>
        {
            new CItemWithValue("Старая", "", "0"),
            new CItemWithValue("Новая", "", "1")
        };

        /// <summary>
        /// Form choices. The first entry carries ID "1" and the second "0", so FormType ends up as
        /// 1 or 0 rather than 3 or 5.
        /// </summary>
        private static List<CItemWithValue> FormTypeList = new List<CItemWithValue>
        {
            new CItemWithValue("Форма 3", "", "1"),
            new CItemWithValue("Форма 5", "", "0")
        };
        /// <summary>
        /// Structural scheme options that are passed to RepStructShema.MakeReportStructShema. Each
        /// tree selection and each TypeSS change sets them back to false.
        /// </summary>
        public bool UseShkaf;
        public bool UseList;
        /// <summary>
        /// Set from the scheme-kind entry and read by the structural scheme and ZKSPS reports.
        /// </summary>
        public bool IsFull = true;
        public bool IsShkaf = true;
        public bool IsList = true;
        /// <summary>
        /// True when the new structural scheme is chosen, and passed on to the structural scheme
        /// report.
        /// </summary>
        public bool New = false;

        /// <summary>
        /// Kept as the entry's text and handed to the report as a string. The grid entry for it
        /// uses FloatTypeConverter.
        /// </summary>
        public string Coeff = "1";
        /// <summary>
        /// The tree selection handler does not reset this field, so it keeps its last value until
        /// the TypeSS or IsBreak entry changes it.
        /// </summary>
        public bool UseBreak = true;
        /// <summary>
        /// FormatType, SearchType and FormType hold parsed item IDs, and all three go back to 1 on
        /// each tree selection.
        /// </summary>
        public int FormatType = 1;
        public int SearchType = 1;
        public int FormType = 1;
        /// <summary>
        /// The records handed to the report. It is filled at run time from the checked rows or
        /// replaced by a single frame record. The report forms receive this same list instance.
        /// </summary>
        public List<SearchResultRecord> SearchList = new List<SearchResultRecord>();

        /// <summary>
        /// The Tag of the selected tree node: 1 to 7 for a report and -1 for the root, which
        /// disables the run button.
        /// </summary>
        private int ReportType = -1;

        public FrmDocuments()
        {
            // This call only builds the controls. The tree and grid content are filled in
            // FrmDocuments_Shown.
            InitializeComponent();
        }

        #region Кнопки формы
        private void FrmDocuments_Shown(object sender, EventArgs e)
        {
            Icon = Properties.Resources.favicon;

            // The root node's Tag is -1, so selecting it sets ReportType to -1, hides the
            // selection grid and disables the run button.
            TreeNode root = TreeViewReports.Nodes.Add("Документы");
            root.Tag = -1;
            root.ImageIndex = 0;
            root.SelectedImageIndex = 0;

            // Each report node's Tag is an int from 1 to 7, which AfterSelect casts back and every
            // switch in this class dispatches on. A new report needs a new Tag plus cases in
            // TreeViewReports_AfterSelect, OnValueChange and BtnReport_Click.
            TreeNode n1 = root.Nodes.Add("Спецификация");
            n1.Tag = 1;
            n1.ImageIndex = 1;
            n1.SelectedImageIndex = 1;

            n1 = root.Nodes.Add("Кабельный журнал");
            n1.Tag = 2;
            n1.ImageIndex = 1;
            n1.SelectedImageIndex = 1;

            n1 = root.Nodes.Add("Таблица УГО");
            n1.Tag = 3;
            n1.ImageIndex = 1;
            n1.SelectedImageIndex = 1;

            n1 = root.Nodes.Add("Таблица линий связи");
            n1.Tag = 4;
            n1.ImageIndex = 1;
            n1.SelectedImageIndex = 1;

            n1 = root.Nodes.Add("Структурная схема");
            n1.Tag = 5;
            n1.ImageIndex = 1;
            n1.SelectedImageIndex = 1;

            n1 = root.Nodes.Add("Таблица ЗКСПС");
            n1.Tag = 6;
            n1.ImageIndex = 1;
            n1.SelectedImageIndex = 1;

            n1 = root.Nodes.Add("Коммерческое предложение");
            n1.Tag = 7;
            n1.ImageIndex = 1;
            n1.SelectedImageIndex = 1;

            root.ExpandAll();
            if (root.Nodes.Count > 0)
            {
                // Setting SelectedNode raises AfterSelect, so the specification options are built
                // and the grid is filled before the user acts.
                TreeViewReports.SelectedNode = root.Nodes[0];
            }

            // After AfterSelect's reset SearchType is 1 here, so the grid is filled once more with
            // the project's drawings.
            GridSelectFiles(SearchType);
        }

        /// <summary>
        /// The designer sets KeyPreview, so the form receives Escape even while the tree or either
        /// grid has focus.
        /// </summary>
        private void FrmDocuments_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape был нажат - закрываем главную форму
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        /// <summary>
        /// Closes without running a report.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// Runs the selected report. The order matters: checks first, then row collection, then
        /// Hide, then the optional frame prompt, then the report, then cleanup.
        /// </summary>
        private void BtnReport_Click(object sender, EventArgs e)
        {
            // The commercial offer needs a live site connection and a stored login hash in
            // Globals. If either is missing, the method returns here and the dialog stays open.
            if(ReportType == 7)
            {
                if (!Globals.Connection_successful)
                {
                    MessageBox.Show("Формирование отчёта прервано. Отсутсвует соединение с сайтом Норлекс.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (Globals.hash_code == "")
                {
                    MessageBox.Show("Формирование отчёта прервано. Для отчета требуется авторизация на сайте Норлекс. ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            // The structural scheme needs the object's floors in Globals.SectionList, so it
            // refuses to run when that list is empty.
            if(ReportType == 5)
            {
                if (Globals.SectionList.Count == 0)
                {
                    MessageBox.Show("Формирование отчёта прервано. Для отчета требуется указать этажи объекта ", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

            }
            // Reports 5 to 7 do not read the grid, so SearchList keeps its earlier content for
            // them.
            if (ReportType != 5 && ReportType != 6 && ReportType != 7)
            {
                SearchList.Clear();
                // Each checked row becomes one record, using the designer's column order: 0 check,
                // 1 name, 2 file or drawing ID, 3 handle, 4 kind. For example, a project drawing
                // row gives Name "Plan", DwgID the full path, Handle "" and Type "file".
                for (int i = 0; i < dgvSelect.Rows.Count; i++)
                {
                    // GetBool accepts both the bool that GridSelectFiles writes and the "1"/"0"
                    // strings set as the column's TrueValue and FalseValue.
                    if (GetBool(dgvSelect[0, i].Value))
                    {
                        SearchResultRecord r = new SearchResultRecord();
                        r.Name = (string) dgvSelect[1, i].Value;
                        r.DwgID = (string)dgvSelect[2, i].Value;
                        r.Handle = (string)dgvSelect[3, i].Value;
                        r.Type = (string)dgvSelect[4, i].Value;
                        SearchList.Add(r);
                    }
                }
                
            }

            // The dialog is hidden before any drawing prompt, so the user can pick points in the
            // drawing. At the end it is either closed or shown again.
            Hide();
            
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) { return; }

            // Only these reports can use a frame. Reports 1 to 4 offer SearchType 4, while reports
            // 6 and 7 keep SearchType at 1.
            if(ReportType == 1 || ReportType == 2 || ReportType == 3 || ReportType == 4 || ReportType == 6 || ReportType == 7)
            {
                if (SearchType == 4)  //рамкой
                {
                    var TargetDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    var TargetDatabase = TargetDoc.Database;
                    var TargetEditor = TargetDoc.Editor;
                    // Locks the document for the prompts and the polyline built below. The lock is
                    // released when the using block ends.
                    using (TargetDoc.LockDocument())
                    {
                        try
                        {
                            // The first corner is picked on the command line, and the jigger then
                            // drags the opposite corner.
                            PromptPointOptions PromptOption = new PromptPointOptions("\nУгол1:");

                            PromptPointResult PromptResult = TargetEditor.GetPoint(PromptOption);
                            // Cancelling either corner returns before any report runs.
                            if (PromptResult.Status != PromptStatus.OK)
                            {
                                return;
                            }

                            // The jigger starts at the first corner. When the drag succeeds, it
                            // supplies the rectangle's corners and the UCS matrix used below.
                            RectangleJigger jigger = new RectangleJigger(PromptResult.Value);
                            if (TargetEditor.Drag(jigger).Status != PromptStatus.OK)
                            {
                                return;
                            }
                            Polyline pline = new Polyline();
                            pline.SetDatabaseDefaults();

                            // Each corner becomes a 2D vertex at its own index, with start and end
                            // width both set to the database's default polyline width. The Z value
                            // is dropped.
                            for (int i = 0; i < jigger.Corners.Count; i++)
                            {
                                Point3d pt = jigger.Corners[i];
                                Point2d pt2 = new Point2d(pt.X, pt.Y);
                                pline.AddVertexAt(i, pt2, 0, TargetDatabase.Plinewid, TargetDatabase.Plinewid);
                            }
                            pline.Closed = true;
                            // Applies the jigger's UCS matrix to the finished closed outline.
                            pline.TransformBy(jigger.UCS);

                            // The frame replaces any earlier selection. SearchList then holds one
                            // record whose DwgID is the active document's name and whose ent is
                            // the outline, with the other fields empty.
                            SearchList.Clear();
                            SearchResultRecord r = new SearchResultRecord();
                            r.Name = "";
                            r.DwgID = TargetDoc.Name;
                            r.Handle = "";
                            r.Type = "";
                            r.ent = pline;
                            SearchList.Add(r);
                        }
                        catch (Exception ex)
                        {
                            // A failure is written to the command line, and the run continues with
                            // whatever SearchList holds at that moment.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.ToString());
                        }
                    }
                }
            }

            // Reports write into a Docs folder under the project path, which is created on first
            // use.
            string curDir = Globals.project_path + "\\Docs\\";
            if (!System.IO.Directory.Exists(curDir))
            {
                System.IO.Directory.CreateDirectory(curDir);
            }
            // Decides at the end whether the dialog closes or reappears. It reappears when a
            // report returns false or a dialog is not confirmed with OK, so the user can change
            // settings and run again.
            bool use_close = true;
            switch (ReportType)
            {
                case 1: //спецификация
                    // The specification dialog gets the same SearchList instance and the current
                    // option values, and runs modally inside AutoCAD.
                    FrmSpecification form1 = new FrmSpecification();
                    form1.SearchType = SearchType;
                    form1.SearchList = SearchList;
                    form1.FormType = FormType;
                    form1.FormatType = FormatType;
                    DialogResult res = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form1);
                    if (res != DialogResult.OK)
                    {
                        use_close = false;
                    }
                    break;
                case 2: // кабельный журнал
                    FrmReportLines form2 = new FrmReportLines();
                    form2.FormType = FormType;
                    form2.SearchType = SearchType;
                    form2.SearchList = SearchList;
                    form2.FormatType = FormatType;
                    DialogResult res2 = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form2);
                    if (res2 != DialogResult.OK)
                    {
                        use_close = false;
                    }
                    break;
                case 3: // таблица УГО
                    // These report builders take the options directly. Their boolean result
                    // becomes use_close.
                    bool r =  RepUgo.MakeReportUGO(FormType, SearchList, FormatType, SearchType);
                    use_close = r;
                    break;
                case 4: // таблица линий связи
                    bool r1 = RepLines.MakeReportTableCabelLines(FormType, SearchList, FormatType, SearchType);
                    use_close = r1;
                    break;
                case 5: // структурная схема
                    // The structural scheme receives only option fields, not SearchList or
                    // SearchType.
                    bool r2 = RepStructShema.MakeReportStructShema(IsFull, Coeff, FormType, UseBreak, UseShkaf, UseList, New);
                    use_close = r2;
                    break;
                case 6: // таблица ЗКСПС
                    // ZKSPS receives IsFull and the list, but not SearchType.
                    bool r3 = RepZKPS.MakeReportZKPS(FormType, SearchList, IsFull, FormatType);
                    use_close = r3;
                    break;
                case 7: // коммерческое предложение
                    // The commercial offer opens modeless, so this method continues without
                    // waiting for it and use_close stays true.
                    FrmKP form3 = new FrmKP();
                    form3.SearchType = SearchType;
                    form3.SearchList = SearchList;
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(form3);
                    break;
            }

            string curDir3 = Globals.project_path + "\\Docs\\";

            // Every file in the Docs folder whose name ends in "List.png" is deleted after each
            // run. This happens whether the report succeeded, returned false or its dialog was
            // cancelled.
            string[] allTextFiles = System.IO.Directory.GetFiles(curDir3, "*List.png");
            foreach (var file in allTextFiles)
            {
                System.IO.File.Delete(file);
            }

            if(use_close)
            {
                Close();
            }
            else
            {
                Show();
            }
        }

        #region Дерево отчётов
        //////////////////////////////
        /// Дерево отчётов
        //////////////////////////////
        private void TreeViewReports_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Rebuilds the options on every selection. Clearing first means no entry from the
            // previous report survives.
            myProperties.Clear();
            CustomProperty prop;
            // Every report's grid starts at the first entries, so the fields go back to them too.
            FormatType = 1;
            SearchType = 1;
            FormType = 1;
            IsFull = true;
            New = false;
            UseShkaf = false;
            UseList = false;
            Coeff = "1";

            TreeNode node = TreeViewReports.SelectedNode;
            if (node != null)
            {
                // The node's Tag must be a boxed int for this cast, which each node set up in
                // FrmDocuments_Shown has.
                ReportType = (int)node.Tag;
                // The finally block rebinds the property grid even if building a property throws.
                try
                {
                    switch (ReportType)
                    {
                        case 1:
                            // Reports 1 to 4 show the selection grid and share the same three
                            // entries. They differ only in that 3 and 4 offer three output formats
                            // instead of four.
                            pnlSelectFiles.Visible = true;
                            //спецификация
                            prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectFormat.GetRange(0, 4)));
                            myProperties.Add(prop);

                            prop = new CustomProperty("SelectType", "Свойства", "Выбор объектов", "", SelectRegionList[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectRegionList));
                            myProperties.Add(prop);

                            prop = new CustomProperty("FormType", "Свойства", "Выбор формы", "", FormTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(FormTypeList));
                            myProperties.Add(prop);
                            // Feeds the first source ID through OnValueChange by hand, which sets
                            // SearchType to 1 and fills the grid with project drawings.
                            OnValueChange("SelectType", "1");
                            break;
                        case 2:
                            pnlSelectFiles.Visible = true;
                            //кабельный журнал
                            prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectFormat.GetRange(0, 4)));
                            myProperties.Add(prop);

                            prop = new CustomProperty("SelectType", "Свойства", "Выбор объектов", "", SelectRegionList[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectRegionList));
                            myProperties.Add(prop);

                            prop = new CustomProperty("FormType", "Свойства", "Выбор формы", "", FormTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(FormTypeList));
                            myProperties.Add(prop);
                            OnValueChange("SelectType", "1");
                            break;
                        case 3:
                            pnlSelectFiles.Visible = true;
                            //УГО
                            prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectFormat.GetRange(0, 3)));
                            myProperties.Add(prop);

                            prop = new CustomProperty("SelectType", "Свойства", "Выбор объектов", "", SelectRegionList[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectRegionList));
                            myProperties.Add(prop);

                            prop = new CustomProperty("FormType", "Свойства", "Выбор формы", "", FormTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(FormTypeList));
                            myProperties.Add(prop);
                            OnValueChange("SelectType", "1");
                            break;
                        case 4:
                            pnlSelectFiles.Visible = true;
                            //линии
                            prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectFormat.GetRange(0, 3)));
                            myProperties.Add(prop);

                            prop = new CustomProperty("SelectType", "Свойства", "Выбор объектов", "", SelectRegionList[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectRegionList));
                            myProperties.Add(prop);

                            prop = new CustomProperty("FormType", "Свойства", "Выбор формы", "", FormTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(FormTypeList));
                            myProperties.Add(prop);
                            OnValueChange("SelectType", "1");
                            break;
                        case 5:
                            // For the structural scheme, entries are added as FormatType 0, TypeSS
                            // 1, IsFull 2, IsBreak 3, IsShkaf 4, IsList 5, Coeff 6, FormType 7.
                            // OnValueChange replaces positions 2 to 5 by index, so inserting an
                            // entry before Coeff shifts the targets.
                            pnlSelectFiles.Visible = false;
                            // структурная схема
                            prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), true, true, new ObjectStringConverter(SelectFormat.GetRange(0, 1))); //только автокад
                            myProperties.Add(prop);

                            prop = new CustomProperty("TypeSS", "Свойства", "Структурная схема", "", OldNew[0].Text, typeof(string), false, true, new ObjectStringConverter(OldNew));
                            myProperties.Add(prop);

                            // IsFull is built here with its second flag false, unlike the other
                            // entries. A TypeSS change rebuilds it with the pair false, true.
                            prop = new CustomProperty("IsFull", "Свойства", "Вид схемы", "", ShemaTypeList[0].Text, typeof(string), false, false, new ObjectStringConverter(ShemaTypeList));
                            myProperties.Add(prop);

                            // These three entries are rebuilt when TypeSS changes: with the first
                            // flag false for the new scheme and true for the old one.
                            prop = new CustomProperty("IsBreak", "Свойства", "Чертить разрывы", "", YesNo[0].Text, typeof(string), true, true, new ObjectStringConverter(YesNo));
                            myProperties.Add(prop);

                            prop = new CustomProperty("IsShkaf", "Свойства", "Чертить границы шкафов/узлов", "", YesNoShkaf[0].Text, typeof(string), true, true, new ObjectStringConverter(YesNoShkaf));
                            myProperties.Add(prop);

                            prop = new CustomProperty("IsList", "Свойства", "Чертить в листах", "", YesNoList[0].Text, typeof(string), true, true, new ObjectStringConverter(YesNoList));
                            myProperties.Add(prop);

                            prop = new CustomProperty("Coeff", "Свойства", "Коэффициент разряжения схемы по вертикали", "", "1", typeof(string), true, true, new FloatTypeConverter());
                            myProperties.Add(prop);

                            prop = new CustomProperty("FormType", "Свойства", "Выбор формы", "", FormTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(FormTypeList));
                            myProperties.Add(prop);
                            break;
                        case 6:
                            // For ZKSPS, FormatType sits at position 0, which OnValueChange
                            // replaces when the scheme kind changes. SelectType has no converter
                            // and shows only the first source's text.
                            pnlSelectFiles.Visible = false;
                            //ЗКСПС
                            prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectFormat.GetRange(0, 3)));
                            myProperties.Add(prop);

                            prop = new CustomProperty("IsFull", "Свойства", "Вид схемы", "", ShemaTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(ShemaTypeList));
                            myProperties.Add(prop);


                            prop = new CustomProperty("SelectType", "Свойства", "Выбор объектов", "", SelectRegionList[0].Text, typeof(string), true, true, null);
                            myProperties.Add(prop);

                            prop = new CustomProperty("FormType", "Свойства", "Выбор формы", "", FormTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(FormTypeList));
                            myProperties.Add(prop);
                            break;
                        case 7:
                            // For the commercial offer, the output is limited to the first format
                            // and the source entry carries no converter.
                            pnlSelectFiles.Visible = false;
                            //Коммерческое предложение
                            prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), true, true, new ObjectStringConverter(SelectFormat.GetRange(0, 1))); //только автокад
                            myProperties.Add(prop);

                            prop = new CustomProperty("SelectType", "Свойства", "Выбор объектов", "", SelectRegionList[0].Text, typeof(string), true, true, null);
                            myProperties.Add(prop);

                            prop = new CustomProperty("FormType", "Свойства", "Выбор формы", "", FormTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(FormTypeList));
                            myProperties.Add(prop);

                            break;
                        default:
                            // For the root node, the grid is hidden and the property set stays
                            // empty.
                            pnlSelectFiles.Visible = false;
                            break;
                    }
                    
                }
                finally
                {
                    // Refresh and rebind so the grid shows the new set. Focus then goes back to
                    // the tree, so arrow keys keep moving between reports.
                    propertyGrid1.Refresh();
                    propertyGrid1.SelectedObject = myProperties;
                    ActiveControl = TreeViewReports;

                }
                // Disabled only for the root node.
                btnReport.Enabled = (ReportType != -1);
            }
        }
        #endregion

        #region Events
        private void PropertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            OnPropertyChange(e);
        }
        private void OnPropertyChange(PropertyValueChangedEventArgs e)
        {
            // Find the changed property
            string ID = ((CustomPropertyDescriptor)e.ChangedItem.PropertyDescriptor).m_Property.ID;

            // Walks every entry but acts only on one that has the changed ID, is not read-only and
            // is visible.
            int i;
            for (i = 0; i < myProperties.Count; i++)
            {
                CustomProperty prop = myProperties[i];
                if (!prop.ReadOnly && prop.Visible)
                {
                    if (prop.ID == ID)
                    {
                        string Value;
                        // Dropdown entries hold a CItemWithValue, whose ID is forwarded; free-text
                        // entries such as Coeff are forwarded as text. For example, choosing the
                        // second format sends "2", and OnValueChange sets FormatType to 2.
                        if (prop.Value is CItemWithValue)
                        {
                            Value = ((CItemWithValue)prop.Value).ID;
                        }
                        else
                        {
                            Value = prop.Value.ToString();
                        }
                        // We need to process the property change
                        OnValueChange(ID, Value);
                    }
                }
            }
        }
        /// <summary>
        /// Maps one option's value onto the fields for the current ReportType. FormType, FormatType
        /// and SelectType values go through int.Parse, so they must be numeric IDs.
        /// </summary>
        private void OnValueChange(string PropertyID, string Value)
        {
            // We need to process the value change
            // based upon our internal structure
            // and the specific report parament

            if (PropertyID == "FormType")
            {
                FormType = int.Parse(Value);
            }
            else if (PropertyID == "FormatType")
            {
                FormatType = int.Parse(Value);
            }

            switch (ReportType)
            {
                case 1:
                    // A source change sets SearchType and refills the grid, dropping the current
                    // ticks.
                    if (PropertyID == "SelectType")
                    {
                        SearchType = int.Parse(Value);
                        GridSelectFiles(SearchType);
                        return;
                    }
                    break;
                case 2:
                    if (PropertyID == "SelectType")
                    {
                        SearchType = int.Parse(Value);
                        GridSelectFiles(SearchType);
                        return;
                    }
                    break;
                case 3:
                    if (PropertyID == "SelectType")
                    {
                        SearchType = int.Parse(Value);
                        GridSelectFiles(SearchType);
                        return;
                    }
                    break;
                case 4:
                    if (PropertyID == "SelectType")
                    {
                        SearchType = int.Parse(Value);
                        GridSelectFiles(SearchType);
                        return;
                    }
                    break;
                case 5:
                    //структурная схема
                    if (PropertyID == "IsFull")
                    {
                        IsFull = (Value == "1");
                        return;
                    }
                    else if (PropertyID == "IsBreak")
                    {
                        UseBreak = (Value == "1");
                        return;
                    }
                    else if (PropertyID == "IsShkaf")
                    {
                        UseShkaf = (Value == "1");
                        return;
                    }
                    else if (PropertyID == "IsList")
                    {
                        UseList = (Value == "1");
                        return;
                    }
                    else if (PropertyID == "TypeSS")
                    {
                        IsFull = true;
                        UseShkaf = false;
                        UseList = false;
                        if (Value == "1")
                        {
                            New = true;
                            UseBreak = true;

                            // Each lookup only checks that an entry with that ID exists. The
                            // replacement then goes to a fixed position.
                            CustomProperty prop = myProperties.GetPropertyByID("IsFull");
                            if (prop != null)
                            {
                                prop = new CustomProperty("IsFull", "Свойства", "Вид схемы", "", ShemaTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(ShemaTypeList));
                                myProperties[2] = prop;
                            }

                            CustomProperty prop2 = myProperties.GetPropertyByID("IsBreak");
                            if (prop2 != null)
                            {
                                prop = new CustomProperty("IsBreak", "Свойства", "Чертить разрывы(если оба на одном этаже)", "", YesNo[1].Text, typeof(string), false, true, new ObjectStringConverter(YesNo));
                                myProperties[3] = prop;
                            }

                            CustomProperty prop3 = myProperties.GetPropertyByID("IsShkaf");
                            if (prop3 != null)
                            {
                                prop = new CustomProperty("IsShkaf", "Свойства", "Чертить границы шкафов/узлов", "", YesNoShkaf[0].Text, typeof(string), false, true, new ObjectStringConverter(YesNoShkaf));
                                myProperties[4] = prop;
                            }

                            CustomProperty prop4 = myProperties.GetPropertyByID("IsList");
                            if (prop3 != null)
                            {
                                prop = new CustomProperty("IsList", "Свойства", "Чертить в листах", "", YesNoList[0].Text, typeof(string), false, true, new ObjectStringConverter(YesNoList));
                                myProperties[5] = prop;
                            }
                        }
                        else
                        {
                            New = false;
                            CustomProperty prop = myProperties.GetPropertyByID("IsFull");
                            if (prop != null)
                            {
                                prop = new CustomProperty("IsFull", "Свойства", "Вид схемы", "", ShemaTypeList[0].Text, typeof(string), false, true, new ObjectStringConverter(ShemaTypeList));
                                myProperties[2] = prop;
                            }

                            CustomProperty prop2 = myProperties.GetPropertyByID("IsBreak");
                            if (prop2 != null)
                            {
                                prop = new CustomProperty("IsBreak", "Свойства", "Чертить разрывы", "", YesNo[0].Text, typeof(string), true, true, new ObjectStringConverter(YesNo));
                                myProperties[3] = prop;
                            }

                            CustomProperty prop3 = myProperties.GetPropertyByID("IsBreak");
                            if (prop3 != null)
                            {
                                prop = new CustomProperty("IsShkaf", "Свойства", "Чертить границы шкафов/узлов", "", YesNoShkaf[0].Text, typeof(string), true, true, new ObjectStringConverter(YesNoShkaf));
                                myProperties[4] = prop;
                            }

                            CustomProperty prop4 = myProperties.GetPropertyByID("IsBreak");
                            if (prop3 != null)
                            {
                                prop = new CustomProperty("IsList", "Свойства", "Чертить в листах", "", YesNoList[0].Text, typeof(string), true, true, new ObjectStringConverter(YesNoList));
                                myProperties[5] = prop;
                            }
                        }

                        // The replaced entries are new objects, so the grid is refreshed to show
                        // them.
                        propertyGrid1.Refresh();
                        return;
                    }
                    else if (PropertyID == "Coeff")
                    {
                        // Coeff is stored as the entry's text, without parsing.
                        Coeff = Value;
                        return;
                    }
                    break;
                case 6:
                    //ЗКСПС
                    if (PropertyID == "IsFull")
                    {
                        // For ZKSPS, a scheme-kind change resets FormatType to 1 and rebuilds the
                        // output entry at position 0. The full kind offers three formats and the
                        // short kind offers all four. For example, choosing the second kind sends
                        // "0", IsFull becomes false and the fourth format becomes available.
                        IsFull = (Value == "1");

                        FormatType = 1;
                        if(IsFull == true)
                        {
                            CustomProperty prop = myProperties.GetPropertyByID("FormatType");
                            if (prop != null)
                            {
                                prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectFormat.GetRange(0, 3)));
                                myProperties[0] = prop;
                                propertyGrid1.Refresh();
                            }
                        }
                        else
                        {
                            CustomProperty prop = myProperties.GetPropertyByID("FormatType");
                            if (prop != null)
                            {
                                prop = new CustomProperty("FormatType", "Свойства", "Выбор вывода", "", SelectFormat[0].Text, typeof(string), false, true, new ObjectStringConverter(SelectFormat.GetRange(0, 4)));
                                myProperties[0] = prop;
                                propertyGrid1.Refresh();
                            }
                        }

                        

                    }
                    // For ZKSPS, SearchType stays 1 whatever value arrives, and the grid is
                    // refilled with project drawings.
                    if (PropertyID == "SelectType")
                    {
                        SearchType = 1;
                        GridSelectFiles(SearchType);
                        return;
                    }
                    break;
                case 7:
                    // The commercial offer also pins SearchType to 1 and refills the grid.
                    if (PropertyID == "SelectType")
                    {
                        SearchType = 1;
                        GridSelectFiles(SearchType);
                    }
                    break;
            }
        }

        /// <summary>
        /// Refills dgvSelect for the chosen source. Each row holds, in column order: check, name,
        /// file or drawing ID, handle and kind.
        /// </summary>
        private void GridSelectFiles(int SelectType)
        {
            dgvSelect.Rows.Clear();
            switch(SelectType)
            {
                case 1: //чертежи проекта
                    toolStrip1.Enabled = true;
                    dgvSelect.Enabled = true;
                    // Project drawings start ticked. The name is the file name without its
                    // extension, and the file column holds the path under the project's Dwg
                    // folder. For example, "A.dwg" gives the name "A" and the path
                    // project_path\Dwg\A.dwg.
                    foreach(string s in Globals.DwgList)
                    {
                        dgvSelect.Rows.Add(true, System.IO.Path.GetFileNameWithoutExtension(s), Globals.project_path + "\\Dwg\\" + s, "", "file");
                    }
                    break;
                case 2: //здания/секции
                    toolStrip1.Enabled = true;
                    dgvSelect.Enabled = true;
                    // Sections start unticked. The label joins the house name, the floor number
                    // and the word for floor; for example, house "K1" on floor 2 gives "K1, 2
                    // этаж".
                    foreach (SectionRecord r in Globals.SectionList)
                    {
                        dgvSelect.Rows.Add(false, r.HouseName + ", " + r.FloorNumber.ToString() + " этаж", r.DwgID, r.Handle, "section");
                    }
                    break;
                case 3: //области
                    toolStrip1.Enabled = true;
                    dgvSelect.Enabled = true;
                    // Areas start unticked and are labelled by their area name.
                    foreach (AreaRecord r in Globals.AreaList)
                    {
                        dgvSelect.Rows.Add(false, r.AreaName, r.DwgID, r.Handle, "area");
                    }
                    break;
                case 4: //рамкой
                    // Frame mode leaves the grid empty and disabled, because the area is picked at
                    // run time. SelectType values outside 1 to 4 also leave the grid empty but
                    // keep its enabled state.
                    toolStrip1.Enabled = false;
                    dgvSelect.Enabled = false;
                    break;
            }
            // Mono's grid puts the first new row's check cell in edit mode before Rows.Add sets
            // its value, and writes that unticked edit back when the grid loses focus.
            dgvSelect.CancelEdit();
        }

        private void BtnCheckAll_Click(object sender, EventArgs e)
        {
            // An empty grid has nothing to tick, so the edit sequence is skipped.
            if (dgvSelect.RowCount > 0)
            {
                // With EditOnEnter the current cell is always in edit mode. Ending and committing
                // the edit, then calling RefreshEdit, makes the checkbox under the cursor show the
                // new value as well. Mono's grid would commit its edit's old state over the current
                // row's new value: the edit is cancelled first.
                dgvSelect.BeginEdit(true);
                // Ticks column 0 of every row, including rows scrolled out of view.
                for(int i = 0; i < dgvSelect.RowCount; i++)
                {
                    dgvSelect[0, i].Value = true;
                }
                dgvSelect.CancelEdit();
                dgvSelect.EndEdit();
                dgvSelect.CommitEdit(DataGridViewDataErrorContexts.Commit);
                dgvSelect.RefreshEdit();
            }
        }

        private void BtnUnCheckAll_Click(object sender, EventArgs e)
        {
            // Clears every tick, using the same edit sequence as BtnCheckAll_Click.
            if (dgvSelect.RowCount > 0)
            {
                dgvSelect.BeginEdit(true);
                for (int i = 0; i < dgvSelect.RowCount; i++)
                {
                    dgvSelect[0, i].Value = false;
                }
                dgvSelect.CancelEdit();
                dgvSelect.EndEdit();
                dgvSelect.CommitEdit(DataGridViewDataErrorContexts.Commit);
                dgvSelect.RefreshEdit();
            }
        }

        private bool GetBool(object Value)
        {
            // Null or any other type gives false. A string is true only when it is "1", so "0"
            // gives false.
            bool result = false;
            if (Value is bool)
            {
                result = (bool)Value;
            }
            else if (Value is string)
            {
                result = ((string)Value == "1");
            }
            return result;
        }
        #endregion
    }
}
