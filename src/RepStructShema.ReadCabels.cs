/*
 * Reads floor contours and cable segments from the model space of one floor-plan drawing and
 * groups the segments into house/floor sections. ReadCabels does two passes: the first creates a
 * SectionRecord for each new house/floor key found in floor extended data, and the second gathers
 * registered cable lines whose ends lie inside each contour. GetLinesRecursive turns those records
 * into CabelLine objects and follows connected segments through units and breaks.
 * DeleteVoidCabels, GetNextUgoList and GetCabelsByPoint replace segments that have one unnamed end
 * with lines between named objects. GetStartUgo and SortUgoByLine choose a start object and order
 * the objects along a line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;

namespace TelroVex
{
  static partial class RepStructShema
  {

    /// <summary>
    /// Выбрать все кабели из плана этажа и распределить их по секциям (этажам), в контур которых они попадают.
    /// </summary>
    /// <param name="DocName">Имя документа плана этажа в котором ищем кабели</param>
    /// <param name="SectionList">Список секций, который пополняется найденными этажами и кабелями</param>
    public static void ReadCabels(string DocName, Database db, Transaction tr, 
      ref List<SectionRecord> SectionList)
    {
      StructDwgParam sdp = XmlUtils.GetDwgParams(System.IO.Path.GetFileName(System.IO.Path.GetFileName(DocName)));
      double PlanRatio = (double)sdp.DrawingRatioFrom / (double)sdp.DrawingRatioTo;

      ResultBuffer rb = null;
      string XDataString;
      // DwgID is stored on every section created here. The second pass uses it to skip sections in
      // SectionList that belong to other drawings.
      string DwgID = BaseUtils.GetDwgID(DocName);

      XmlDocument docXml = new XmlDocument();

      // Fetched once and passed by reference to GetLinesRecursive, which in the shown code only
      // forwards it to its own recursive calls.
      List<string> UgoInContainers = BaseUtils.GetUgoInContainers();

      BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

      if (bt == null || bt.IsErased)
        return;


      BlockTableRecord modelSpace = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

      if (modelSpace == null || modelSpace.IsErased)
        return;

      // First pass: every model-space object that has extended data under Globals.KeyFloor is
      // treated as a floor contour whose data describes the house and floor.
      foreach (ObjectId objectId in modelSpace)
      {
        DBObject entity = tr.GetObject(objectId, OpenMode.ForRead);
        if (entity == null || entity.IsErased)
          continue;

        rb = entity.GetXDataForApplication(Globals.KeyFloor);
        if (rb != null)
        {
          TypedValue[] tvc = rb.AsArray();
          // Only the second typed value is read, as XML text, so entries with fewer than two
          // values are ignored.
          if (tvc.Count() >= 2)
          {
            XDataString = tvc[1].Value.ToString();

            // One XmlDocument is reused for every contour. LoadXml replaces its previous content
            // and throws on malformed text.
            docXml.LoadXml(XDataString);
            XmlNode root = docXml.DocumentElement;
            int FloorNumber = 0;
            string HouseName = "";
            // "//name" and "//number" search the whole document, so the first such element at any
            // depth is used. If either is missing, the house name stays empty or the floor stays
            // 0.
            XmlNode node = root.SelectSingleNode("//name");
            if (node != null)
            {
              HouseName = node.InnerText;
            }
            node = root.SelectSingleNode("//number");
            if (node != null)
            {
              if (node.InnerText != "")
              {
                // int.Parse throws on non-numeric text; only an empty value keeps floor 0.
                FloorNumber = int.Parse(node.InnerText);
              }
            }

            // Sections are keyed by house name plus floor number across the whole list. A later
            // contour with the same key is ignored. If the key already exists from another
            // drawing, that section keeps its own DwgID, so the second pass below skips it.
            SectionRecord Section = SectionList.Find(delegate(SectionRecord Item)
            {
              return Item.HouseName == HouseName && Item.FloorNumber == FloorNumber;
            });

            if (Section == null)
            {
              Section = new SectionRecord();
              try
              {
                Section.HouseName = HouseName;
                Section.FloorNumber = FloorNumber;
                Section.DwgID = DwgID;
                // The handle is stored as the decimal string of its value; the second pass turns
                // it back into an ObjectId with GetObjectIDByHandle.
                Section.Handle = objectId.Handle.Value.ToString();
                Section.CabelLines = new List<CabelLine>();
                SectionList.Add(Section);
              }
              finally
              {
                // This clears only the local variable; SectionList still holds the new record.
                Section = null;
              }
            }
          }
        }
      }

      // Second pass, per section of this drawing: collect the cable lines inside its contour, then
      // expand them along connected segments.
      foreach (SectionRecord Section in SectionList)
      {
        if (Section.DwgID != DwgID)
        {
          continue;
        }
        ObjectId BindingId = BaseUtils.GetObjectIDByHandle(db, Section.Handle);
        DBObject ent = tr.GetObject(BindingId, OpenMode.ForRead);

        if (ent == null || ent.IsErased)
          continue;

        List<CabelRecord> CabelLines = new List<CabelRecord>();
        List<CabelLine> SegmentsAll = new List<CabelLine>();

        Polyline p = ent as Polyline;

        // Each section rescans all of model space, so the work grows with sections times objects.
        foreach (ObjectId objectId in modelSpace)
        {
          DBObject obj = tr.GetObject(objectId, OpenMode.ForRead);
          if (obj == null || obj.IsErased)
            continue;

          ObjectId ed = obj.ExtensionDictionary;

          if (!ed.IsNull)
          {
            DBDictionary objDict = (DBDictionary)tr.GetObject(ed, OpenMode.ForRead);

            if (objDict == null || objDict.IsErased)
              continue;

            // A cable is recognised by a KeyCabel entry in its extension dictionary plus a
            // readable xrecord; of those, only Line entities are checked further.
            if (!objDict.Contains(Globals.KeyCabel))
              continue;

            rb = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyCabel);
            if (rb == null)
              continue;

            if (obj is Line)
            {
              Line line = obj as Line;
              Point3d StartPoint = line.StartPoint;
              Point3d EndPoint = line.EndPoint;

              // Both endpoints must test inside the contour, so a line crossing the boundary is
              // left out.
              if (UtilsGraphic.IsPointInside(StartPoint, p) && UtilsGraphic.IsPointInside(EndPoint, p) == true)
              {
                // The geometry is used only for the containment test. The record itself comes from
                // Globals.LineList, matched by handle string, so a marked line missing from that
                // list is skipped.
                CabelRecord FoundSegment = Globals.LineList.Find(delegate (CabelRecord Item)
                {
                  return Item.Handle == obj.Handle.Value.ToString();
                });
                if (FoundSegment != null)
                {
                  CabelRecord rec = CabelLines.Find(delegate (CabelRecord Item)
                  {
                    return Item.Handle == FoundSegment.Handle;
                  });
                  if (rec == null)
                  {
                    CabelLines.Add(FoundSegment);
                  }
                }
              }
            }
          }
        }

        // The expansion follows segments at units and breaks without any contour test, so segments
        // outside this contour can be added.
        GetLinesRecursive(CabelLines, ref UgoInContainers, ref SegmentsAll);

        foreach (CabelLine Seg in SegmentsAll)
        {
          // The merge de-duplicates by SegmentHandle, so calling ReadCabels again for the same
          // drawing adds nothing twice.
          CabelLine CabelLine = Section.CabelLines.Find(delegate (CabelLine Item)
          {
            return Item.SegmentHandle == Seg.SegmentHandle;
          });

          if (CabelLine == null)
            Section.CabelLines.Add(Seg);
        }
      }
    }

    /// <summary>
    /// Converts each CabelRecord into a CabelLine with end descriptions and a scaled length,
    /// appends it to SegmentsAll, then recurses into segments found at units or breaks on either
    /// end.
    /// </summary>
    public static void GetLinesRecursive(List<CabelRecord> CabelLines, 
      ref List<string> UgoInContainers, ref List<CabelLine> SegmentsAll)
    {
      XmlDocument docXml = new XmlDocument();
      string DwgID = "";
      double PlanRatio = 0;
      foreach (CabelRecord Seg in CabelLines)
      {
        // PlanRatio is recomputed only when DwgID changes between consecutive records. For
        // example, ratios 1 and 100 give 0.01.
        if (DwgID != Seg.DwgID)
        {
          DwgID = Seg.DwgID;
          StructDwgParam sdp = XmlUtils.GetDwgParams(System.IO.Path.GetFileName(System.IO.Path.GetFileName(DwgID)));
          PlanRatio = (double)sdp.DrawingRatioFrom / (double)sdp.DrawingRatioTo;
        }
        UgoRecord Ugo1 = null;
        RiserRecord Riser1 = null;
        UnitRecord Unit1 = null;
        BreakRecord Break1 = null;
        UgoRecord Ugo2 = null;
        RiserRecord Riser2 = null;
        UnitRecord Unit2 = null;
        BreakRecord Break2 = null;

        // Each endpoint is matched by == on Position against four global lists. Any combination
        // can match, and each list contributes its first hit.
        Ugo1 = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Position == Seg.StartPoint; });
        Riser1 = Globals.RiserList.Find(delegate (RiserRecord Item) { return Item.Position == Seg.StartPoint; });
        Unit1 = Globals.UnitList.Find(delegate (UnitRecord Item) { return Item.Position == Seg.StartPoint; });
        Break1 = Globals.BreakList.Find(delegate (BreakRecord Item) { return Item.Position == Seg.StartPoint; });
        Ugo2 = Globals.UgoList.Find(delegate (UgoRecord Item) { return Item.Position == Seg.EndPoint; });
        Riser2 = Globals.RiserList.Find(delegate (RiserRecord Item) { return Item.Position == Seg.EndPoint; });
        Unit2 = Globals.UnitList.Find(delegate (UnitRecord Item) { return Item.Position == Seg.EndPoint; });
        Break2 = Globals.BreakList.Find(delegate (BreakRecord Item) { return Item.Position == Seg.EndPoint; });

        string Name1 = "";
        string Type1 = "";
        string Acronim1 = "";
        // Defaults for an end with no matching object: number 1, path length int.MaxValue, and
        // empty strings.
        int Number1 = 1;
        string Parent1 = "";
        string Name2 = "";
        string Type2 = "";
        string Acronim2 = "";
        int Number2 = 1;
        string Parent2 = "";
        int PathLength1 = int.MaxValue;
        int PathLength2 = int.MaxValue;
        string Path1 = "";
        string Path2 = "";
        string LineType1 = "";
        string LineType2 = "";
        UGO ugo1 = new UGO();
        UGO ugo2 = new UGO();
        UGO ugo_temp = new UGO();

        // Precedence for an end: UGO data is filled first, then a cabinet unit overwrites ID,
        // Handle, name, acronym, number, parent, path and line type. Riser and then break
        // overwrite only the acronym, so a break wins if several match.
        if (Ugo1 != null)
        {
          Name1 = Ugo1.PositName;
          Type1 = Ugo1.PositType;
          Acronim1 = Ugo1.Acronym;
          if (Ugo1.PositNumber != "")
          {
            Number1 = int.Parse(Ugo1.PositNumber);
          }
          Parent1 = Ugo1.ParentHandle;
          PathLength1 = ClassUtils.GetPathLength(Ugo1.Path);
          Path1 = Ugo1.Path;
          ugo1.ID = Ugo1.ID;
          ugo1.Handle = Ugo1.Handle;
          // master_types and the two height fields are set only here, when a UGO matches; a
          // cabinet-only end keeps what new UGO() gives.
          ugo1.master_types = Ugo1.master_types;
          ugo1.mounting_height = "0";
          ugo1.cabling_height = "0";
        }

        if (Unit1 != null)
        {
          // Units of any other type add no attributes, but the unit still triggers the expansion
          // further down.
          if (Unit1.Type == "cabinet")
          {
            ugo1.ID = Unit1.ID;
            ugo1.Handle = Unit1.Handle;
            Name1 = Unit1.PositName;
            Acronim1 = Unit1.Acronym;
            string sNumber = Unit1.PositNumber;
            if (sNumber != "")
            {
              Number1 = int.Parse(sNumber);
            }
            Parent1 = Unit1.ParentHandle;
            PathLength1 = ClassUtils.GetPathLength(Unit1.Path);
            Path1 = Unit1.Path;
            // Because of the break, only the first name is looked up. With "L1;L2" only L1 is
            // tried, and if L1 is not in LineList, LineType1 stays empty.
            string[] LineNames = Unit1.LineNames.Split(';');
            foreach (string s in LineNames)
            {
              CabelRecord rec = Globals.LineList.Find(delegate (CabelRecord Item)
              {
                return Item.lsName == s;
              });
              if (rec != null)
              {
                LineType1 = rec.type;
              }
              break;
            }
          }
        }

        if (Riser1 != null)
        {
          Acronim1 = Riser1.Acronym;
        }

        if (Break1 != null)
        {
          Acronim1 = Break1.Acronym;
        }

        // The end point is resolved with the same precedence as the start.
        if (Ugo2 != null)
        {
          Name2 = Ugo2.PositName;
          Type2 = Ugo2.PositType;
          Acronim2 = Ugo2.Acronym;
          if (Ugo2.PositNumber != "")
          {
            Number2 = int.Parse(Ugo2.PositNumber);
          }
          Parent2 = Ugo2.ParentHandle;
          PathLength2 = ClassUtils.GetPathLength(Ugo2.Path);
          Path2 = Ugo2.Path;
          ugo2.ID = Ugo2.ID;
          ugo2.Handle = Ugo2.Handle;
          ugo2.master_types = Ugo2.master_types;
          ugo2.mounting_height = "0";
          ugo2.cabling_height = "0";
        }

        if (Unit2 != null)
        {
          if (Unit2.Type == "cabinet")
          {
            ugo2.ID = Unit2.ID;
            ugo2.Handle = Unit2.Handle;
            Name2 = Unit2.PositName;
            Acronim2 = Unit2.Acronym;
            string sNumber = Unit2.PositNumber;
            if (sNumber != "")
            {
              Number2 = int.Parse(sNumber);
            }
            Parent2 = Unit2.ParentHandle;
            PathLength2 = ClassUtils.GetPathLength(Unit2.Path);
            Path2 = Unit2.Path;
            string[] LineNames = Unit2.LineNames.Split(';');
            foreach (string s in LineNames)
            {
              CabelRecord rec = Globals.LineList.Find(delegate (CabelRecord Item)
              {
                return Item.lsName == s;
              });
              if (rec != null)
              {
                LineType2 = rec.type;
              }
              break;
            }
          }
        }

        if (Riser2 != null)
        {
          Acronim2 = Riser2.Acronym;
        }

        if (Break2 != null)
        {
          Acronim2 = Break2.Acronym;
        }

        ugo1.Name = Name1;
        ugo1.Acronym = Acronim1;
        ugo1.PositType = Type1;
        ugo1.PositNumber = Number1;
        ugo1.ParentHandle = Parent1;
        ugo1.PathLength = PathLength1;
        ugo1.Path = Path1;
        ugo1.LineType = LineType1;
        // Positions come from the segment's own endpoints, not from the matched objects.
        ugo1.Position = Seg.StartPoint.Value;

        ugo2.Name = Name2;
        ugo2.Acronym = Acronim2;
        ugo2.PositType = Type2;
        ugo2.PositNumber = Number2;
        ugo2.ParentHandle = Parent2;
        ugo2.PathLength = PathLength2;
        ugo2.Path = Path2;
        ugo2.LineType = LineType2;
        ugo2.Position = Seg.EndPoint.Value;

        Point3d StartPoint = Seg.StartPoint.Value;
        Point3d EndPoint = Seg.EndPoint.Value;
        // Example: a distance of 2500.12345 rounds to 2500.1235; with PlanRatio 0.01 the divisor
        // is 10, giving a length of 250.01235.
        double Dist = Math.Round(EndPoint.DistanceTo(StartPoint), 4);
        double Length = Dist / (1000 * PlanRatio);

        // Orientation rule: an end without a parent goes first. If both ends have parents, the
        // lower PositNumber goes first; for example, numbers 3 and 1 are swapped to 1 and 3.
        if (ugo1.ParentHandle != "" && ugo2.ParentHandle == "")
        {
          ugo_temp = ugo1;
          ugo1 = ugo2;
          ugo2 = ugo_temp;
        }
        else if (ugo1.ParentHandle != "" && ugo2.ParentHandle != "" && ugo1.PositNumber > ugo2.PositNumber)
        {
          ugo_temp = ugo1;
          ugo1 = ugo2;
          ugo2 = ugo_temp;
        }

        // Only the layer is taken from the default cable data for this type; the other descriptive
        // fields start empty or zero.
        StructCabel DefaultCabel = XmlUtils.GetDefaultDataCabel("", Seg.type);
        CabelLine ls = new CabelLine(Seg.DwgID, Seg.SegID, Seg.Handle, Seg.lsName, ugo1, ugo2, Seg.type, "", "", 0, Length, "", DefaultCabel.Layer);
        // The segment is added before the searches below, so their SegmentsAll filter excludes it
        // and the recursion does not return to it.
        SegmentsAll.Add(ls);

        //Поиск следующих сегментов с унитами
        if (Unit1 != null)
        {
          // Searches segments of the same type at the start point through a unit. Segments already
          // in SegmentsAll are dropped, and the rest are processed recursively, which also extends
          // SegmentsAll by reference.
          List<CabelRecord> NewCabelLines = BaseUtils.GetListOfSegments(Seg.DwgID, Globals.SEARCH_UNITS, Seg.StartPoint, Seg.StartPoint, Seg.type, "");
          List<CabelRecord> NewCabelLines_Filter = new List<CabelRecord>();
          try
          {
            foreach (CabelRecord Seg2 in NewCabelLines)
            {
              CabelLine SegmentToList = SegmentsAll.Find(delegate (CabelLine Item)
              {
                return Item.SegmentHandle == Seg2.Handle;
              });
              if (SegmentToList == null)
              {
                NewCabelLines_Filter.Add(Seg2);
              }
            }
            if (NewCabelLines_Filter.Count > 0)
            {
              GetLinesRecursive(NewCabelLines_Filter, ref UgoInContainers, ref SegmentsAll);
            }
          }
          finally
          {
            NewCabelLines_Filter = null;
          }
        }

        // The same expansion through a break at the start point, using Globals.SEARCH_BREAKS.
        if (Break1 != null)
        {
          List<CabelRecord> NewCabelLines = BaseUtils.GetListOfSegments(Seg.DwgID, Globals.SEARCH_BREAKS, Seg.StartPoint, Seg.StartPoint, Seg.type, "");
          List<CabelRecord> NewCabelLines_Filter = new List<CabelRecord>();
          try
          {
            foreach (CabelRecord Seg2 in NewCabelLines)
            {
              CabelLine SegmentToList = SegmentsAll.Find(delegate (CabelLine Item)
              {
                return Item.SegmentHandle == Seg2.Handle;
              });
              if (SegmentToList == null)
              {
                NewCabelLines_Filter.Add(Seg2);
              }
            }
            if (NewCabelLines_Filter.Count > 0)
            {
              GetLinesRecursive(NewCabelLines_Filter, ref UgoInContainers, ref SegmentsAll);
            }
          }
          finally
          {
            NewCabelLines_Filter = null;
          }
        }

        // The same expansion through a unit at the end point.
        if (Unit2 != null)
        {
          List<CabelRecord> NewCabelLines = BaseUtils.GetListOfSegments(Seg.DwgID, Globals.SEARCH_UNITS, Seg.EndPoint, Seg.EndPoint, Seg.type, "");
          List<CabelRecord> NewCabelLines_Filter = new List<CabelRecord>();
          try
          {
            foreach (CabelRecord Seg2 in NewCabelLines)
            {
              CabelLine SegmentToList = SegmentsAll.Find(delegate (CabelLine Item)
              {
                return Item.SegmentHandle == Seg2.Handle;
              });
              if (SegmentToList == null)
              {
                NewCabelLines_Filter.Add(Seg2);
              }
            }
            if (NewCabelLines_Filter.Count > 0)
            {
              GetLinesRecursive(NewCabelLines_Filter, ref UgoInContainers, ref SegmentsAll);
            }
          }
          finally
          {
            NewCabelLines_Filter = null;
          }
        }

        // The same expansion through a break at the end point.
        if (Break2 != null)
        {
          List<CabelRecord> NewCabelLines = BaseUtils.GetListOfSegments(Seg.DwgID, Globals.SEARCH_BREAKS, Seg.EndPoint, Seg.EndPoint, Seg.type, "");
          List<CabelRecord> NewCabelLines_Filter = new List<CabelRecord>();
          try
          {
            foreach (CabelRecord Seg2 in NewCabelLines)
            {
              CabelLine SegmentToList = SegmentsAll.Find(delegate (CabelLine Item)
              {
                return Item.SegmentHandle == Seg2.Handle;
              });
              if (SegmentToList == null)
              {
                NewCabelLines_Filter.Add(Seg2);
              }
            }
            if (NewCabelLines_Filter.Count > 0)
            {
              GetLinesRecursive(NewCabelLines_Filter, ref UgoInContainers, ref SegmentsAll);
            }
          }
          finally
          {
            NewCabelLines_Filter = null;
          }
        }
      }
    }

    /// <summary>
    /// Удалить из описания "пустых" линий найденные "пустые" линии.
    /// </summary>
    /// <param name="DwgID">Имя документа данной схемы</param>
    /// <param name="Cabels">Список найденных ПУСТЫХ кабелей</param>
    /// <returns></returns>
    public static List<CabelLine> DeleteVoidCabels(string DwgID, List<CabelLine> Cabels)
    {
      // Despite its name, Void_Cabels is the result: segments with both ends named, plus new lines
      // that bridge unnamed runs between named objects.
      List<CabelLine> Void_Cabels = new List<CabelLine>();
      Point3dCollection FoundPoints = new Point3dCollection();
      List<CabelLine> FoundCabels = new List<CabelLine>();
      foreach (CabelLine Seg in Cabels)
      {
        //Это НЕ пустая линия, добавим в выходной список
        if (Seg.UGO_1.Name != "" && Seg.UGO_2.Name != "")
        {
          // Kept unchanged when both ends are named; segments with neither end named are dropped.
          Void_Cabels.Add(Seg);
          continue;
        }
        else if (Seg.UGO_1.Name == "" && Seg.UGO_2.Name == "")
        {
          continue;
        }
        //Нужно взять от Cabels только необходимые кабели, которые имеют одну UGO и лежат среди списка линий
        FoundCabels.Clear();
        // Per segment, the walk state is reset and seeded with Seg. GetNextUgoList and
        // GetCabelsByPoint only read FoundCabels, so revisits are stopped by FoundPoints.
        FoundPoints.Clear();
        FoundCabels.Add(Seg);
        UGO FirstUGO;
        Point3d StartPoint;
        // FirstUGO is the named end, and the walk starts at the position of the unnamed end.
        if (Seg.UGO_1.Name != "")
        {
          FirstUGO = Seg.UGO_1;
          StartPoint = Seg.UGO_2.Position;
        }
        else
        {
          FirstUGO = Seg.UGO_2;
          StartPoint = Seg.UGO_1.Position;
        }

        if (FirstUGO != null)
        {
          List<UGO> Next_UGO_List = new List<UGO>();
          // Example: K1–p1, p1–p2, p2–K2. From K1–p1 the walk goes p1 → p2 and reaches K2, giving
          // K1–K2. The middle segment is dropped, and p2–K2 later finds the pair already present.
          GetNextUgoList(DwgID, Cabels, StartPoint, Seg.LineName, FoundCabels, FoundPoints, ref Next_UGO_List);

          if (Next_UGO_List.Count > 0)
          {
            foreach (UGO Next_UGO in Next_UGO_List)
            {
              if (Next_UGO != null)
              {
                // Reaching an object with the same name as the start adds nothing.
                if (Next_UGO.Name != FirstUGO.Name)
                {
                  // A pair counts as present in either direction, matched by names only, not
                  // handles.
                  CabelLine NewLine = Void_Cabels.Find(delegate (CabelLine Item)
                  {
                    return Item.UGO_1.Name == FirstUGO.Name && Item.UGO_2.Name == Next_UGO.Name;
                  });
                  if (NewLine == null)
                  {
                    NewLine = Void_Cabels.Find(delegate (CabelLine Item)
                    {
                      return Item.UGO_1.Name == Next_UGO.Name && Item.UGO_2.Name == FirstUGO.Name;
                    });
                    if (NewLine == null)
                    {
                      // The named end keeps its slot from Seg. The two numeric arguments are 0, so
                      // the bridged line carries no length.
                      if (Seg.UGO_1.Name != "")
                      {
                        NewLine = new CabelLine(Seg.DwgID, Seg.SegmentID, Seg.SegmentHandle, Seg.LineName,
                        FirstUGO, Next_UGO, Seg.LineType, Seg.LineTypeVisual, Seg.CabelFullName,
                        0, 0, Seg.Comment, Seg.Layer);
                      }
                      else
                      {
                        NewLine = new CabelLine(Seg.DwgID, Seg.SegmentID, Seg.SegmentHandle, Seg.LineName,
                        Next_UGO, FirstUGO, Seg.LineType, Seg.LineTypeVisual, Seg.CabelFullName,
                        0, 0, Seg.Comment, Seg.Layer);
                      }
                      Void_Cabels.Add(NewLine);
                    }
                  }
                }
              }
            }
          }
          else
          {
            // If the walk reaches no named object, the original one-ended segment is kept.
            Void_Cabels.Add(Seg);
          }
        }
      }
      return Void_Cabels;
    }

    /// <summary>
    /// Найти следующие линии UGO.
    /// </summary>
    /// <param name="DwgID">Имя документа плана этажа</param>
    /// <param name="Cabels">Список найденных кабелей</param>
    /// <param name="StartPoint">Найденная точка</param>
    /// <param name="LineName">Имя линии</param>
    /// <param name="FoundCabels">Список кабелей которые участвовали в поиске</param>
    /// <param name="FoundPoints">Список точек которые участвовали в поиске</param>
    /// <param name="UgoList">Список UGO для которой нашлись линии</param>
    public static void GetNextUgoList(string DwgID, List<CabelLine> Cabels, Point3d StartPoint, string LineName, 
      List<CabelLine> FoundCabels, Point3dCollection FoundPoints, ref List<UGO> UgoList)
    {
      // Walks from StartPoint along segments of LineName in Cabels. It stops at each named end and
      // adds that object to UgoList; otherwise it continues through unnamed ends.
      if (UgoList == null)
        UgoList = new List<UGO>();

      // A point already in FoundPoints ends the branch; this is what stops cycles.
      if (FoundPoints.IndexOf(StartPoint) < 0)
      {
        FoundPoints.Add(StartPoint);
      }
      else
      {
        return;
      }

      //Найдем список сегментов, начальные точки которых совпадают с заданной.
      List<CabelLine> FoundCabels_1 = GetCabelsByPoint(DwgID, Cabels, StartPoint, LineName, FoundCabels);

      UGO Ugo;
      Point3d? SearchPoint;
      // Segments at this point come from GetCabelsByPoint, excluding those listed in FoundCabels.
      if (FoundCabels_1.Count > 0)
      {
        foreach (CabelLine Seg in FoundCabels_1)
        {
          Ugo = null;
          SearchPoint = null;

          // The far end is taken only when it has not been visited. A segment with both ends at
          // StartPoint yields nothing, because StartPoint is already recorded.
          if (Seg.UGO_1.Position == StartPoint && FoundPoints.IndexOf(Seg.UGO_2.Position) < 0)
          {
            SearchPoint = Seg.UGO_2.Position;
            Ugo = Seg.UGO_2;
          }

          if (Seg.UGO_2.Position == StartPoint && FoundPoints.IndexOf(Seg.UGO_1.Position) < 0)
          {
            SearchPoint = Seg.UGO_1.Position;
            Ugo = Seg.UGO_1;
          }

          if (SearchPoint != null)
          {
            // Named ends are not added to FoundPoints, so an object reachable by two paths can
            // appear in UgoList twice.
            if (Ugo != null && Ugo.Name != "")
            {
              UgoList.Add(Ugo);
            }
            else
            {
              // Unnamed far end: the walk continues recursively from that position with the shared
              // FoundPoints.
              GetNextUgoList(DwgID, Cabels, (Point3d)SearchPoint, LineName, FoundCabels, FoundPoints, ref UgoList);
            }
          }
        }
      }
    }

    /// <summary>
    /// Выделить начальную UGO для данной линии
    /// </summary>
    /// <param name="Segments"></param>
    /// <param name="UGO_list"></param>
    /// <param name="LineName"></param>
    /// <returns></returns>
    public static UGO GetStartUgo(List<CabelLine> Segments, List<UGO> UGO_list, string LineName)
    {
      UGO Ugo = null;

      // A single candidate is returned directly; otherwise the first candidate, or null, is the
      // fallback.
      if (UGO_list.Count > 0)
      {
        Ugo = UGO_list[0];
        if (UGO_list.Count == 1)
        {
          return Ugo;
        }
      }
      //Если в списке более одной UGO или список пуст, то ищем стволы и объекты не входящие в список UGO_list
      List<UGO> LimitUgo = new List<UGO>();

      // Collects end objects: an end with a handle whose opposite end has a null or empty handle.
      // These are de-duplicated by handle.
      foreach (CabelLine Seg in Segments)
      {

        if (Seg.UGO_1.Handle == null || Seg.UGO_1.Handle == "")
        {
          if (Seg.UGO_2.Handle != null && Seg.UGO_2.Handle != "")
          {
            UGO Found = LimitUgo.Find(delegate (UGO Item) { return Item.Handle == Seg.UGO_2.Handle; });
            if (Found == null)
            {
              LimitUgo.Add(Seg.UGO_2);
            }
          }
        }

        if (Seg.UGO_2.Handle == null || Seg.UGO_2.Handle == "")
        {
          if (Seg.UGO_1.Handle != null && Seg.UGO_1.Handle != "")
          {
            UGO Found = LimitUgo.Find(delegate (UGO Item) { return Item.Handle == Seg.UGO_1.Handle; });
            if (Found == null)
            {
              LimitUgo.Add(Seg.UGO_1);
            }
          }
        }
      }

      // Exactly one end object is returned. With several, the first one collected wins; with none,
      // the fallback from UGO_list applies.
      if (LimitUgo.Count > 0)
      {
        if (LimitUgo.Count == 1)
        {
          Ugo = LimitUgo[0];
          return Ugo;
        }
        else if (LimitUgo.Count > 0)
        {
          Ugo = LimitUgo[0];
        }
      }
      return Ugo;
    }

    /// <summary>
    /// Сортировка всех объектов по линии
    /// </summary>
    /// <param name="LineName"></param>
    /// <param name="UgoFirst"></param>
    /// <param name="Segments"></param>
    /// <param name="UGO_list"></param>
    /// <param name="UGO_list_out"></param>
    public static void SortUgoByLine(string LineName, UGO UgoFirst, List<CabelLine> Segments,
      List<UGO> UGO_list, ref List<UGO> UGO_list_out)
    {
      if (UgoFirst != null)
      {
        // Depth-first ordering: an object already in UGO_list_out stops this branch, so each
        // handle is emitted once.
        UGO ExistUgo = UGO_list_out.Find(delegate (UGO Item) { return Item.Handle == UgoFirst.Handle; });
        if (ExistUgo == null)
        {
          // The object added is the copy from UGO_list with the same handle. If UgoFirst is not in
          // UGO_list, the branch stops and its neighbours are not visited.
          UGO NewUgo = UGO_list.Find(delegate (UGO Item) { return Item.Handle == UgoFirst.Handle; });
          if (NewUgo != null)
          {
            UGO_list_out.Add(NewUgo);
          }
          else
          {
            return;
          }
          List<UGO> FoundUgo = new List<UGO>();
          // Neighbours are the opposite ends of segments on LineName that touch UgoFirst by
          // handle.
          foreach (CabelLine Seg in Segments)
          {
            if (Seg.LineName == LineName)
            {
              if (Seg.UGO_1.Handle == UgoFirst.Handle)
              {
                FoundUgo.Add(Seg.UGO_2);
              }
              else if (Seg.UGO_2.Handle == UgoFirst.Handle)
              {
                FoundUgo.Add(Seg.UGO_1);
              }
            }
          }
          if (FoundUgo.Count == 0)
          {
            return;
          }
          else
          {
            // Neighbours go in ascending PositNumber. Equal numbers compare as 0, and List.Sort is
            // unstable, so their order is not fixed.
            FoundUgo.Sort(delegate (UGO Ugo1, UGO Ugo2)
            {
              int rc = 0;
              if (Ugo1.PositNumber > Ugo2.PositNumber)
              {
                rc = 1;
              }
              else if (Ugo1.PositNumber < Ugo2.PositNumber)
              {
                rc = -1;
              }
              return rc;
            });

            // Each neighbour's branch is finished before the next starts. Example: K1 linked to K3
            // (number 3) and K2 (number 2) yields K1, K2, then K2's branch, then K3.
            foreach (UGO NewUGO in FoundUgo)
            {
              SortUgoByLine(LineName, NewUGO, Segments, UGO_list, ref UGO_list_out);
            }
          }
        }
      }
    }

    /// <summary>
    /// Найти и вернуть список сегментов для которых одна из точек совпадает с заданной.
    /// </summary>
    /// <param name="DwgID">имя документа плана этажа</param>
    /// <param name="Cabels">Список найденных кабелей</param>
    /// <param name="StartPoint">Найденная точка</param>
    /// <param name="LineName">Имя линии, чтобы не искать кабели вне ее</param>
    /// <param name="FoundCabels">Список кабелей которые участвовали в поиске</param>
    /// <returns></returns>
    public static List<CabelLine> GetCabelsByPoint(string DwgID, List<CabelLine> Cabels, Point3d StartPoint, string LineName, List<CabelLine> FoundCabels)
    {
      // Returns segments of LineName found at StartPoint that are also in Cabels, have an end
      // exactly at the point, and are not in FoundCabels.
      List<CabelLine> FoundCabels_1 = new List<CabelLine>();
      //По заданной точке найдем все сегменты кабелей в план этажа
      CabelRecord line = Globals.LineList.Find(delegate (CabelRecord Item)
      {
        return Item.lsName == LineName;
      });
      // If LineName is not in Globals.LineList, the result is empty, which ends the walk at this
      // point.
      if (line != null)
      {
        // The drawing search uses the line's type and name with StartPoint as both points; Cabels
        // then supplies the matching CabelLine by handle.
        List<CabelRecord> CabelLines = BaseUtils.GetListOfSegments(DwgID, Globals.SEARCH_ALL, StartPoint, StartPoint, line.type, LineName);
        foreach (CabelRecord Seg in CabelLines)
        {
          CabelLine CabelSeg = Cabels.Find(delegate (CabelLine Item)
          {
            return Item.SegmentHandle == Seg.Handle;
          });
          if (CabelSeg != null)
          {
            // The search result is rechecked against the CabelLine end positions, and only
            // segments with an end at StartPoint are kept.
            if (CabelSeg.UGO_1.Position == StartPoint || CabelSeg.UGO_2.Position == StartPoint)
            {
              // IndexOf finds the entry by Equals; a segment found there was already used by the
              // caller and is skipped.
              int ind = FoundCabels.IndexOf(CabelSeg);
              if (ind < 0)
              {
                FoundCabels_1.Add(CabelSeg);
              }
            }
          }
        }
      }
      return FoundCabels_1;
    }
  }
}
