/*
 * Helpers that build a connection schema in AutoCAD from a WinForms tree whose node tags carry
 * StructUGOPosition and StructLinePosition records. DrawTree_Left_Right walks the tree recursively
 * and joins paired break boxes with orthogonal connectors made of single Line entities. It
 * registers the end segments of each connector in a StructLines list, which GetMinLinePositionY
 * later scans for the lowest occupied point. Other methods record line and break label positions,
 * place multileader labels, step along a line's UGO list to neighbouring floors through the
 * class's static ReportSectionList, and search and reorder tree nodes. They also maintain the
 * static UgoList grid, whose rows are Y indices; inserting a row shifts later rows without
 * touching the Y stored in each entry until ReindexUgoList renumbers them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelroVex;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using static TelroVex.LinePropertyForm;

namespace TelroVex
{
    static partial class RepStructShema
    {
        /// <summary>
        /// Recursive pass over Nodes that handles each node tagged with a StructUGOPosition that
        /// has a left break. It looks up that box and its horizontal partner (Hor_LinkHandle) in
        /// UGOPositions by handle. When neither box sits on a vertical break and both are on the
        /// same page, it draws a connector between them, then descends into the node's children.
        /// With Draw false nothing is drawn, no layer is checked and Lines stays unchanged, but the
        /// recursion still runs.
        /// </summary>
        private static void DrawTree_Left_Right(bool Draw, TreeNodeCollection Nodes,
                                                Document doc, Transaction tr,
                                                SectionRecord Section,
                                                double Scale, string Coeff,
                                                int Level,
                                                List<StructUGOPosition> UGOPositions,
                                                ref List<StructLines> Lines)
        {
            // Параметры чертежа
            Database db = doc.Database;
            // The current space is opened for write because every connector segment is appended to
            // it; a null or erased space ends the call before any drawing.
            BlockTableRecord Space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            if (Space == null || Space.IsErased == true) return;

            // Coeff stretches only the vertical step, and "1" skips parsing. Any other value is
            // converted by LineUtils.StringToDouble, so a factor of 1.5 with Globals.DeltaY 10 and
            // Scale 2 gives DeltaY 30, while DeltaX stays Globals.DeltaX * 2.
            double dCoeff = 1;
            if (Coeff != "1")
            {
                dCoeff = LineUtils.StringToDouble(Coeff);
            }

            double DeltaX = Globals.DeltaX * Scale;
            double DeltaY = Globals.DeltaY * Scale * dCoeff;

            // Remembers the incoming depth so the first break box found in this collection raises
            // Level once; later siblings and the recursive calls below then receive the raised
            // value.
            int NoDrawingLevel = Level;

            // Цикл по первому уровню вложения
            foreach (TreeNode tn in Nodes)
            {
                // Это соединительная коробка с обрывом
                if (tn.Tag != null && tn.Tag is StructUGOPosition && (tn.Tag as StructUGOPosition).BreakLeft.IsBreak)
                {
                    // Данные ящика
                    StructUGOPosition LeftNodeData = UGOPositions.Find(Item => Item.Handle == (tn.Tag as StructUGOPosition).Handle);
                    // Данные ответного ящика (сосед)
                    StructUGOPosition RightNodeData = UGOPositions.Find(Item => Item.Handle == (tn.Tag as StructUGOPosition).Hor_LinkHandle);

                    // Both boxes must be found in UGOPositions by handle; if either handle has no
                    // entry, the node draws nothing and only its children are visited.
                    if (LeftNodeData != null && RightNodeData != null)
                    {
                        // Если они не на разрывах
                        if (!LeftNodeData.BreakUp.IsBreak && !RightNodeData.BreakDown.IsBreak)
                        {
                            // Falls back to layer "0" when the section has no cable with the box's
                            // LineName. Otherwise the cable's own layer is used and, when drawing,
                            // CheckLayer is called for it first.
                            string Layer = "0";

                            CABEL_BY_LINE Line = Section.Cabels.Find(Item => Item.LineName == LeftNodeData.LineName);

                            if (Line != null)
                            {
                                Layer = Line.Layer;
                                if (Draw)
                                {
                                    BaseUtils.CheckLayer(db, tr, Layer, null);
                                }
                            }

                            // Угол
                            if (Level == NoDrawingLevel)
                            {
                                Level += 1;
                            }

                            // Boxes on different pages are not joined here; only boxes with equal
                            // PageNumber get a connector.
                            if (Draw && LeftNodeData.PageNumber == RightNodeData.PageNumber)
                            {
                                // Если это один и тот же шлейф
                                if (LeftNodeData.LineName == RightNodeData.BreakRight.LineName)
                                {
                                    // Same-loop route of five segments: out to the left by
                                    // DeltaX/2, up by DeltaY/2, across to DeltaX/2 right of the
                                    // partner, down to the partner's Y and in to the partner. For
                                    // example, DeltaX 40, DeltaY 20, a box at (100,0) and its
                                    // partner at (20,0) give (100,0) to (80,0) to (80,10) to
                                    // (30,10) to (30,0) to (20,0).
                                    string h1 = InnerAddLine(Space, tr, new Point3d(LeftNodeData.Position.X, LeftNodeData.Position.Y, 0), new Point3d(LeftNodeData.Position.X - DeltaX / 2, LeftNodeData.Position.Y, 0), Layer, Scale);
                                    InnerAddLine(Space, tr, new Point3d(LeftNodeData.Position.X - DeltaX / 2, LeftNodeData.Position.Y, 0), new Point3d(LeftNodeData.Position.X - DeltaX / 2, LeftNodeData.Position.Y + DeltaY / 2, 0), Layer, Scale);
                                    InnerAddLine(Space, tr, new Point3d(LeftNodeData.Position.X - DeltaX / 2, LeftNodeData.Position.Y + DeltaY / 2, 0), new Point3d(RightNodeData.Position.X + DeltaX / 2, LeftNodeData.Position.Y + DeltaY / 2, 0), Layer, Scale);
                                    InnerAddLine(Space, tr, new Point3d(RightNodeData.Position.X + DeltaX / 2, LeftNodeData.Position.Y + DeltaY / 2, 0), new Point3d(RightNodeData.Position.X + DeltaX / 2, RightNodeData.Position.Y, 0), Layer, Scale);
                                    string h2 = InnerAddLine(Space, tr, new Point3d(RightNodeData.Position.X + DeltaX / 2, RightNodeData.Position.Y, 0), new Point3d(RightNodeData.Position.X, RightNodeData.Position.Y, 0), Layer, Scale);

                                    // Only the two end segments, the ones touching the boxes, are
                                    // registered in Lines, each under its own box's page and the
                                    // section handle; the middle segments are drawn but not
                                    // listed.
                                    AddLineToList(db, tr, h1, LeftNodeData.PageNumber, Section.Handle, ref Lines);
                                    AddLineToList(db, tr, h2, RightNodeData.PageNumber, Section.Handle, ref Lines);
                                }
                                else
                                {
                                    // Different-loop route of four segments: it jogs further left
                                    // (3·DeltaX/4), rises a full DeltaY and drops straight onto
                                    // the partner's X. With the same numbers this gives (100,0) to
                                    // (70,0) to (70,20) to (20,20) to (20,0).
                                    string h1 = InnerAddLine(Space, tr, new Point3d(LeftNodeData.Position.X, LeftNodeData.Position.Y, 0), new Point3d(LeftNodeData.Position.X - 3 * DeltaX / 4, LeftNodeData.Position.Y, 0), Layer, Scale);
                                    InnerAddLine(Space, tr, new Point3d(LeftNodeData.Position.X - 3 * DeltaX / 4, LeftNodeData.Position.Y, 0), new Point3d(LeftNodeData.Position.X - 3 * DeltaX / 4, LeftNodeData.Position.Y + DeltaY, 0), Layer, Scale);
                                    InnerAddLine(Space, tr, new Point3d(LeftNodeData.Position.X - 3 * DeltaX / 4, LeftNodeData.Position.Y + DeltaY, 0), new Point3d(RightNodeData.Position.X, LeftNodeData.Position.Y + DeltaY, 0), Layer, Scale);
                                    string h2 = InnerAddLine(Space, tr, new Point3d(RightNodeData.Position.X, LeftNodeData.Position.Y + DeltaY, 0), new Point3d(RightNodeData.Position.X, RightNodeData.Position.Y, 0), Layer, Scale);

                                    AddLineToList(db, tr, h1, LeftNodeData.PageNumber, Section.Handle, ref Lines);
                                    AddLineToList(db, tr, h2, RightNodeData.PageNumber, Section.Handle, ref Lines);
                                }
                            }
                        }
                    }
                }

                // Children are visited whether or not this node drew anything, so break boxes at
                // any depth are handled.
                if (tn.Nodes.Count > 0)
                {
                    DrawTree_Left_Right(Draw, tn.Nodes, doc, tr, Section, Scale, Coeff, Level, UGOPositions, ref Lines);
                }
            }

            if (Level != NoDrawingLevel)
            {
                Level -= 1;
            }
        }

        /// <summary>
        /// Adds a StructLines entry only when the handle resolves to a non-erased Line, opened for
        /// read through the caller's transaction tr. A null ObjectId, an erased object or another
        /// entity type leaves the list untouched.
        /// </summary>
        private static void AddLineToList(Database db, Transaction tr, string LineHandle, int PageNumber, string SectionHandle, ref List<StructLines> Lines)
        {
            ObjectId LineObjId = BaseUtils.GetObjectIDByHandle(db, LineHandle);

            if (LineObjId != ObjectId.Null && LineObjId.IsErased == false)
            {
                DBObject dbObject = tr.GetObject(LineObjId, OpenMode.ForRead);

                if (dbObject != null && dbObject.IsErased == false)
                {
                    if (dbObject is Line)
                    {
                        Lines.Add(new StructLines(dbObject as Line, PageNumber, SectionHandle, ""));
                    }
                }
            }
        }

        /// <summary>
        /// Creates one Line in btr inside transaction tr and returns its handle as the decimal
        /// string of Handle.Value, the form the callers pass back to AddLineToList. Z of both
        /// points is forced to 0, colour index 256 makes the colour ByLayer, and Scale is reused as
        /// the linetype scale.
        /// </summary>
        private static string InnerAddLine(BlockTableRecord btr, Transaction tr, Point3d StartPoint2, Point3d EndPoint2, string Layer, double Scale)
        {
            string ret = "";

            using (Line pLine = new Line())
            {
                pLine.StartPoint = new Point3d(StartPoint2.X, StartPoint2.Y, 0);
                pLine.EndPoint = new Point3d(EndPoint2.X, EndPoint2.Y, 0);
                pLine.ColorIndex = 256;
                pLine.Layer = Layer;
                pLine.LinetypeScale = Scale;

                btr.AppendEntity(pLine);
                // After AddNewlyCreatedDBObject the transaction owns the line, so disposing it at
                // the end of the using block only closes it; the handle is read before that, while
                // the object is still open.
                tr.AddNewlyCreatedDBObject(pLine, true);

                ret = pLine.ObjectId.Handle.Value.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Adds a label position for a line once per (LineName, SectionName, FloorNumber) triple. A
        /// later call with the same triple does nothing, even with other coordinates or another
        /// page, because PageNumber is not part of that key.
        /// </summary>
        public static void CreateLinePosition(bool Draw, string SectionName, string LineName, int PageNumber, int FloorNumber, double X1, double Y1, double X2, double Y2, string UGO1_Handle, string UGO_Handle2, double DeltaX, bool UGO_VOID, ref List<StructLinePosition> LinePositions)
        {
            StructLinePosition LinePosition = LinePositions.Find(Item => Item.LineName == LineName && Item.SectionName == SectionName && Item.FloorNumber == FloorNumber);
            if (LinePosition == null)
            {
                LinePosition = new StructLinePosition();
                LinePosition.SectionName = SectionName;
                LinePosition.LineName = LineName;
                // UGO_VOID moves the start left by DeltaX and puts the leader halfway back, at X1
                // - DeltaX/2; otherwise the start stays and the leader sits DeltaX/2 to the right.
                // For example, X1 100 and DeltaX 40 give X1 60 and leader X 80 when void,
                // otherwise X1 100 and leader X 120.
                if (UGO_VOID)
                {
                    LinePosition.X1 = X1 - DeltaX;
                }
                else
                {
                    LinePosition.X1 = X1;
                }
                LinePosition.Y1 = Y1;
                LinePosition.X2 = X2;
                LinePosition.Y2 = Y2;
                LinePosition.PageNumber = PageNumber;
                LinePosition.FloorNumber = FloorNumber;

                // The key handle is the two UGO handles joined with no separator.
                LinePosition.Handle = UGO1_Handle + UGO_Handle2;

                // With Draw false, LeaderX and LeaderY are left as constructed and only LeaderText
                // is set, to empty.
                if (Draw)
                {
                    if (UGO_VOID)
                    {
                        LinePosition.LeaderX = X1 - DeltaX / 2;
                    }
                    else
                    {
                        LinePosition.LeaderX = X1 + DeltaX / 2;
                    }
                    LinePosition.LeaderY = Y2;
                    LinePosition.LeaderText = LineName;
                }
                else
                {
                    LinePosition.LeaderText = "";
                }

                LinePositions.Add(LinePosition);
            }
        }

        /// <summary>
        /// Unlike CreateLinePosition this never looks for an existing entry, so each call appends.
        /// The leader is placed DeltaX/2 left of the end point X2 at height Y2; for example, X2 200
        /// and DeltaX 40 put it at X 180.
        /// </summary>
        public static void CreateBreakPosition(bool Draw, string SectionName, string LineName, int PageNumber, int FloorNumber, double X1, double Y1, double X2, double Y2, string UGO1_Handle, string UGO_Handle, double DeltaX, ref List<StructLinePosition> BreakPositions)
        {
            StructLinePosition LinePosition = new StructLinePosition();
            LinePosition.SectionName = SectionName;
            LinePosition.LineName = LineName;
            LinePosition.X1 = X1;
            LinePosition.Y1 = Y1;
            LinePosition.X2 = X2;
            LinePosition.Y2 = Y2;
            LinePosition.PageNumber = PageNumber;
            LinePosition.FloorNumber = FloorNumber;

            LinePosition.Handle = UGO1_Handle + UGO_Handle;

            if (Draw)
            {
                LinePosition.LeaderX = X2 - DeltaX / 2;
                LinePosition.LeaderY = Y2;
                LinePosition.LeaderText = LineName;
            }
            else
            {
                LinePosition.LeaderText = "";
            }

            BreakPositions.Add(LinePosition);
        }

        /// <summary>
        /// Collects the LineName of each cable whose UGO_list holds an entry with this handle, in
        /// the order of Cabels. An empty handle returns an empty list, and a name appears twice if
        /// two cables with that name both contain the UGO.
        /// </summary>
        public static List<string> GetLinesByUGO(string UgoHandle, List<CABEL_BY_LINE> Cabels)
        {
            List<string> ret = new List<string>();

            if (UgoHandle != "")
            {
                foreach (CABEL_BY_LINE cabel in Cabels)
                {
                    if (cabel.UGO_list.Count > 0)
                    {
                        UGO UgoData = cabel.UGO_list.Find(Item => Item.Handle == UgoHandle);
                        if (UgoData != null)
                        {
                            ret.Add(cabel.LineName);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the section name (from GetSectionName with house and floor) of the UGO that
        /// follows FistUgoHandle on line LineName. It stops at the first cable, in any section of
        /// ReportSectionList, that has LineName and contains the start UGO. It then takes the entry
        /// after the start one in the list GetUgoListByLine returns for that line, and searches
        /// every section's cables, whatever their line, for that handle; the first section holding
        /// it wins.
        /// </summary>
        public static string GetNextFloor(string FistUgoHandle, string LineName)
        {
            string ret = "";

            foreach (SectionRecord s in ReportSectionList)
            {
                foreach (CABEL_BY_LINE cabel in s.Cabels)
                {
                    if (cabel.LineName == LineName)
                    {
                        UGO FirstUGO = cabel.UGO_list.Find(Item => Item.Handle == FistUgoHandle);
                        if (FirstUGO != null)
                        {
                            List<UGO> UGO_list = GetUgoListByLine(cabel.LineName);
                            for (int i = 0; i < UGO_list.Count; i++)
                            {
                                if (UGO_list[i].Handle == FirstUGO.Handle)
                                {
                                    // The last UGO in the list has no successor, so the loop runs
                                    // out and the method returns an empty string.
                                    if ((i + 1) < UGO_list.Count)
                                    {
                                        foreach (SectionRecord ss in ReportSectionList)
                                        {
                                            foreach (CABEL_BY_LINE cabel2 in ss.Cabels)
                                            {
                                                UGO NextUGO = cabel2.UGO_list.Find(Item => Item.Handle == UGO_list[i + 1].Handle);
                                                if (NextUGO != null)
                                                {
                                                    ret = GetSectionName(ss.HouseName, ss.FloorNumber);
                                                    return ret;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Once the first cable holding the start UGO is found, the result is
                            // final: later cables with the same LineName are not examined, even
                            // when no next section was found.
                            ret = "";
                            return ret;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Mirror of GetNextFloor that steps to index i - 1. The first UGO on the line, an unknown
        /// handle or a line name with no cable all give an empty string.
        /// </summary>
        public static string GetPreviousFloor(string FistUgoHandle, string LineName)
        {
            string ret = "";

            foreach (SectionRecord s in ReportSectionList)
            {
                foreach (CABEL_BY_LINE cabel in s.Cabels)
                {
                    if (cabel.LineName == LineName)
                    {
                        UGO FirstUGO = cabel.UGO_list.Find(Item => Item.Handle == FistUgoHandle);
                        if (FirstUGO != null)
                        {
                            List<UGO> UGO_list = GetUgoListByLine(cabel.LineName);
                            for (int i = 0; i < UGO_list.Count; i++)
                            {
                                if (UGO_list[i].Handle == FirstUGO.Handle)
                                {
                                    if ((i - 1) >= 0)
                                    {
                                        foreach (SectionRecord ss in ReportSectionList)
                                        {
                                            foreach (CABEL_BY_LINE cabel2 in ss.Cabels)
                                            {
                                                UGO NextUGO = cabel2.UGO_list.Find(Item => Item.Handle == UGO_list[i - 1].Handle);
                                                if (NextUGO != null)
                                                {
                                                    ret = GetSectionName(ss.HouseName, ss.FloorNumber);
                                                    return ret;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            return ret;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the lowest Y among endpoints of listed lines on PageNumber that lie at or right
        /// of StartX; the result is never higher than StartY, since that is the starting value. An
        /// empty SectionHandle accepts every section. For example, StartY 0, StartX 50 and
        /// endpoints (60,-30) and (40,-80) give -30, because the second endpoint is left of StartX.
        /// </summary>
        public static double GetMinLinePositionY(List<StructLines> Lines, double StartX, double StartY, int PageNumber, string SectionHandle)
        {
            double Min = StartY;

            foreach (StructLines line in Lines)
            {
                if (line.PageNumber == PageNumber)
                {
                    if (SectionHandle == "" || (SectionHandle != "" && line.SectionHandle == SectionHandle))
                    {
                        // Start and end points are tested separately, so a line crossing StartX
                        // contributes only its end that lies at or right of StartX.
                        if (line.OneLine.StartPoint.Y < Min)
                        {
                            if (line.OneLine.StartPoint.X >= StartX)
                            {
                                Min = line.OneLine.StartPoint.Y;
                            }
                        }
                        if (line.OneLine.EndPoint.Y < Min)
                        {
                            if (line.OneLine.EndPoint.X >= StartX)
                            {
                                Min = line.OneLine.EndPoint.Y;
                            }
                        }                       

                    }
                }
            }

            return Min;
        }

        /// <summary>
        /// Builds an MText multileader whose arrow sits at StartPoint and whose last vertex is
        /// offset from it by DeltaX and DeltaY times Scale. It appends the leader to btr within tr
        /// and returns its handle as a decimal string. The text location adds 2·Scale, matching
        /// DoglegLength, so with Scale 1, DeltaX 10 and DeltaY 5 from (0,0), the arrow is at (0,0),
        /// the landing vertex at (10,5) and the text at (12,5).
        /// </summary>
        public static string InsertLeaderAtPoint(BlockTableRecord btr, Transaction tr, Point3d StartPoint, double DeltaX, double DeltaY, double Scale, double TextHeight, string LineName, bool ShowFrame, bool ShowArrow, bool TextRight)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            string ret = "";

            using (MLeader pML = new MLeader())
            {
                pML.SetDatabaseDefaults();
                pML.ContentType = ContentType.MTextContent;

                MText mt = new MText();
                mt.SetDatabaseDefaults();
                mt.Contents = LineName;
                mt.Location = new Point3d(StartPoint.X + 2 * Scale + DeltaX * Scale, StartPoint.Y + DeltaY * Scale, 0);
                mt.ColorIndex = 256;
                pML.MText = mt;

                pML.TextHeight = TextHeight;
                pML.EnableDogleg = true;
                pML.EnableFrameText = ShowFrame;
                pML.EnableLanding = true;
                pML.LandingGap = 0.5;
                pML.EnableAnnotationScale = false;

                // Setting Scale can raise an AutoCAD runtime exception; in that case the
                // scale-dependent properties are reset and creation continues.
                try
                {
                    pML.Scale = Scale;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    pML.ResetScaleDependentProperties();
                }

                // Arrow size equals the text height and does not depend on Scale.
                pML.ArrowSize = TextHeight;
                pML.DoglegLength = 2 * Scale;

                ObjectId ArrowSymbolId;
                // When no arrow is wanted, the block found by GetArrowObjectId is assigned; if
                // that lookup returns ObjectId.Null, the default arrow stays.
                if (!ShowArrow)
                {
                    ArrowSymbolId = GetArrowObjectId("_NONE");
                    if (ArrowSymbolId != ObjectId.Null)
                    {
                        pML.ArrowSymbolId = ArrowSymbolId;
                    }
                }

                int Leader = pML.AddLeader();
                pML.AddLeaderLine(Leader);
                pML.AddFirstVertex(Leader, new Point3d(StartPoint.X, StartPoint.Y, 0));
                pML.AddLastVertex(Leader, new Point3d(StartPoint.X + DeltaX * Scale, StartPoint.Y + DeltaY * Scale, 0));

                // TextRight only switches the text alignment; for both left and right leader
                // directions the text attaches at its middle.
                if (TextRight)
                {
                    pML.TextAlignmentType = TextAlignmentType.RightAlignment;
                }
                else
                {
                    pML.TextAlignmentType = TextAlignmentType.LeftAlignment;
                }

                pML.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
                pML.SetTextAttachmentType(TextAttachmentType.AttachmentMiddle, LeaderDirectionType.RightLeader);
                pML.SetTextAttachmentType(TextAttachmentType.AttachmentMiddle, LeaderDirectionType.LeftLeader);
                // The layer comes from the XML entry for Globals.Const_Leads and is checked in the
                // active document's database. When CheckLayer returns false, the leader and text
                // keep their default layer.
                StructLayer Layer = XmlUtils.GetLayerFromXML(Globals.Const_Leads);
                if (BaseUtils.CheckLayer(db, tr, Layer.LayerName, null))
                {
                    pML.Layer = Layer.LayerName;
                    mt.Layer = Layer.LayerName;
                }

                pML.ColorIndex = 256;

                btr.AppendEntity(pML);
                tr.AddNewlyCreatedDBObject(pML, true);

                ret = pML.ObjectId.Handle.Value.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Returns the ObjectId of the block named newArrName in the block table of the active
        /// document. It temporarily sets DIMBLK to that name, which makes AutoCAD add that
        /// arrowhead block definition to the drawing, then sets DIMBLK back. The system variable is
        /// therefore restored, but the block stays in the drawing.
        /// </summary>
        private static ObjectId GetArrowObjectId(string newArrName)
        {
            // BEGIN function.

            ObjectId id = ObjectId.Null;

            Document doc =
               Autodesk.AutoCAD.ApplicationServices.Core.Application.
               DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

#pragma warning disable CS0252 // Возможно, использовано непреднамеренное сравнение ссылок: для левой стороны требуется приведение
            string oldArrName =
               Autodesk.AutoCAD.ApplicationServices.Core.Application.
               GetSystemVariable("DIMBLK") as string;
#pragma warning restore CS0252 // Возможно, использовано непреднамеренное сравнение ссылок: для левой стороны требуется приведение

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(
               "DIMBLK", newArrName
            );

            // The previous arrow is restored by name. An empty DIMBLK means the default arrow,
            // which is set back with ".".
            if (oldArrName.Length != 0)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(
                   "DIMBLK", oldArrName
                );
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(
                   "DIMBLK", "."
                );
            }

            // The document is locked and a separate transaction is started only to read the block
            // table; it commits without writing anything.
            using (doc.LockDocument())
            {
                using (Transaction tr =
                  db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl;

                    acBlkTbl =
                       tr.GetObject(db.BlockTableId,
                       OpenMode.ForRead) as BlockTable;

                    // Is this block already in there?
                    if ((acBlkTbl != null) && (acBlkTbl.IsErased == false))
                    {
                        id = acBlkTbl[newArrName];
                    }

                    tr.Commit();
                }
            }

            // END function.
            return id;
        }

        /// <summary>
        /// Looks only at the direct children in Nodes, not deeper levels, and returns true as soon
        /// as one is tagged with a StructLinePosition.
        /// </summary>
        public static bool GetIsLine(TreeNodeCollection Nodes)
        {
            bool ret = false;

            foreach (TreeNode Nod in Nodes)     // Первый срез
            {
                if (Nod.Tag != null && Nod.Tag is StructLinePosition)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Depth-first, pre-order search: each top-level node is checked, then its whole subtree,
        /// before the next top-level node, and the first match in that order is returned. Only
        /// nodes tagged StructUGOPosition can match; a null or empty Handle returns null without
        /// searching.
        /// </summary>
        public static TreeNode FindTreeNodeByHandle(string Handle, TreeView Tree)
        {
            TreeNode ret = null;

            if (Handle != null && Handle != "")
            {
                foreach (TreeNode Node in Tree.Nodes)
                {
                    if (Node.Tag != null && Node.Tag is StructUGOPosition)      // Является ли узел UGO-шной
                    {
                        StructUGOPosition ugoPosition = Node.Tag as StructUGOPosition;
                        if (ugoPosition.Handle == Handle)
                        {
                            ret = Node;
                            return ret;
                        }
                    }

                    ret = FindChildNodeByHandle(Node, Handle);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }
            
            return ret;
        }


        /// <summary>
        /// Recursive part of FindTreeNodeByHandle that checks each child before descending into it.
        /// Node itself is not compared, and a null Node, or one with no matching descendant,
        /// returns null.
        /// </summary>
        public static TreeNode FindChildNodeByHandle(TreeNode Node, string Handle)
        {
            TreeNode ret = null;

            if (Node != null)
            {
                foreach (TreeNode ChildNode in Node.Nodes)
                {
                    if (ChildNode.Tag != null && ChildNode.Tag is StructUGOPosition)
                    {
                        StructUGOPosition ugoPosition = ChildNode.Tag as StructUGOPosition;
                        if (ugoPosition.Handle == Handle)
                        {
                            ret = ChildNode;
                            return ret;
                        }
                    }

                    ret = FindChildNodeByHandle(ChildNode, Handle);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same pre-order walk as FindTreeNodeByHandle, but it matches nodes tagged
        /// StructLinePosition by LineName. LineName is not checked first, so null matches only a
        /// position whose LineName is null.
        /// </summary>
        public static TreeNode FindLineByName(string LineName, TreeView Tree)
        {
            TreeNode ret = null;

                foreach (TreeNode Node in Tree.Nodes)
                {
                    if (Node.Tag != null && Node.Tag is StructLinePosition)
                    {
                        StructLinePosition linePosition = Node.Tag as StructLinePosition;
                        if (linePosition.LineName == LineName)
                        {
                            ret = Node;
                            return ret;
                        }
                    }

                    ret = FindLineByName_Children(Node, LineName);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            

            return ret;
        }


        /// <summary>
        /// Descends through Node's subtree without comparing Node itself; Node must not be null.
        /// </summary>
        public static TreeNode FindLineByName_Children(TreeNode Node, string LineName)
        {
            TreeNode ret = null;

                foreach (TreeNode ChildNode in Node.Nodes)
                {
                    if (ChildNode.Tag != null && ChildNode.Tag is StructLinePosition)
                    {
                        StructLinePosition linePosition = ChildNode.Tag as StructLinePosition;
                        if (linePosition.LineName == LineName)
                        {
                            ret = ChildNode;
                            return ret;
                        }
                    }

                    ret = FindLineByName_Children(ChildNode, LineName);
                    if (ret != null)
                    {
                        return ret;
                    }
                }


            return ret;
        }

        /// <summary>
        /// Searches only the direct children and returns the first UGO node that is a link carrying
        /// LineName, or null.
        /// </summary>
        public static TreeNode FindChildLink(TreeNode Node, string LineName)
        {
            TreeNode ret = null;

            foreach (TreeNode ChildNode in Node.Nodes)
            {
                if (ChildNode.Tag != null && ChildNode.Tag is StructUGOPosition)
                {
                    StructUGOPosition ugoPosition = ChildNode.Tag as StructUGOPosition;
                    if (ugoPosition.LineName == LineName && ugoPosition.IsLink == true)
                    {
                        ret = ChildNode;
                        return ret;
                    }
                }
            }       

            return ret;
        }

        /// <summary>
        /// Returns the largest Y of any StructUGOPosition tag in the subtree, Node included.
        /// Because the start value is 0, a null Node, a subtree with no UGO tags, or one whose Y
        /// values are all negative yields 0.
        /// </summary>
        public static double GetMaxY_Children(TreeNode Node, int? MaxX)
        {
            double ret = 0;

            if (Node != null)
            {
                if (Node.Tag != null && Node.Tag is StructUGOPosition)
                {
                    double Y = (Node.Tag as StructUGOPosition).Y;
                    if (Y > ret)
                    {
                        ret = Y;
                    }
                }

                foreach (TreeNode ChildNode in Node.Nodes)
                {
                    double Y = GetMaxY_Children(ChildNode, MaxX);
                    if (Y > ret)
                    {
                        ret = Y;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same walk as GetMaxY_Children but over X, with the same floor of 0 and 0 for a null
        /// node.
        /// </summary>
        public static double GetNodeMaxX(TreeNode Node)
        {
            double ret = 0;

            if (Node != null)
            {
                if (Node.Tag != null && Node.Tag is StructUGOPosition)
                {
                    StructUGOPosition ugoPosition = Node.Tag as StructUGOPosition;
                    if (ugoPosition.X > ret)
                    {
                        ret = ugoPosition.X;
                    }
                }

                foreach (TreeNode ChildNode in Node.Nodes)
                {
                    double r = GetNodeMaxX(ChildNode);
                    if (r > ret)
                    {
                        ret = r;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Applies MoveLinksUp to each top-level node, which in turn reaches every level. Tree
        /// itself is never replaced, so the ref passes the same view back.
        /// </summary>
        public static void Move_Links_Up(ref TreeView Tree)
        {
            foreach (TreeNode tn in Tree.Nodes)
            {
                MoveLinksUp(tn);
            }
        }

        /// <summary>
        /// For a node whose direct children include both a link UGO and a line position, it
        /// rebuilds the children so that link UGOs come first, ordered by LineName, followed by
        /// line positions. The children are replaced by clones with their subtrees, so references
        /// to the old child nodes held elsewhere no longer point into the tree. Nodes whose
        /// children lack either kind keep their order.
        /// </summary>
        private static void MoveLinksUp(TreeNode Node)
        {
            if (Node.Nodes.Count > 0)
            {
                bool HasLinks = false;
                bool HasLines = false;

                foreach (TreeNode tn in Node.Nodes)
                {
                    if (tn.Tag != null && tn.Tag is StructUGOPosition && (tn.Tag as StructUGOPosition).IsLink)
                    {
                        HasLinks = true;
                    }

                    if (tn.Tag != null && tn.Tag is StructLinePosition)
                    {
                        HasLines = true;
                    }

                    if (HasLinks && HasLines)
                        break;
                }

                if (HasLinks && HasLines)
                {
                    List<TreeNode> Nodes = new List<TreeNode>();

                    foreach (TreeNode tn in Node.Nodes)
                    {
                        TreeNode newref = (TreeNode)tn.Clone();
                        Nodes.Add(newref);
                    }

                    Node.Nodes.Clear();

                    // Ranks are link UGO 0 and line position 1, and a tag of neither kind also
                    // ranks 0. A pair with a null tag compares as equal, two line positions
                    // compare as equal, and two rank-0 nodes compare by LineName using the
                    // culture-sensitive string.CompareTo.
                    Nodes.Sort((Node1, Node2) =>
                    {
                        int ret = 0;
                        if (Node1.Tag != null && Node2.Tag != null)
                        {
                            int Compare1 = 0;
                            int Compare2 = 0;

                            if (Node1.Tag is StructUGOPosition && (Node1.Tag as StructUGOPosition).IsLink)
                            {
                                Compare1 = 0;
                            }
                            else if (Node1.Tag is StructLinePosition)
                            {
                                Compare1 = 1;
                            }

                            if (Node2.Tag is StructUGOPosition && (Node2.Tag as StructUGOPosition).IsLink)
                            {
                                Compare2 = 0;
                            }
                            else if(Node2.Tag is StructLinePosition)
                            {
                                Compare2 = 1;
                            }

                            if (Compare1 > Compare2)
                            {
                                ret = 1;
                            }
                            else if (Compare1 < Compare2)
                            {
                                ret = -1;
                            }
                            else if (Compare1 == 0 && Compare2 == 0)
                            {
                                string linename1 = (Node1.Tag as StructUGOPosition).LineName;
                                string linename2 = (Node2.Tag as StructUGOPosition).LineName;

                                StructLineName linename1_struct = LineUtils.DecodeLineName(linename1);
                                StructLineName linename2_struct = LineUtils.DecodeLineName(linename2);

                                ret = linename1.CompareTo(linename2);
                            }
                        }

                        return ret;
                    });

                    foreach (TreeNode tn in Nodes)
                    {
                        Node.Nodes.Add(tn);
                    }
                }
            }

            // Recursion runs after any reordering, on the nodes now in the collection, so every
            // level is processed once.
            foreach (TreeNode tn in Node.Nodes)
            {
                MoveLinksUp(tn);
            }
        }


        // Вставка УГО в массив
        public static bool WriteUgo(int X, int Y, StructUGOPosition aUGO)
        {
            // Stores aUGO at column X of row Y in the static UgoList grid, overwriting any entry
            // there, and returns true. An out-of-range row or column, or an empty row, leaves the
            // grid unchanged and returns false. The X and Y fields of aUGO are not updated here.
            bool ret = false;

            if (Y >= 0 && UgoList.Count >= 0 && Y < UgoList.Count)
            {
                StructUGOPosition[] Row = UgoList[Y];
                if (Row.Length != 0 && X < Row.Length && X >= 0)
                {
                    Row[X] = aUGO;
                    ret = true;
                }
            }

            return ret;
        }

        // Чтение УГО из массива
        public static StructUGOPosition ReadUgo(string UgoHandle)
        {
            // Scans rows from first to last and each row from index 0 upward, and returns the
            // first entry with this handle, or null.
            StructUGOPosition ret = null;

            foreach (StructUGOPosition[] Row in UgoList)
            {
                foreach (StructUGOPosition ugo in Row)
                {
                    if (ugo != null && ugo.Handle == UgoHandle)
                    {
                        ret = ugo;
                        return ret;
                    }
                }
            }

            return ret;
        }

        // Удаление УГО из массива
        public static void DeleteUgo(string UgoHandle)
        {
            // Clears only the first cell holding the handle; the row keeps its length, so the
            // other entries stay in their columns.
            foreach (StructUGOPosition[] Row in UgoList)
            {
                for (int j = 0; j < Row.Length; j++)
                {
                    StructUGOPosition ugo = Row[j];

                    if (ugo != null && ugo.Handle == UgoHandle)
                    {
                        Row[j] = null;
                        return;
                    }
                }
            }
        }

        // Вставить строку в указанном месте и перенумеровать оставшиеся строки
        public static void InsertRow(int RowNumber)
        {
            // The new row takes its width from row 0; with an empty list or a null first row, it
            // has zero columns.
            int length = 0;

            if (UgoList.Count > 0 )
            {
                if(UgoList[0] != null)
                    length = UgoList[0].Length;
            }

            StructUGOPosition[] NewRow = new StructUGOPosition[length];

            // Within the current rows, a blank row is inserted and later rows shift down by one.
            // Beyond them, blank rows are appended until index RowNumber exists; for example,
            // Count 3 and RowNumber 5 append three rows to reach Count 6. A negative RowNumber
            // reaches Insert, which throws ArgumentOutOfRangeException.
            if (RowNumber <= UgoList.Count - 1)
            {
                UgoList.Insert(RowNumber, NewRow);
            }
            else
            {
                while (RowNumber > UgoList.Count - 1)
                {
                    UgoList.Add(new StructUGOPosition[length]);
                }
            }
        }

        // Переиндексация массива УГО после вставки или удаления строки
        public static void ReindexUgoList(int RowNumber)
        {
            // Sets each entry's Y to the index of the row it sits in and leaves X unchanged. For
            // example, after InsertRow(2), an entry that was in row 2 now sits at index 3 and
            // reads Y 3.
            for (int i = 0; i < UgoList.Count; i++)
            {
                StructUGOPosition[] Row = UgoList[i];
                foreach (StructUGOPosition ugo in Row)
                {
                    if (ugo != null)
                    {
                        ugo.Y = i;
                    }
                }
            }
        }
    }
}
