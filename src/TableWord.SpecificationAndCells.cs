using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.IO;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace TelroVex
{
    internal partial class TableWord
    {
        // Widths are in twips (1 cm = 567 twips), taken from the columns of the PDF version of
        // the same report, so both documents have the same columns.
        private static readonly string[] SpecificationWidths = { "1134", "7371", "3402", "1985", "2552", "1134", "1134", "1418", "2268" };
        private static readonly string[] CabelWidths = { "1418", "1418", "1418", "2722", "6804", "851", "6804", "851" };

        /// <summary>
        /// Writes the equipment specification: a header row, a row of column numbers 1–9, then for
        /// each top-level record a bold group row spanning the whole table, followed by its
        /// children as rows numbered on across the groups, as in the PDF version.
        /// </summary>
        public static void CreateTable(List<SpecificationLine> EquipmentTopNodes, int table_type, string filename)
        {
            using (WordprocessingDocument myDoc = WordprocessingDocument.Create(filename, WordprocessingDocumentType.Document))
            {
                var mainPart = myDoc.AddMainDocumentPart();
                var rootElement = new Document();
                var body = new Body();

                var tab = CreateBorderedTable(SpecificationWidths);

                var tr = new W.TableRow();
                tr.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 1808 }));
                string[] captions = { "Поз", "Наименование и техническая характеристика", "Тип, марка, обозначение документа, опросного листа",
                    "Код продукции", "Поставщик", "Ед.изме-рения", "Кол.", "Масса, 1 ед., кг.", "Примечание" };
                for (int i = 0; i < captions.Length; i++)
                    tr.Append(WithWidth(CreateCenteredCell(captions[i]), SpecificationWidths[i]));
                tab.AppendChild(tr);

                // Строка 2
                var tr2 = new W.TableRow();
                tr2.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 452 }));
                for (int i = 0; i < SpecificationWidths.Length; i++)
                    tr2.Append(WithWidth(CreateCenteredCell((i + 1).ToString()), SpecificationWidths[i]));
                tab.AppendChild(tr2);

                // Position numbers count only the children, never the group rows.
                int n = 1;
                foreach (SpecificationLine rec in EquipmentTopNodes)
                {
                    var trGroup = new W.TableRow();
                    trGroup.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 452 }));
                    var groupCell = CreateCenteredCell_left(rec.EquipmentName);
                    foreach (W.Run run in groupCell.Descendants<W.Run>())
                        run.PrependChild(new W.RunProperties(new W.Bold()));
                    int total = 0;
                    foreach (string width in SpecificationWidths)
                        total += int.Parse(width);
                    groupCell.PrependChild(new W.TableCellProperties(
                        new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = total.ToString() },
                        new GridSpan() { Val = SpecificationWidths.Length }));
                    trGroup.Append(groupCell);
                    tab.AppendChild(trGroup);

                    foreach (SpecificationLine children in rec.Children)
                    {
                        var tr_ = new W.TableRow();
                        tr_.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 452 }));
                        string[] values = { n.ToString(), children.EquipmentName, children.Tag, children.doc_code, children.Brand, children.Units, children.Count, "", "" };
                        for (int i = 0; i < values.Length; i++)
                        {
                            // Number, units and count are centered like in the PDF; the texts are
                            // left aligned.
                            var tc = (i == 0 || i == 5 || i == 6) ? CreateCenteredCell(values[i]) : CreateCenteredCell_left(values[i]);
                            tr_.Append(WithWidth(tc, SpecificationWidths[i]));
                        }
                        tab.AppendChild(tr_);
                        n++;
                    }
                }

                body.AppendChild(tab);
                body.Append(CreateLandscapeSection());
                rootElement.Append(body);
                mainPart.Document = rootElement;
                mainPart.Document.Save();
            }
        }

        /// <summary>
        /// Writes the cable log: three header rows with merged cells (designation, route start and
        /// end, laying method, cable by design and as laid with brand and length), a row of column
        /// numbers 1–8, then one row per cable line, as in the PDF version.
        /// </summary>
        public static void CreateTable(List<CabelLine> EquipmentTopNodes, int table_type, string filename)
        {
            using (WordprocessingDocument myDoc = WordprocessingDocument.Create(filename, WordprocessingDocumentType.Document))
            {
                var mainPart = myDoc.AddMainDocumentPart();
                var rootElement = new Document();
                var body = new Body();

                var tab = CreateBorderedTable(CabelWidths);

                // Row 1: "Трасса" spans columns 2–3 and "Кабель" columns 5–8; columns 1 and 4 run
                // down through all three header rows.
                var tr = new W.TableRow();
                tr.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 567 }));
                tr.Append(MergedCell("Обозначение кабеля, провода", CabelWidths, 0, 1, MergedCellValues.Restart));
                tr.Append(MergedCell("Трасса", CabelWidths, 1, 2, null));
                tr.Append(MergedCell("Способ прокладки", CabelWidths, 3, 1, MergedCellValues.Restart));
                tr.Append(MergedCell("Кабель", CabelWidths, 4, 4, null));
                tab.AppendChild(tr);

                // Row 2: start and end run down into row 3; "По проекту" and "Проложен" split the
                // cable heading.
                var tr2 = new W.TableRow();
                tr2.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 567 }));
                tr2.Append(MergedCell("", CabelWidths, 0, 1, MergedCellValues.Continue));
                tr2.Append(MergedCell("Начало", CabelWidths, 1, 1, MergedCellValues.Restart));
                tr2.Append(MergedCell("Конец", CabelWidths, 2, 1, MergedCellValues.Restart));
                tr2.Append(MergedCell("", CabelWidths, 3, 1, MergedCellValues.Continue));
                tr2.Append(MergedCell("По проекту", CabelWidths, 4, 2, null));
                tr2.Append(MergedCell("Проложен", CabelWidths, 6, 2, null));
                tab.AppendChild(tr2);

                // Row 3: brand and length under each cable half.
                var tr3 = new W.TableRow();
                tr3.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 567 }));
                for (int i = 0; i < 4; i++)
                    tr3.Append(MergedCell("", CabelWidths, i, 1, MergedCellValues.Continue));
                tr3.Append(MergedCell("Марка", CabelWidths, 4, 1, null));
                tr3.Append(MergedCell("Длина,м", CabelWidths, 5, 1, null));
                tr3.Append(MergedCell("Марка", CabelWidths, 6, 1, null));
                tr3.Append(MergedCell("Длина,м", CabelWidths, 7, 1, null));
                tab.AppendChild(tr3);

                // Строка 4
                var tr4 = new W.TableRow();
                tr4.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 567 }));
                for (int i = 0; i < CabelWidths.Length; i++)
                    tr4.Append(WithWidth(CreateCenteredCell((i + 1).ToString()), CabelWidths[i]));
                tab.AppendChild(tr4);

                // One row per cable line; the as-laid columns and the laying method stay empty to
                // be filled in on site.
                foreach (CabelLine rec in EquipmentTopNodes)
                {
                    var tr_ = new W.TableRow();
                    tr_.Append(new W.TableRowProperties(new W.TableRowHeight() { Val = 452 }));
                    string[] values = { rec.LineName, rec.UGO_1.Name, rec.UGO_2.Name, "", rec.CabelFullName, rec.CabelLength, "", "" };
                    for (int i = 0; i < values.Length; i++)
                        tr_.Append(WithWidth(CreateCenteredCell(values[i]), CabelWidths[i]));
                    tab.AppendChild(tr_);
                }

                body.AppendChild(tab);
                body.Append(CreateLandscapeSection());
                rootElement.Append(body);
                mainPart.Document = rootElement;
                mainPart.Document.Save();
            }
        }

        /// <summary>
        /// A table cell holding one centered paragraph with the text (null gives an empty cell).
        /// </summary>
        public static W.TableCell CreateCenteredCell(string text)
        {
            return CreateCell(text, JustificationValues.Center);
        }

        /// <summary>
        /// A table cell holding one left-aligned paragraph with the text (null gives an empty cell).
        /// </summary>
        public static W.TableCell CreateCenteredCell_left(string text)
        {
            return CreateCell(text, JustificationValues.Left);
        }

        private static W.TableCell CreateCell(string text, JustificationValues justification)
        {
            var paragraph = new W.Paragraph(
                new W.ParagraphProperties(
                    new W.SpacingBetweenLines() { Before = "0", After = "0" },
                    new W.Justification() { Val = justification }));
            // Line breaks in the text become breaks in the cell.
            string[] lines = (text ?? "").Replace("\r\n", "\n").Split('\n');
            var run = new W.Run();
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    run.Append(new W.Break());
                run.Append(new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            paragraph.Append(run);
            return new W.TableCell(paragraph);
        }

        /// <summary>
        /// Puts the picture file into the cell's first paragraph, scaled with its proportions kept
        /// to fit maxWidthPx × maxHeightPx pixels (96 dpi) and the row height (in twips).
        /// </summary>
        public static void AddImageToCell(MainDocumentPart mainPart, W.TableCell cell, string fileName, int maxWidthPx, int maxHeightPx, int rowHeight)
        {
            ImagePart imagePart = mainPart.AddImagePart(ImagePartTypeFromExtension(fileName));
            int widthPx;
            int heightPx;
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                imagePart.FeedData(stream);
            }
            // Read through a stream: the path has the project's backslashes, which Mono maps
            // for file streams but not for Image.FromFile.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
            {
                widthPx = image.Width;
                heightPx = image.Height;
            }
            // 1 px at 96 dpi = 9525 EMU; 1 twip = 635 EMU.
            double limitHeightPx = Math.Min(maxHeightPx, rowHeight * 635.0 / 9525.0);
            double scale = Math.Min(1.0, Math.Min(maxWidthPx / (double)Math.Max(widthPx, 1), limitHeightPx / Math.Max(heightPx, 1)));
            long cx = (long)Math.Round(widthPx * scale * 9525);
            long cy = (long)Math.Round(heightPx * scale * 9525);

            string relationshipId = mainPart.GetIdOfPart(imagePart);
            // Each picture of the document gets its own drawing id: the number of images so far.
            uint pictureId = (uint)System.Linq.Enumerable.Count(mainPart.ImageParts);
            string name = Path.GetFileName(fileName);

            var drawing = new W.Drawing(
                new DW.Inline(
                    new DW.Extent() { Cx = cx, Cy = cy },
                    new DW.EffectExtent() { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                    new DW.DocProperties() { Id = pictureId, Name = "Picture " + pictureId },
                    new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks() { NoChangeAspect = true }),
                    new A.Graphic(
                        new A.GraphicData(
                            new PIC.Picture(
                                new PIC.NonVisualPictureProperties(
                                    new PIC.NonVisualDrawingProperties() { Id = 0U, Name = name },
                                    new PIC.NonVisualPictureDrawingProperties()),
                                new PIC.BlipFill(
                                    new A.Blip() { Embed = relationshipId },
                                    new A.Stretch(new A.FillRectangle())),
                                new PIC.ShapeProperties(
                                    new A.Transform2D(
                                        new A.Offset() { X = 0L, Y = 0L },
                                        new A.Extents() { Cx = cx, Cy = cy }),
                                    new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle }))
                        ) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                ) { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U });

            W.Paragraph paragraph = cell.GetFirstChild<W.Paragraph>();
            if (paragraph == null)
            {
                paragraph = new W.Paragraph(new W.ParagraphProperties(new W.Justification() { Val = JustificationValues.Center }));
                cell.Append(paragraph);
            }
            paragraph.Append(new W.Run(drawing));
        }

        private static ImagePartType ImagePartTypeFromExtension(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return ImagePartType.Jpeg;
                case ".bmp":
                    return ImagePartType.Bmp;
                case ".gif":
                    return ImagePartType.Gif;
                default:
                    return ImagePartType.Png;
            }
        }

        /// <summary>A cell with its width put first, where Word expects the cell properties.</summary>
        private static W.TableCell WithWidth(W.TableCell cell, string width)
        {
            cell.PrependChild(new W.TableCellProperties(new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = width }));
            return cell;
        }

        /// <summary>
        /// A centered header cell starting at column first and spanning span columns; vMerge
        /// (Restart/Continue) joins it with the cells above or below, null leaves it alone.
        /// </summary>
        private static W.TableCell MergedCell(string text, string[] widths, int first, int span, MergedCellValues? vMerge)
        {
            int width = 0;
            for (int i = first; i < first + span; i++)
                width += int.Parse(widths[i]);
            var props = new W.TableCellProperties(new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = width.ToString() });
            if (span > 1)
                props.Append(new GridSpan() { Val = span });
            if (vMerge.HasValue)
                props.Append(new VerticalMerge() { Val = vMerge.Value });
            props.Append(new TableCellVerticalAlignment() { Val = TableVerticalAlignmentValues.Center });
            var cell = CreateCenteredCell(text);
            cell.PrependChild(props);
            foreach (W.Run run in cell.Descendants<W.Run>())
                run.PrependChild(new W.RunProperties(new W.Bold()));
            return cell;
        }

        /// <summary>
        /// A table with the single outer frame and thin inner lines of the other Word reports and
        /// a grid of the given column widths.
        /// </summary>
        private static W.Table CreateBorderedTable(string[] widths)
        {
            var tab = new W.Table();
            var tabProps = new W.TableProperties(
                new W.TableBorders(
                    new W.TopBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.LeftBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.BottomBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.RightBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 5 },
                    new W.InsideHorizontalBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 2 },
                    new W.InsideVerticalBorder { Val = new EnumValue<W.BorderValues>(W.BorderValues.Single), Size = 2 }
                ),
                new W.TableLayout() { Type = TableLayoutValues.Fixed });
            tab.AppendChild(tabProps);
            var grid = new W.TableGrid();
            foreach (string width in widths)
                grid.Append(new W.GridColumn() { Width = width });
            tab.AppendChild(grid);
            return tab;
        }

        /// <summary>
        /// The page of the other Word reports: 420 × 297 mm landscape, 20 mm left margin and 5 mm
        /// on the other sides.
        /// </summary>
        private static SectionProperties CreateLandscapeSection()
        {
            var p = new SectionProperties();
            PageSize pageSize = new PageSize();
            pageSize.Width = 23811;
            pageSize.Height = 16858;
            pageSize.Orient = PageOrientationValues.Landscape;
            var pageMargin = new PageMargin { Top = 282, Bottom = 282, Left = (UInt32Value)1130U, Right = (UInt32Value)282U };
            p.Append(pageSize);
            p.Append(pageMargin);
            return p;
        }
    }
}
