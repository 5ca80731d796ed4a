/*
 * Clears or assigns a ZKPS value on model-space entities, picked by handle, across a list of
 * drawings. Each public method turns every drawing name into an open document, opening it if
 * needed, then locks it, scans model space in one transaction and commits once at the end.
 * ClearZKPS calls ClearUGOZKPS and then ClearHatchZKPS, then makes its own pass to erase a layer,
 * so each drawing name is handled by three separate passes. UGO block edits keep the XML in the
 * block's KeyUGO xrecord and the matching Globals.UgoList entry in step, and AddZKPSUgo also
 * records assigned handles in Globals.ZKPSList.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using TelroVex.Databases;
using System;
using System.Collections.Generic;
using System.Xml;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace TelroVex
{
	public static partial class BaseUtils
	{
		public static void ClearUGOZKPS(string handles, List<string> DwgNames)
		{
			// handles is a ';'-joined list. Membership below is tested against the split parts,
			// each compared whole.
			char[] separator3 = new char[] { ';' };
			string[] hndls = handles.Split(separator3);
			Document doc = Application.DocumentManager.MdiActiveDocument;
			foreach (string dwg_name0 in DwgNames)
			{
				// Leading spaces are trimmed and blank names are skipped, so an entry such as "
				// A.dwg" still works and an empty entry is ignored.
				string dwg_name = dwg_name0.TrimStart();
				if (dwg_name != "")
				{
					// A name that lacks project_path + "\Dwg\" is treated as relative, so "A.dwg"
					// becomes project_path + "\Dwg\A.dwg" for both the lookup and the open. A name
					// that already contains that fragment is used unchanged.
					if (!dwg_name.Contains(Globals.project_path + @"\Dwg\"))
					{
						doc = FindAcadDocByName(Globals.project_path + @"\Dwg\" + dwg_name);
						if (doc == null)
						{
							// Only a drawing opened here is passed to LinkEventsToDocument. A
							// drawing that is already open is only made active, and only when its
							// name differs.
							doc = Application.DocumentManager.Open(Globals.project_path + @"\Dwg\" + dwg_name, false);
							Globals.LinkEventsToDocument(doc, true);
						}
						else
						if (doc != null && Application.DocumentManager.MdiActiveDocument.Name != dwg_name)
						{
							Application.DocumentManager.MdiActiveDocument = doc;
						}
					}
					else
					{
						doc = FindAcadDocByName(dwg_name);
						if (doc == null)
						{
							doc = Application.DocumentManager.Open(dwg_name, false);
							Globals.LinkEventsToDocument(doc, true);
						}
						else
						if (doc != null && Application.DocumentManager.MdiActiveDocument.Name != dwg_name)
						{
							Application.DocumentManager.MdiActiveDocument = doc;
						}
					}
					Database currentDatabase = doc.Database;
					{
						// The document lock is needed to write to a drawing's database from
						// outside a command on that document. The lock and the transaction cover
						// the whole model-space scan.
						using (DocumentLock mDIActiveDocument = doc.LockDocument())
						{
							using (Transaction acTrans = currentDatabase.TransactionManager.StartTransaction())
							{
								BlockTable bt = acTrans.GetObject(currentDatabase.BlockTableId, OpenMode.ForRead) as BlockTable;
								// Only model space is scanned, so listed handles in paper-space
								// layouts or inside block definitions are never reached.
								BlockTableRecord btr = acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
								foreach (ObjectId acId in btr)
								{
									DBObject obj = acTrans.GetObject(acId, OpenMode.ForRead);
									if (obj != null)
									{
										// Handle.Value.ToString() gives the decimal form of the
										// handle, so the list must hold decimal numbers: handle
										// 2A1 in hexadecimal matches only the entry "673".
										if (Array.Exists(hndls, h => h.Trim() == obj.Handle.Value.ToString()))
										{
											string result = "";
											ObjectId _extDictId = obj.ExtensionDictionary;
											if (_extDictId != ObjectId.Null)
											{
												DBDictionary extDict = (DBDictionary)acTrans.GetObject(_extDictId, OpenMode.ForRead);
												// Only blocks that are not erased, are of class
												// ConstBlockClass and carry a KeyUGO entry are
												// changed. Any other listed handle is left alone.
												if (!acId.IsErased && acId.ObjectClass == ConstBlockClass
														&& extDict.Contains(Globals.KeyUGO))
												{
													bool delReg = false;
													ResultBuffer rb = GetXrecordByObject(acTrans, obj, Globals.KeyUGO);
													if (rb != null)
													{
														UgoRecord ur = Globals.UgoList.Find(item => item.Handle == obj.Handle.Value.ToString());
														TypedValue[] tArr = rb.AsArray();
														// The XML text is held in the first TypedValue of
														// the xrecord.
														result = tArr[0].Value.ToString();
														XmlDocument xDoc = new XmlDocument();
														xDoc.LoadXml(result);
														// The XML that is edited and written back is the one
														// held by the matching UgoRecord in Globals.UgoList,
														// and it replaces the xrecord text loaded just
														// before.
														xDoc.LoadXml(ur.XmlContent);
														try
														{
															XmlNode xNode = xDoc.DocumentElement;
															if (XmlUtils.GetAttributValue(xNode, "zkps", "") != "")
															{
																// Setting zkps to an empty value keeps the attribute
																// present but blank, and AddZKPSUgo tests for
																// exactly that before it assigns a value.
																XmlUtils.SetAttributValue(xNode, "zkps", "");
															}
															if (XmlUtils.GetAttributValue(xNode, "Circle_Handle", "") != "")
															{
																// A non-empty Circle_Handle sets the delReg flag,
																// which is passed to Erase_range below.
																delReg = true;
															}
															// The same string goes into the UgoRecord and into
															// the xrecord, so the in-memory list and the drawing
															// stay matched. Group code 1 stores the value as a
															// text string.
															ur.XmlContent = xNode.OuterXml;
															ResultBuffer xrec = new ResultBuffer(new TypedValue[1]
															{
															new TypedValue(1, ur.XmlContent)
															});
															SetXrecordByObject(acTrans, obj, Globals.KeyUGO, xrec);
														}
														catch (System.Exception ex)
														{
															// A failure is reported on the command line and the
															// scan goes on. The erase step below still runs with
															// whatever value delReg had reached.
															doc.Editor.WriteMessage("error:" + ex.Message);
														}
													}
													// Erase_range runs for every qualifying block. When
													// no xrecord was read, it runs with delReg false.
													Commands.Erase_range(obj as BlockReference, acTrans, currentDatabase, delReg, "clear");
												}
											}
										}
									}
								}
								// One commit per drawing applies all the edits made during the
								// scan together.
								acTrans.Commit();
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Erases each listed hatch whose KeyZKPS xrecord XML has a non-empty zkps attribute,
		/// together with the polyline whose handle is stored in the hatchPoly attribute.
		/// </summary>
		public static void ClearHatchZKPS(string handles, List<string> DwgNames)
		{
			char[] separator2 = new char[] { ';' };
			string[] hndls = handles.Split(separator2);
			Document doc = Application.DocumentManager.MdiActiveDocument;
			foreach (string dwg_name0 in DwgNames)
			{
				string dwg_name = dwg_name0.TrimStart();
				if (dwg_name != "")
				{
					if (!dwg_name.Contains(Globals.project_path + @"\Dwg\"))
					{
						doc = FindAcadDocByName(Globals.project_path + @"\Dwg\" + dwg_name);
						if (doc == null)
						{
							doc = Application.DocumentManager.Open(Globals.project_path + @"\Dwg\" + dwg_name, false);
							Globals.LinkEventsToDocument(doc, true);
						}
						else
						if (doc != null && Application.DocumentManager.MdiActiveDocument.Name != dwg_name)
						{
							Application.DocumentManager.MdiActiveDocument = doc;
						}
					}
					else
					{
						doc = FindAcadDocByName(dwg_name);
						if (doc == null)
						{
							doc = Application.DocumentManager.Open(dwg_name, false);
							Globals.LinkEventsToDocument(doc, true);
						}
						else
						if (doc != null && Application.DocumentManager.MdiActiveDocument.Name != dwg_name)
						{
							Application.DocumentManager.MdiActiveDocument = doc;
						}
					}
					Database currentDatabase = doc.Database;
					{
						using (DocumentLock mDIActiveDocument = doc.LockDocument())
						{
							using (Transaction acTrans = currentDatabase.TransactionManager.StartTransaction())
							{
								BlockTable bt = acTrans.GetObject(currentDatabase.BlockTableId, OpenMode.ForRead) as BlockTable;
								BlockTableRecord btr = acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
								foreach (ObjectId acId in btr)
								{
									DBObject obj = acTrans.GetObject(acId, OpenMode.ForRead);
									if (obj != null)
									{
										if (Array.Exists(hndls, h => h.Trim() == obj.Handle.Value.ToString()))
										{
											string result = "";
											ObjectId _extDictId = obj.ExtensionDictionary;
											if (_extDictId != ObjectId.Null)
											{
												DBDictionary extDict = (DBDictionary)acTrans.GetObject(_extDictId, OpenMode.ForRead);
												if (!acId.IsErased && acId.ObjectClass == RXObject.GetClass(typeof(Hatch))
														&& extDict.Contains(Globals.KeyZKPS))
												{
													ResultBuffer rb = GetXrecordByObject(acTrans, obj, Globals.KeyZKPS);
													if (rb != null)
													{
														TypedValue[] tArr = rb.AsArray();
														result = tArr[0].Value.ToString();
														XmlDocument xDoc = new XmlDocument();
														xDoc.LoadXml(result);
														try
														{
															XmlNode xNode = xDoc.DocumentElement;
															if (XmlUtils.GetAttributValue(xNode, "zkps", "") != "")
															{
																string h_zkps = XmlUtils.GetAttributValue(xNode, "hatchPoly", "");
																ObjectId polyLineID = GetObjectIDByHandle(doc.Database, h_zkps);
																// The boundary polyline is resolved from the
																// hatchPoly handle and opened for write in the same
																// transaction as the hatch.
																Entity pl = acTrans.GetObject(polyLineID, OpenMode.ForWrite) as Entity;
																pl.Erase();

																// The hatch was opened for read during the scan, so
																// it must be upgraded to write before it can be
																// erased.
																obj.UpgradeOpen();
																obj.Erase();
															}
														}
														catch (System.Exception ex)
														{
															// Any error is reported with its full text, and the
															// loop moves on to the next model-space object.
															doc.Editor.WriteMessage("error- " + ex.ToString());
														}
													}
												}
											}
										}
									}
								}
								acTrans.Commit();
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs the UGO clearing pass and then the hatch clearing pass for the handles, then erases
		/// the layer named "ВС-ЗКСПС-" + ZKPSName from each drawing.
		/// </summary>
		public static void ClearZKPS(string handles, string ZKPSName, List<string> DwgNames)
		{
			ClearUGOZKPS(handles, DwgNames);
			ClearHatchZKPS(handles, DwgNames);
			Document doc = Application.DocumentManager.MdiActiveDocument;
			foreach (string dwg_name0 in DwgNames)
			{
				string dwg_name = dwg_name0.TrimStart();
				if (dwg_name != "")
				{
					if (!dwg_name.Contains(Globals.project_path + @"\Dwg\"))
					{
						doc = FindAcadDocByName(Globals.project_path + @"\Dwg\" + dwg_name);
						if (doc == null)
						{
							doc = Application.DocumentManager.Open(Globals.project_path + @"\Dwg\" + dwg_name, false);
							Globals.LinkEventsToDocument(doc, true);
						}
						else
						if (doc != null && Application.DocumentManager.MdiActiveDocument.Name != dwg_name)
						{
							Application.DocumentManager.MdiActiveDocument = doc;
						}
					}
					else
					{
						doc = FindAcadDocByName(dwg_name);
						if (doc == null)
						{
							doc = Application.DocumentManager.Open(dwg_name, false);
							Globals.LinkEventsToDocument(doc, true);
						}
						else
						if (doc != null && Application.DocumentManager.MdiActiveDocument.Name != dwg_name)
						{
							Application.DocumentManager.MdiActiveDocument = doc;
						}
					}
					Database currentDatabase = doc.Database;
					{
						using (DocumentLock mDIActiveDocument = doc.LockDocument())
						{
							using (Transaction acTrans = currentDatabase.TransactionManager.StartTransaction())
							{
								LayerTable lt = acTrans.GetObject(currentDatabase.LayerTableId, OpenMode.ForRead) as LayerTable;
								// When the layer is absent, the transaction is disposed without a
								// commit and the drawing stays unchanged.
								if (lt.Has("ВС-ЗКСПС-" + ZKPSName))
								{
									foreach (ObjectId acId in lt)
									{
										LayerTableRecord ltr = acTrans.GetObject(acId, OpenMode.ForWrite) as LayerTableRecord;
										if (ltr.Name == "ВС-ЗКСПС-" + ZKPSName)
										{
											// The commit is made inside the loop and a break
											// follows, because a committed transaction cannot be
											// used to go on reading the layer table.
											// GenerateUsageData and Regen then refresh layer usage
											// data and the display.
											ltr.Erase(true);
											lt.GenerateUsageData();
											doc.Editor.Regen();
											acTrans.Commit();
											break;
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
		/// Gives the value zkps to each listed UGO block whose zkps attribute is empty, and records
		/// the handle under that name in Globals.ZKPSList.
		/// </summary>
		public static void AddZKPSUgo(string handles, string zkps, List<string> DwgNames)
		{
			char[] separator1 = new char[] { ';' };
			string[] hndls = handles.Split(separator1);
			Document doc = Application.DocumentManager.MdiActiveDocument;
			foreach (string dwg_name0 in DwgNames)
			{
				// Unlike the clearing methods, names are used exactly as given here: there is no
				// trimming and no skipping of blank entries.
				if (!dwg_name0.Contains(Globals.project_path + @"\Dwg\"))
				{
					doc = FindAcadDocByName(Globals.project_path + @"\Dwg\" + dwg_name0);
					if (doc == null)
					{
						doc = Application.DocumentManager.Open(Globals.project_path + @"\Dwg\" + dwg_name0, false);
						Globals.LinkEventsToDocument(doc, true);
					}
					else
					if (doc != null && Application.DocumentManager.MdiActiveDocument.Name != dwg_name0)
					{
						Application.DocumentManager.MdiActiveDocument = doc;
					}
				}
				else
				{
					doc = FindAcadDocByName(dwg_name0);
					if (doc == null)
					{
						doc = Application.DocumentManager.Open(dwg_name0, false);
						Globals.LinkEventsToDocument(doc, true);
					}
					else
					if (doc != null && Application.DocumentManager.MdiActiveDocument.Name != dwg_name0)
					{
						Application.DocumentManager.MdiActiveDocument = doc;
					}
				}
				// XRecBlocks runs on the drawing before the lock and transaction are taken, and
				// runs again after the commit.
				XRecBlocks(doc);
				Database currentDatabase = doc.Database;
				{
					using (DocumentLock mDIActiveDocument = doc.LockDocument())
					{
						using (Transaction acTrans = currentDatabase.TransactionManager.StartTransaction())
						{
							BlockTable bt = acTrans.GetObject(currentDatabase.BlockTableId, OpenMode.ForRead) as BlockTable;
							BlockTableRecord btr = acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
							foreach (ObjectId acId in btr)
							{
								DBObject obj = acTrans.GetObject(acId, OpenMode.ForRead);
								if (obj != null)
								{
									if (Array.Exists(hndls, h => h.Trim() == obj.Handle.Value.ToString()))
									{
										string result = "";
										bool delReg = false;
										// delReg records that zkps was actually assigned. legend
										// starts true and becomes false only when the block has no
										// Circle_Handle.
										bool legend = true;
										ObjectId _extDictId = obj.ExtensionDictionary;
										if (_extDictId != ObjectId.Null)
										{
											DBDictionary extDict = (DBDictionary)acTrans.GetObject(_extDictId, OpenMode.ForRead);
											if (acId.ObjectClass == ConstBlockClass
												&& extDict.Contains(Globals.KeyUGO) && !acId.IsErased)
											{
												ResultBuffer rb = GetXrecordByObject(acTrans, obj, Globals.KeyUGO);
												if (rb != null)
												{
													UgoRecord ur = Globals.UgoList.Find(item => item.Handle == obj.Handle.Value.ToString());
													TypedValue[] tArr = rb.AsArray();
													result = tArr[0].Value.ToString();
													XmlDocument xDoc = new XmlDocument();
													xDoc.LoadXml(result);
													try
													{
														XmlNode xNode = xDoc.DocumentElement;
														// Only a block whose zkps attribute reads as empty
														// is assigned the new value. A block that already
														// holds a value takes the else branch.
														if (XmlUtils.GetAttributValue(xNode, "zkps", "-1ac3d2q1") == "")
														{
															XmlUtils.SetAttributValue(xNode, "zkps", zkps);
															delReg = true;
															if (XmlUtils.GetAttributValue(xNode, "Circle_Handle", "") == "")
															{
																legend = false;
															}
															// If a ZKPSRecord with that name exists, the handle
															// is added to it through Add_UGO. Otherwise a new
															// record is created from "ZIGZAG", "0", "0", "" and
															// the handle followed by ";".
															ZKPSRecord zr = Globals.ZKPSList.Find(item => item.Name == zkps);
															if (zr != null)
															{
																zr.Add_UGO(obj.Handle.Value.ToString());
															}
															else
															{
																Globals.ZKPSList.Add(new ZKPSRecord(zkps, "ZIGZAG", "0", "0", "", obj.Handle.Value.ToString() + ";"));
															}
															ur.XmlContent = xNode.OuterXml;
															ResultBuffer xrec = new ResultBuffer(new TypedValue[1]
															{
																new TypedValue(1, ur.XmlContent)
															});
															SetXrecordByObject(acTrans, obj, Globals.KeyUGO, xrec);
														}
														else
														{
															// continue moves straight to the next model-space
															// object, so a block that already has a value skips
															// the erase or range step below.
															continue;
														}
													}
													catch (System.Exception ex)
													{
														doc.Editor.WriteMessage("error:" + ex.Message);
													}
												}
											}
										}
										// Example: a block with an empty zkps and a Circle_Handle
										// of "5F" ends with delReg and legend both true, so
										// Erase_range is called with true. The same block without
										// a Circle_Handle goes to Range_len instead. Neither call
										// runs when zkps was not assigned.
										if (delReg && legend)
										{
											Commands.Erase_range(obj as BlockReference, acTrans, currentDatabase, legend, "clear");
										}
										else
										if (delReg && (!legend))
										{
											Commands.Range_len(obj as BlockReference);
										}
									}
								}
							}
							// All assignments and registry updates in this drawing are committed
							// together after the full model-space scan.
							acTrans.Commit();
						}
					}
				}
				XRecBlocks(doc);
			}
		}
	}
}
