/*
 * Exports record lists as landscape Word (.docx) tables built with the Open XML SDK. Each Word
 * overload shows a save dialog rooted at the project's Docs folder and deletes any file already at
 * the chosen path. Only when the list has items does it pass the list and path to the CreateTable
 * overload for that record type. Each CreateTable writes page setup and a bordered table with a
 * header row, a column-number row and one row per record, placing PNG images from the same Docs
 * folder into cells through AddImageToCell when a matching file exists. The ZKPS path also reads
 * the shared Globals.UgoList and filters it against a search result list to build each row's
 * equipment text.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace TelroVex
{
    internal partial class TableWord
    {

        /// <summary>
        /// Returns false only when the user cancels the dialog; every other outcome returns true.
        /// That includes an empty list, for which no document is written. The SpecificationLine
        /// list goes to the CreateTable overload taking that type.
        /// </summary>
        public static Boolean Word(List<SpecificationLine> EquipmentTopNodes, int table_type)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            //Filter
            saveFileDialog.Filter = "Word(*.docx)|*.docx|All files(*.*)|*.* ";
            // The starting folder is the project's Docs folder, the same folder the CreateTable
            // methods search for row images.
            saveFileDialog.InitialDirectory = Globals.project_path + "\\Docs";
            // ShowDialog blocks until the dialog closes, and any result other than Cancel is
            // treated as a chosen path.
            if (saveFileDialog.ShowDialog() == DialogResult.Cancel) return false;
            string FileName = saveFileDialog.FileName;
            // The old file is removed before the list is checked. Picking an existing file with an
            // empty list therefore deletes it and creates nothing in its place.
            if (System.IO.File.Exists(FileName)) { System.IO.File.Delete(FileName); }

            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName);
            }
            // True means a path was confirmed, not that a table was written.
            return true;

        }

        /// <summary>
        /// Same dialog, delete and empty-list rules as the overload above; only the list type
        /// handed to CreateTable differs.
        /// </summary>
        public static Boolean Word(List<CabelLine> EquipmentTopNodes, int table_type)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            //Filter
            saveFileDialog.Filter = "Word(*.docx)|*.docx|All files(*.*)|*.* ";
            saveFileDialog.InitialDirectory = Globals.project_path + "\\Docs";
            if (saveFileDialog.ShowDialog() == DialogResult.Cancel) return false;
            string FileName = saveFileDialog.FileName;
            if (System.IO.File.Exists(FileName)) { System.IO.File.Delete(FileName); }

            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName);
            }
            return true;

        }

        /// <summary>
        /// For UgoReport lists; the chosen path goes to the CreateTable overload below that writes
        /// a three-column table with an image in the first column.
        /// </summary>
        public static Boolean Word(List<UgoReport> EquipmentTopNodes, int table_type)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            //Filter
            saveFileDialog.Filter = "Word(*.docx)|*.docx|All files(*.*)|*.* ";
            saveFileDialog.InitialDirectory = Globals.project_path + "\\Docs";
            if (saveFileDialog.ShowDialog() == DialogResult.Cancel) return false;
            string FileName = saveFileDialog.FileName;
            if (System.IO.File.Exists(FileName)) { System.IO.File.Delete(FileName); }

            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName);
            }
            return true;

        }

        /// <summary>
        /// For CabelLineRecord lists, routed to the four-column CreateTable overload below.
        /// </summary>
        public static Boolean Word(List<CabelLineRecord> EquipmentTopNodes, int table_type)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            //Filter
            saveFileDialog.Filter = "Word(*.docx)|*.docx|All files(*.*)|*.* ";
            saveFileDialog.InitialDirectory = Globals.project_path + "\\Docs";
            if (saveFileDialog.ShowDialog() == DialogResult.Cancel) return false;
            string FileName = saveFileDialog.FileName;
            if (System.IO.File.Exists(FileName)) { System.IO.File.Delete(FileName); }

            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName);
            }
            return true;

        }

        /// <summary>
        /// Also takes SearchList, which limits which symbols are listed in each row, and IsFull,
        /// which selects the four-column or two-column layout in CreateTable.
        /// </summary>
        public static Boolean Word(List<ZKPSRecord> EquipmentTopNodes, int table_type, List<SearchResultRecord> SearchList, bool IsFull)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            //Filter
            saveFileDialog.Filter = "Word(*.docx)|*.docx|All files(*.*)|*.* ";
            saveFileDialog.InitialDirectory = Globals.project_path + "\\Docs";
            if (saveFileDialog.ShowDialog() == DialogResult.Cancel) return false;
            string FileName = saveFileDialog.FileName;
            if (System.IO.File.Exists(FileName)) { System.IO.File.Delete(FileName); }

            if (EquipmentTopNodes.Count > 0)
            {
                // Only this overload forwards the extra search list and layout flag.
                CreateTable(EquipmentTopNodes, table_type, FileName, SearchList, IsFull);
            }
            return true;

        }

        /// <summary>
        /// Builds a three-column table whose data rows hold an image, PositName and UGOName for
        /// each UgoReport, preceded by a header row and a row numbering the columns.
        /// </summary>
        public static void CreateTable(List<UgoReport> EquipmentTopNodes, int table_type, string filename)
        {
            // Disposing the package at the end of the using block closes the file on disk, so all
            // parts must be added inside this block.
            using (WordprocessingDocument myDoc = WordprocessingDocument.Create(filename, WordprocessingDocumentType.Document))
            {
                var mainPart = myDoc.AddMainDocumentPart();
                var rootElement = new Document();
                var body = new Body();
                
                // Page size and margins are in twentieths of a point. Width 23811 is greater than
                // height 16858, which agrees with the Landscape orientation flag.
                var p = new SectionProperties();
                PageSize pageSize = new PageSize();
                    pageSize.Width = 23811;
                    pageSize.Height = 16858;
                    pageSize.Orient = PageOrientationValues.Landscape;
                // With these margins the usable width is 23811 − 1130 − 282 = 22399, wider than
                // the three columns below (1695 + 2260 + 11300 = 15255).
                var pageMargin = new PageMargin { Top = 282, Bottom = 282, Left = (UInt32Value)1130U, Right = (UInt32Value)282U };
                p.Append(pageMargin);
                p.Append(pageSize);
                body.Append(p);
                var fontsize = new FontSize { Val = "12" };

                var tab = new W.Table();

                var tabProps = new W.TableProperties(
                new W.TableBorders(
                    new W.TopBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.BottomBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.LeftBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.RightBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.InsideHorizontalBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 2 },
                    new W.InsideVerticalBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 2 }
                ));
                tab.AppendChild(tabProps);
                
                var tr = new W.TableRow();
                // Header height 1808 is four times the 452 used for the numbering and data rows.
                tr.Append(new W.TableRowHeight() { Val=1808 });
                // A new TableCellProperties and TableCellWidth is made for every cell because an
                // Open XML element can have only one parent. Appending the same instance to a
                // second cell throws InvalidOperationException.
                var tabellCell = new W.TableCellProperties();
                // Dxa widths are twentieths of a point. Each column keeps the same width in the
                // header, numbering and data rows so the columns line up.
                TableCellWidth w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                // CreateCenteredCell builds the cell with its text, and the width properties are
                // appended to that cell afterwards.
                var tc = CreateCenteredCell("Поз");
                tc.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa,  Width = "2260" };
                tabellCell.Append(w1);
                var tc1 = CreateCenteredCell("Наименование и техническая характеристика");
                tc1.Append(tabellCell);
                tabellCell = new W.TableCellProperties();

                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa,  Width = "11300" };
                tabellCell.Append(w1);
                var tc2 = CreateCenteredCell("Тип, марка, обозначение документа, опросного листа");
                tc2.Append(tabellCell);

                // The order of arguments here fixes the left-to-right order of the columns.
                tr.Append(tc,tc1,tc2);
                tab.AppendChild(tr);

                // Строка 2
                var tr2 = new W.TableRow();
                // Second row numbers the columns 1 to 3 with the same widths as the header row.
                tr2.Append(new W.TableRowHeight() { Val = 452 });
                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                tc = CreateCenteredCell("1");
                tc.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "2260" };
                tabellCell.Append(w1);
                tc1 = CreateCenteredCell("2");
                tc1.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "11300" };
                tabellCell.Append(w1);
                tc2 = CreateCenteredCell("3");
                tc2.Append(tabellCell);
                tr2.Append(tc, tc1, tc2);
                tab.AppendChild(tr2);




                // One row per UgoReport in list order, with no filtering, so every item produces a
                // row.
                foreach (UgoReport doc_info in EquipmentTopNodes)
                {

                    var tr_ = new W.TableRow();
                    // Kept in a variable because the same height is passed to AddImageToCell for
                    // this row's picture.
                    uint heihgt_row = 452 ;
                    tr_.Append(new W.TableRowHeight() { Val = heihgt_row });
                    tabellCell = new W.TableCellProperties();
                    w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                    tabellCell.Append(w1);
                    tc = CreateCenteredCell("");
                    tc.Append(tabellCell);
                    // The path is Docs\ + BlockName + "-UGOList.png"; for a BlockName of "K1" that
                    // is project_path\Docs\K1-UGOList.png.
                    string file_png = Globals.project_path + "\\Docs\\" + doc_info.BlockName + "-UGOList.png";
                    // A missing PNG is not an error: the first cell stays empty and the row is
                    // still written.
                    if (File.Exists(file_png))
                    {
                        //set image at row in table
                        AddImageToCell(mainPart, tc, file_png, 190, 120, (Int32)heihgt_row);

                    }
                    tabellCell = new W.TableCellProperties();
                    TableCellWidth tableCell = new TableCellWidth();
                    tableCell.Type = TableWidthUnitValues.Dxa;
                    tableCell.Width = "2260";
                    tabellCell.Append(tableCell);
                    // Column 2 gets PositName and column 3 UGOName, both built with
                    // CreateCenteredCell_left rather than the header's CreateCenteredCell.
                    tc1 = CreateCenteredCell_left(doc_info.PositName);
                    tc1.Append(tabellCell);
                    tabellCell = new W.TableCellProperties();
                    TableCellWidth tableCell1 = new TableCellWidth();
                    tableCell1.Type = TableWidthUnitValues.Dxa;
                    tableCell1.Width = "11300";
                    tabellCell.Append(tableCell1);
                    tc2 = CreateCenteredCell_left(doc_info.UGOName);
                    tc2.Append(tabellCell);


                    // The image cell tc goes first, matching the header's first column.
                    tr_.Append(tc, tc1, tc2);
                    tab.AppendChild(tr_);
                }





                // The table goes into the body only after every row has been built.
                body.AppendChild(tab);
                rootElement.Append(body);
                // Assigning Document attaches the built element tree to the main part; Save then
                // writes it into the part.
                mainPart.Document = rootElement;

                mainPart.Document.Save();

            }

        }

        /// <summary>
        /// Four-column cable line table with widths 1695, 1695, 11300 and 1695 from left to right.
        /// The variables tc, tc2, tc1 and tc3 follow that order, not their numeric suffixes.
        /// </summary>
        public static void CreateTable(List<CabelLineRecord> EquipmentTopNodes, int table_type, string filename)
        {
            using (WordprocessingDocument myDoc = WordprocessingDocument.Create(filename, WordprocessingDocumentType.Document))
            {
                var mainPart = myDoc.AddMainDocumentPart();
                var rootElement = new Document();
                var body = new Body();
                
                var p = new SectionProperties();
                PageSize pageSize = new PageSize();
                    pageSize.Width = 23811;
                    pageSize.Height = 16858;
                    pageSize.Orient = PageOrientationValues.Landscape;
                var pageMargin = new PageMargin { Top = 282, Bottom = 282, Left = (UInt32Value)1130U, Right = (UInt32Value)282U };
                p.Append(pageMargin);
                p.Append(pageSize);
                body.Append(p);
                var fontsize = new FontSize { Val = "12" };

                var tab = new W.Table();

                var tabProps = new W.TableProperties(
                new W.TableBorders(
                    new W.TopBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.BottomBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.LeftBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.RightBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.InsideHorizontalBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 2 },
                    new W.InsideVerticalBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 2 }
                ));
                tab.AppendChild(tabProps);

                var tr = new W.TableRow();
                tr.Append(new W.TableRowHeight() { Val = 1808 });
                var tabellCell = new W.TableCellProperties();
                TableCellWidth w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                var tc = CreateCenteredCell("Обозначение");
                tc.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                // wpars_2 holds the second column's width; in data rows that column holds
                // LineType.
                TableCellWidth wpars_2 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(wpars_2);
                var tc2 = CreateCenteredCell("Марка кабеля");

                tc2.Append(tabellCell);

                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "11300" };
                tabellCell.Append(w1);
                var tc1 = CreateCenteredCell("Тип линии связи");
                tc1.Append(tabellCell);
                tabellCell = new W.TableCellProperties();

                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                var tc3 = CreateCenteredCell("Граф. обозначение");
                tc3.Append(tabellCell);

                // Append order tc, tc2, tc1, tc3 sets the column sequence, and the numbering and
                // data rows use the same order.
                tr.Append(tc, tc2, tc1, tc3);
                tab.AppendChild(tr);

                // Строка 2
                var tr2 = new W.TableRow();
                // Numbering row 1 to 4 with the header's widths so the columns align.
                tr2.Append(new W.TableRowHeight() { Val = 452 });
                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                tc = CreateCenteredCell("1");
                tc.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                wpars_2 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(wpars_2);
                tc2 = CreateCenteredCell("2");
                tc2.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "11300" };
                tabellCell.Append(w1);
                tc1 = CreateCenteredCell("3");
                tc1.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                wpars_2 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(wpars_2);
                tc3 = CreateCenteredCell("4");
                tc3.Append(tabellCell);
                tr2.Append(tc, tc2, tc1, tc3);
                tab.AppendChild(tr2);




                // Every CabelLineRecord gets a row: PositName, LineType and CabelName in the first
                // three columns and an image slot in the fourth.
                foreach (CabelLineRecord doc_info in EquipmentTopNodes)
                {

                    var tr_ = new W.TableRow();
                    uint height = 452;
                    tr_.Append(new W.TableRowHeight() { Val = height });
                    tabellCell = new W.TableCellProperties();
                    w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                    tabellCell.Append(w1);
                    tc = CreateCenteredCell_left(doc_info.PositName);
                    tc.Append(tabellCell);

                    TableCellWidth tableCell2 = new TableCellWidth();
                    tableCell2.Type = TableWidthUnitValues.Dxa;
                    tableCell2.Width = "1695";

                    tabellCell = new W.TableCellProperties();
                    tabellCell.Append(tableCell2);
                    tc2 = CreateCenteredCell_left(doc_info.LineType);
                    tc2.Append(tabellCell);

                    TableCellWidth tableCell1 = new TableCellWidth();
                    tableCell1.Type = TableWidthUnitValues.Dxa;
                    tableCell1.Width = "11300";

                    tabellCell = new W.TableCellProperties();
                    tabellCell.Append(tableCell1);
                    tc1 = CreateCenteredCell_left(doc_info.CabelName);
                    tc1.Append(tabellCell);

                    TableCellWidth tableCell3 = new TableCellWidth();
                    tableCell3.Type = TableWidthUnitValues.Dxa;
                    tableCell3.Width = "1695";
                    tabellCell = new W.TableCellProperties();
                    tabellCell.Append(tableCell3);
                    // The fourth cell is created with empty text so AddImageToCell can place the
                    // line picture into it.
                    tc3 = CreateCenteredCell("");
                    tc3.Append(tabellCell);

                    // The PNG name comes from the hash of Layer, not the layer text. A hash of
                    // -12345 becomes 12345, giving 12345-LineList.png, so hashes differing only in
                    // sign share a file. Math.Abs throws OverflowException for int.MinValue, and a
                    // null Layer throws NullReferenceException.
                    int hash = Math.Abs(doc_info.Layer.GetHashCode());
                    string BlockName = hash.ToString()+"-LineList";

                    string file_png = Globals.project_path + "\\Docs\\" + BlockName + ".png";
                    // Without a matching PNG the graphic cell stays blank and the row is kept.
                    if (File.Exists(file_png))
                    {
                        AddImageToCell(mainPart, tc3, file_png, 190, 120, (Int32)height);

                    }
                    
                    // Same column order as the header: tc, tc2, tc1, tc3.
                    tr_.Append(tc, tc2, tc1, tc3);
                    tab.AppendChild(tr_);
                }




                // Same closing sequence as the UgoReport table: table into body, body into
                // document, then save.
                body.AppendChild(tab);
                rootElement.Append(body);
                mainPart.Document = rootElement;

                mainPart.Document.Save();


            }

        }

        /// <summary>
        /// Builds the ZKPS table in one of two layouts chosen by IsFull. In both, a record yields a
        /// row only if at least one of its semicolon-separated symbol handles resolves to a
        /// UgoRecord in Globals.UgoList whose DwgID appears in SearchList. The row lists the
        /// matching PositName values, sorted and joined with ", ".
        /// </summary>
        public static void CreateTable(List<ZKPSRecord> EquipmentTopNodes, int table_type, string filename, List<SearchResultRecord> SearchList, bool IsFull)
        {
            using (WordprocessingDocument myDoc = WordprocessingDocument.Create(filename, WordprocessingDocumentType.Document))
            {
                var mainPart = myDoc.AddMainDocumentPart();
                var rootElement = new Document();
                var body = new Body();
                
                var p = new SectionProperties();
                PageSize pageSize = new PageSize();
                    pageSize.Width = 23811;
                    pageSize.Height = 16858;
                    pageSize.Orient = PageOrientationValues.Landscape;
                var pageMargin = new PageMargin { Top = 282, Bottom = 282, Left = (UInt32Value)1130U, Right = (UInt32Value)282U };
                p.Append(pageMargin);
                p.Append(pageSize);
                body.Append(p);
                var fontsize = new FontSize { Val = "12" };

                var tab = new W.Table();

                var tabProps = new W.TableProperties(
                new W.TableBorders(
                    new W.TopBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.BottomBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.LeftBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.RightBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.InsideHorizontalBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 2 },
                    new W.InsideVerticalBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 2 }
                ));
                tab.AppendChild(tabProps);

                // The header row is created here and filled by whichever branch runs.
                var tr = new W.TableRow();


                // Declared before the branch so both layouts can reassign them. Every cell that is
                // later appended has been reassigned first.
                var tc = new W.TableCell();
                var tc1 = new W.TableCell();
                var tc2 = new W.TableCell();
                var tc3 = new W.TableCell();
                // Если полное ЗКСПС - 4 столбца
                if (IsFull == true)
                {
                // Full layout: number, algorithm, graphic and equipment columns, 1695 + 1695 +
                // 1695 + 11300 = 16385 wide.
                tr.Append(new W.TableRowHeight() { Val = 1808 });
                var tabellCell = new W.TableCellProperties();
                    TableCellWidth w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                    tabellCell.Append(w1);
                    tc = CreateCenteredCell("Номер ЗКСПС");
                tc.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                    TableCellWidth wpars_2 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                    tabellCell.Append(wpars_2);
                    tc2 = CreateCenteredCell("Алгоритм");

                tc2.Append(tabellCell);

                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                    tc1 = CreateCenteredCell("Обозначение");
                tc1.Append(tabellCell);
                tabellCell = new W.TableCellProperties();

                    // wsize is the wide equipment column; the two-column layout widens it to
                    // 16950.
                    TableCellWidth wsize = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "11300" };
                    tabellCell.Append(wsize);
                    tc3 = CreateCenteredCell("Наименование оборудования");
                tc3.Append(tabellCell);

                // Append order tc, tc2, tc1, tc3 gives number, algorithm, graphic, equipment.
                tr.Append(tc, tc2, tc1, tc3);
                tab.AppendChild(tr);

                // Строка 2
                var tr2 = new W.TableRow();
                tr2.Append(new W.TableRowHeight() { Val = 452 });
                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                tc = CreateCenteredCell("1");
                tc.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                wpars_2 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(wpars_2);
                tc2 = CreateCenteredCell("2");
                tc2.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                tc1 = CreateCenteredCell("3");
                tc1.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                wsize = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "11300" };
                tabellCell.Append(wsize);
                tc3 = CreateCenteredCell("4");
                tc3.Append(tabellCell);
                tr2.Append(tc, tc2, tc1, tc3);
                tab.AppendChild(tr2);




                    // A row is built only when a record's filtered equipment list is non-empty.
                    // The table can therefore have fewer rows than EquipmentTopNodes, or only the
                    // two header rows if nothing matches.
                    foreach (ZKPSRecord doc_info in EquipmentTopNodes)
                    {

                        string EquipmentList = "";
                        List<string> ElemList = new List<string>();
                        // Split keeps empty pieces, so "A;B;" gives "A", "B" and "", and the empty
                        // handle is skipped below. A null UgoHandle throws NullReferenceException.
                        string[] UGO_handles = doc_info.UgoHandle.Split(';');
                        foreach (string handle in UGO_handles)
                        {
                            if (handle != "")
                            {
                                // Find returns the first UgoRecord with this handle, or null when
                                // none matches, and then the handle is ignored.
                                UgoRecord Ugo = Globals.UgoList.Find(item => item.Handle == handle);
                                if (Ugo != null)
                                {
                                    // The returned record is only a presence check: a symbol
                                    // counts if its DwgID occurs anywhere in SearchList.
                                    SearchResultRecord SearchData = SearchList.Find(item => item.DwgID == Ugo.DwgID);
                                    if (SearchData != null)
                                    {
                                        // Duplicates are not removed. A handle listed twice, or
                                        // two symbols with the same PositName, adds the name
                                        // twice.
                                        ElemList.Add(Ugo.PositName);
                                    }
                                }
                            }
                        }

                        // Sorting uses the default culture-aware string comparer, so "K10" comes
                        // before "K2".
                        ElemList.Sort();
                        foreach (string EquipName in ElemList)
                        {
                            // Produces "A, B, " with a trailing separator that is removed below.
                            EquipmentList += EquipName + ", ";
                        }
                        // Length above 2 means more than a bare separator. A single match with an
                        // empty PositName gives ", " (length 2), and that record is skipped.
                        if (EquipmentList.Length > 2)
                        {
                            // Trims the final ", ": for names K1 and K2, "K1, K2, " becomes "K1,
                            // K2".
                            EquipmentList = EquipmentList.Substring(0, EquipmentList.Length - 2);
                            var tr_ = new W.TableRow();
                            uint heihgt_row = 452;
                            tr_.Append(new W.TableRowHeight() { Val = heihgt_row });
                            tabellCell = new W.TableCellProperties();
                            w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                            tabellCell.Append(w1);
                            // Column 1 holds the record Name and column 2 its Algorithm.
                            tc = CreateCenteredCell_left(doc_info.Name);
                            tc.Append(tabellCell);
                            tabellCell = new W.TableCellProperties();

                            wpars_2 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                            tabellCell.Append(wpars_2);
                            tc2 = CreateCenteredCell_left(doc_info.Algorithm);
                            tc2.Append(tabellCell);

                            tabellCell = new W.TableCellProperties();
                            TableCellWidth tableCell1 = new TableCellWidth();
                            tableCell1.Type = TableWidthUnitValues.Dxa;
                            tableCell1.Width = "1695";
                            tabellCell.Append(tableCell1);
                            tc1 = CreateCenteredCell_left("");
                            tc1.Append(tabellCell);

                            // The picture for column 3 is found by record Name, so Name "5" looks
                            // for Docs\5-ZKPSList.png. If that file is absent, the cell stays
                            // empty.
                            string BlockName = doc_info.Name;
                            string file_png = Globals.project_path + "\\Docs\\" + BlockName + "-ZKPSList.png";
                            if (File.Exists(file_png))
                            {
                                // The row height is passed along with the picture so the image is
                                // placed for a 452-high row.
                                AddImageToCell(mainPart, tc1, file_png, 190, 120, (Int32)heihgt_row);

                            }

                            tabellCell = new W.TableCellProperties();
                            TableCellWidth tableCell2 = new TableCellWidth();
                            tableCell2.Type = TableWidthUnitValues.Dxa;
                            tableCell2.Width = "11300";
                            tabellCell.Append(tableCell2);
                            // The full layout builds the equipment text with CreateCenteredCell;
                            // the two-column layout uses CreateCenteredCell_left.
                            tc3 = CreateCenteredCell(EquipmentList);
                            tc3.Append(tabellCell);

                            tr_.Append(tc, tc2, tc1, tc3);
                            tab.AppendChild(tr_);
                        }
                    }
                }
            // ЗКСПС табличная часть - 2 столбца
                else
                {
                // Short layout: only number and equipment columns, 1695 + 16950 = 18645 wide, with
                // no algorithm and no picture.
                tr.Append(new W.TableRowHeight() { Val = 1808 });
                var tabellCell = new W.TableCellProperties();
                TableCellWidth w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                tc = CreateCenteredCell("Номер ЗКСПС");
                    tc.Append(tabellCell);
               
                tabellCell = new W.TableCellProperties();

                TableCellWidth wsize = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "16950" };
                tabellCell.Append(wsize);
                tc3 = CreateCenteredCell("Наименование оборудования");
                tc3.Append(tabellCell);

                    // tc1 and tc2 are not used in this layout, so each row has two cells, and the
                    // numbering row below has "1" and "2".
                    tr.Append(tc, tc3);
                tab.AppendChild(tr);

                // Строка 2
                var tr2 = new W.TableRow();
                tr2.Append(new W.TableRowHeight() { Val = 452 });
                tabellCell = new W.TableCellProperties();
                w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                tabellCell.Append(w1);
                tc = CreateCenteredCell("1");
                tc.Append(tabellCell);
                tabellCell = new W.TableCellProperties();
                wsize = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "16950" };
                tabellCell.Append(wsize);
                tc3 = CreateCenteredCell("2");
                tc3.Append(tabellCell);
                    tr2.Append(tc, tc3);
                tab.AppendChild(tr2);




                    // Same filtering, sorting and joining as the full layout; only the row shape
                    // differs.
                    foreach (ZKPSRecord doc_info in EquipmentTopNodes)
                    {

                        string EquipmentList = "";
                        List<string> ElemList = new List<string>();
                        // As above, empty pieces from a trailing ';' are skipped and a null
                        // UgoHandle throws.
                        string[] UGO_handles = doc_info.UgoHandle.Split(';');
                        foreach (string handle in UGO_handles)
                        {
                            if (handle != "")
                            {
                                UgoRecord Ugo = Globals.UgoList.Find(item => item.Handle == handle);
                                if (Ugo != null)
                                {
                                    SearchResultRecord SearchData = SearchList.Find(item => item.DwgID == Ugo.DwgID);
                                    if (SearchData != null)
                                    {
                                        ElemList.Add(Ugo.PositName);
                                    }
                                }
                            }
                        }

                        // Culture-aware ordering, as in the full layout.
                        ElemList.Sort();
                        foreach (string EquipName in ElemList)
                        {
                            EquipmentList += EquipName + ", ";
                        }
                        // Records with no matching symbols produce no row here either.
                        if (EquipmentList.Length > 2)
                        {
                            EquipmentList = EquipmentList.Substring(0, EquipmentList.Length - 2);
                            var tr_ = new W.TableRow();
                            uint heihgt_row = 452;
                            tr_.Append(new W.TableRowHeight() { Val = heihgt_row });
                            tabellCell = new W.TableCellProperties();
                            w1 = new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = "1695" };
                            tabellCell.Append(w1);
                            tc = CreateCenteredCell_left(doc_info.Name);
                        tc.Append(tabellCell);

                            tabellCell = new W.TableCellProperties();
                            TableCellWidth tableCell2 = new TableCellWidth();
                            tableCell2.Type = TableWidthUnitValues.Dxa;
                            tableCell2.Width = "16950";
                            tabellCell.Append(tableCell2);
                            // The equipment list fills the single wide second column.
                            tc3 = CreateCenteredCell_left(EquipmentList);
                            tc3.Append(tabellCell);

                            tr_.Append(tc, tc3);
                            tab.AppendChild(tr_);
                        }
                    }
                }


                // Closes the document the same way as the other overloads, for either layout.
                body.AppendChild(tab);
                rootElement.Append(body);
                mainPart.Document = rootElement;

                // Save writes the document part; the package is closed when the using block exits.
                mainPart.Document.Save();

            }

        }
    }
}
