/*
 * Draws and annotates a structural scheme in the model space of an AutoCAD drawing, and finds
 * objects by handle, position on a polyline or extension-dictionary data. The helpers that add
 * entities take the caller's Database and open Transaction. Each one opens the block table and
 * model space itself, appends a new entity and registers it with the transaction, so nothing
 * persists until the caller commits. Several helpers read static state of the partial class: the
 * drawing scale, TextStyleID, LayoutY and the lists that collect ids of inserted blocks and
 * polylines. Leader text height comes from XmlUtils text settings. The custom leader returns an
 * estimated text height from a word-wrap simulation.
 */
using acadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace TelroVex
{
   public partial class RepStructShemaNew
   {
      /// <summary>
      /// Inserts the named block definition into model space at the given point, fills its PSTN
      /// attribute and records the new reference id in objectIdsBlocks. It writes a message to the
      /// editor and returns false when the block table is missing or erased, when the name is not
      /// defined, or when model space cannot be opened. Otherwise it returns true once the
      /// reference and its attributes are added.
      /// </summary>
      public static bool myInsertBlock(Database db, Transaction tr, string blockName, Point3d insertionPoint, string PSTN, double Scale)
      {
         BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
         if (blockTable == null || blockTable.IsErased)
         {
            acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nТаблица блоков не найдена или удалена!");
            return false;
         }
         if (!blockTable.Has(blockName))
         {
            acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nБлок с именем " + blockName + " не найден!");
            return false;
         }
         ObjectId blockId = blockTable[blockName];
         using (BlockReference blockRef = new BlockReference(insertionPoint, blockId))
         {
            // The same factor is used for X, Y and Z, so a Scale of 2 doubles the block in every
            // direction.
            blockRef.ScaleFactors = new Scale3d(Scale, Scale, Scale);
            BlockTableRecord modelSpace = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            if (modelSpace == null || modelSpace.IsErased)
            {
               acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nПространство модели не найдено или удалено!");
               return false;
            }
            // The reference is appended and registered with the transaction before any attribute
            // is attached, so each AttributeReference below goes to an owner that is already in
            // the database.
            modelSpace.AppendEntity(blockRef);
            tr.AddNewlyCreatedDBObject(blockRef, true);
            BlockTableRecord record1 = tr.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord;
            // Walks the entities of the block definition. Only attribute definitions produce
            // attribute references; the definition's geometry is shown through the block reference
            // itself.
            foreach (ObjectId id in record1)
            {
               if (id.ObjectClass.IsDerivedFrom(Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(AttributeDefinition))))
               {
                  AttributeDefinition attDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                  AttributeReference attRef = new AttributeReference();
                  // BlockTransform maps the definition's placement onto this insertion, so the
                  // attribute lands where the definition puts it relative to insertionPoint, at
                  // this Scale.
                  attRef.SetAttributeFromBlock(attDef, blockRef.BlockTransform);
                  // Tags are compared after ToUpper, so a tag written pstn or PSTN gets the PSTN
                  // argument; every other attribute keeps the definition's default text.
                  if (attRef.Tag.ToUpper() == "PSTN")
                  {
                     attRef.TextString = PSTN;
                  }
                  blockRef.AttributeCollection.AppendAttribute(attRef);
                  tr.AddNewlyCreatedDBObject(attRef, true);
               }
            }
            objectIdsBlocks.Add(blockRef.ObjectId);
         }
         return true;
      }
      /// <summary>
      /// Finds attributes tagged PSTN on the source reference and appends a new attribute to the
      /// target for each one, with the same text, text style and height, in color 7. The target
      /// must already be in the database, because AppendAttribute and AddNewlyCreatedDBObject
      /// attach the new attribute to it.
      /// </summary>
      private static void CopyAttributes(BlockReference sourceBlock, BlockReference targetBlock, Transaction tr,
                                        Point3d insertionPoint)
      {
         // Получаем список атрибутов исходного блока
         foreach (ObjectId id in sourceBlock.AttributeCollection)
         {
            AttributeReference attrRef = (AttributeReference)tr.GetObject(id, OpenMode.ForRead);
            if (attrRef != null)
            {
               if (attrRef.Tag.ToUpper() == "PSTN")
               {
                  // Создаём новый атрибут
                  AttributeReference newAttribute = new AttributeReference();
                  newAttribute.SetDatabaseDefaults();

                  // Устанавливаем значение атрибута
                  Vector3d vector = targetBlock.Position - new Point3d(targetBlock.Position.X + 5 * scale, targetBlock.Position.Y - 4 * scale, targetBlock.Position.Z);

                  newAttribute.Position = targetBlock.Position + vector;
                  newAttribute.TextStyleId = attrRef.TextStyleId;
                  newAttribute.Height = attrRef.Height;
                  newAttribute.ColorIndex = 7;
                  newAttribute.TextString = attrRef.TextString;

                  // Добавляем атрибут в коллекцию целевого блока
                  targetBlock.AttributeCollection.AppendAttribute(newAttribute);
                  tr.AddNewlyCreatedDBObject(newAttribute, true);
               }
            }
         }
      }
      /// <summary>
      /// Parses a hexadecimal handle string and returns the matching ObjectId; for example "1F"
      /// becomes handle 31. Parsing happens before the try, so a non-hex string throws out of the
      /// method. A failed lookup instead shows an alert and leaves the result at ObjectId.Null.
      /// </summary>
      public static ObjectId HandleToObjectId(string handle, Database db)
      {
         ObjectId id = ObjectId.Null;
         long decValue = Convert.ToInt64(handle, 16);
         try
         {
            // Passing false means no id is created for a handle the database does not know, so an
            // unknown handle ends in the catch and the alert.
            id = db.GetObjectId(false, new Autodesk.AutoCAD.DatabaseServices.Handle(decValue), 0);
         }
         catch (System.Exception ex)
         {
            acadApp.ShowAlertDialog("Ошибка: " + ex.Message);
         }
         return id;
      }

      /// <summary>
      /// Converts a handle string to an ObjectId and picks the radix by process bitness:
      /// hexadecimal in a 32-bit process, decimal in a 64-bit one. The string "100" therefore names
      /// handle 256 under 32 bits and handle 100 under 64 bits. AutoCAD runtime exceptions from the
      /// lookup leave the result at ObjectId.Null, while a malformed string throws from
      /// Convert.ToInt64.
      /// </summary>
      public static ObjectId GetObjectIDByHandle(Database db, String StrHandle)
      {
         ObjectId id = ObjectId.Null;
         long decValue;
         int bits = RepStructShemaNew.GetProcessBitness();
         if (bits == 32)
         {
            decValue = Convert.ToInt64(StrHandle, 16);
         }
         else
         {
            decValue = Convert.ToInt64(StrHandle, 10);
         }
         Autodesk.AutoCAD.DatabaseServices.Handle handle = new Autodesk.AutoCAD.DatabaseServices.Handle(decValue);
         try
         {
            id = db.GetObjectId(false, handle, 0);
         }
         catch (Autodesk.AutoCAD.Runtime.Exception ex)
         {
            String sMessage = ex.Message;
            if (sMessage == "")
            {

            }
         }
         return id;
      }

      /// <summary>
      /// Returns 64 when pointers are wider than 4 bytes and 32 otherwise; GetObjectIDByHandle uses
      /// the result to choose the radix.
      /// </summary>
      public static int GetProcessBitness()
      {
         int bits;
         if (IntPtr.Size > 4)
         {
            bits = 64;
         }
         else
         {
            bits = 32;
         }
         return bits;
      }
      /// <summary>
      /// Asks the user for a start point in the active document's editor. The status check only
      /// writes a message, and the method then returns the result's Value.
      /// </summary>
      private static Point3d GetPointFromUser()
      {
         Document doc = acadApp.DocumentManager.MdiActiveDocument;
         PromptPointOptions promptOptions = new PromptPointOptions("\nВыберите начальную точку: ");
         PromptPointResult promptResult = doc.Editor.GetPoint(promptOptions);
         if (promptResult.Status != PromptStatus.OK)
         {
            acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Не удалось получить точку.");
         }
         return promptResult.Value;
      }

      /// <summary>
      /// Builds a lightweight polyline from the 2D points in list order, with zero bulge and zero
      /// width at each vertex. The new id is added to both idsPolylines and objectIdsPlylines. An
      /// empty list adds nothing and leaves both lists unchanged; a single point gives a one-vertex
      /// polyline.
      /// </summary>
      public static void draw_polyline(Database db, Transaction tr, List<Point2d> list_Point2d,
                                Color color, string layer)
      {
         if (list_Point2d.Count >= 1)
         {
            BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord blockTableRecordSpace = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            Polyline pline = new Polyline();
            int i = 0;
            pline.SetDatabaseDefaults(db);
            foreach (Point2d pt in list_Point2d)
            {
               pline.AddVertexAt(i, pt, 0, 0, 0);
               i++;
            }
            // A null color keeps the color from SetDatabaseDefaults, and a null or empty layer
            // likewise keeps the default layer.
            if (color != null)
            {
               pline.Color = color;
            }
            if (!string.IsNullOrEmpty(layer))
            {
               pline.Layer = layer; // Примените слой, если он определен
            }
            ObjectId idPolyline = blockTableRecordSpace.AppendEntity(pline);
            tr.AddNewlyCreatedDBObject(pline, true);
            idsPolylines.Add(idPolyline);
            objectIdsPlylines.Add(idPolyline);
         }
      }
      /// <summary>
      /// Draws a one-segment polyline whose width tapers from 1*scale at startPoint to zero at
      /// endPoint, so it reads as an arrowhead pointing at endPoint. Z coordinates are dropped. The
      /// layer is applied only when it already exists in the layer table. Exceptions from the layer
      /// lookup or from appending are shown in a message box and do not reach the caller.
      /// </summary>
      public static void draw_polyline_arrow(Database db, Transaction tr,
         Point3d startPoint, Point3d endPoint, Color color, string layer)
      {

         BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
         BlockTableRecord blockTableRecordSpace = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

         Polyline pline = new Polyline();
         pline.SetDatabaseDefaults(db);

         pline.AddVertexAt(0, new Point2d(startPoint.X, startPoint.Y), 0, 0, 0);
         pline.AddVertexAt(1, new Point2d(endPoint.X, endPoint.Y), 0, 0, 0);

         // Установка ширины начальной точки
         pline.SetStartWidthAt(0, 1 * RepStructShemaNew.scale);

         // Установка ширины конечной точки (стрелки)
         pline.SetEndWidthAt(0, 0);

         if (color != null)
         {
            pline.Color = color;
         }
         if (!string.IsNullOrEmpty(layer))
         {
            try
            {
               LayerTable layerTable = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
               if (layerTable.Has(layer))
               {
                  ObjectId layerID = layerTable[layer];
                  pline.LayerId = layerID;
               }
            }
            catch (System.Exception ex)
            {
               MessageBox.Show(ex.ToString());
            }

         }
         try
         {
            ObjectId idPolyline = blockTableRecordSpace.AppendEntity(pline);
            tr.AddNewlyCreatedDBObject(pline, true);
         }
         catch (System.Exception ex)
         {
            MessageBox.Show(ex.ToString());
         }
      }
      /// <summary>
      /// Draws one vertical line in color 7 at x = start_x + 30*scale. It runs from 5*scale below
      /// start_y down to 5*scale above start_y - LayoutY, so with scale 1 and start_x 0 it sits at
      /// x = 30 and stops 5 units short of each end of the LayoutY span.
      /// </summary>
      public static void draw_border(Database db, Transaction tr,
         double start_x, double start_y)
      {
         BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
         BlockTableRecord blockTableRecordSpace = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

         Polyline pline = new Polyline();

         Point2d p1 = default;
         List<Point2d> lst = new List<Point2d>();

         pline = new Polyline();
         lst = new List<Point2d>();
         p1 = new Point2d(start_x + 30 * scale, start_y - 5 * scale);
         lst.Add(p1);
         p1 = new Point2d(start_x + 30 * scale, start_y - LayoutY + 5 * scale);
         lst.Add(p1);


         int i = 0;
         pline.SetDatabaseDefaults();
         foreach (Point2d pt in lst)
         {
            pline.AddVertexAt(i, pt, 0, 0, 0);
            i++;
         }
         pline.ColorIndex = 7;
         ObjectId idPolyline = blockTableRecordSpace.AppendEntity(pline);

         tr.AddNewlyCreatedDBObject(pline, true);
      }
      /// <summary>
      /// Adds a straight line between the two 3D points to model space with the given color index.
      /// Unlike the polyline helpers, it records no id.
      /// </summary>
      public static void myline(Database db, Transaction tr,
         Point3d start_point, Point3d end_point, int colorIndex)
      {
         Document doc = acadApp.DocumentManager.MdiActiveDocument;
         BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
         BlockTableRecord blockTableRecordSpace = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
         Line line = new Line(start_point, end_point);
         line.SetDatabaseDefaults();
         line.ColorIndex = colorIndex;
         blockTableRecordSpace.AppendEntity(line);
         tr.AddNewlyCreatedDBObject(line, true);
      }
      /// <summary>
      /// Adds a framed multileader whose leader runs straight down from (X - 10*scale, Y) to (X -
      /// 10*scale, Y - 5*scale), with the text's top-left corner at the lower point. With scale 1
      /// and position (100, 50), the leader spans x = 90 from y = 50 to y = 45. Text height comes
      /// from the XML text settings and the style from TextStyleID.
      /// </summary>
      public static void AddLeaderAnnotation(Database db, Transaction tr, string line_name, Point3d position, double scale)
      {
         Document doc = acadApp.DocumentManager.MdiActiveDocument;
         BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
         BlockTableRecord blockTableRecordSpace = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
         MText mText = new MText();
         mText.SetDatabaseDefaults();
         mText.Contents = line_name;
         mText.Location = new Point3d(position.X - 10 * scale,
             position.Y - 5 * scale, position.Z);
         StructTextSettings structTextSettings = XmlUtils.GetTextSettings();
         mText.TextHeight = structTextSettings.FramesTextHeight;
         mText.ColorIndex = 7;
         mText.TextStyleId = TextStyleID;
         mText.Attachment = AttachmentPoint.TopLeft;

         MLeader mLeader = new MLeader();
         mLeader.SetDatabaseDefaults();
         mLeader.ContentType = ContentType.MTextContent;
         mLeader.EnableAnnotationScale = false;
         mLeader.MText = mText;
         // The later assignment of 1 replaces this gap, so the leader keeps a landing gap of 1.
         mLeader.LandingGap = 0.1;
         mLeader.DoglegLength = 1.0;
         mLeader.TextHeight = structTextSettings.FramesTextHeight;

         mLeader.AddLeaderLine(new Point3d(position.X - 10 * scale,
             position.Y, position.Z));
         mLeader.ColorIndex = 7;
         mLeader.ArrowSize = 2;
         // Setting Scale can throw; when it does, the scale-dependent properties are reset instead
         // and the method carries on.
         try
         {
            mLeader.Scale = scale;
         }
         catch
         {
            mLeader.ResetScaleDependentProperties();
         }
         mLeader.EnableFrameText = true;
         mLeader.LandingGap = 1;

         mLeader.SetFirstVertex(0,
             new Point3d(position.X - 10 * scale, position.Y, position.Z));
         mLeader.SetLastVertex(0,
             new Point3d(position.X - 10 * scale, position.Y - 5 * scale, position.Z));
         mLeader.TextAlignmentType = TextAlignmentType.LeftAlignment;
         mLeader.TextAttachmentType = TextAttachmentType.AttachmentTopOfTop;
         mLeader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
         blockTableRecordSpace.AppendEntity(mLeader);
         tr.AddNewlyCreatedDBObject(mLeader, true);
      }

      /// <summary>
      /// Adds a framed multileader from positionLeader to positionText and returns the estimated
      /// height of its text, which wraps at width 23. Side LEFT gives a 0.1-unit dogleg pointing
      /// left with right-aligned text, and RIGHT gives the mirror image. Any other value leaves a
      /// zero dogleg and the default alignment.
      /// </summary>
      public static double AddLeaderAnnotationCustom(Database db, Transaction tr,
         string text, Point3d positionText, Point3d positionLeader, string side, double scale)
      {
         double resultValue;
         Document doc = acadApp.DocumentManager.MdiActiveDocument;
         Editor ed = doc.Editor;
         BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
         BlockTableRecord blockTableRecordSpace = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
         MText mText = new MText();
         mText.SetDatabaseDefaults();
         mText.Contents = text;
         mText.Location = new Point3d(positionText.X,
             positionText.Y, positionText.Z);
         mText.Width = 23;
         StructTextSettings structTextSettings = XmlUtils.GetTextSettings();
         mText.TextHeight = structTextSettings.FramesTextHeight;
         mText.ColorIndex = 7;
         mText.TextStyleId = TextStyleID;
         MLeader mLeader = new MLeader();
         mLeader.SetDatabaseDefaults();
         mLeader.ContentType = ContentType.MTextContent;
         mLeader.MText = mText;
         mLeader.MText.Attachment =
          AttachmentPoint.TopRight;
         mLeader.AddLeaderLine(new Point3d(positionLeader.X,
            positionLeader.Y, positionLeader.Z));
         Vector3d vec = new Vector3d();
         // The two checks are separate and case-sensitive, so "left" or "Right" matches neither
         // branch.
         if (side == "LEFT")
         {
            vec = new Vector3d(-0.1, 0, 0);
            mLeader.TextAlignmentType = TextAlignmentType.RightAlignment;
         }
         if (side == "RIGHT")
         {
            vec = new Vector3d(0.1, 0, 0);
            mLeader.TextAlignmentType = TextAlignmentType.LeftAlignment;
         }
         mLeader.SetDogleg(0, vec);
         mLeader.ColorIndex = 7;
         mLeader.ArrowSize = 2;
         try
         {
            mLeader.Scale = scale;
         }
         catch
         {
            mLeader.ResetScaleDependentProperties();
         }
         mLeader.EnableFrameText = true;
         mLeader.LandingGap = 1;

         mLeader.SetFirstVertex(0,
             new Point3d(positionLeader.X, positionLeader.Y, positionLeader.Z));
         mLeader.SetLastVertex(0,
             new Point3d(positionText.X, positionText.Y, positionText.Z));
         // The height is estimated before the leader is appended, by running CalculateMtextHeight
         // on the MText with the width of 23 set above.
         resultValue = CalculateMtextHeight(mText);
         blockTableRecordSpace.AppendEntity(mLeader);
         tr.AddNewlyCreatedDBObject(mLeader, true);
         return resultValue;
      }

      /// <summary>
      /// Estimates the drawn height of an MText as wrapped lines * TextHeight * LineSpacingFactor *
      /// 2. For text height 2.5, spacing factor 1 and 3 wrapped lines, the result is 3 * 2.5 * 1 *
      /// 2 = 15. The line count comes from CalculateRealLineCount.
      /// </summary>
      public static double CalculateMtextHeight(MText mText)
      {

         Document doc = acadApp.DocumentManager.MdiActiveDocument;
         Editor ed = doc.Editor;
         // Получаем содержимое MText
         string textContent = mText.Contents;

         // Разделяем текст на строки
         string[] lines = textContent.Split(new string[] { "\\P", "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

         // Рассчитываем количество строк с учетом переноса
         int lineCount = CalculateRealLineCount(mText);

         // Рассчитываем высоту с учетом текстовой высоты и межстрочного интервала
         double textHeight = mText.TextHeight;
         double lineSpacing = mText.LineSpacingFactor;

         // Высота одной строки = Высота текста * Межстрочный коэффициент
         double lineHeight = textHeight * lineSpacing * 2;

         // Общая высота = (Высота одной строки * Количество строк)
         return lineHeight * lineCount;
      }
      // Метод для расчета реального количества строк
      public static int CalculateRealLineCount(MText mText)
      {
         // Симуляция переноса текста, основанная на ширине MText
         string textContent = mText.Contents;
         // Simulates wrapping by treating every character as 0.6 * TextHeight wide and counting
         // each space as one such character; a new line starts when the next word would pass
         // Width. Contents are split on spaces only, so paragraph codes inside a word count as
         // characters. Empty contents give 1.
         double currentWidth = 0;
         int lineCount = 1;
         double maxWidth = mText.Width;

         string[] words = textContent.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

         double wordWidth = mText.TextHeight * 0.6;

         foreach (string word in words)
         {
            // Примерный расчет ширины каждого слова с учётом пробелов и текущей ширины строки
            double wordLength = word.Length * wordWidth; // 0.6 - средний коэффициент ширины символа

            if (currentWidth + wordLength > maxWidth && currentWidth > 0)
            {
               lineCount++;
               currentWidth = wordLength;
            }
            else
            {
               currentWidth += wordLength;
            }

            currentWidth += wordWidth; // Пробел после слова
         }

         return lineCount;
      }
      /// <summary>
      /// Returns true as soon as the point lies on any arc or line segment of the polyline, tested
      /// with the geometry library's default tolerance. Segments of any other type are skipped.
      /// </summary>
      public static bool IsPointOnPolyline(Polyline pl, Point3d pt)
      {
         bool result = false;
         for (int i = 0; i < pl.NumberOfVertices; i++)
         {
            Autodesk.AutoCAD.Geometry.Curve3d crv = null;

            Autodesk.AutoCAD.DatabaseServices.SegmentType segType =
                                       pl.GetSegmentType(i);
            if (segType == Autodesk.AutoCAD.DatabaseServices.SegmentType.Arc)
            {
               crv = pl.GetArcSegmentAt(i);
            }
            else if (segType == Autodesk.AutoCAD.DatabaseServices.SegmentType.Line)
            {
               crv = pl.GetLineSegmentAt(i);
            }

            if (crv != null)
            {
               if (crv.IsOn(pt))
               {
                  result = true;
                  break;
               }
            }
         }
         return result;
      }
      /// <summary>
      /// Reads the data of the Xrecord stored under key in the entity's extension dictionary.
      /// Returns null when id does not open as an Entity, when the entity has no extension
      /// dictionary, when the key is absent, or when any step inside the try throws.
      /// </summary>
      public static ResultBuffer GetXrecord(Database db,
       Transaction tr, ObjectId id, string key)
      {
         Document doc = acadApp.DocumentManager.MdiActiveDocument;
         ResultBuffer resultBuffer = new ResultBuffer();
         Xrecord xrecord = new Xrecord();
         Entity openedEntity = tr.GetObject(id, OpenMode.ForRead, false) as Entity;
         if (openedEntity != null)
         {
            try
            {
               if (openedEntity.ExtensionDictionary.IsNull)
               {
                  return null;
               }
               DBDictionary extDictionary = (DBDictionary)tr.GetObject(openedEntity.ExtensionDictionary, OpenMode.ForRead, false);
               if (!extDictionary.Contains(key))
               {
                  return null;
               }
               xrecord = (Xrecord)tr.GetObject(extDictionary.GetAt(key), OpenMode.ForRead, false);
               resultBuffer = xrecord.Data;
               return resultBuffer;
            }
            catch
            {
               return null;
            }
         }
         return null;
      }
   }
}
