using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;
using System.Xml;

namespace TelroVex
{
    class Draw
    {
        static XmlDocument xmldoc = new XmlDocument();

        //построение слоя индикатора с установленными параметрами
        public static void new_layer(StructLayer AddLayer)
        {

            // An empty name means no layer is wanted, so nothing is opened or locked.
            if (AddLayer.LayerName == "") return;

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            using (Autodesk.AutoCAD.ApplicationServices.DocumentLock acLckDoc = doc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    // открыть таблицу слоев для чтения

                    LayerTable acLyrTbl;
                    acLyrTbl = tr.GetObject(db.LayerTableId,
                                                    OpenMode.ForRead) as LayerTable;

                    // An existing layer is left as it is; its colour, linetype and weight are not
                    // updated.
                    if (acLyrTbl.Has(AddLayer.LayerName) == false)
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord acLyrTblRec = new LayerTableRecord())
                        {
                            // Присваиваем слою имя

                            acLyrTblRec.Name = AddLayer.LayerName;

                            //присваиваем цвет слою

                            if (AddLayer.Color != "")
                            {
                                // Color holds a byte code as text; a value above 255 or not a
                                // number throws here.
                                byte for_color = System.Byte.Parse(AddLayer.Color);
                                StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(for_color);
                                acLyrTblRec.Color = Color.FromRgb(rgb.Red, rgb.Green, rgb.Blue);
                            }

                            //загрузка типа (стиля) линии

                            LinetypeTable acLineTbl;

                            acLineTbl = tr.GetObject(db.LinetypeTableId,
                                                                OpenMode.ForRead) as LinetypeTable;

                            if (acLineTbl.Has(AddLayer.LineType))  //если линия уже используется в чертеже
                            {
                                acLyrTblRec.LinetypeObjectId = acLineTbl[AddLayer.LineType]; //то цепляем ее к этому слою
                            }
                            else  //если линии пока нет в установленных в файле
                            {
                                try                 //то попробуем загрузить линию из TelroVex.lin
                                {
                                    // Похоже, что тип линии с именем AddLayer.LineType не существует
                                    db.LoadLineTypeFile(AddLayer.LineType, Globals.install_path + @"\Common\TelroVex.lin");

                                    if (acLineTbl.Has(AddLayer.LineType)) //если линия теперь есть в файле
                                    {
                                        acLyrTblRec.LinetypeObjectId = acLineTbl[AddLayer.LineType]; //то цепляем ее к этому слою
                                    }
                                }
                                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                                {
                                    doc.Editor.WriteMessage(ex.Message);
                                }

                            }



                            //присваиваем толщину линии слою
                            if (AddLayer.Weight != "")
                                acLyrTblRec.LineWeight = BaseUtils.GetLineWeight(AddLayer.Weight);

                            // написать слой в таблицу слоев
                            try
                            {
                                // The table was opened for read; it must be upgraded before Add,
                                // or the add fails.
                                acLyrTbl.UpgradeOpen();
                                acLyrTbl.Add(acLyrTblRec);
                                tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {
                                doc.Editor.WriteMessage(ex.Message);
                                // Новый слой не создан, вероятно, такой слой уже существует
                            }

                        }
                    }
                    // The commit also runs when the layer already exists, which only ends the
                    // read-only transaction.
                    tr.Commit();
                }
            }
        }

        //отрисовка отрезков и штриховки или полигона и штриховки
        public static List<string> DrawZoneRaysAndHatch(Point3dCollection list_point, Point3d start_point, string layer, string acc, string len, string angl_diap, double scale, double hatch_angle, string hatch, Color ColorDefault = null)
        {
            // Decimal commas in the layer name become dots.
            layer = layer.Replace(',', '.');
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            List<string> Handles = new List<string>(); // список дескрипторов созданных объектов

            // получаем количество отрезков
            int array_line = list_point.Count;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                if (ColorDefault == null)
                {
                    BaseUtils.CheckLayer(db, acTrans, layer);
                }
                else
                {
                    //проверили/создали слой области (общие настройки для всех сработавших зон ЗКПС в колонке этажа)
                    BaseUtils.CheckRangeLayer(db, acTrans, layer, ColorDefault); 
                    //назначили конечный слой, в котором будут зоны
                    layer = "ВС-ЗКСПС-" + layer;
                }

                //получить ID область ModelSpace текущей области
                ObjectId acBlkTblId;
                acBlkTblId = SymbolUtilityServices.GetBlockModelSpaceId(db);

                //назначения свойств полилинии
                BlockTableRecord acBlkTblRec;

                //получим пространство записи
                acBlkTblRec = acTrans.GetObject(acBlkTblId,
                                                OpenMode.ForWrite) as BlockTableRecord;

                //создам полилинию контура
                Polyline pline = new Polyline(array_line);

                // создаем отрезок с начальной точкой количеством элементов list_point - количество отрезков
                if (Convert.ToDouble(angl_diap) < 360)
                {
                    pline.AddVertexAt(0, new Autodesk.AutoCAD.Geometry.Point2d(start_point.X, start_point.Y), 0, -1, -1);
                }

                int k = 0;

                foreach (Point3d pnt in list_point)
                {
                    // Vertices are inserted at index k counting from zero, so when the start point
                    // was put at index 0 it is pushed to the end of the outline; the ray end
                    // points come first in sweep order and the detector position closes the
                    // sector.
                    pline.AddVertexAt(k, new Point2d(pnt.X, pnt.Y), 0, -1, -1);
                    k++;
                }

                pline.ColorIndex = 256; //Сделает свойство "цвет линии" = "По слою"

                // замыкание кривой
                pline.Closed = true;

                //липкость к плоскости XY
                pline.Elevation = 0;

                //назначим полилинии размер линии
                pline.LineWeight = LineWeight.LineWeight013;

                // Добавляем полилинию чтобы штриховка не лежала за границами полилинии
                acBlkTblRec.AppendEntity(pline);
                pline.Layer = layer;
                acTrans.AddNewlyCreatedDBObject(pline, true);


                //получим данные о полилинии контура
                Autodesk.AutoCAD.DatabaseServices.ObjectId strElemId = pline.ObjectId;
                Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection blkIds = new
                Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                blkIds.Add(strElemId);

                string StrHandle = "";

                if (Globals.DinZonesAreaType == 1) //если нужно по этажу заливка - то отрисовываем
                {
                    Hatch acHatch = new Hatch();

                    Vector3d Normal = new Vector3d(0, 0, 1);
                    acHatch.Normal = Normal;
                    acHatch.Elevation = 0;
                    acHatch.LineWeight = LineWeight.LineWeight013;
                    // Example: with a 1:100 drawing the scale passed in is 10, so the pattern
                    // spacing becomes 1.
                    acHatch.PatternSpace = scale / 10; //уменьшим в 10 раз, чтобы заливка была мельче
                    acHatch.ColorIndex = 256; //Сделает свойство "цвет линии" = "По слою"
                    acHatch.Layer = layer;
                    //если аннотативный масштаб, то делается так:
                    acHatch.Annotative = AnnotativeStates.True;

                    // Устанавливаем основные свойства заливки 
                    acHatch.SetHatchPattern(HatchPatternType.PreDefined, hatch);

                    // The hatch angle arrives in degrees; 45 becomes about 0.785 radians.
                    acHatch.PatternAngle = hatch_angle * Math.PI / 180; //- угол

                    // Добавляем заливку в пространство записи
                    acBlkTblRec.AppendEntity(acHatch);
                    acTrans.AddNewlyCreatedDBObject(acHatch, true);

                    // Устанавливаем позицию Z для плоскости штриховки
                    acHatch.Elevation = 0;

                    // Устанавливаем ассоциативность заливки по заданным контурам границ
                    acHatch.Associative = true;

                    // Добавляем внешний контур
                    acHatch.AppendLoop((int)HatchLoopTypes.Default, blkIds);

                    // Преобразуем заливку
                    acHatch.EvaluateHatch(true);

                    // With no hatch drawn this stays empty, so the first returned handle is then
                    // an empty string.
                    StrHandle = acHatch.ObjectId.Handle.Value.ToString();
                }

                string Name_Xdata = "OwnerHandle";

                RegAppTable acRegAppTbl;
                acRegAppTbl = acTrans.GetObject(db.RegAppTableId,
                                                OpenMode.ForRead) as RegAppTable;
                if (acRegAppTbl.Has(Name_Xdata) == false)
                {
                    // The OwnerHandle application name must be registered before the XData below
                    // can be attached.
                    Commands.RegXData();
                }

                // XData layout read back by index: app name, zone length, angular range, final
                // layer, accuracy.
                Autodesk.AutoCAD.DatabaseServices.TypedValue[] acTypValAr = new Autodesk.AutoCAD.DatabaseServices.TypedValue[5];

                acTypValAr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue(Convert.ToInt32(DxfCode.ExtendedDataRegAppName), Name_Xdata), 0);
                acTypValAr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue(Convert.ToInt32(DxfCode.ExtendedDataAsciiString), len), 1);
                acTypValAr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue(Convert.ToInt32(DxfCode.ExtendedDataAsciiString), angl_diap), 2);
                acTypValAr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue(Convert.ToInt32(DxfCode.ExtendedDataAsciiString), layer), 3);
                acTypValAr.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue(Convert.ToInt32(DxfCode.ExtendedDataAsciiString), acc), 4);

                using (Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(acTypValAr))
                {
                    pline.XData = rb;
                }
                
             

                acTrans.Commit();

                // The order is fixed: index 0 is the hatch handle, index 1 is the outline handle,
                // and Draw_range depends on it.
                Handles.Add(StrHandle);
                Handles.Add(pline.ObjectId.Handle.Value.ToString());
            }
            return Handles;
        }

        /// <summary>
        /// Looks up viewing angle and range by symbol name; unknown names leave both ref values as
        /// they were.
        /// </summary>
        public static void Ugo_Param(string Ugo_name, ref double max_angle, ref double max_len)
        {
            Dictionary<String, double[]> Ugo_Ras =

            new Dictionary<String, double[]>()
            {
                { "С2000-Спектрон-207"          ,  new double []{ 90, 17}  },
                { "С2000-Спектрон-207-M"        ,  new double []{ 90, 17}  },

                { "С2000-Спектрон-207-Exi"      ,  new double []{ 90, 17}  },
                { "С2000-Спектрон-207-Exi-M"    ,  new double []{ 90, 17}  },

                { "С2000-Спектрон-207-Exm"      ,  new double []{ 90, 17}  },
                { "С2000-Спектрон-207-Exm-M"    ,  new double []{ 90, 17}  },

                { "С2000-Спектрон-607"          ,  new double []{ 90, 25}  },
                { "С2000-Спектрон-607-Exi"      ,  new double []{ 90, 25}  },
                { "С2000-Спектрон-607-Exm"      ,  new double []{ 90, 25}  },
                { "С2000-Спектрон-607-Exd-Н"    ,  new double []{ 90, 25}  },
                { "C2000-Спектрон-607-Exd-М"    ,  new double []{ 90, 25}  },

                { "C2000-Спектрон-608"          ,  new double []{ 90, 17 } },
                { "C2000-Спектрон-608-Exi"      ,  new double []{ 90, 25 } },
                { "С2000-Спектрон-608-Exm"      ,  new double []{ 90, 25 } },

                { "С2000-Спектрон-ПЛ"      ,       new double []{ 70, 25 } },

                { "ИПП-Ех"                 ,       new double []{ 60, 17 } }
            };

            // Each entry holds the maximum angle at index 0 and the maximum length at index 1.
            if (Ugo_Ras.TryGetValue(Ugo_name, out double[] i))
            {
                max_angle = i[0];
                max_len = i[1];
            }
        }
        
        /// <summary>
        /// установка прожекторного извещателя с отрисовкой его зоны обнаружения
        /// </summary>
        public static string Draw_range(UgoRecord Ugo, Point3d place, double accuracy, string length = "0", string angl_y = "0", string angl_diap = "90", string layer = "0", bool skip = true)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // определяем, в каком файле находимся, чтобы вытащить его масштаб. С этим масштабом отрисовку зон
            StructDwgParam dw1 = XmlUtils.GetDwgParams(doc.Name);
            
            // вычисляем, со сколько к чертежу нужно увеличить тест xml файла, описывающего УГО
            // генерация XML файлов ведется в масштабе метр 1:1
            double DrawingParam = (double)1000 / (double)dw1.DrawingRatioTo;

            Point3dCollection CrossLoopPoints = new Point3dCollection();
            
            // Angular step between rays in degrees; accuracy 5 gives a 5 degree step, and a 90
            // degree range then gives 19 rays including both ends.
            double accuracy_seconds = 25 / accuracy;  // количество секунд, на которую требуется крутить 1 лучь из 360 возможных

            double LenZone = Convert.ToDouble(length) * DrawingParam; // переменная длины лучей обнаружения в зоне
            double Angle_Y = Convert.ToDouble(angl_y); // угол поворота УГО относительно оси Y
            double AngleDiap = Convert.ToDouble(angl_diap); // диапазон обнаружения прибора УГО

            System.Xml.XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(Ugo.XmlContent);
            XmlNode ugoNode = xdoc.DocumentElement;
            if ((XmlUtils.GetAttributValue(ugoNode, "zone_type", "") == "Дымовой") || (XmlUtils.GetAttributValue(ugoNode, "zone_type", "") == "Тепловой"))
            {
                if (XmlUtils.GetAttributValue(ugoNode, "zone_type", "") == "Дымовой")
                {
                    layer = Globals.xmlSettings.DocumentElement.SelectSingleNode("layers").SelectSingleNode("*[@id='" + Globals.Const_Hatch_Smoke + "']").Attributes["code"].Value;
                    // The radius is divided by 1000 before scaling by the drawing factor.
                    LenZone = XmlUtils.GetRadius(XmlUtils.GetAttributValue(ugoNode, "zone_type", ""), XmlUtils.GetAttributValue(ugoNode, "mounting_height", ""))/1000;
                }
                else if (XmlUtils.GetAttributValue(ugoNode, "zone_type", "") == "Тепловой")
                {
                    layer = Globals.xmlSettings.DocumentElement.SelectSingleNode("layers").SelectSingleNode("*[@id='" + Globals.Const_Hatch_Heat + "']").Attributes["code"].Value;
                    LenZone = XmlUtils.GetRadius(XmlUtils.GetAttributValue(ugoNode, "zone_type", ""), XmlUtils.GetAttributValue(ugoNode, "mounting_height", ""))/1000;
                }
                LenZone = LenZone * DrawingParam;
            }
            else if ((XmlUtils.GetAttributValue(ugoNode, "zone_type", "") != "Дымовой") && (XmlUtils.GetAttributValue(ugoNode, "zone_type", "") != "Тепловой") && (Ugo != null))
            {
                // Only smoke and heat zone types get a drawn zone; any other type leaves with no
                // change.
                return "false";
            }

            //меняем вид курсора, чтобы сигнализировать пользователю об отрисовке секторов
            Cursor.Current = Cursors.WaitCursor;

            if (LenZone != 0)
            {
                try
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {

                        using (DocumentLock acLckDoc = doc.LockDocument())
                        {

                        // Using <= includes the final edge ray, so the sector is closed on both
                        // sides.
                        for (int i = 0; i <= AngleDiap / accuracy_seconds; i++)
                        {
                            //вытаскиваем таблицу блоков для рисования по ней лучей
                            BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                            // Из таблицы блоков рисуем пространство записи модели
                            BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                            // получение координат начальной и конечой точек отрезка
                            double rad = (Math.PI / 180) * (0 + ((double)accuracy_seconds * i) + Angle_Y - (90 + ((double)AngleDiap / 2))); // угол, определяющий направление вектора обнаружения в полусфере


                            Point3d start_point = new Point3d(place.X, place.Y, (0)); // стартовая точка - координаты вставки блока
                            Point3d end_point = new Point3d((place.X + LenZone * Math.Cos(rad)), (place.Y + LenZone * Math.Sin(rad)), (0));  // конечная точка - координаты рассчитанного конца отрезка

                            Line line = new Line(start_point, end_point);// формируем линию

                            line.SetDatabaseDefaults();

                            //получили координаты пересечения с полилинией, если пересечения есть
                            Point3dCollection intPts = TestLineFenceSelection(line, acTrans, ed, doc, DrawingParam);

                            // The start value is larger than any real distance along the ray, so
                            // the first hit always replaces it.
                            double min_len = (Math.Pow(LenZone, 2) + 1);
                            // A ray that hits no wall keeps its full length.
                            Point3d point_close = end_point;

                            // TestLineFenceSelection returns null when nothing is selected, so a
                            // null result means the ray is not clipped.
                            if (intPts != null) // если есть точки пересечения 
                            {
                                line.ColorIndex = intPts.Count;

                                for (int j = 0; j <= intPts.Count - 1; j++) // циклом отсекаем по целочисленным точкам длины отрезка
                                {
                                    double len_input = Math.Sqrt(Math.Pow((intPts[j].X - start_point.X), 2) +
                                                                      Math.Pow((intPts[j].Y - start_point.Y), 2));

                                    if (min_len > len_input)
                                    {
                                        min_len = len_input;
                                        point_close = intPts[j];
                                    }
                                }
                            }
                            CrossLoopPoints.Add(point_close);
                        }
                        acTrans.Commit();
                        }
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;

                    
                    double HatchAngle = 0;
                    string Hatch = "ZIGZAG";
                    Color ColorRange=null;

                    // A symbol tied to a ZKPS takes its hatch angle, pattern, layer and colour;
                    // otherwise a ZIGZAG hatch at 0 degrees goes on the chosen layer.
                    if ((ugoNode != null) && (XmlUtils.GetAttributValue(ugoNode, "zkps", "") != ""))
                    {
                        
                        ZKPSRecord ZKPS = Globals.ZKPSList.Find(item => item.Name == XmlUtils.GetAttributValue(ugoNode, "zkps", ""));
                        if (ZKPS != null)
                        {
                            double.TryParse(ZKPS.Angle,out HatchAngle);
                            Hatch = ZKPS.Hatch;
                            layer = ZKPS.Name;
                            ColorRange = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci,Int16.Parse(ZKPS.Color));
                        }

                    }
                    List<string> Handles = DrawZoneRaysAndHatch(CrossLoopPoints, place, layer, accuracy.ToString(), LenZone.ToString(), angl_diap, DrawingParam, HatchAngle, Hatch, ColorRange);
                    if (Handles.Count > 0)
                    {
                        XmlUtils.SetAttributValue(ugoNode, "Hatch_Handle", Handles[0]);
                        // Handles.Count is always 2 from DrawZoneRaysAndHatch, so both indexes exist whenever the
                        // count check passes.
                        XmlUtils.SetAttributValue(ugoNode, "Circle_Handle", Handles[1]);

                        Ugo.XmlContent = ugoNode.OuterXml;
                        Ugo.IsChanged = true;

                    }
                }
            }
            else
            {
                MessageBox.Show("Выход");
            }

            //сохранение данных по зоне обнаружения в xml_ugo
            if (Ugo.IsChanged)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database db1 = doc1.Database;

                using (Transaction tr = db1.TransactionManager.StartTransaction())
                {
                    List<UgoRecord> ugos = new List<UgoRecord>();
                    ugos.Add(Ugo);
                    BaseUtils.UpdateDwg(tr, null, ugos, null, null);
                    
                    tr.Commit();
                }
            }
            return "true";

        }

        /// <summary>
        /// Finds where the ray crosses objects on the ВС-Стены layer and returns the crossing
        /// points, or null when selection fails or finds nothing.
        /// </summary>
        public static Point3dCollection TestLineFenceSelection(Line ln, Transaction tr, Editor ed, Document doc, double Scale)
        {

            // получаем координаты отрезка
            Point3dCollection Point3D_cil = new Point3dCollection();
            Point3D_cil.Add(ln.StartPoint);

            // The last two vertices form a thin triangle from the start point, widened at the end
            // by Scale/100000 of the ray length on each side, because a crossing polygon needs an
            // area to select by.
            Point3D_cil.Add(new Point3d(ln.EndPoint.X + (ln.StartPoint.Y - ln.EndPoint.Y) * Scale / (100000), ln.EndPoint.Y + (ln.EndPoint.X - ln.StartPoint.X) * Scale / (100000), 0));

            Point3D_cil.Add(new Point3d(ln.EndPoint.X - (ln.StartPoint.Y - ln.EndPoint.Y) * Scale / (100000), ln.EndPoint.Y - (ln.EndPoint.X - ln.StartPoint.X) * Scale / (100000), 0));

            TypedValue[] acTypValAr = new TypedValue[2];
            acTypValAr.SetValue(new TypedValue(Convert.ToInt32(DxfCode.LayerName), @"ВС-Стены"), 0);
            acTypValAr.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Start), @"ACAD_PROXY_ENTITY,ARC,CIRCLE,ELLIPSE,LINE,LWPOLYLINE,MLINE,POLYLILINE,REGION,SEQEND,SOLID,SPLINE,XLINE"), 1);

            // Ассоциируем фильтр выбора со списком
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            if ((ln == null))
            {
                return null;
            }

            // выбор объектов
            PromptSelectionResult acSSPrompt;
            acSSPrompt = ed.SelectCrossingPolygon(Point3D_cil, acSelFtr);

            //если выбор не удался - выход из программы
            if (acSSPrompt.Status == PromptStatus.Error)
            {
                return null;
            }

            //получаем найденные точки пересечения линии обнаружения извещателя и полигона зоны обнаружения прожектора
            Point3dCollection iPt = new Point3dCollection();

            // Null here is read by the caller as no wall on this ray.
            if (acSSPrompt.Value.Count == 0)
                return null; //если в зоне срабатывания нет полигонов - выходим...


            // Проверка результата-выборки
            foreach (SelectedObject acSSObj in acSSPrompt.Value)
            {
                Entity ent;
                ent = (Entity)tr.GetObject(acSSObj.ObjectId, OpenMode.ForRead);

                // отбираем линии пересечения хотя бы одного полигона стен с линией извещателя
                ln.IntersectWith(ent, Intersect.OnBothOperands,
                                               iPt, IntPtr.Zero, IntPtr.Zero);
            }

            //возвращаем точки встреч линии извещателя с линиями фигур полигонов, если таковые есть
            return iPt;
        }
    }
}
