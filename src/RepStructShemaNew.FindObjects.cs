/*
 * Builds a per-drawing lookup state from the global record lists and writes it into a DwgBC.
 * Records are matched to the drawing through db.OriginalFileName, except containers, which are
 * matched through their owning unit. Cable records are resolved by handle to Line entities, which
 * feed a LineFinder, an unvisited-line set and LineData entries. Equipment symbols, risers,
 * breaks, boxes and units each become a BlockData, and each BlockData is indexed both by insertion
 * point and by handle string. SaveChanges then writes back the per-drawing databases whose files
 * are not open as documents, and CalculateBounds gives the XY extent of a point list.
 */
namespace TelroVex
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;
    using BaseItems;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;

    public partial class RepStructShemaNew
    {
        /// <summary>
        /// Must run inside an open transaction on db, after the Globals lists are filled. It
        /// returns null if the block table or model space cannot be opened or is erased. Otherwise
        /// it replaces the lookup fields of the given dwgBC and returns that same instance, so the
        /// caller's object is changed in place.
        /// </summary>
        public static DwgBC FindObjectsTelroVexMultiDwg(Database db, Transaction tr, DwgBC dwgBC)
        {
            // Данные о линиях
            HashSet<LineData> lineDataList = new HashSet<LineData>();

            // Множество ещё не посещённых линий
            HashSet<ObjectId> notvisitedLines_HashSet_idsAll = new HashSet<ObjectId>();

            // Поиск линий
            LineFinder lineFinderAll = new LineFinder();

            // Point3d keys compare by exact coordinates, so a later object at the same position
            // replaces the earlier BlockData under that key.
            Dictionary<Point3d, BlockData> dictionary_Point_BlockData = new Dictionary<Point3d, BlockData>();
            // Keyed by the decimal handle string: the XML "handle" attribute for symbols, risers,
            // breaks and units, and the record's own Handle for boxes.
            Dictionary<string, BlockData> dictionary_Handle10_BlockData = new Dictionary<string, BlockData>();
            List<ContainerRecord> container_List = new List<ContainerRecord>();
            List<SectionRecord> section_List = new List<SectionRecord>();

            // Both guards run before any record is read, so a drawing without a usable model space
            // yields null instead of an empty dwgBC.
            BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            if (blockTable == null || blockTable.IsErased) { return null; }
            BlockTableRecord modelSpace = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            if (modelSpace == null || modelSpace.IsErased) { return null; }

            if (Globals.LineList != null)
            {
                if (Globals.LineList.Count > 0)
                {
                    // Keeps only the cable records whose DwgID equals this database's original
                    // file name.
                    var LineList = Globals.LineList.FindAll(item => item.DwgID == db.OriginalFileName);
                    foreach (CabelRecord cl in LineList)
                    {
                        if (cl.DwgID != db.OriginalFileName) { continue; }

                        ObjectId id = ObjectId.Null;
                        // The handle is parsed as a decimal integer and printed as uppercase hex,
                        // for example "255" becomes "FF". A non-numeric handle makes Convert throw
                        // and ends the whole method.
                        string hex16 = Convert.ToString(Convert.ToInt64(cl.Handle), 16).ToUpper();
                        id = RepStructShemaNew.HandleToObjectId(hex16, db);  // Перевод Handle 16 в ObjectId

                        Line line = new Line();
                        line = tr.GetObject(id, OpenMode.ForRead) as Line;
                        // Records whose handle does not resolve to a Line, or whose line has zero
                        // length, are left out of the finder, the unvisited set and the line data.
                        if (line == null || line.Length == 0) { continue; }

                        // данные о линиях на чертеже
                        lineFinderAll.AddLine(line);
                        // Every accepted line starts as unvisited, and the complete set is handed
                        // to dwgBC at the end.
                        notvisitedLines_HashSet_idsAll.Add(id);

                        // Merges the cable name and type from the record with the layer and colour
                        // read from the drawing entity.
                        lineDataList.Add(new LineData()
                        {
                            id = id,
                            lineName = cl.lsName,
                            type = cl.type,
                            layerName = line.Layer,
                            lineColor = line.Color
                        });
                    }
                }
            }

            if (Globals.UgoList != null)
            {
                if (Globals.UgoList.Count > 0)
                {
                    // Each symbol record whose DwgID matches this drawing becomes one BlockData,
                    // filled from its XML root attributes and its port elements.
                    foreach (var item in Globals.UgoList)
                    {
                        if (item.DwgID != db.OriginalFileName) { continue; }

                        // УГО
                        Point3d ugoContourCenter = new Point3d();
                        // This position later becomes the key of the point dictionary for this
                        // symbol.
                        ugoContourCenter = item.Position;

                        string xmlContent_UGO = item.XmlContent;
                        XmlDocument xmlDocument_UGO = new XmlDocument();
                        // LoadXml throws an XmlException on malformed content, which aborts the
                        // whole method instead of skipping the record.
                        xmlDocument_UGO.LoadXml(xmlContent_UGO);

                        string xmlId_UGO = "";
                        string xmlHandle_UGO = "";
                        string xmlParentHandle_UGO = "";
                        string xmlParentHandle2_UGO = "";
                        string xmlPositionNumber_UGO = "";
                        string xmlPositionName_UGO = "";
                        string xmlRadiochannel_UGO = "";
                        string xmlAcronym_UGO = "";
                        string type_UGO = "";
                        string xmlComment_UGO = "";

                        // Attributes missing from the root element leave the matching field as an
                        // empty string.
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("id")) { xmlId_UGO = xmlDocument_UGO.DocumentElement.Attributes["id"].Value; }
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("handle")) { xmlHandle_UGO = xmlDocument_UGO.DocumentElement.Attributes["handle"].Value; }
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("parent_handle")) { xmlParentHandle_UGO = xmlDocument_UGO.DocumentElement.Attributes["parent_handle"].Value; }
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("parent_handle_2")) { xmlParentHandle2_UGO = xmlDocument_UGO.DocumentElement.Attributes["parent_handle_2"].Value; }
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("position_number")) { xmlPositionNumber_UGO = xmlDocument_UGO.DocumentElement.Attributes["position_number"].Value; }
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("position_name")) { xmlPositionName_UGO = xmlDocument_UGO.DocumentElement.Attributes["position_name"].Value; }
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("radiochannel")) { xmlRadiochannel_UGO = xmlDocument_UGO.DocumentElement.Attributes["radiochannel"].Value; }
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("acronym")) { xmlAcronym_UGO = xmlDocument_UGO.DocumentElement.Attributes["acronym"].Value; }
                        if (xmlDocument_UGO.DocumentElement.HasAttribute("comment")) { xmlComment_UGO = xmlDocument_UGO.DocumentElement.Attributes["comment"].Value; }

                        // The "//port" XPath matches port elements at any depth of the symbol's
                        // XML, not only direct children of the root.
                        XmlNodeList xmlNodeList_UGO = xmlDocument_UGO.SelectNodes("//port");
                        List<string> lineNameList_UGO = new List<string>();
                        List<LineData> masterLinesTrue = new List<LineData>();
                        List<LineData> masterLinesFalse = new List<LineData>();

                        foreach (XmlNode node in xmlNodeList_UGO)
                        {
                            // Only ports with a non-empty line_name attribute add a name to the
                            // list or take part in the master sorting.
                            if (node.Attributes != null && node.Attributes["line_name"] != null)
                            {
                                string lineName = node.Attributes["line_name"]?.Value;

                                if (!string.IsNullOrEmpty(lineName))
                                {
                                    lineNameList_UGO.Add(lineName);

                                    // type_UGO is declared outside the port loop, so a port
                                    // without supported_types reuses the type set by an earlier
                                    // port. After the loop it holds the last value seen.
                                    if (node.Attributes["supported_types"] != null)
                                    {
                                        type_UGO = node.Attributes["supported_types"]?.Value;
                                    }

                                    //Ищем вложенные узлы supported_types/supported_type
                                    XmlNode subTypeNode;
                                    // Only the first supported_type under supported_types is read.
                                    // is_master must be exactly "true" or "false" (the comparison
                                    // is case-sensitive), and any other value leaves the port out
                                    // of both master lists even though its name is still in
                                    // LineNames.
                                    subTypeNode = node.SelectSingleNode("supported_types/supported_type");
                                    if (subTypeNode != null && subTypeNode.Attributes["is_master"] != null)
                                    {
                                        string isMaster = subTypeNode.Attributes["is_master"]?.Value;
                                        if (!string.IsNullOrEmpty(isMaster))
                                        {
                                            if (isMaster == "true")
                                            {
                                                // These LineData carry only a name and a type, with
                                                // no entity id, layer or colour.
                                                LineData lineData = new LineData();
                                                lineData.lineName = lineName;
                                                lineData.type = type_UGO;
                                                masterLinesTrue.Add(lineData);
                                            }
                                            else if (isMaster == "false")
                                            {
                                                LineData lineData = new LineData();
                                                lineData.lineName = lineName;
                                                lineData.type = type_UGO;
                                                masterLinesFalse.Add(lineData);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // добавка в словари с данными
                        BlockData blockData = new BlockData()
                        {
                            Type = "BlockData",
                            IdEquipment = xmlId_UGO,
                            Handle16 = Convert.ToString(Convert.ToInt64(item.Handle), 16).ToUpper(),
                            Handle10 = xmlHandle_UGO,
                            ParentHandle = xmlParentHandle_UGO,
                            ParentHandle2 = xmlParentHandle2_UGO,                            
                            LineNames = lineNameList_UGO,
                            PositionNumber = xmlPositionNumber_UGO,
                            Position_name = xmlPositionName_UGO,
                            Radiochannel = xmlRadiochannel_UGO,
                            Acronym = xmlAcronym_UGO,
                            MasterLinesTrue = masterLinesTrue,
                            MasterLinesFalse = masterLinesFalse,
                            Comment = xmlComment_UGO
                        };

                        // Both dictionaries share one BlockData instance, so a change made through
                        // one lookup is visible through the other.
                        dictionary_Point_BlockData[ugoContourCenter] = blockData;
                        dictionary_Handle10_BlockData[xmlHandle_UGO] = blockData;
                    }
                }
            }

            if (Globals.RiserList != null)
            {
                if (Globals.RiserList.Count > 0)
                {
                    // Risers take their line names from two semicolon-separated attributes,
                    // line_names_in and line_names_out.
                    foreach (var item in Globals.RiserList)
                    {
                        if (item.DwgID != db.OriginalFileName) { continue; }

                        // Стояк
                        Point3d visioHandle_RR = new Point3d();
                        visioHandle_RR = item.Position;

                        string xmlContent_RR = item.XmlContent;
                        XmlDocument xmlDocument_RR = new XmlDocument();
                        xmlDocument_RR.LoadXml(xmlContent_RR);

                        string xmlHandle_RR = "";
                        string xmlPositionNumber_RR = "";
                        string xmlPositionName_RR = "";
                        string xmlLine_names_in_RR = "";
                        string xmlLine_names_out_RR = "";

                        if (xmlDocument_RR.DocumentElement.HasAttribute("handle")) { xmlHandle_RR = xmlDocument_RR.DocumentElement.Attributes["handle"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("position_number")) { xmlPositionNumber_RR = xmlDocument_RR.DocumentElement.Attributes["position_number"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("position_name")) { xmlPositionName_RR = xmlDocument_RR.DocumentElement.Attributes["position_name"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("line_names_in")) { xmlLine_names_in_RR = xmlDocument_RR.DocumentElement.Attributes["line_names_in"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("line_names_out")) { xmlLine_names_out_RR = xmlDocument_RR.DocumentElement.Attributes["line_names_out"].Value; }

                        string houseName = null;
                        int floorNumber = 0;

                        List<string> lineNameList_RR = new List<string>();
                        // Both strings are split on ';' and the empty pieces are then dropped. For
                        // example, in "L1;L2" with an empty out value gives ["L1","L2",""], which
                        // is filtered to ["L1","L2"].
                        lineNameList_RR.AddRange(xmlLine_names_in_RR.Split(';').ToList());
                        lineNameList_RR.AddRange(xmlLine_names_out_RR.Split(';').ToList());
                        lineNameList_RR = lineNameList_RR.Where(x => !string.IsNullOrEmpty(x)).ToList();

                        // добавка в словари с данными
                        BlockData blockData = new BlockData()
                        {
                            Type = "Riser",
                            Handle16 = Convert.ToString(Convert.ToInt64(item.Handle), 16).ToUpper(),
                            Handle10 = xmlHandle_RR,
                            PositionNumber = xmlPositionNumber_RR,
                            Position_name = xmlPositionName_RR,
                            Line_names_in = xmlLine_names_in_RR,
                            Line_names_out = xmlLine_names_out_RR,
                            HouseName = houseName,
                            LineNames = lineNameList_RR,
                            FloorNumber = floorNumber
                        };

                        string line_names_in = blockData.Line_names_in;
                        string line_names_out = blockData.Line_names_out;

                        string[] array_namesIn = line_names_in.Split(';');
                        string[] array_namesOut = line_names_out.Split(';');

                        if (array_namesIn != null && array_namesIn.Length > 0 && !array_namesIn.All(string.IsNullOrEmpty))
                        { blockData.LineNames.AddRange(array_namesIn); }

                        if (array_namesOut != null && array_namesOut.Length > 0 && !array_namesOut.All(string.IsNullOrEmpty))
                        { blockData.LineNames.AddRange(array_namesOut); }

                        // Risers share the same two dictionaries as the other block kinds, so a
                        // riser can replace another object with the same position or handle.
                        dictionary_Point_BlockData[visioHandle_RR] = blockData;
                        dictionary_Handle10_BlockData[xmlHandle_RR] = blockData;
                    }
                }
            }

            if (Globals.BreakList != null)
            {
                if (Globals.BreakList.Count > 0)
                {
                    // Breaks keep both the raw line_names string (LineName) and its split form
                    // (LineNames).
                    foreach (var item in Globals.BreakList)
                    {
                        if (item.DwgID != db.OriginalFileName) { continue; }

                        // Разрыв
                        Point3d visioHandle_RR = new Point3d();
                        visioHandle_RR = item.Position;

                        string xmlContent_RR = item.XmlContent;
                        XmlDocument xmlDocument_RR = new XmlDocument();
                        xmlDocument_RR.LoadXml(xmlContent_RR);

                        string xmlHandle_RR = "";
                        string xmlPositionNumber_RR = "";
                        string xmlPositionName_RR = "";
                        string xmlLine_names_RR = "";

                        if (xmlDocument_RR.DocumentElement.HasAttribute("handle")) { xmlHandle_RR = xmlDocument_RR.DocumentElement.Attributes["handle"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("position_number")) { xmlPositionNumber_RR = xmlDocument_RR.DocumentElement.Attributes["position_number"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("position_name")) { xmlPositionName_RR = xmlDocument_RR.DocumentElement.Attributes["position_name"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("line_names")) { xmlLine_names_RR = xmlDocument_RR.DocumentElement.Attributes["line_names"].Value; }

                        List<string> lineNameList_RR = new List<string>();
                        // Unlike the riser list, this split is not filtered. For example, "A;;B"
                        // gives ["A","","B"], and a missing attribute gives a single empty entry.
                        lineNameList_RR = xmlLine_names_RR.Split(';').ToList();

                        // добавка в словари с данными
                        BlockData blockData = new BlockData()
                        {
                            Type = "Break",
                            Handle16 = Convert.ToString(Convert.ToInt64(item.Handle), 16).ToUpper(),
                            Handle10 = xmlHandle_RR,
                            PositionNumber = xmlPositionNumber_RR,
                            Position_name = xmlPositionName_RR,
                            LineNames = lineNameList_RR,
                            LineName = xmlLine_names_RR,
                        };

                        dictionary_Point_BlockData[visioHandle_RR] = blockData;
                        dictionary_Handle10_BlockData[xmlHandle_RR] = blockData;
                    }
                }
            }

            if (Globals.BoxList != null)
            {
                if (Globals.BoxList.Count > 0)
                {
                    // Boxes carry no XML. Their handle, position number and name come directly
                    // from the record, and the record's handle is used both as Handle10 and as the
                    // dictionary key.
                    foreach (var item in Globals.BoxList)
                    {
                        if (item.DwgID != db.OriginalFileName) { continue; }

                        Point3d visioHandle_RR = new Point3d();
                        visioHandle_RR = item.Position;

                        BlockData blockData = new BlockData()
                        {
                            Type = "Box",
                            Handle16 = Convert.ToString(Convert.ToInt64(item.Handle), 16).ToUpper(),
                            Handle10 = item.Handle,
                            PositionNumber = item.PositNumber,
                            Position_name = item.PositName,
                        };

                        dictionary_Point_BlockData[visioHandle_RR] = blockData;
                        dictionary_Handle10_BlockData[item.Handle] = blockData;
                    }
                }
            }

            // Units are parsed like breaks, but line_names is stored as one entry and is not split
            // on ';'.
            if (Globals.UnitList != null)
            {
                if (Globals.UnitList.Count > 0)
                {
                    foreach (var item in Globals.UnitList)
                    {
                        if (item.DwgID != db.OriginalFileName) { continue; }

                        Point3d visioHandle_RR = new Point3d();
                        visioHandle_RR = item.Position;

                        string xmlContent_RR = item.XmlContent;
                        XmlDocument xmlDocument_RR = new XmlDocument();
                        xmlDocument_RR.LoadXml(xmlContent_RR);

                        string xmlHandle_RR = "";
                        string xmlPositionNumber_RR = "";
                        string xmlPositionName_RR = "";
                        string xmlLine_names_RR = "";

                        if (xmlDocument_RR.DocumentElement.HasAttribute("handle")) { xmlHandle_RR = xmlDocument_RR.DocumentElement.Attributes["handle"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("position_number")) { xmlPositionNumber_RR = xmlDocument_RR.DocumentElement.Attributes["position_number"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("position_name")) { xmlPositionName_RR = xmlDocument_RR.DocumentElement.Attributes["position_name"].Value; }
                        if (xmlDocument_RR.DocumentElement.HasAttribute("line_names")) { xmlLine_names_RR = xmlDocument_RR.DocumentElement.Attributes["line_names"].Value; }

                        List<string> lineNameList_RR = new List<string>();
                        // For example, "A;B" stays the single entry "A;B".
                        lineNameList_RR.Add(xmlLine_names_RR);

                        // добавка в словари с данными
                        BlockData blockData = new BlockData()
                        {
                            Type = "Unit",
                            Handle16 = Convert.ToString(Convert.ToInt64(item.Handle), 16).ToUpper(),
                            Handle10 = xmlHandle_RR,
                            PositionNumber = xmlPositionNumber_RR,
                            Position_name = xmlPositionName_RR,
                            LineNames = lineNameList_RR,
                        };

                        dictionary_Point_BlockData[visioHandle_RR] = blockData;
                        dictionary_Handle10_BlockData[xmlHandle_RR] = blockData;
                    }
                }
            }

            // Containers carry no DwgID of their own and are tied to the drawing through the unit
            // that owns them.
            if (Globals.ContainerList != null)
            {
                if (Globals.ContainerList.Count > 0)
                {
                    // The list is rebuilt here, so it holds only containers from this call.
                    container_List = new List<ContainerRecord>();
                    foreach (var cr in Globals.ContainerList)
                    {
                        // Find returns the first unit whose Handle equals the container's
                        // OwnerHandle. The container is kept only if such a unit exists and
                        // belongs to this drawing.
                        UnitRecord unit = Globals.UnitList.Find(item => item.Handle == cr.OwnerHandle);
                        if (unit == null || unit.DwgID != db.OriginalFileName) { continue; }
                         
                        ObjectId id = ObjectId.Null;
                        string hex16 = Convert.ToString(Convert.ToInt64(cr.Handle), 16).ToUpper();
                        // The container's handle is resolved the same way as a cable handle,
                        // decimal to hex to ObjectId.
                        id = RepStructShemaNew.HandleToObjectId(hex16, db);  // Перевод Handle 16 в ObjectId

                        // Handle10 keeps the decimal handle, and ID holds the resolved drawing
                        // object.
                        ContainerRecord containerRecord = new ContainerRecord()
                        {
                            Handle10 = cr.Handle,
                            ParentHandle = cr.OwnerHandle,
                            ID = id,
                            PositName = cr.PositName
                        };

                        container_List.Add(containerRecord);
                    }
                }
            }

            if (Globals.SectionList != null)
            {
                if (Globals.SectionList.Count > 0)
                {
                    section_List = new List<SectionRecord>();
                    foreach (var sr in Globals.SectionList)
                    {
                        // Sections are filtered by their own DwgID, unlike containers.
                        if (sr.DwgID != db.OriginalFileName) { continue; }

                        ObjectId id = ObjectId.Null;
                        string hex16 = Convert.ToString(Convert.ToInt64(sr.Handle), 16).ToUpper();
                        id = RepStructShemaNew.HandleToObjectId(hex16, db);  // Перевод Handle 16 в ObjectId

                        // Each section keeps its house name and floor number next to the resolved
                        // ObjectId and the decimal handle.
                        SectionRecord sectionRecord = new SectionRecord()
                        {
                            HouseName = sr.HouseName,
                            FloorNumber = sr.FloorNumber,
                            ID = id,
                            Handle = sr.Handle
                        };

                        section_List.Add(sectionRecord);
                    }
                }
            }

            // These assignments replace any earlier state in dwgBC. When a global list is null or
            // empty, the matching field receives the empty collection created at the top.
            dwgBC.notvisitedLines_HashSet_idsAll = notvisitedLines_HashSet_idsAll;
            dwgBC.lineFinderAll = lineFinderAll;
            dwgBC.lineDatalist = lineDataList;
            dwgBC.dictionary_Point_BlockData = dictionary_Point_BlockData;
            dwgBC.dictionary_Handle10_BlockData = dictionary_Handle10_BlockData;
            // The unitsList field receives the container records, not the unit BlockData, which
            // live only in the two dictionaries.
            dwgBC.unitsList = container_List;
            dwgBC.sectionList = section_List;

            return dwgBC;
        }

        /// <summary>
        /// Iterates the per-drawing entries of dict_dwgBC, keyed by file name, and saves the side
        /// database of each drawing that is not open as a document.
        /// </summary>
        public static void SaveChanges()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            foreach (KeyValuePair<string, DwgBC> kvp in dict_dwgBC)
            {
                // The full path is project_path + "\Dwg\" + key. For example, the key "A.dwg"
                // gives "<project>\Dwg\A.dwg".
                doc = BaseUtils.FindAcadDocByName(Globals.project_path + "\\Dwg\\" + kvp.Key);
                // A drawing that is open as a document is skipped, so only databases held outside
                // the editor are written here.
                if (doc == null)
                {
                    doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    // Only files that already exist on disk are overwritten, and a missing file is
                    // never created.
                    if (File.Exists(Globals.project_path + "\\Dwg\\" + kvp.Key))
                    {
                        // The database is written back to its own path in the file format given by
                        // Globals.DwgVersionTelrovex.
                        kvp.Value.db.SaveAs(Globals.project_path + "\\Dwg\\" + kvp.Key, Globals.DwgVersionTelrovex);
                    }
                }
            } // foreach
        }

        /// <summary>
        /// Computes the axis-aligned XY bounding box of the points, with Z forced to 0 in both
        /// results.
        /// </summary>
        private static void CalculateBounds(List<Point3d> points, out Point3d minPoint, out Point3d maxPoint)
        {
            // A null or empty list yields the origin for both corners, not an empty box.
            if (points == null || points.Count == 0)
            {
                minPoint = Point3d.Origin;
                maxPoint = Point3d.Origin;
                return;
            }

            // Both corners start at the first point, so a single point gives a zero-size box at
            // that point.
            minPoint = new Point3d(points[0].X, points[0].Y, 0);
            maxPoint = new Point3d(points[0].X, points[0].Y, 0);

            foreach (var point in points)
            {
                // The X and Y axes are updated separately. For example, starting from (1,5), the
                // point (3,2) lowers the minimum to (1,2) and raises the maximum to (3,5).
                if (point.X < minPoint.X) minPoint = new Point3d(point.X, minPoint.Y, 0);
                if (point.Y < minPoint.Y) minPoint = new Point3d(minPoint.X, point.Y, 0);

                if (point.X > maxPoint.X) maxPoint = new Point3d(point.X, maxPoint.Y, 0);
                if (point.Y > maxPoint.Y) maxPoint = new Point3d(maxPoint.X, point.Y, 0);
            }
        }
    }
}
