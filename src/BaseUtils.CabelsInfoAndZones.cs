/*
 * Collects cable records from the extended data of drawing objects and sorts them by the numbers
 * in their line names. It also switches the coverage zones of symbol blocks on or off.
 * GetCabelsInfo reads an XML string from each object's extension dictionary, keeps one entry per
 * type and line name, and adds a brand looked up in the equipment XML. ShowZones calls UgoZones
 * once per symbol record, between two XRecBlocks calls. Those two calls share the static XRefs
 * collection, so when it starts empty the external references unloaded by the first call are
 * reloaded by the second.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Linq;
using System.Linq.Expressions;
using Autodesk.AutoCAD.DatabaseServices;
using ObjectNavigator;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;
using Autodesk.AutoCAD.ApplicationServices;
using System.Xml;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.IO;
using WinCF = System.Windows.Forms.Cursor;
using WinCurs = System.Windows.Forms.Cursors;
using TelroVex.Helpers;

namespace TelroVex
{
    public static partial class BaseUtils
    {
		 //Кабели//

		 public static List<StructCabel> GetCabelsInfo(Transaction tr, ObjectId[] IDs)
		 {
		     // Result list: only the first object of each type and line-name pair produces an
		     // entry, and later matches are skipped.
		     List<StructCabel> GlobCab = new List<StructCabel>();
		     // One XmlDocument serves every object, and LoadXml replaces its whole content each
		     // time, so nothing from the previous cable carries over.
		     XmlDocument j = new XmlDocument();
		 
		     foreach (ObjectId oid in IDs)
		     {
		         // 3. Получаем объект AutoCAD по найденному ObjectId
		         DBObject obj = tr.GetObject(oid, OpenMode.ForRead);
		 
		         if (obj != null)
		         {
		             // Проверьте наличие словаря расширений (XData)
		            ObjectId extensionDictionaryId = obj.ExtensionDictionary;
		 
		            if (extensionDictionaryId != ObjectId.Null)
		             {
		                 // 4. Получаем словарь расширений по его ObjectId
		                 DBDictionary extensionDictionary = (DBDictionary)tr.GetObject(extensionDictionaryId, OpenMode.ForRead);
		 
		                 // Objects without an extension dictionary, or whose dictionary lacks the
		                 // cable key, add nothing to the result.
		                 if (extensionDictionary.Contains(Globals.KeyCabel))
		                 { 
         
		                     ResultBuffer rb = GetXrecordByObject(tr, obj, Globals.KeyCabel);
		                     if (rb != null)
		                     {
		                         TypedValue[] lstValues = rb.AsArray();
		 
		                         // Only the first typed value of the record is read, and it must
		                         // hold the complete XML whose root element carries the cable
		                         // attributes.
		                         string str = lstValues[0].Value.ToString();
		 
						
		                         j.LoadXml(str);
		                         var selCabel = j.DocumentElement;
		                         string lsName = XmlUtils.GetAttributValue(selCabel, "line_name", "");
		                         string FullName = XmlUtils.GetAttributValue(selCabel, "FullName", "");
		                         string Type = XmlUtils.GetAttributValue(selCabel, "type", "");
		                         string path = XmlUtils.GetAttributValue(selCabel, "path", "");
		                         string layer = "";
		                         if ((obj != null))
		                         {
		                             layer = (obj as Entity).Layer;
		                         }
							
		                         //вычисляем марку кабеля
		                         string cab_Id = XmlUtils.GetAttributValue(selCabel, "id", "");
		                         // An empty id becomes "0" so the equipment lookup still runs with
		                         // a concrete id. The brand stays empty when no cable node has
		                         // that id.
		                         if (cab_Id == "")
		                         {
		                             cab_Id = "0";
		                         }

		                         string baseOK = string.Empty;
							
		                         // The XPath finds the first cable element anywhere in the
		                         // equipment XML whose id attribute equals cab_Id. Its name
		                         // attribute becomes the brand.
		                         XmlNode Crow = Globals.xmlEquipment.SelectSingleNode("//cable[@id='" + cab_Id + "']");
		 
		                         if (Crow != null)
		                         {
		                             baseOK = XmlUtils.GetAttributValue(Crow, "name", "");
		                         }
							
							
		 
		                         //Ищем вставку по типу и названию
		                         StructCabel cb = GlobCab.Find(delegate(StructCabel rec)
		                         {
		                             // Deduplication key. Example: two lines with type "A" and
		                             // line_name "1.2" yield one entry, carrying the ID and points
		                             // of whichever comes first in IDs.
		                             return (rec.Type == Type && rec.lsname == lsName);
		                         });
		 
		                         if (cb == null)
		                         {
		                             cb = new StructCabel();
		                             try
		                             {
		                                 cb.ID = oid;
		                                 // Only Line entities supply start and end points; every
		                                 // other entity type leaves both points null.
		                                 if (obj is Line)
		                                 {
		                                     cb.StartPoint = (obj as Line).StartPoint;
		                                     cb.EndPoint = (obj as Line).EndPoint;
		                                 }
		                                 else
		                                 {
		                                     cb.StartPoint = null;
		                                     cb.EndPoint = null;
		                                 }
								
		                                 cb.Cabel_ID = cab_Id;
		                                 cb.lsname = lsName;
		                                 cb.Type = Type;
		                                 cb.FullName = FullName;
		                                 cb.Layer = layer;
		                                 cb.Path = path;
		                                 cb.Brand = baseOK;
								
		                                 GlobCab.Add(cb);
		                             }
		                             finally
		                             {
		                                 // Clearing the local reference does not remove anything,
		                                 // because the object already added stays in GlobCab.
		                                 cb = null;
		                             }
		                         }
		                     }
		                 }
		             }
		         }
		     }
            // Сначала сгруппируем кабели по lsname
IEnumerable<IGrouping<string, StructCabel>> groupedByFirstCharLS = GlobCab.GroupBy(x => UtilSort.LetterCod(x.lsname));

            // Теперь создадим список для объединения и сортировки каждой группы
            var finalSortedList = new List<StructCabel>();

            // GroupBy keeps groups in the order their first member appears in GlobCab, so only the
            // entries inside each group are reordered.
            foreach (var group in groupedByFirstCharLS)
            {
	            // Example: "12A3" gives Numbers [12, 3]. Entries sort by the first number (0 when
	            // the name has no digits), then by the Level value, then by the remaining numbers
	            // ([3]) through NumberSequenceComparer. So "2A1" comes before "10A1", because 2 <
	            // 10 numerically, although text order would put "10A1" first.
	            var sortedGroup = group
	            .Select(s => new
	            {
		            Original = s,
		            Numbers = Regex.Matches(s.lsname, @"\d+").Cast<Match>().Select(m => Int32.Parse(m.Value)).ToList(),
		            Level = UtilSort.CountNumbersBeforeLetters(s.lsname)
	            })
	            .OrderBy(x => x.Numbers.FirstOrDefault()) // Сортир
	            .ThenBy(x => x.Level) // Срт
	            .ThenBy(x => x.Numbers.Skip(1), new NumberSequenceComparer()) // Cn

	            .Select(x => x.Original).ToList();

            // Объединяем отсортированные группы
            finalSortedList.AddRange(sortedGroup);
            }
            // Отсортированный список кабелей
            return finalSortedList;
		 }

	public static void ShowZones(bool static_range = true, bool din_range = true, bool IsRadio = false, bool RadioOn = false, bool ZoneOn = true)
	{
		 // When both range kinds are off, the method returns without changing the cursor, touching
		 // blocks or writing a message.
		 if (!(static_range == false && din_range == false))
		 {
		 
		     bool lockDoc = false;
		     // The wait cursor is reset below only if nothing throws before that line.
		     WinCF.Current = WinCurs.WaitCursor;
		 
		     Document activeDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
		 
		     StructDwgParam newdwg = XmlUtils.GetDwgParams(Path.GetFileName(activeDocument.Name));
		 
		     using (activeDocument.LockDocument())
		     {
			     Editor edit = activeDocument.Editor;
			     Database dBase = activeDocument.Database;

			     // With XRefs empty, this call unloads the currently loaded external references
			     // and records them. The matching call after the loop reloads them, and both run
			     // under this document lock.
			     XRecBlocks(activeDocument);
			     foreach (KeyValuePair<UgoRecord, string> Ugo in Globals.RangeUgoList)
			     {
				     // Each symbol record gets its own transaction, committed right after
				     // UgoZones. Blocks already processed keep their changes if a later record
				     // throws.
				     using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = dBase.TransactionManager.StartTransaction())
				     {
					     UgoZones(tr, activeDocument, dBase, Ugo.Key, Ugo.Value, static_range, din_range, ZoneOn, RadioOn, IsRadio);
					     tr.Commit();
				     }
			     }

			     XRecBlocks(activeDocument);
		     }

		     WinCF.Current = WinCurs.Default;
		 
		     // The message reflects only the global IsSZones flag, not the arguments passed to
		     // this call.
		     if (Globals.IsSZones)
		     {
		         activeDocument.Editor.WriteMessage("on \n");
		     }
		     else
		     {
		         activeDocument.Editor.WriteMessage("off \n");
		     }
		 }
	}
    public static void UgoZones(Autodesk.AutoCAD.DatabaseServices.Transaction tr, Autodesk.AutoCAD.ApplicationServices.Document doc, Database db, UgoRecord Ugo, string UgoType, bool static_range = true, bool din_range = true, bool ZoneOn = true, bool RadioOn = false, bool IsRadio = false) 
    {	    
	    
	    // bID is set only when the record's DwgID equals the document's Name. Records belonging to
	    // other drawings therefore return immediately.
	    string bID = "";
	    StructDwgParam newdwg = XmlUtils.GetDwgParams(doc.Name);
		       		    if (IsRadio)
				    {
					    if (Ugo.DwgID == doc.Name) {
				 	   bID = Ugo.Handle;
				    }
				 	    if (bID == "") return;
					    Autodesk.AutoCAD.DatabaseServices.ObjectId blockRefId = GetObjectIDByHandle(db, bID);
					    // Both checks use the non-short-circuit operator, so both are always
					    // evaluated.
					    if (blockRefId.IsErased | blockRefId.IsNull)
					    {
						    return;
					    }

					    // Получение BlockRef по идентификатору
					    DBObject obj = tr.GetObject(blockRefId, OpenMode.ForRead); 

					    if (obj == null)
					    {
						    return;
					    }
					    else
					    {
					    	// Проверьте наличие словаря расширений (XData)
					        ObjectId extensionDictionaryId = obj.ExtensionDictionary;

					        if (extensionDictionaryId != ObjectId.Null)
					        {
						        // 4. Получаем словарь расширений по его ObjectId
					            DBDictionary extensionDictionary = (DBDictionary)tr.GetObject(extensionDictionaryId, OpenMode.ForRead);

						        if (extensionDictionary.Contains(Globals.KeyUGO))
						        {
							        // Получение блока по BlockRefId
						            var selected = obj as BlockReference;
						            //Если динамический блок
						            if (static_range && selected != null && selected.IsDynamicBlock)
						            {
						 	            var blkRecIterator = selected.DynamicBlockReferencePropertyCollection.GetEnumerator();
						                while (blkRecIterator.MoveNext())
						                {
							                var property = blkRecIterator.Current as Autodesk.AutoCAD.DatabaseServices.DynamicBlockReferenceProperty;
							                if ((!(property.ReadOnly)))
							                {
							                   if (property.PropertyName == "zone_vis")
							                   { 
								                try
								                {
									                var curVal = property.Value as string;
							                        // & binds tighter than |, so this reads as (IsSZones
							                        // and (a non-radio symbol with RadioOn off, or a
							                        // radio symbol with ShowZonesRadio)) or (RadioOn and
							                        // a radio symbol). Example: RadioOn true, UgoType
							                        // "radio" and IsSZones false still show the zone.
							                        if (Globals.IsSZones & ((!RadioOn & UgoType == "noradio") | (UgoType == "radio" & Globals.ShowZonesRadio)) | RadioOn & UgoType == "radio") 
							                        {
								                        // ZonesAreaType 0 selects the circle state and 1 the
								                        // hatch state. Any other value leaves the visibility
								                        // as it is. The property is written only when its
								                        // value differs.
								                        if (Globals.ZonesAreaType == 0) {
																								if (curVal != "vis_circle")
								                            {
									                            property.Value = "vis_circle";
								                            }
							                            }
							                            else if (Globals.ZonesAreaType == 1) {
																								if (curVal != "vis_hatch")
								                            {
									                            property.Value = "vis_hatch";
								                            }
							                            }
								                        // условия для динамического блока;				   
							                        }
							                        else {
								                        if (curVal != "vis_off")
								                        {
								                            property.Value = "vis_off";
								                        }
							                        }
								                }
										            catch (Exception ex)
								                {
									               // A failure on one property is reported to the
									               // command line, and the loop moves on to the next
									               // property.
									               doc.Editor.WriteMessage("error:" + ex.Message);
								                }
					                        }
						                }
						                }
					                }
						        }
					        }
					    }
				    }
				    else
				    {
				 	   if (Ugo.DwgID == doc.Name) {
				 	   bID = Ugo.Handle;
				    }
				 	    if (bID == "") return;
					    Autodesk.AutoCAD.DatabaseServices.ObjectId blockRefId = GetObjectIDByHandle(db, bID);
				        if (blockRefId == ObjectId.Null || blockRefId.IsErased)
				        {
					        return;
				        }

						// Получение BlockRef по идентификатору
						DBObject obj = tr.GetObject(blockRefId, OpenMode.ForRead); 

					    if (obj == null)
					    {
						    return;
					    }
					    else
					    {

					    	// Проверьте наличие словаря расширений (XData)
					        ObjectId extensionDictionaryId = obj.ExtensionDictionary;

					        if (extensionDictionaryId != ObjectId.Null)
					        {
						        // 4. Получаем словарь расширений по его ObjectId
					            DBDictionary extensionDictionary = (DBDictionary)tr.GetObject(extensionDictionaryId, OpenMode.ForRead);

						        if (extensionDictionary.Contains(Globals.KeyUGO))
						        {
							        // Получение блока по BlockRefId
						            var selected = obj as BlockReference;
						            //Если динамический блок
						            if (static_range && selected != null && selected.IsDynamicBlock)
						            {
						 	            var blkRecIterator = selected.DynamicBlockReferencePropertyCollection.GetEnumerator();
						                while (blkRecIterator.MoveNext())
						                {
							                var property = blkRecIterator.Current as Autodesk.AutoCAD.DatabaseServices.DynamicBlockReferenceProperty;
							                if ((!(property.ReadOnly)))
							                {
							                   if (property.PropertyName == "zone_vis")
							                   { 
								                try
								                {
									                var curVal = property.Value as string;
							                        // Outside radio mode, a zone is shown only when both
							                        // IsSZones and ZoneOn are set and the symbol is
							                        // non-radio, or radio with ShowZonesRadio. Every
							                        // other combination sets "vis_off".
							                        if (Globals.IsSZones&ZoneOn) 
							                        {
							                        if ((UgoType == "noradio") | ((UgoType == "radio") & Globals.ShowZonesRadio)) {
								                        if (Globals.ZonesAreaType == 0) {
																								if (curVal != "vis_circle")
								                            {
									                            property.Value = "vis_circle";
								                            }
							                            }
							                            else if (Globals.ZonesAreaType == 1) {
																								if (curVal != "vis_hatch")
								                            {
									                            property.Value = "vis_hatch";
								                            }
							                            }
								                        // условия для динамического блока;				   
							                        }
							                        else {
								                        if (curVal != "vis_off")
								                        {
								                            property.Value = "vis_off";
								                        }
							                        }
							                        }
							                        else {
								                        if (curVal != "vis_off")
								                        {
								                            property.Value = "vis_off";
								                        }
							                        }
								                }
										            catch (Exception ex)
								                {
									               doc.Editor.WriteMessage("error:" + ex.Message);
								                }
					                        }
						                }
						                }
					                }
						            // This step runs for every block carrying the symbol key,
						            // dynamic or not, and regardless of static_range. !IsRadio is
						            // always true in this branch.
						            if ((din_range & !IsRadio))
						            {
							            // The record is matched by the block handle's numeric
							            // value written as a decimal string, so Handle in UgoList
							            // must use that same form.
							            UgoRecord curUgo = Globals.UgoList.Find(delegate(UgoRecord item) { return item.Handle == selected.Handle.Value.ToString(); });
							            if (curUgo!=null)
							            {
								            XmlDocument UgoXml = new XmlDocument();
								            UgoXml.LoadXml(curUgo.XmlContent);
								            // Blocks whose XML has no zone_type are left alone. If
								            // a Circle_Handle is recorded, Erase_range is called
								            // with "clear" and the method ends. Otherwise
								            // Range_len runs only when ZoneOn is set.
								            if (XmlUtils.GetAttributValue(UgoXml.DocumentElement, "zone_type", "") != "")
								            {
									            if (XmlUtils.GetAttributValue(UgoXml.DocumentElement, "Circle_Handle", "") != "")
									            {
										            Commands.Erase_range(selected, tr, doc.Database, ZoneOn, "clear");
										            return;
									            }
									            else
									            {
										            if (ZoneOn)
										                Commands.Range_len(obj as BlockReference);
									            }
								            }
							            }
						            }
						        }
					        }
					    }
				    }
    }

    	/// <summary>
    	/// Toggles external references using the static XRefs collection, which keeps state between
    	/// calls. When it is null, the call only creates an empty collection. When it is empty, the
    	/// call collects and unloads the currently loaded references. When it is non-empty, the
    	/// call reloads those references and empties the collection.
    	/// </summary>
    	public static void XRecBlocks(Autodesk.AutoCAD.ApplicationServices.Document doc)
	{
		if (XRefs != null)
        {
            if (XRefs.Count == 0)
            {
            	Database tmpDb = doc.Database; {
            	// When called from ShowZones, this lock is taken while the document is already
            	// locked there.
            	using (doc.LockDocument())
                {
                    using (Transaction acTrans = tmpDb.TransactionManager.StartTransaction())
                    {
                    	BlockTable acBlkTbl;

						acBlkTbl = acTrans.GetObject(tmpDb.BlockTableId, OpenMode.ForRead) as BlockTable;
						foreach (ObjectId btrId in acBlkTbl)
						{
					   		BlockTableRecord btr =
					           acTrans.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
					   		// The non-short-circuit & evaluates both flags. References that are
					   		// already unloaded are not recorded, so the later reload leaves them
					   		// unloaded.
					   		if (btr.IsFromExternalReference & !btr.IsUnloaded)
					       	XRefs.Add(btrId);
						}
						if (XRefs.Count > 0)
                        {
		                   // Выгрузить внешние ссылки
					       doc.Database.UnloadXrefs(XRefs);
					       // The regeneration redraws the drawing so the unloaded references
					       // disappear from the view.
					       doc.Editor.Regen();
                        }
                        else
                        {
	                       // When no loaded xrefs are found, the collection stays empty, so the
	                       // next call again only looks for loaded xrefs and reloads nothing.
	                       XRefs = new ObjectIdCollection(); 
                        }
                    }
                }
            	}
            }
            else
            {
            	// Перезагрузить внешние ссылки
                try
                {
                    // XRefs is emptied whether the reload succeeds or throws. A failed reload is
                    // therefore not retried, and the next call performs an unload instead.
                    doc.Database.ReloadXrefs(XRefs);
                    doc.Editor.Regen();
                    XRefs = new ObjectIdCollection();
                }
                catch(Exception e)
                {
                    //Очищаю количество выгруженных внешних ссылок
                    XRefs = new ObjectIdCollection();
                }
            }
        }
        else
        {
            //Только инициализация внешних ссылок
            XRefs = new ObjectIdCollection();
        }
	}
    }
}
