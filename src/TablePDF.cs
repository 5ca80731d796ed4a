/*
 * Builds A3 landscape PDF tables with MigraDocCore from five kinds of project records and writes
 * each one to a file the user picks. Each public PDF overload shows a save dialog that opens in
 * the project's Docs folder and deletes any file already at the chosen path. Only when the list is
 * non-empty does it call the matching CreateTable overload. That overload lays out bold header
 * rows and a row of column numbers, adds one or more rows per record, renders with Unicode text
 * and saves. Three overloads look for PNG files in the same Docs folder and place them into cells
 * through AddImageToCell. The ZKPSRecord overload also reads the shared Globals.UgoList to resolve
 * handles and keeps only those whose DwgID appears in the caller's search list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MigraDocCore.DocumentObjectModel.Shapes;
using System.Drawing;
using MigraDocCore.DocumentObjectModel.Tables;
using System.Windows.Forms;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;
using System.IO;
using Cell = MigraDocCore.DocumentObjectModel.Tables.Cell;
using Orientation = MigraDocCore.DocumentObjectModel.Orientation;

namespace TelroVex
{
    /// <summary>
    /// Holds only static methods and no fields, so the only state the calls share is Globals and
    /// the static image source that AddImageToCell sets once.
    /// </summary>
    class TablePDF
    {
        /// <summary>
        /// Returns false only when the user cancels the dialog. It returns true in every other
        /// case, including an empty list, where the chosen file has already been deleted and no new
        /// PDF is written.
        /// </summary>
        public static bool PDF(List<SpecificationLine> EquipmentTopNodes, int table_type) 
        {

            // The dialog is shown modally, so this must run on a WinForms STA thread such as the
            // UI thread.
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "PDF(*.pdf)|*.pdf|All files(*.*)|*.* ";
            // Globals.project_path is joined to the Docs subfolder with a backslash. The
            // CreateTable overloads look in this same folder for their images.
            saveFile.InitialDirectory = Globals.project_path + @"\Docs";
            

            // Only Cancel stops the export; any other dialog result goes on with the chosen
            // FileName.
            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            string filename  = saveFile.FileName; 

            // The old file is removed before the list is checked. If another program holds it
            // open, File.Delete throws an IOException to the caller before any table is built.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }


            // An empty list skips CreateTable, so no PDF is produced even though the method still
            // reports success below.
            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, filename);
            }

            return true;
        }

        /// <summary>
        /// Same dialog, delete and empty-list flow as the specification overload, but for cable
        /// lines; the renderer overwrites nothing because the file was already deleted.
        /// </summary>
        public static bool PDF(List<CabelLine> EquipmentTopNodes, int table_type)
        {
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "PDF(*.pdf)|*.pdf|All files(*.*)|*.* ";
            saveFile.InitialDirectory = Globals.project_path + @"\Docs";

            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            string filename = saveFile.FileName;

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, filename);
            }

            return true;
        }

        /// <summary>
        /// Same flow, dispatching to the three-column table that can show a picture per record.
        /// </summary>
        public static bool PDF(List<UgoReport> EquipmentTopNodes, int table_type)
        {
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "PDF(*.pdf)|*.pdf|All files(*.*)|*.* ";
            saveFile.InitialDirectory = Globals.project_path + @"\Docs";

            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            string filename = saveFile.FileName;

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, filename);
            }

            return true;
        }

        /// <summary>
        /// Same flow, dispatching to the four-column table whose last cell can hold a picture per
        /// record.
        /// </summary>
        public static bool PDF(List<CabelLineRecord> EquipmentTopNodes, int table_type)
        {
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "PDF(*.pdf)|*.pdf|All files(*.*)|*.* ";
            saveFile.InitialDirectory = Globals.project_path + @"\Docs";

            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            string filename = saveFile.FileName;

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, filename);
            }

            return true;
        }

        /// <summary>
        /// Same flow, but SearchList and IsFull are passed through: SearchList filters which
        /// positions are listed, and IsFull picks the four-column or the two-column layout.
        /// </summary>
        public static bool PDF(List<ZKPSRecord> EquipmentTopNodes, int table_type, List<SearchResultRecord> SearchList, bool IsFull)
        {
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "PDF(*.pdf)|*.pdf|All files(*.*)|*.* ";
            saveFile.InitialDirectory = Globals.project_path + @"\Docs";

            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            string filename = saveFile.FileName;

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, filename, SearchList, IsFull);
            }

            return true;
        }

        /// <summary>
        /// Lays out nine columns, then a bold header row and a row numbering the columns 1 to 9.
        /// For each top node it adds a heading row that spans the whole width, followed by one row
        /// per child carrying a running position number. Mass and note cells are left empty. The
        /// document is built fully in memory and written only at the end.
        /// </summary>
        public static void CreateTable(List<SpecificationLine> EquipmentTopNodes, int table_type ,string filename)
        {
            Document document = new Document();
            document.Info.Subject = "Создание спецификации оборудования";
            document.Info.Author = "Tordezo";


            Section section = document.AddSection();
            // Every overload uses A3 landscape with a 5 mm top and 20 mm left margin; the other
            // margins keep MigraDoc's defaults.
            section.PageSetup.PageFormat = PageFormat.A3;
            section.PageSetup.Orientation = Orientation.Landscape;
            // Задаем размер полей страницы
            section.PageSetup.TopMargin = Unit.FromMillimeter(5);
            section.PageSetup.LeftMargin = Unit.FromMillimeter(20);

            // Create a new table
            Table table = section.AddTable();

            // A plain double converts to a MigraDoc Unit in points, so borders are 0.75 pt on
            // every cell.
            table.Borders.Width = .75;

            // Column widths add up to 39.5 cm; widening one column shifts the others to the right
            // on the fixed A3 page.
            Column col0 = table.AddColumn(Unit.FromCentimeter(2.0));
            Column col1 = table.AddColumn(Unit.FromCentimeter(13.0));
            Column col2 = table.AddColumn(Unit.FromCentimeter(6.0));
            Column col3 = table.AddColumn(Unit.FromCentimeter(3.5));
            Column col4 = table.AddColumn(Unit.FromCentimeter(4.5));
            Column col5 = table.AddColumn(Unit.FromCentimeter(2));
            Column col6 = table.AddColumn(Unit.FromCentimeter(2));
            Column col7 = table.AddColumn(Unit.FromCentimeter(2.5));
            Column col8 = table.AddColumn(Unit.FromCentimeter(4));
            // Column-level alignment is the default for the data rows; the header rows below
            // override it per cell.
            col0.Format.Alignment = ParagraphAlignment.Center;
            col4.Format.Alignment = ParagraphAlignment.Center;
            col5.Format.Alignment = ParagraphAlignment.Center;
            col6.Format.Alignment = ParagraphAlignment.Center;


            // Create the header of the table
            Row row = table.AddRow();
            row.Height = Unit.FromCentimeter(3.2);
            row.Cells[0].AddParagraph("Поз");
            row.Cells[1].AddParagraph("Наименование и техническая характеристик"); 
            row.Cells[2].AddParagraph("Тип, марка, обозначение документа, опросного листа");
            row.Cells[3].AddParagraph("Код продукции");
            row.Cells[4].AddParagraph("Поставщик");
            row.Cells[5].AddParagraph("Ед.изме-рения");
            row.Cells[6].AddParagraph("Кол.");
            row.Cells[7].AddParagraph("Масса, 1 ед., кг.");
            row.Cells[8].AddParagraph("Примечание");


            // Row.Cells enumerates as DocumentObject, so each element is cast to Cell to set both
            // vertical and horizontal centring.
            foreach (DocumentObject element in row.Cells )
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row.Height = Unit.FromCentimeter(3.2);
            row.Format.Font.Bold = true;
            row.Format.Alignment = ParagraphAlignment.Center;


            // The second row only numbers the columns 1 to 9, the usual way such tables mark
            // columns for reference.
            Row row2 = table.AddRow();
            row2.Height = Unit.FromCentimeter(3.2);
            row2.Cells[0].AddParagraph("1");
            row2.Cells[1].AddParagraph("2");
            row2.Cells[2].AddParagraph("3");
            row2.Cells[3].AddParagraph("4");
            row2.Cells[4].AddParagraph("5");
            row2.Cells[5].AddParagraph("6");
            row2.Cells[6].AddParagraph("7");
            row2.Cells[7].AddParagraph("8");
            row2.Cells[8].AddParagraph("9");


            foreach (DocumentObject element in row2.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            // This later assignment replaces the 3.2 cm given when the row was created, so the
            // numbering row ends up 0.8 cm tall.
            row2.Height = Unit.FromCentimeter(0.8);
            row2.Format.Font.Bold = true;
            row2.Format.Alignment = ParagraphAlignment.Center;

            // n is not reset per group. A first group with two children numbers them 1 and 2, and
            // the next group's first child gets 3.
            int n = 1;
            foreach (SpecificationLine rec in EquipmentTopNodes)
            {
                Row row3 = table.AddRow();
                row3.Height = Unit.FromCentimeter(0.8);
                row3.Cells[0].AddParagraph(rec.EquipmentName);
                row3.Cells[1].AddParagraph("");
                row3.Cells[2].AddParagraph("");
                row3.Cells[3].AddParagraph("");
                row3.Cells[4].AddParagraph("");
                row3.Cells[5].AddParagraph("");
                row3.Cells[6].AddParagraph("");
                row3.Cells[7].AddParagraph("");
                row3.Cells[8].AddParagraph("");
                // MergeRight = 8 joins cell 0 with the eight cells to its right, so the node name
                // spans all nine columns; the empty paragraphs in those cells are covered by the
                // merge.
                row3.Cells[0].MergeRight = 8;

                // A top node with no children still gets its heading row, just with no item rows
                // under it.
                if (rec.Children.Count() > 0)
                {
                    foreach (SpecificationLine children in rec.Children)
                    {
                        string text = children.EquipmentName;
                        string[] splitText = SplitText(text, 60);



                        Row row4 = table.AddRow();
                        row4.Height = Unit.FromCentimeter(0.8);
                        // Cell 0 holds the running number, not the child's own name, which goes
                        // into the wide cell 1.
                        row4.Cells[0].AddParagraph(n.ToString());
                        row4.Cells[1].AddParagraph(children.EquipmentName);
                        row4.Cells[2].AddParagraph(children.Tag);
                        row4.Cells[3].AddParagraph(children.doc_code);
                        row4.Cells[4].AddParagraph(children.Brand);
                        row4.Cells[5].AddParagraph(children.Units);
                        // Count is passed to AddParagraph as text, so it is a child property
                        // holding the quantity rather than a collection size.
                        row4.Cells[6].AddParagraph(children.Count);
                        row4.Cells[7].AddParagraph("");
                        row4.Cells[8].AddParagraph("");

                        n++;
                    }
                }
            }



            // RenderDocument lays out the whole document into renderer.PdfDocument, which must
            // happen before Save writes it to the chosen path.
            PdfDocumentRenderer renderer = new MigraDocCore.Rendering.PdfDocumentRenderer(true);
            renderer.Document = document;
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);


        }

        /// <summary>
        /// Builds an eight-column table with a three-row merged header, a numbering row and one row
        /// per cable line. Route start and end come from the two linked UGO records, and the
        /// designed cable grade and length come from the record. The laying method and the
        /// installed-cable columns are left empty.
        /// </summary>
        public static void CreateTable(List<CabelLine> EquipmentTopNodes, int table_type, string filename)
        {
            Document document = new Document();
            document.Info.Subject = "Создание кабельного журнала";
            document.Info.Author = "Tordezo";


            Section section = document.AddSection();
            section.PageSetup.PageFormat = PageFormat.A3;
            section.PageSetup.Orientation = Orientation.Landscape;
            // Задаем размер полей страницы
            section.PageSetup.TopMargin = Unit.FromMillimeter(5);
            section.PageSetup.LeftMargin = Unit.FromMillimeter(20);

            // Create a new table
            Table table = section.AddTable();
            table.Borders.Width = .75;

            // Widths add up to 39.3 cm; columns 4 to 7 are the grade and length pairs for the
            // designed and the installed cable.
            Column col0 = table.AddColumn(Unit.FromCentimeter(2.5));
            Column col1 = table.AddColumn(Unit.FromCentimeter(2.5));
            Column col2 = table.AddColumn(Unit.FromCentimeter(2.5));
            Column col3 = table.AddColumn(Unit.FromCentimeter(4.8));
            Column col4 = table.AddColumn(Unit.FromCentimeter(12.0));
            Column col5 = table.AddColumn(Unit.FromCentimeter(1.5));
            Column col6 = table.AddColumn(Unit.FromCentimeter(12.0));
            Column col7 = table.AddColumn(Unit.FromCentimeter(1.5));
            col0.Format.Alignment = ParagraphAlignment.Center;
            col4.Format.Alignment = ParagraphAlignment.Center;
            col5.Format.Alignment = ParagraphAlignment.Center;
            col6.Format.Alignment = ParagraphAlignment.Center;


            // Create the header of the table
            Row row = table.AddRow();
            // The three header rows are each 1 cm high, so merged-down cells span 3 cm.
            row.Height = Unit.FromCentimeter(1); 
            row.Cells[0].AddParagraph("Обозначение кабеля, провода");
            row.Cells[1].AddParagraph("Трасса");
            row.Cells[2].AddParagraph("");
            row.Cells[3].AddParagraph("Способ прокладки");
            row.Cells[4].AddParagraph("Кабель");
            row.Cells[5].AddParagraph("");
            row.Cells[6].AddParagraph("");
            row.Cells[7].AddParagraph("");
            // Cell 1 merges over cell 2 to head the start and end pair, and cell 4 merges over
            // cells 5 to 7 to head both grade and length pairs.
            row.Cells[1].MergeRight = 1;
            row.Cells[4].MergeRight = 3;
            // MergeDown = 2 stretches cells 0 and 3 over all three header rows, so the text
            // written into those positions in the next two rows is hidden under the merge.
            row.Cells[0].MergeDown = 2;
            row.Cells[3].MergeDown = 2;


            foreach (DocumentObject element in row.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row.Height = Unit.FromCentimeter(1);
            row.Format.Font.Bold = true;
            row.Format.Alignment = ParagraphAlignment.Center;


            // The second header row splits the upper headings: start and end under the route, and
            // the designed and installed groups under the cable heading.
            Row row2 = table.AddRow();
            row2.Height = Unit.FromCentimeter(1);
            row2.Cells[0].AddParagraph("");
            row2.Cells[1].AddParagraph("Начало");
            row2.Cells[2].AddParagraph("Конец");
            row2.Cells[3].AddParagraph("Способ прокаладки");
            row2.Cells[4].AddParagraph("По проекту");
            row2.Cells[5].AddParagraph("");
            row2.Cells[6].AddParagraph("Проложен");
            row2.Cells[7].AddParagraph("");
            // Each group heading covers one grade column and one length column of the third row.
            row2.Cells[4].MergeRight = 1;
            row2.Cells[6].MergeRight = 1;
            // Start and end cells merge down one row, because the third row only subdivides the
            // cable columns.
            row2.Cells[1].MergeDown = 1;
            row2.Cells[2].MergeDown = 1;


            foreach (DocumentObject element in row2.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row2.Height = Unit.FromCentimeter(1);
            row2.Format.Font.Bold = true;
            row2.Format.Alignment = ParagraphAlignment.Center;


            // The third header row carries grade and length headings for columns 4 to 7; its first
            // four cells sit under merges from above.
            Row row3 = table.AddRow();
            row3.Height = Unit.FromCentimeter(1);
            row3.Cells[0].AddParagraph("");
            row3.Cells[1].AddParagraph("");
            row3.Cells[2].AddParagraph("");
            row3.Cells[3].AddParagraph("");
            row3.Cells[4].AddParagraph("Марка");
            row3.Cells[5].AddParagraph("Длина,м");
            row3.Cells[6].AddParagraph("Марка");
            row3.Cells[7].AddParagraph("Длина,м");


            foreach (DocumentObject element in row3.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row3.Height = Unit.FromCentimeter(1);
            row3.Format.Font.Bold = true;
            row3.Format.Alignment = ParagraphAlignment.Center;


            // Numbering row 1 to 8, sitting below the three merged header rows.
            Row row4 = table.AddRow();
            row4.Height = Unit.FromCentimeter(1);
            row4.Cells[0].AddParagraph("1");
            row4.Cells[1].AddParagraph("2");
            row4.Cells[2].AddParagraph("3");
            row4.Cells[3].AddParagraph("4");
            row4.Cells[4].AddParagraph("5");
            row4.Cells[5].AddParagraph("6");
            row4.Cells[6].AddParagraph("7");
            row4.Cells[7].AddParagraph("8");


            foreach (DocumentObject element in row4.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row4.Height = Unit.FromCentimeter(1);
            row4.Format.Font.Bold = true;
            row4.Format.Alignment = ParagraphAlignment.Center;

            int n = 1;
            foreach (CabelLine rec in EquipmentTopNodes)
            {
                string text = rec.CabelFullName;
                string[] splitText = SplitText(text, 60);

                Row row5 = table.AddRow();
                row5.Height = Unit.FromCentimeter(0.8);
                row5.Cells[0].AddParagraph(rec.LineName);

                // UGO_1 and UGO_2 are dereferenced directly, so a cable line missing either
                // endpoint throws a NullReferenceException and aborts the whole export.
                row5.Cells[1].AddParagraph(rec.UGO_1.Name);
                row5.Cells[2].AddParagraph(rec.UGO_2.Name);
                row5.Cells[3].AddParagraph("");
                row5.Cells[4].AddParagraph(rec.CabelFullName);
                // CabelLength goes in as text, exactly as stored on the record, with no unit
                // conversion or formatting.
                row5.Cells[5].AddParagraph(rec.CabelLength);
                row5.Cells[6].AddParagraph("");
                row5.Cells[7].AddParagraph("");

                n++;
            }



            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
            renderer.Document = document;
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);


        }

        /// <summary>
        /// Builds a three-column table: a picture cell, the position designation and the UGO name.
        /// Each record gets one row, and its picture is taken from
        /// Docs\&lt;BlockName&gt;-UGOList.png when that file exists. Records without a picture
        /// still get a row with an empty first cell.
        /// </summary>
        public static void CreateTable(List<UgoReport> EquipmentTopNodes, int table_type, string filename)
        {
            Document document = new Document();
            document.Info.Subject = "Создание таблицы УГО";
            document.Info.Author = "Tordezo";


            Section section = document.AddSection();
            section.PageSetup.PageFormat = PageFormat.A3;
            section.PageSetup.Orientation = Orientation.Landscape;
            // Задаем размер полей страницы
            section.PageSetup.TopMargin = Unit.FromMillimeter(5);
            section.PageSetup.LeftMargin = Unit.FromMillimeter(20);

            // Create a new table
            Table table = section.AddTable();
            table.Borders.Width = .75;

            // Widths add up to 37 cm, most of it for the left-aligned name column.
            Column col0 = table.AddColumn(Unit.FromCentimeter(3.0));
            Column col1 = table.AddColumn(Unit.FromCentimeter(4.0));
            Column col2 = table.AddColumn(Unit.FromCentimeter(30.0));
            col0.Format.Alignment = ParagraphAlignment.Center;

            Row row = table.AddRow();
            row.Height = Unit.FromCentimeter(1);
            row.Cells[0].AddParagraph("УГО");
            row.Cells[1].AddParagraph("Позиционное обозначение");
            row.Cells[2].AddParagraph("Наименование оборудования");


            foreach (DocumentObject element in row.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row.Height = Unit.FromCentimeter(1);
            row.Format.Font.Bold = true;
            row.Format.Alignment = ParagraphAlignment.Center;


            Row row2 = table.AddRow();
            row2.Height = Unit.FromCentimeter(1);
            row2.Cells[0].AddParagraph("1");
            row2.Cells[1].AddParagraph("2");
            row2.Cells[2].AddParagraph("3");


            foreach (DocumentObject element in row2.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row2.Height = Unit.FromCentimeter(1);
            row2.Format.Font.Bold = true;
            row2.Format.Alignment = ParagraphAlignment.Center;

            int n = 1;
            foreach (UgoReport rec in EquipmentTopNodes)
            {
                string text = rec.UGOName;
                string[] splitText = SplitText(text, 60);



                Row row3 = table.AddRow();
                // The 0.8 cm set here is replaced further down, so data rows end up 1 cm high; a
                // picture taller than that makes MigraDoc grow the row.
                double rowHeigh = 0.8;
                row3.Height = Unit.FromCentimeter(rowHeigh);
                row3.Cells[0].AddParagraph("");
                row3.Cells[1].AddParagraph(rec.PositName);
                row3.Cells[2].AddParagraph(rec.UGOName);


                foreach (DocumentObject element in row3.Cells)
                {
                    Cell cell = (Cell)element;
                    cell.VerticalAlignment = VerticalAlignment.Center;

                    // Cells are matched by reference, so only the name cell is left-aligned and
                    // the other two are centred.
                    if (row3.Cells[2] == cell)
                    {
                        cell.Format.Alignment = ParagraphAlignment.Left;
                    }
                    else
                    {
                        cell.Format.Alignment = ParagraphAlignment.Center;
                    }

                }

                // This is the height the row keeps. The bold font on the next line applies to the
                // whole data row, not just the headers.
                row3.Height = Unit.FromCentimeter(1);
                row3.Format.Font.Bold = true;
                row3.Format.Alignment = ParagraphAlignment.Center;

                string WidthString = "2cm";

                // With project_path "P" and BlockName "B", the file checked is
                // "P\Docs\B-UGOList.png"; the name must match exactly, or the cell stays empty.
                string imagePath = Globals.project_path + @"\Docs\" + rec.BlockName + "-UGOList.png";

                if (File.Exists(imagePath))
                {
                    // The picture goes into cell 0 after the empty paragraph added above, and is 2
                    // cm wide with its aspect ratio kept.
                    AddImageToCell(row3.Cells[0], imagePath, WidthString, true);
                }

                n++;
            }

            // MigraDocCore's renderer writes WinAnsi text (no Cyrillic) unless asked for Unicode,
            // which the MigraDoc this was written for always writes.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
            renderer.Document = document;
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);


        }

        /// <summary>
        /// Builds a four-column table: designation, two text columns and a picture column. Each
        /// record gets one row, and the picture is looked up under a name derived from the record's
        /// layer hash.
        /// </summary>
        public static void CreateTable(List<CabelLineRecord> EquipmentTopNodes, int table_type, string filename)
        {
            Document document = new Document();
            document.Info.Subject = "Создание таблицы линий связи";
            document.Info.Author = "Tordezo";


            Section section = document.AddSection();
            section.PageSetup.PageFormat = PageFormat.A3;
            section.PageSetup.Orientation = Orientation.Landscape;
            // Задаем размер полей страницы
            section.PageSetup.TopMargin = Unit.FromMillimeter(5);
            section.PageSetup.LeftMargin = Unit.FromMillimeter(20);

            // Create a new table
            Table table = section.AddTable();
            table.Borders.Width = .75;

            // Widths add up to 37 cm. Data cells are written in the order PositName, LineType,
            // CabelName, so a change to the header texts must keep this order.
            Column col0 = table.AddColumn(Unit.FromCentimeter(4.0));
            Column col1 = table.AddColumn(Unit.FromCentimeter(15.0));
            Column col2 = table.AddColumn(Unit.FromCentimeter(15.0));
            Column col3 = table.AddColumn(Unit.FromCentimeter(3.0));
            col0.Format.Alignment = ParagraphAlignment.Center;

            Row row = table.AddRow();
            row.Height = Unit.FromCentimeter(1);
            row.Cells[0].AddParagraph("Обозначение");
            row.Cells[1].AddParagraph("Марка кабеля");
            row.Cells[2].AddParagraph("Тип линии связи");
            row.Cells[3].AddParagraph("Граф. обозначение"); 


            foreach (DocumentObject element in row.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row.Height = Unit.FromCentimeter(1);
            row.Format.Font.Bold = true;
            row.Format.Alignment = ParagraphAlignment.Center;


            Row row2 = table.AddRow();
            row2.Height = Unit.FromCentimeter(1);
            row2.Cells[0].AddParagraph("1");
            row2.Cells[1].AddParagraph("2");
            row2.Cells[2].AddParagraph("3");
            row2.Cells[3].AddParagraph("4");


            foreach (DocumentObject element in row2.Cells)
            {
                Cell cell = (Cell)element;
                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Format.Alignment = ParagraphAlignment.Center;
            }

            row2.Height = Unit.FromCentimeter(1);
            row2.Format.Font.Bold = true;
            row2.Format.Alignment = ParagraphAlignment.Center;

            int n = 1;
            foreach (CabelLineRecord rec in EquipmentTopNodes)
            {
                string text = rec.CabelName;
                string[] splitText = SplitText(text, 60);



                Row row3 = table.AddRow();
                double rowHeigh = 0.8;
                row3.Height = Unit.FromCentimeter(rowHeigh);
                // Unlike the UGO table, all four data cells are centred; none is switched to left
                // alignment.
                row3.Cells[0].AddParagraph(rec.PositName);
                row3.Cells[1].AddParagraph(rec.LineType);
                row3.Cells[2].AddParagraph(rec.CabelName);
                row3.Cells[3].AddParagraph("");


                foreach (DocumentObject element in row3.Cells)
                {
                    Cell cell = (Cell)element;
                    cell.VerticalAlignment = VerticalAlignment.Center;

                    cell.Format.Alignment = ParagraphAlignment.Center;


                }

                row3.Height = Unit.FromCentimeter(1);
                row3.Format.Font.Bold = true;
                row3.Format.Alignment = ParagraphAlignment.Center;

                string WidthString = "2cm";

                // The file name is the absolute value of rec.Layer.GetHashCode(), so a picture is
                // found only if it was saved under that same hash value. Math.Abs throws an
                // OverflowException if the hash is int.MinValue, and a null Layer throws before
                // that.
                String mapimage = System.Math.Abs(rec.Layer.GetHashCode()).ToString();

                // With a hash of 12345 the file checked is
                // "<project_path>\Docs\12345-LineList.png".
                string imagePath = Globals.project_path + @"\Docs\" + mapimage + "-LineList.png";

                if (File.Exists(imagePath))
                {
                    // The picture is placed in the last column, 2 cm wide, and AddImageToCell
                    // re-centres that cell.
                    AddImageToCell(row3.Cells[3], imagePath, WidthString, true);
                }

                n++;
            }

            // MigraDocCore's renderer writes WinAnsi text (no Cyrillic) unless asked for Unicode,
            // which the MigraDoc this was written for always writes.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
            renderer.Document = document;
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);


        }

        /// <summary>
        /// IsFull picks between a four-column table with algorithm and picture cells and a
        /// two-column table. Both fill the name cell the same way: split the record's UgoHandle by
        /// ';', resolve each handle in Globals.UgoList, keep it only if SearchList has the same
        /// DwgID, then sort and join the kept PositName values. Records that keep no names get no
        /// row at all.
        /// </summary>
        public static void CreateTable(List<ZKPSRecord> EquipmentTopNodes, int table_type, string filename, List<SearchResultRecord> SearchList, bool IsFull)
        {
            Document document = new Document();
            document.Info.Subject = "Создание таблицы ЗКСПС";
            document.Info.Author = "Tordezo";


            Section section = document.AddSection();
            section.PageSetup.PageFormat = PageFormat.A3;
            section.PageSetup.Orientation = Orientation.Landscape;
            // Задаем размер полей страницы
            section.PageSetup.TopMargin = Unit.FromMillimeter(5);
            section.PageSetup.LeftMargin = Unit.FromMillimeter(20);

            // Create a new table
            Table table = section.AddTable();
            table.Borders.Width = .75;

            // Both branches add their own columns and headers, so the column count is fixed by
            // IsFull before any row is added.
            if (IsFull)
            {
                Column col0 = table.AddColumn(Unit.FromCentimeter(3.0));
                Column col1 = table.AddColumn(Unit.FromCentimeter(3.0));
                Column col2 = table.AddColumn(Unit.FromCentimeter(4.0));
                Column col3 = table.AddColumn(Unit.FromCentimeter(28.0));
                col0.Format.Alignment = ParagraphAlignment.Center;

                Row row = table.AddRow();
                row.Height = Unit.FromCentimeter(1);
                row.Cells[0].AddParagraph("Номер ЗКСПС");
                row.Cells[1].AddParagraph("Алгоритм");
                row.Cells[2].AddParagraph("Обозначение");
                row.Cells[3].AddParagraph("Наименование оборудования");


                foreach (DocumentObject element in row.Cells)
                {
                    Cell cell = (Cell)element;
                    cell.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
                    cell.Format.Alignment = ParagraphAlignment.Center;
                }

                row.Height = Unit.FromCentimeter(1);
                row.Format.Font.Bold = true;
                row.Format.Alignment = ParagraphAlignment.Center;


                Row row2 = table.AddRow();
                row2.Height = Unit.FromCentimeter(1);
                row2.Cells[0].AddParagraph("1");
                row2.Cells[1].AddParagraph("2");
                row2.Cells[2].AddParagraph("3");
                row2.Cells[3].AddParagraph("4");


                foreach (DocumentObject element in row2.Cells)
                {
                    Cell cell = (Cell)element;
                    cell.VerticalAlignment = VerticalAlignment.Center;
                    cell.Format.Alignment = ParagraphAlignment.Center;
                }

                row2.Height = Unit.FromCentimeter(1);
                row2.Format.Font.Bold = true;
                row2.Format.Alignment = ParagraphAlignment.Center;

                // n is counted here but never printed; the row number is rec.Name.
                int n = 1;
                foreach (ZKPSRecord rec in EquipmentTopNodes)
                {
                    string ZKPSPositName = "";

                    List<string> list = new List<string>();

                    // "A1;B2;" splits into "A1", "B2" and "", and the empty piece is skipped
                    // below. A null UgoHandle throws a NullReferenceException.
                    string[] ugoArray = rec.UgoHandle.Split(';');

                    for (int i = 0; i < ugoArray.Length; i++)
                    {
                        string handle = ugoArray[i];

                        if (handle != "")
                        {

                            // List.Find returns the first UGO with that handle, or null when none
                            // matches, in which case the handle is dropped.
                            UgoRecord Ugo = Globals.UgoList.Find(Record => Record.Handle == handle);
                            if (Ugo != null)
                            {
                                // A UGO is listed only when some search result has the same DwgID,
                                // so an empty SearchList drops every record from the table.
                                SearchResultRecord searchRecordZKPS = SearchList.Find(RecordSearch => RecordSearch.DwgID == Ugo.DwgID);

                                if (searchRecordZKPS != null)
                                {
                                    list.Add(Ugo.PositName);
                                }
                            }
                        }
                    }

                    // The sort compares strings character by character rather than as numbers, so
                    // "K10" comes before "K2".
                    list.Sort();

                    foreach (string data in list)
                    {
                        // Each name is followed by ", ", so two names "A" and "B" build "A, B, ".
                        ZKPSPositName = ZKPSPositName + data + ", ";
                    }

                    // Anything longer than the trailing ", " means at least one non-empty name was
                    // kept; "A, B, " loses its last two characters and becomes "A, B". A single
                    // empty PositName gives just ", " and skips the record.
                    if (ZKPSPositName.Length > 2)
                    {
                        ZKPSPositName = ZKPSPositName.Substring(0, ZKPSPositName.Length - 2);

                        string text = ZKPSPositName;
                        string[] splitText = SplitText(text, 60);



                        Row row3 = table.AddRow();
                        double rowHeigh = 0.8;
                        row3.Height = Unit.FromCentimeter(rowHeigh);
                        row3.Cells[0].AddParagraph(rec.Name);
                        row3.Cells[1].AddParagraph(rec.Algorithm);
                        row3.Cells[2].AddParagraph("");
                        row3.Cells[3].AddParagraph(ZKPSPositName);


                        foreach (DocumentObject element in row3.Cells)
                        {
                            Cell cell = (Cell)element;
                            cell.VerticalAlignment = VerticalAlignment.Center;

                            // Only the long list of positions is left-aligned; the number,
                            // algorithm and picture cells are centred.
                            if (row3.Cells[3] == cell)
                            {
                                cell.Format.Alignment = ParagraphAlignment.Left;
                            }
                            else
                            {
                                cell.Format.Alignment = ParagraphAlignment.Center;
                            }
                        }

                        row3.Height = Unit.FromCentimeter(1);
                        row3.Format.Font.Bold = true;
                        row3.Format.Alignment = ParagraphAlignment.Center;

                        string WidthString = "3cm";

                        // The picture is looked up as Docs\<rec.Name>-ZKPSList.png and placed 3 cm
                        // wide in the designation cell.
                        string imagePath = Globals.project_path + @"\Docs\" + rec.Name + "-ZKPSList.png";

                        if (File.Exists(imagePath))
                        {
                            AddImageToCell(row3.Cells[2], imagePath, WidthString, true);
                        }

                        n++;
                    }
                    else
                    {
                        // A record with no matching positions adds no row and does not advance n.
                        continue;
                    }
                }
            }
            else
            {
                // The short layout has just the number and the joined positions, 3 cm and 35 cm
                // wide, and never looks for pictures.
                Column col0 = table.AddColumn(Unit.FromCentimeter(3.0));
                Column col1 = table.AddColumn(Unit.FromCentimeter(35.0));
                col0.Format.Alignment = ParagraphAlignment.Center;

                Row row = table.AddRow();
                row.Height = Unit.FromCentimeter(1);
                row.Cells[0].AddParagraph("Номер ЗКСПС");
                row.Cells[1].AddParagraph("Наименование оборудования");


                foreach (DocumentObject element in row.Cells)
                {
                    Cell cell = (Cell)element;
                    cell.VerticalAlignment = VerticalAlignment.Center;
                    cell.Format.Alignment = ParagraphAlignment.Center;
                }

                row.Height = Unit.FromCentimeter(1);
                row.Format.Font.Bold = true;
                row.Format.Alignment = ParagraphAlignment.Center;


                Row row2 = table.AddRow();
                row2.Height = Unit.FromCentimeter(1);
                row2.Cells[0].AddParagraph("1");
                row2.Cells[1].AddParagraph("2");


                foreach (DocumentObject element in row2.Cells)
                {
                    Cell cell = (Cell)element;
                    cell.VerticalAlignment = VerticalAlignment.Center;
                    cell.Format.Alignment = ParagraphAlignment.Center;
                }

                row2.Height = Unit.FromCentimeter(1);
                row2.Format.Font.Bold = true;
                row2.Format.Alignment = ParagraphAlignment.Center;

                int n = 1;
                foreach (ZKPSRecord rec in EquipmentTopNodes)
                {
                    string ZKPSPositName = "";

                    List<string> list = new List<string>();

                    string[] ugoArray = rec.UgoHandle.Split(';');

                    for (int i = 0; i < ugoArray.Length; i++)
                    {
                        string handle = ugoArray[i];

                        if (handle != "")
                        {

                            UgoRecord Ugo = Globals.UgoList.Find(Record => Record.Handle == handle);
                            if (Ugo != null)
                            {
                                SearchResultRecord searchRecordZKPS = SearchList.Find(RecordSearch => RecordSearch.DwgID == Ugo.DwgID);

                                if (searchRecordZKPS != null)
                                {
                                    list.Add(Ugo.PositName);
                                }
                            }
                        }
                    }

                    list.Sort();

                    foreach (string data in list)
                    {
                        ZKPSPositName = ZKPSPositName + data + ", ";
                    }

                    // Same trailing-separator check as the full layout, so both layouts list
                    // exactly the same records.
                    if (ZKPSPositName.Length > 2)
                    {
                        ZKPSPositName = ZKPSPositName.Substring(0, ZKPSPositName.Length - 2);

                        string text = ZKPSPositName;
                        string[] splitText = SplitText(text, 60);



                        Row row3 = table.AddRow();
                        double rowHeigh = 0.8;
                        row3.Height = Unit.FromCentimeter(rowHeigh);
                        row3.Cells[0].AddParagraph(rec.Name);
                        // The joined list goes into the wide second column, which is the cell
                        // switched to left alignment below.
                        row3.Cells[1].AddParagraph(ZKPSPositName);


                        foreach (DocumentObject element in row3.Cells)
                        {
                            Cell cell = (Cell)element;
                            cell.VerticalAlignment = VerticalAlignment.Center;

                            if (row3.Cells[1] == cell)
                            {
                                cell.Format.Alignment = ParagraphAlignment.Left;
                            }
                            else
                            {
                                cell.Format.Alignment = ParagraphAlignment.Center;
                            }
                        }

                        row3.Height = Unit.FromCentimeter(1);
                        row3.Format.Font.Bold = true;
                        row3.Format.Alignment = ParagraphAlignment.Center;

                        n++;
                    }
                    else
                    {
                        continue;
                    }
                }
            }



            // MigraDocCore's renderer writes WinAnsi text (no Cyrillic) unless asked for Unicode,
            // which the MigraDoc this was written for always writes.
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true);
            renderer.Document = document;
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);
        }

        /// <summary>
        /// Cuts text into pieces of at most maxLength characters. A 130-character text with
        /// maxLength 60 gives 3 pieces of 60, 60 and 10 characters.
        /// </summary>
        public static string[] SplitText(string text, int maxLength)
        {
            // Null or empty input yields an empty array, never null, so callers can iterate the
            // result without checks.
            if (string.IsNullOrEmpty(text))
            {
                return new string[0];
            }

            // The division is done in double so Math.Ceiling can round up: 130 / 60.0 = 2.17,
            // which becomes 3.
            int numSplits = (int)Math.Ceiling(text.Length / (double)maxLength);
            string[] result = new string[numSplits];

            for (int i = 0; i < numSplits; i++)
            {
                // This test holds for every i below numSplits, because (numSplits − 1) × maxLength
                // is always less than the text length, so no slot is left null.
                if (i * maxLength < text.Length)
                {
                    int len = Math.Min(maxLength, text.Length - (i * maxLength));
                    result[i] = text.Substring(i * maxLength, len);
                }
            }

            return result;
        }

        /// <summary>
        /// Puts a picture from a file into a table cell at the given width and centres the cell's
        /// content both ways. The image source set on first call is static and is reused by every
        /// later call in the process.
        /// </summary>
        public static void AddImageToCell(Cell cell, string imagePath, string WidtInCm, bool keepRatio = true)
        {
            // The image is added after any paragraph the cell already holds.
            // MigraDocCore takes a picture as an image source; PdfSharpCore reads the file with ImageSharp.
            if (MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl == null)
                MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
            MigraDocCore.DocumentObjectModel.Shapes.Image image = cell.AddImage(MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(imagePath));

            // The string converts implicitly to a MigraDoc Unit, so "2cm" means 2 centimetres; the
            // height follows from the picture's proportions.
            image.Width = WidtInCm;
            // With keepRatio false, only the width is fixed and the height is left as MigraDoc
            // takes it from the picture.
            image.LockAspectRatio = keepRatio;


            // Center the image in the cell
            cell.Format.Alignment = ParagraphAlignment.Center;
            // These settings apply to the whole cell and replace the alignment the caller gave it
            // earlier.
            cell.VerticalAlignment = VerticalAlignment.Center;
        }
    }
}
