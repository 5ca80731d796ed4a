/*
 * Creates and prepares drawing layers, adjusts draw order, reads layer and linetype information,
 * computes polar points and zooms the current view to a set of objects. CheckLayer and
 * CheckRangeLayer work inside a transaction the caller owns. They read the layer and linetype
 * tables, fill in a new LayerTableRecord and add it to the layer table. CheckLayer takes the
 * linetype, color and weight from the XML layer settings, runs the linetype name through
 * LineType_EnglishToRussian and the weight text through GetLineWeight, and loads a missing
 * linetype from the installation's .lin file. GetLayer and GetLineTypeByName start and end their
 * own transactions, so they must not be relied on to see uncommitted changes made in the caller's
 * transaction.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using System.Windows.Forms;

namespace TelroVex
{
    public static partial class BaseUtils
    {
        #region CheckLayer
        /// <summary>
        /// Makes sure a layer with the given name (or the code it resolves to) exists and can be
        /// used. It returns true when the layer was added or already existed, and false for a null
        /// or empty name or when adding the record throws an AutoCAD exception. The caller's
        /// transaction must still be open, and the caller must commit it for a new layer to be
        /// kept.
        /// </summary>
        public static bool CheckLayer(Database db, Transaction tr, string LayerName, Color ColorDefault = null)
        {
            bool IsLayerAdd = false;
            // The null and empty test must come before StartsWith, because calling it on a null
            // name would throw.
            if (LayerName == "" || LayerName == null) { return false; }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // A name starting with "20" is treated as an id and replaced by the "code" attribute
            // of the matching node under the XML "layers" element. If no node has that id,
            // SelectSingleNode returns null and reading its Attributes throws.
            if (LayerName.StartsWith("20"))
            {
                LayerName = Globals.xmlSettings.DocumentElement.SelectSingleNode("//layers").SelectSingleNode("*[@id='" + LayerName + "']").Attributes["code"].Value;
            }
            string Color;
            string LineType;
            string Weight;
            LayerTable acLyrTbl;
            acLyrTbl = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

            // New layer: its properties come from the XML entry with this name. An existing layer
            // is only thawed and unlocked in the else branch further down.
            if (!acLyrTbl.Has(LayerName))
            {
                using (LayerTableRecord acLyrTblRec = new LayerTableRecord())
                {
                    acLyrTblRec.Name = LayerName;
                    StructLayer ly = new StructLayer(); 

                    // The properties are read from the XML entry looked up by the resolved name.
                    // They are applied only when the returned LayerName matches that name.
                    ly = XmlUtils.GetLayerFromXMLbyName(LayerName);
                        // Layers in the "УГО" and "Прочее" sections always get a continuous
                        // linetype, whatever their XML entry says.
                        if (ly.Section == "УГО" || ly.Section == "Прочее")
                        {
                            LineType = LineType_EnglishToRussian("Continuous");
                        }
                        else
                        {
                            LineType = LineType_EnglishToRussian(ly.LineType);
                        }

                        // When the returned entry does not carry this name, the layer falls back
                        // to the fixed color "7", weight "0" and a continuous linetype.
                        if (ly.LayerName == LayerName)
                        {
                            Color = ly.Color;
                            Weight = ly.Weight;
                        }
                        else
                        {
                            Color = "7";
                            Weight = "0";
                            LineType = LineType_EnglishToRussian("Continuous");
                        }


                    LinetypeTable acLinTbl;
                    acLinTbl = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                    // When the linetype is missing from the drawing, it is loaded from the
                    // installed .lin file. Has is checked again afterwards because the file may
                    // not define that name. In that case the record keeps its default linetype and
                    // the layer is still created.
                    if (acLinTbl.Has(LineType))
                    {
                        acLyrTblRec.LinetypeObjectId = acLinTbl[LineType];
                    }
                    else
                    {
                        try
                        {
                            db.LoadLineTypeFile(LineType, Globals.install_path + "\\Common\\TelroVex.lin");
                            if (acLinTbl.Has(LineType))
                            {
                            acLyrTblRec.LinetypeObjectId = acLinTbl[LineType];
                            }
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            doc.Editor.WriteMessage(ex.Message);
                        }
                    }

                    // A color passed in by the caller takes precedence over the XML color.
                    if (ColorDefault != null)
                    {
                        acLyrTblRec.Color = ColorDefault;
                    }
                    else
                    {
                        if (Color != "")
                        {
                            // Values below 10 are applied as an ACI index. Larger values are
                            // parsed as a byte and converted through ColorByte_To_RGB. A
                            // non-numeric string makes int.Parse throw, and a value above 255
                            // makes byte.Parse throw. Neither throw is caught here.
                            if (int.Parse(Color) < 10)
                            {
                                acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, Int16.Parse(Color));
                            }
                            else
                            {
                                byte x = byte.Parse(Color);
                                StructRGB sr = UtilsGraphic.ColorByte_To_RGB(x);
                                acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(sr.Red, sr.Green, sr.Blue);
                            }
                        }
                    }

                    // An empty weight leaves the record's default lineweight. Weight text not
                    // listed in GetLineWeight gives LineWeight000.
                    if (Weight != "")
                    {
                        acLyrTblRec.LineWeight = GetLineWeight(Weight);
                    }


                    // The table is opened for write only at this point. The record must be added
                    // to the table before AddNewlyCreatedDBObject registers it with the
                    // transaction.
                    try
                    {
                        acLyrTbl.UpgradeOpen();
                        acLyrTbl.Add(acLyrTblRec);
                        tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        IsLayerAdd = true;
                        // Transparency is set only on the "Прочее" section with weight text
                        // exactly "1", after the record is already in the database.
                        if (Weight == "1" && ly.Section == "Прочее")
                        {
                            acLyrTblRec.Transparency = new Autodesk.AutoCAD.Colors.Transparency(127);
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        doc.Editor.WriteMessage(ex.Message);
                    }
                }
            }
            else
            {
                // Layer "0" is made current before the existing layer is opened for write.
                if (acLyrTbl.Has("0"))
                {
                    db.Clayer = acLyrTbl["0"];
                }
                // An existing layer record that is neither erased nor disposed is thawed and
                // unlocked. Any failure in either step is swallowed, so one failing step does not
                // stop the other.
                LayerTableRecord acLyrTblRec1 = tr.GetObject(acLyrTbl[LayerName], OpenMode.ForWrite) as LayerTableRecord;

                if (!acLyrTblRec1.IsErased && !acLyrTblRec1.IsDisposed)
                {
                    try
                    {
                        if (acLyrTblRec1.IsFrozen)
                        {
                            acLyrTblRec1.IsFrozen = false;
                        }
                    }
                    catch { }

                    try
                    {
                        if (acLyrTblRec1.IsLocked)
                        {
                            acLyrTblRec1.IsLocked = false;
                        }
                    }
                    catch { }
                }
                else if (acLyrTblRec1.IsDisposed)
                {
                    // This repeats the creation path for a disposed record and returns as soon as
                    // the add succeeds. An erased but not disposed record matches neither branch,
                    // and the method still returns true for it.
                    using (LayerTableRecord acLyrTblRec = new LayerTableRecord())
                    {
                        acLyrTblRec.Name = LayerName;
                        StructLayer ly = new StructLayer();

                        ly = XmlUtils.GetLayerFromXMLbyName(LayerName);
                        if (ly.Section == "УГО" || ly.Section == "Прочее")
                        {
                            LineType = LineType_EnglishToRussian("Continuous");
                        }
                        else
                        {
                            LineType = LineType_EnglishToRussian(ly.LineType);
                        }

                        if (ly.LayerName == LayerName)
                        {
                            Color = ly.Color;
                            Weight = ly.Weight;
                        }
                        else
                        {
                            Color = "7";
                            Weight = "0";
                            LineType = LineType_EnglishToRussian("Continuous");
                        }


                        LinetypeTable acLinTbl;
                        acLinTbl = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                        if (acLinTbl.Has(LineType))
                        {
                        acLyrTblRec.LinetypeObjectId = acLinTbl[LineType];
                        }
                        else
                        {
                            try
                            {
                                db.LoadLineTypeFile(LineType, Globals.install_path + "\\Common\\TelroVex.lin");
                                if (acLinTbl.Has(LineType))
                                {
                                acLyrTblRec.LinetypeObjectId = acLinTbl[LineType];
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {
                                doc.Editor.WriteMessage(ex.Message);
                            }
                        }

                        if (ColorDefault != null)
                        {
                            acLyrTblRec.Color = ColorDefault;
                        }
                        else
                        {
                            if (Color != "")
                            {
                                if (int.Parse(Color) < 10)
                                {
                                    acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, Int16.Parse(Color));
                                }
                                else
                                {
                                    byte x = byte.Parse(Color);
                                    StructRGB sr = UtilsGraphic.ColorByte_To_RGB(x);
                                    acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(sr.Red, sr.Green, sr.Blue);
                                }
                            }
                        }


                        if (Weight != "")
                        {
                            acLyrTblRec.LineWeight = GetLineWeight(Weight);
                        }


                        try
                        {
                            acLyrTbl.UpgradeOpen();
                            acLyrTbl.Add(acLyrTblRec);
                            tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
                            IsLayerAdd = true;
                            if (Weight == "1" && ly.Section == "Прочее")
                            {
                                acLyrTblRec.Transparency = new Autodesk.AutoCAD.Colors.Transparency(127);
                            }
                            return IsLayerAdd;
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            doc.Editor.WriteMessage(ex.Message);
                        }
                    }
                }

                // An existing layer reports true even when neither branch above changed it.
                IsLayerAdd = true;
            }
            return IsLayerAdd;

        }

        /// <summary>
        /// Ensures a layer named "ВС-ЗКСПС-" plus the given text exists, with a continuous linetype
        /// and the caller's color. An existing layer is left untouched and reported as true.
        /// </summary>
        public static bool CheckRangeLayer(Database db, Transaction tr, string LayerName,  Autodesk.AutoCAD.Colors.Color ColorDefault)
        {
            // A comma becomes a period, so "1,5" gives the layer "ВС-ЗКСПС-1.5". The
            // null-conditional call keeps a null name null, so the check below still returns false
            // for it.
            LayerName = LayerName?.Replace(',', '.'); 
            bool IsLayerAdd = false;
            if (LayerName == "" || LayerName == null) { return false; }
            LayerName = "ВС-ЗКСПС-" + LayerName;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            

            LayerTable acLyrTbl;
            acLyrTbl = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

            if (!acLyrTbl.Has(LayerName))
            {
                using (LayerTableRecord acLyrTblRec = new LayerTableRecord())
                {
                    acLyrTblRec.Name = LayerName;

                        // The weight is fixed at "0", which GetLineWeight maps to LineWeight000.
                        string LineType = LineType_EnglishToRussian("Continuous");
                        string Weight = "0";
                        string Color = ColorDefault?.ToString();

                    LinetypeTable acLinTbl;
                    acLinTbl = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                    if (acLinTbl.Has(LineType))
                    {
                        acLyrTblRec.LinetypeObjectId = acLinTbl[LineType];
                    }
                    else
                    {
                        try
                        {
                            db.LoadLineTypeFile(LineType, Globals.install_path + "\\Common\\TelroVex.lin");
                            if (acLinTbl.Has(LineType))
                            {
                                acLyrTblRec.LinetypeObjectId = acLinTbl[LineType];
                            }
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            doc.Editor.WriteMessage(ex.Message);
                        }
                    }

                    // With a null ColorDefault the record keeps its default color.
                    if (ColorDefault != null)
                    {
                        // A color index above zero is assigned as is. Otherwise the index text is
                        // parsed to a byte and converted to an RGB color through ColorByte_To_RGB.
                        if (ColorDefault.ColorIndex > 0)
                        {
                            acLyrTblRec.Color = ColorDefault;
                        }
                        else
                        {
                            byte x = byte.Parse(ColorDefault.ColorIndex.ToString());
                            StructRGB sr = UtilsGraphic.ColorByte_To_RGB(x);
                            Autodesk.AutoCAD.Colors.Color cl = Autodesk.AutoCAD.Colors.Color.FromRgb(sr.Red, sr.Green, sr.Blue);
                            acLyrTblRec.Color = cl;
                        }
                        
                    }

                    if (Weight != "")
                    {
                        acLyrTblRec.LineWeight = GetLineWeight(Weight);
                    }


                    try
                    {
                        acLyrTbl.UpgradeOpen();
                        acLyrTbl.Add(acLyrTblRec);
                        tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
                        IsLayerAdd = true;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        doc.Editor.WriteMessage(ex.Message);
                    }
                }
            }
            else
            {
                // The existing layer is neither thawed, unlocked nor recolored here.
                IsLayerAdd = true;
            }
            return IsLayerAdd;
        }

        /// <summary>
        /// Maps the English linetype names used in the settings to the names the drawing and .lin
        /// file use. For example, "dash5" gives "штриховая2" and lowercase "continuous" gives
        /// "Continuous". Any name not listed is returned unchanged.
        /// </summary>
        public static string LineType_EnglishToRussian(string EnglishLineType)
        {
            string RussianLineType = EnglishLineType;
            // Matching is case-sensitive. Apart from "continuous", every case must match exactly
            // or the name passes through untranslated.
            switch (EnglishLineType)
            {
                case "Continuous":
                    RussianLineType = "Continuous";
                    break;
                case "continuous":
                    RussianLineType = "Continuous";
                    break;
                case "axis":
                    RussianLineType = "осевая";
                    break;
                case "axis5":
                    RussianLineType = "осевая2";
                    break;
                case "dash-dotted":
                    RussianLineType = "штрихпунктирная";
                    break;
                case "dash-dotted5":
                    RussianLineType = "штрихпунктирная2";
                    break;
                case "dash":
                    RussianLineType = "штриховая";
                    break;
                case "dash5":
                    RussianLineType = "штриховая2";
                    break;
                case "dash2":
                    RussianLineType = "штриховаяX2";
                    break;
                case "dotted":
                    RussianLineType = "пунктирная";
                    break;
                case "dotted5":
                    RussianLineType = "пунктирная2";
                    break;
            }
            return RussianLineType;
        }

        /// <summary>
        /// Turns weight text into a LineWeight value. The text is compared as an exact string
        /// against a list of widths, and the enum value at the same position is returned. If
        /// nothing matches, the result is LineWeight000.
        /// </summary>
        public static LineWeight GetLineWeight(string LineWeightText)
        {
            LineWeight Weight = LineWeight.LineWeight000;
            // AllWidth and IconWeight are parallel arrays and must keep the same order and length.
            // For example, "0.25" is at index 7 and gives LineWeight025. Because the comparison is
            // on strings, "0.20" or "1.0" finds no match and gives LineWeight000.
            string[] AllWidth = new string[] { "0", "0.05", "0.09", "0.13", "0.15", "0.18", "0.2", "0.25", "0.3", "0.35", "0.4", "0.5", "0.53", "0.6", "0.7", "0.8", "0.9", "1", "1.06", "1.2", "1.4", "1.58", "2", "2.11" };
            LineWeight[] IconWeight = new LineWeight[] { LineWeight.LineWeight000, LineWeight.LineWeight005, LineWeight.LineWeight009, LineWeight.LineWeight013, LineWeight.LineWeight015, LineWeight.LineWeight018, LineWeight.LineWeight020, LineWeight.LineWeight025, LineWeight.LineWeight030, LineWeight.LineWeight035, LineWeight.LineWeight040, LineWeight.LineWeight050, LineWeight.LineWeight053, LineWeight.LineWeight060, LineWeight.LineWeight070, LineWeight.LineWeight080, LineWeight.LineWeight090, LineWeight.LineWeight100, LineWeight.LineWeight106, LineWeight.LineWeight120, LineWeight.LineWeight140, LineWeight.LineWeight158, LineWeight.LineWeight200, LineWeight.LineWeight211 };

            int indx = 0;
            foreach (string s in AllWidth)
            {
                if (s == LineWeightText)
                {
                    Weight = IconWeight[indx];
                    break;
                }
                indx++;
            }
            return Weight;
        }
        #endregion

        #region MoveObjects
        /// <summary>
        /// Sends a line to the bottom of the draw order of the block that owns it. The line must
        /// already be in the database, because its BlockId and the owner's DrawOrderTable are
        /// needed.
        /// </summary>
        public static void MoveObjectDown(Transaction tr, Line ln)
        {
            bool IsError = false;
            // The guard tests are inside a try so that any exception while reading the line's
            // state also ends the method quietly.
            try
            {
                if (ln == null) { return; }
                if (ln.IsDisposed) { return; }
                if (ln.ObjectId == ObjectId.Null) { return; }
            }
            catch
            {
                IsError = true;
            }
            if (IsError) { return; }
            // The owner is opened only for reading, because only its DrawOrderTableId is needed.
            // The draw order table itself is opened for write, since MoveToBottom changes it.
            BlockTableRecord bltR = tr.GetObject(ln.BlockId, OpenMode.ForRead) as BlockTableRecord;
            DrawOrderTable drox = tr.GetObject(bltR.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
            ObjectIdCollection ids = new ObjectIdCollection();
            ids.Add(ln.ObjectId);
            drox.MoveToBottom(ids);
        }
        /// <summary>
        /// Brings a block reference to the top of its owner's draw order. It has the same
        /// requirements as MoveObjectDown, but its guard checks are not wrapped in a try.
        /// </summary>
        public static void MoveObjectUp(Transaction tr, Autodesk.AutoCAD.DatabaseServices.BlockReference br)
        {

            if (br == null) { return; }
            if (br.ObjectId == ObjectId.Null) { return; }
            BlockTableRecord bltR = tr.GetObject(br.BlockId, OpenMode.ForRead) as BlockTableRecord;
            DrawOrderTable drox = tr.GetObject(bltR.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
            ObjectIdCollection ids = new ObjectIdCollection();
            ids.Add(br.ObjectId);
            drox.MoveToTop(ids);
        }
        #endregion
        #region GetLayer

        /// <summary>
        /// Returns the layer name of the object with the given id, read in a transaction the method
        /// starts itself. It returns an empty string when the object cannot be read as an Entity.
        /// </summary>
        public static string GetLayer(Database db, ObjectId ID)
        {
            string InsLayer = "";
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                bool IsTransactionCommit = true;
                try
                {
                    // An object that is not an Entity gives null here. Reading Layer then throws
                    // into the catch, and InsLayer stays empty.
                    Entity ins = tr.GetObject(ID, OpenMode.ForRead) as Entity;
                    InsLayer = ins.Layer;
                }
                catch
                {
                    IsTransactionCommit = false;
                }
                finally
                {
                    IsTransactionCommit = true;
                }
                if (IsTransactionCommit)
                { tr.Commit(); }
                else
                {
                    tr.Abort();
                }
            }
            return InsLayer;
        }

        #endregion

        #region GetLineTypeByName

        /// <summary>
        /// Looks up a linetype by name in an open-close transaction and returns its ObjectId. It
        /// returns ObjectId.Null when the table has no such name or the lookup throws.
        /// </summary>
        public static ObjectId GetLineTypeByName(Database DB, string LineTypeName)
        {
            ObjectId Id = ObjectId.Null;
            using (Transaction LineTypeTrans = DB.TransactionManager.StartOpenCloseTransaction())
            {
                bool IsTransactionCommit = true;
                try
                {
                    LinetypeTable TableOfLineType = LineTypeTrans.GetObject(DB.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                    if (TableOfLineType.Has(LineTypeName))
                    {
                        Id = TableOfLineType[LineTypeName];
                    }
                }
                catch
                {
                    IsTransactionCommit = false;
                }
                finally
                {
                    IsTransactionCommit = true;
                }
                if (IsTransactionCommit)
                { LineTypeTrans.Commit(); }
                else
                {
                    LineTypeTrans.Abort();
                }
            }
            return Id;
        }
        #endregion

        #region PolarTo
        /// <summary>
        /// Returns the point at the given distance from basepoint in the XY plane and keeps its Z.
        /// The angle is in radians, as Math.Cos and Math.Sin expect. For example, base (0,0,0),
        /// angle π/2 and distance 10 give about (0,10,0).
        /// </summary>
        public static Point3d PolarPoint(Point3d basepoint, double angle, double distance)
        {
            return (new Point3d(basepoint.X + distance * Math.Cos(angle), basepoint.Y + distance * Math.Sin(angle), basepoint.Z));
        }
        #endregion

        #region GetDwgID
        public static string GetDwgID(string DwgName)
        {
            return DwgName;
        }

        #endregion

        #region

        /// <summary>
        /// Zooms the current view to fit the combined extents of the given objects, enlarged by the
        /// factor FarAway. Only AutoCAD runtime exceptions are caught, and their message is written
        /// to the command line.
        /// </summary>
        public static void ZoomObjects(Document doc, Transaction tr, ObjectIdCollection idCol, int FarAway)
        {
            Editor ed = doc.Editor;
            List<ValueByObject> ValueByObj = new List<ValueByObject>();
            try
            {
                using (ViewTableRecord vtr = ed.GetCurrentView())
                {
                    // This drawing scale, read from the XML drawing parameters, sets the size of
                    // the box used for wide block references below.
                    double scale = XmlUtils.GetDwgParams(doc.Name).Scale;
                    // The matrix is built from the view direction, the target and the view twist,
                    // then inverted. The inverted matrix takes world coordinates into the view's
                    // own coordinates, which are the coordinates used by CenterPoint, Width and
                    // Height.
                    Matrix3d mat = Matrix3d.PlaneToWorld(vtr.ViewDirection);
                    mat = Matrix3d.Displacement(vtr.Target - Point3d.Origin) * mat;
                    mat = Matrix3d.Rotation(-vtr.ViewTwist, vtr.ViewDirection, vtr.Target) * mat;
                    mat = mat.Inverse();
                    
                        
                        Entity ent;
                        
                        Extents3d extents = new Extents3d();
                        for (int i = 0; i < idCol.Count; i++)
                        {
                            ent = (Entity)tr.GetObject(idCol[i], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            Extents3d ex = ent.GeometricExtents;
                            // A block reference wider than 40 × scale is replaced by a square 40 ×
                            // scale on each side, centered on its insertion point. With scale 1, a
                            // block 100 units wide counts as a 40 × 40 box around Position.
                            if (ent is BlockReference)
                            {
                                if (ex.MaxPoint.X - ex.MinPoint.X > 40 * scale)
                                {
                                    BlockReference br = ent as BlockReference;
                                    Point3d pnt = br.Position;
                                    Point3d minpnt = new Point3d(pnt.X - 20 * scale, pnt.Y - 20 * scale, pnt.Z);
                                    Point3d maxpnt = new Point3d(pnt.X + 20 * scale, pnt.Y + 20 * scale, pnt.Z);
                                    ex = new Extents3d(minpnt, maxpnt);
                                }
                            }
                            ex.TransformBy(mat);
                            // The first object's extents start the union and each later object's
                            // extents are added to it. This avoids merging with the
                            // default-constructed Extents3d.
                            if (i == 0) { extents = ex; } else { extents.AddExtents(ex); }
                        }
                        // Only the height is widened to match the view's aspect ratio. For
                        // example, with a 2:1 view and 100 × 20 extents, 100 > 40, so the height
                        // becomes 50.
                        double newRatio = vtr.Width / vtr.Height;
                        double currentWidth = extents.MaxPoint.X - extents.MinPoint.X;
                        double currentHeight = extents.MaxPoint.Y - extents.MinPoint.Y;
                        if (currentWidth > (currentHeight * newRatio))
                        { currentHeight = currentWidth / newRatio; }
                        Point2d NewCenter = new Point2d((extents.MaxPoint.X + extents.MinPoint.X) / 2.0, (extents.MaxPoint.Y + extents.MinPoint.Y) / 2.0);
                        // Both sizes are then multiplied by FarAway. In the example above, FarAway
                        // 2 gives height 100 and width 200.
                        vtr.Height = currentHeight * FarAway;
                        vtr.Width = currentWidth * FarAway;
                        vtr.CenterPoint = NewCenter;
                        // The edited ViewTableRecord takes effect only when it is passed back to
                        // SetCurrentView.
                        ed.SetCurrentView(vtr);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Exceptions other than AutoCAD runtime exceptions are not caught here and pass to
                // the caller.
                doc.Editor.WriteMessage("error:" + ex.Message);
            }
        }
        #endregion
    }
  }
