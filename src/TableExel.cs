using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using A = DocumentFormat.OpenXml.Drawing;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace TelroVex
{
    /// <summary>
    /// Writes the reports as Excel workbooks (.xlsx) through the Open XML SDK. Each report is one
    /// sheet with the same table as the PDF and Word versions: header rows, a row of column
    /// numbers, then one row per record. Pictures are taken from the project's Docs folder.
    /// </summary>
    internal class TableExel
    {
        // Cell styles of the workbook (indexes into CellFormats, see CreateStylesheet).
        private const uint StyleHeader = 1;
        private const uint StyleLeft = 2;
        private const uint StyleCenter = 3;
        private const uint StyleGroup = 4;

        /// <summary>
        /// Asks the user for an .xlsx path, defaulting to the project's Docs folder. Only Cancel
        /// gives false; an existing file is replaced, and an empty list writes no workbook.
        /// </summary>
        private static string AskFileName()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel(*.xlsx)|*.xlsx|All files(*.*)|*.* ";
            saveFileDialog.InitialDirectory = Globals.project_path + "\\Docs";
            if (saveFileDialog.ShowDialog() == DialogResult.Cancel) return null;
            string FileName = saveFileDialog.FileName;
            if (File.Exists(FileName)) { File.Delete(FileName); }
            return FileName;
        }

        /// <summary>The equipment specification.</summary>
        public static Boolean Exel(List<SpecificationLine> EquipmentTopNodes, int table_type)
        {
            string FileName = AskFileName();
            if (FileName == null) return false;
            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName);
            }
            return true;
        }

        /// <summary>The cable log.</summary>
        public static Boolean Exel(List<CabelLine> EquipmentTopNodes, int table_type)
        {
            string FileName = AskFileName();
            if (FileName == null) return false;
            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName);
            }
            return true;
        }

        /// <summary>The table of equipment symbols.</summary>
        public static Boolean Exel(List<UgoReport> EquipmentTopNodes, int table_type)
        {
            string FileName = AskFileName();
            if (FileName == null) return false;
            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName);
            }
            return true;
        }

        /// <summary>The table of communication lines.</summary>
        public static Boolean Exel(List<CabelLineRecord> EquipmentTopNodes, int table_type)
        {
            string FileName = AskFileName();
            if (FileName == null) return false;
            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName);
            }
            return true;
        }

        /// <summary>The zone table; IsFull picks the four-column layout, SearchList limits the devices.</summary>
        public static Boolean Exel(List<ZKPSRecord> EquipmentTopNodes, int table_type, List<SearchResultRecord> SearchList, bool IsFull)
        {
            string FileName = AskFileName();
            if (FileName == null) return false;
            if (EquipmentTopNodes.Count > 0)
            {
                CreateTable(EquipmentTopNodes, table_type, FileName, SearchList, IsFull);
            }
            return true;
        }

        /// <summary>
        /// Each top-level record is a bold group row across the whole table; its children follow
        /// as rows numbered on across the groups.
        /// </summary>
        public static void CreateTable(List<SpecificationLine> EquipmentTopNodes, int table_type, string filename)
        {
            using (SheetWriter sheet = new SheetWriter(filename, "Спецификация", new double[] { 8, 52, 24, 14, 18, 8, 8, 10, 16 }))
            {
                sheet.AddRow(90, StyleHeader, "Поз", "Наименование и техническая характеристика", "Тип, марка, обозначение документа, опросного листа",
                    "Код продукции", "Поставщик", "Ед.изме-рения", "Кол.", "Масса, 1 ед., кг.", "Примечание");
                sheet.AddRow(22, StyleHeader, "1", "2", "3", "4", "5", "6", "7", "8", "9");

                int n = 1;
                foreach (SpecificationLine rec in EquipmentTopNodes)
                {
                    int groupRow = sheet.AddRow(22, StyleGroup, rec.EquipmentName, "", "", "", "", "", "", "", "");
                    sheet.Merge(groupRow, 0, groupRow, 8);
                    foreach (SpecificationLine children in rec.Children)
                    {
                        int row = sheet.AddRow(22, StyleLeft, n.ToString(), children.EquipmentName, children.Tag, children.doc_code,
                            children.Brand, children.Units, children.Count, "", "");
                        sheet.SetStyle(row, StyleCenter, 0, 5, 6);
                        n++;
                    }
                }
            }
        }

        /// <summary>
        /// Three header rows with merged cells (designation, route start and end, laying method,
        /// cable by design and as laid), a row of column numbers, one row per cable line.
        /// </summary>
        public static void CreateTable(List<CabelLine> EquipmentTopNodes, int table_type, string filename)
        {
            using (SheetWriter sheet = new SheetWriter(filename, "Кабельный журнал", new double[] { 14, 14, 14, 24, 60, 9, 60, 9 }))
            {
                sheet.AddRow(28, StyleHeader, "Обозначение кабеля, провода", "Трасса", "", "Способ прокладки", "Кабель", "", "", "");
                sheet.AddRow(28, StyleHeader, "", "Начало", "Конец", "", "По проекту", "", "Проложен", "");
                sheet.AddRow(28, StyleHeader, "", "", "", "", "Марка", "Длина,м", "Марка", "Длина,м");
                sheet.Merge(1, 0, 3, 0);
                sheet.Merge(1, 1, 1, 2);
                sheet.Merge(1, 3, 3, 3);
                sheet.Merge(1, 4, 1, 7);
                sheet.Merge(2, 1, 3, 1);
                sheet.Merge(2, 2, 3, 2);
                sheet.Merge(2, 4, 2, 5);
                sheet.Merge(2, 6, 2, 7);
                sheet.AddRow(22, StyleHeader, "1", "2", "3", "4", "5", "6", "7", "8");

                foreach (CabelLine rec in EquipmentTopNodes)
                {
                    sheet.AddRow(22, StyleCenter, rec.LineName, rec.UGO_1.Name, rec.UGO_2.Name, "", rec.CabelFullName, rec.CabelLength, "", "");
                }
            }
        }

        /// <summary>
        /// One row per symbol: its picture ("&lt;BlockName&gt;-UGOList.png" in Docs, when it exists),
        /// position name and name.
        /// </summary>
        public static void CreateTable(List<UgoReport> EquipmentTopNodes, int table_type, string filename)
        {
            using (SheetWriter sheet = new SheetWriter(filename, "УГО", new double[] { 16, 22, 120 }))
            {
                sheet.AddRow(28, StyleHeader, "УГО", "Позиционное обозначение", "Наименование оборудования");
                sheet.AddRow(22, StyleHeader, "1", "2", "3");
                foreach (UgoReport rec in EquipmentTopNodes)
                {
                    int row = sheet.AddRow(40, StyleCenter, "", rec.PositName, rec.UGOName);
                    sheet.SetStyle(row, StyleLeft, 2);
                    string imagePath = Globals.project_path + @"\Docs\" + rec.BlockName + "-UGOList.png";
                    if (File.Exists(imagePath))
                    {
                        sheet.AddImage(row, 0, imagePath);
                    }
                }
            }
        }

        /// <summary>
        /// One row per line: designation, line type, cable and the line sample picture
        /// ("&lt;abs(hash of layer)&gt;-LineList.png" in Docs), in the PDF version's order.
        /// </summary>
        public static void CreateTable(List<CabelLineRecord> EquipmentTopNodes, int table_type, string filename)
        {
            using (SheetWriter sheet = new SheetWriter(filename, "Линии связи", new double[] { 20, 60, 60, 16 }))
            {
                sheet.AddRow(28, StyleHeader, "Обозначение", "Марка кабеля", "Тип линии связи", "Граф. обозначение");
                sheet.AddRow(22, StyleHeader, "1", "2", "3", "4");
                foreach (CabelLineRecord rec in EquipmentTopNodes)
                {
                    int row = sheet.AddRow(28, StyleCenter, rec.PositName, rec.LineType, rec.CabelName, "");
                    string mapimage = Math.Abs(rec.Layer.GetHashCode()).ToString();
                    string imagePath = Globals.project_path + @"\Docs\" + mapimage + "-LineList.png";
                    if (File.Exists(imagePath))
                    {
                        sheet.AddImage(row, 3, imagePath);
                    }
                }
            }
        }

        /// <summary>
        /// One row per zone that has at least one device found in SearchList: zone number
        /// (algorithm and zone picture "&lt;Name&gt;-ZKPSList.png" in the full layout) and the sorted
        /// position names of its devices.
        /// </summary>
        public static void CreateTable(List<ZKPSRecord> EquipmentTopNodes, int table_type, string filename, List<SearchResultRecord> SearchList, bool IsFull)
        {
            double[] widths = IsFull ? new double[] { 16, 16, 20, 140 } : new double[] { 16, 180 };
            using (SheetWriter sheet = new SheetWriter(filename, "ЗКСПС", widths))
            {
                if (IsFull)
                {
                    sheet.AddRow(28, StyleHeader, "Номер ЗКСПС", "Алгоритм", "Обозначение", "Наименование оборудования");
                    sheet.AddRow(22, StyleHeader, "1", "2", "3", "4");
                }
                else
                {
                    sheet.AddRow(28, StyleHeader, "Номер ЗКСПС", "Наименование оборудования");
                    sheet.AddRow(22, StyleHeader, "1", "2");
                }

                foreach (ZKPSRecord rec in EquipmentTopNodes)
                {
                    List<string> ElemList = new List<string>();
                    foreach (string handle in rec.UgoHandle.Split(';'))
                    {
                        if (handle != "")
                        {
                            UgoRecord Ugo = Globals.UgoList.Find(item => item.Handle == handle);
                            if (Ugo != null && SearchList.Find(item => item.DwgID == Ugo.DwgID) != null)
                            {
                                ElemList.Add(Ugo.PositName);
                            }
                        }
                    }
                    ElemList.Sort();
                    string EquipmentList = "";
                    foreach (string EquipName in ElemList)
                    {
                        EquipmentList += EquipName + ", ";
                    }
                    // As in the PDF and Word versions, a zone without a listed device gets no row.
                    if (EquipmentList.Length <= 2)
                        continue;
                    EquipmentList = EquipmentList.Substring(0, EquipmentList.Length - 2);

                    if (IsFull)
                    {
                        int row = sheet.AddRow(40, StyleCenter, rec.Name, rec.Algorithm, "", EquipmentList);
                        sheet.SetStyle(row, StyleLeft, 3);
                        string imagePath = Globals.project_path + @"\Docs\" + rec.Name + "-ZKPSList.png";
                        if (File.Exists(imagePath))
                        {
                            sheet.AddImage(row, 2, imagePath);
                        }
                    }
                    else
                    {
                        int row = sheet.AddRow(28, StyleCenter, rec.Name, EquipmentList);
                        sheet.SetStyle(row, StyleLeft, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one worksheet: rows of text cells with the workbook's styles, merged ranges and
        /// pictures; disposing it writes the workbook to the file. Rows are numbered from 1 and
        /// columns from 0, as AddRow returns and takes them.
        /// </summary>
        private sealed class SheetWriter : IDisposable
        {
            private readonly SpreadsheetDocument document;
            private readonly WorksheetPart worksheetPart;
            private readonly SheetData sheetData = new SheetData();
            private readonly MergeCells mergeCells = new MergeCells();
            private readonly double[] widths;
            private DrawingsPart drawingsPart;
            private uint rowCount;
            private uint pictureCount;

            public SheetWriter(string filename, string sheetName, double[] columnWidths)
            {
                widths = columnWidths;
                document = SpreadsheetDocument.Create(filename, SpreadsheetDocumentType.Workbook);
                WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                stylesPart.Stylesheet = CreateStylesheet();
                worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                worksheetPart.Worksheet = new Worksheet();
                Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
                sheets.Append(new Sheet() { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1U, Name = sheetName });
            }

            /// <summary>Adds a row of text cells in the style, heightPt points high; returns its number.</summary>
            public int AddRow(double heightPt, uint style, params string[] values)
            {
                rowCount++;
                Row row = new Row() { RowIndex = rowCount, Height = heightPt, CustomHeight = true };
                for (int i = 0; i < values.Length; i++)
                {
                    row.Append(new Cell()
                    {
                        CellReference = Reference((int)rowCount, i),
                        DataType = CellValues.InlineString,
                        StyleIndex = style,
                        InlineString = new InlineString(new Text(values[i] ?? "") { Space = SpaceProcessingModeValues.Preserve }),
                    });
                }
                sheetData.Append(row);
                return (int)rowCount;
            }

            /// <summary>Gives the cells of the row at these columns another style.</summary>
            public void SetStyle(int row, uint style, params int[] columns)
            {
                Row r = sheetData.Elements<Row>().First(x => x.RowIndex.Value == (uint)row);
                foreach (int column in columns)
                {
                    string reference = Reference(row, column);
                    Cell cell = r.Elements<Cell>().FirstOrDefault(c => c.CellReference == reference);
                    if (cell != null)
                        cell.StyleIndex = style;
                }
            }

            /// <summary>Merges the range from (row1, col1) to (row2, col2).</summary>
            public void Merge(int row1, int col1, int row2, int col2)
            {
                mergeCells.Append(new MergeCell() { Reference = Reference(row1, col1) + ":" + Reference(row2, col2) });
            }

            /// <summary>
            /// Places the picture in the cell, scaled with its proportions kept to fit the column
            /// width and the row height.
            /// </summary>
            public void AddImage(int row, int column, string fileName)
            {
                if (drawingsPart == null)
                {
                    drawingsPart = worksheetPart.AddNewPart<DrawingsPart>();
                    drawingsPart.WorksheetDrawing = new Xdr.WorksheetDrawing();
                }
                ImagePart imagePart = drawingsPart.AddImagePart(ImagePartType.Png);
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    imagePart.FeedData(stream);
                }
                int widthPx;
                int heightPx;
                // Read through a stream: the path has the project's backslashes, which Mono maps
                // for file streams but not for Image.FromFile.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
                {
                    widthPx = Math.Max(image.Width, 1);
                    heightPx = Math.Max(image.Height, 1);
                }
                // A column of w characters is about 7w + 5 pixels; a row of h points is 4h/3 pixels.
                Row r = sheetData.Elements<Row>().First(x => x.RowIndex.Value == (uint)row);
                double cellWidthPx = 7 * widths[column] + 5 - 4;
                double cellHeightPx = r.Height.Value * 4 / 3 - 4;
                double scale = Math.Min(1.0, Math.Min(cellWidthPx / widthPx, cellHeightPx / heightPx));
                long cx = (long)(widthPx * scale * 9525);
                long cy = (long)(heightPx * scale * 9525);

                pictureCount++;
                string relationshipId = drawingsPart.GetIdOfPart(imagePart);
                drawingsPart.WorksheetDrawing.Append(new Xdr.OneCellAnchor(
                    new Xdr.FromMarker(
                        new Xdr.ColumnId(column.ToString()),
                        new Xdr.ColumnOffset((2 * 9525).ToString()),
                        new Xdr.RowId((row - 1).ToString()),
                        new Xdr.RowOffset((2 * 9525).ToString())),
                    new Xdr.Extent() { Cx = cx, Cy = cy },
                    new Xdr.Picture(
                        new Xdr.NonVisualPictureProperties(
                            new Xdr.NonVisualDrawingProperties() { Id = pictureCount + 1, Name = "Picture " + pictureCount },
                            new Xdr.NonVisualPictureDrawingProperties(new A.PictureLocks() { NoChangeAspect = true })),
                        new Xdr.BlipFill(
                            new A.Blip() { Embed = relationshipId },
                            new A.Stretch(new A.FillRectangle())),
                        new Xdr.ShapeProperties(
                            new A.Transform2D(
                                new A.Offset() { X = 0L, Y = 0L },
                                new A.Extents() { Cx = cx, Cy = cy }),
                            new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })),
                    new Xdr.ClientData()));
            }

            public void Dispose()
            {
                // The worksheet's parts go in the order the format asks: columns, data, merged
                // cells, page margins and setup, drawing.
                Columns columns = new Columns();
                for (int i = 0; i < widths.Length; i++)
                {
                    columns.Append(new Column() { Min = (uint)(i + 1), Max = (uint)(i + 1), Width = widths[i], CustomWidth = true });
                }
                Worksheet worksheet = worksheetPart.Worksheet;
                worksheet.Append(columns);
                worksheet.Append(sheetData);
                if (mergeCells.HasChildren)
                    worksheet.Append(mergeCells);
                worksheet.Append(new PageMargins() { Left = 0.79, Right = 0.2, Top = 0.2, Bottom = 0.2, Header = 0, Footer = 0 });
                worksheet.Append(new PageSetup() { Orientation = OrientationValues.Landscape, PaperSize = 8U });
                if (drawingsPart != null)
                {
                    drawingsPart.WorksheetDrawing.Save();
                    worksheet.Append(new Drawing() { Id = worksheetPart.GetIdOfPart(drawingsPart) });
                }
                worksheet.Save();
                document.WorkbookPart.Workbook.Save();
                document.Dispose();
            }

            /// <summary>A1-style reference of a row (from 1) and column (from 0).</summary>
            private static string Reference(int row, int column)
            {
                string letters = "";
                int n = column + 1;
                while (n > 0)
                {
                    int rem = (n - 1) % 26;
                    letters = (char)('A' + rem) + letters;
                    n = (n - 1) / 26;
                }
                return letters + row;
            }

            /// <summary>
            /// Styles: 0 default, 1 header (bold, centered, wrapped, framed), 2 text (left,
            /// wrapped, framed), 3 centered text, 4 group row (bold, left).
            /// </summary>
            private static Stylesheet CreateStylesheet()
            {
                Fonts fonts = new Fonts(
                    new Font(new FontSize() { Val = 11 }, new FontName() { Val = "Times New Roman" }),
                    new Font(new Bold(), new FontSize() { Val = 11 }, new FontName() { Val = "Times New Roman" }));
                Fills fills = new Fills(
                    new Fill(new PatternFill() { PatternType = PatternValues.None }),
                    new Fill(new PatternFill() { PatternType = PatternValues.Gray125 }));
                Borders borders = new Borders(
                    new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()),
                    new Border(
                        new LeftBorder() { Style = BorderStyleValues.Thin },
                        new RightBorder() { Style = BorderStyleValues.Thin },
                        new TopBorder() { Style = BorderStyleValues.Thin },
                        new BottomBorder() { Style = BorderStyleValues.Thin },
                        new DiagonalBorder()));
                CellFormats formats = new CellFormats(
                    new CellFormat(),
                    Format(1, HorizontalAlignmentValues.Center),
                    Format(0, HorizontalAlignmentValues.Left),
                    Format(0, HorizontalAlignmentValues.Center),
                    Format(1, HorizontalAlignmentValues.Left));
                return new Stylesheet(fonts, fills, borders, formats);
            }

            private static CellFormat Format(uint font, HorizontalAlignmentValues horizontal)
            {
                return new CellFormat(new Alignment() { Horizontal = horizontal, Vertical = VerticalAlignmentValues.Center, WrapText = true })
                {
                    FontId = font,
                    FillId = 0,
                    BorderId = 1,
                    ApplyFont = true,
                    ApplyBorder = true,
                    ApplyAlignment = true,
                };
            }
        }
    }
}
