/*
 * Handles the insert button of an equipment picker form that runs inside AutoCAD. In the "UGO"
 * mode it reads the selected catalogue XML node and the property grid, loads the matching block
 * drawing and places block references in a loop. For each one it sets colour and dynamic zone
 * properties, positions it with a jig, adds a label attribute, stores a trimmed XML copy on it as
 * an Xrecord and registers it in a global list for risers, breaks, units, boxes or UGO records.
 * Once placement starts, a finally block restores the form, the recent-items list and the osmode
 * variable. The "UGO_Replace" and "UGO_Add" modes only record the choice and close the form;
 * otherwise the selection is stored as a cable choice.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace TelroVex
{
	public partial class InsertBLocks : Form
	{
		/// <summary>
		/// Reads the catalogue node held in LastUgoData and branches on Form_type. It returns at
		/// once when nothing is selected, so every later branch can read attributes of LastUgoData.
		/// </summary>
		private void BtnInsertBlock_Click(object sender, EventArgs e)
		{
			if (LastUgoData == null)
			{
				return;
			}
			// The label shown to the user, and used as the key of the recent-items list, is the
			// "tag" attribute, with "name" used when tag is empty; e.g. tag="" and name="X" give
			// "X".
			string attributValue = XmlUtils.GetAttributValue(LastUgoData, "tag", "");
			if (attributValue == "")
			{
				attributValue = XmlUtils.GetAttributValue(LastUgoData, "name", "");
			}
			if (Form_type == "UGO")
			{
				// A positive err_count blocks insertion with an error dialog before anything in
				// the drawing changes.
				if (err_count > 0)
				{
					MessageBox.Show("Установка " + attributValue + " невозможна. Неверные параметры вставки.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				// The "wireless" parameter's default_value decides radio handling: "master" and
				// "repeater" are the radio cases tested throughout, while "slave" and "none" only
				// matter when a record is sorted for zones. flag is true only for master or
				// repeater with Globals.ShowZonesRadio on, and then zones are shown before
				// placement and ShowZones is called again in the finally block.
				string attributValue2 = XmlUtils.GetAttributValue(LastUgoData.SelectSingleNode("params").SelectSingleNode("*[@name='wireless']"), "default_value", "");
				bool flag = (attributValue2 == "master" || attributValue2 == "repeater") && Globals.ShowZonesRadio;
				if (flag)
				{
					BaseUtils.ShowZones(true, false, flag, flag, false);
				}
				// These locals carry grid values through the loop under their own names: text ends
				// up as the layer name, radioChannelAtt the zone_type text, positStr
				// ceiling_height, str mounting_height, value mounting_angle and zoneTypeName
				// cabling_height. Item holds the selected riser or break entry and is read again
				// after the transaction.
				string text = "0";
				string radioChannelAtt = "";
				string positStr = "";
				string str = "";
				string value = "";
				string zoneTypeName = "";
				CItemWithValue Item = null;
				string attributValue3 = XmlUtils.GetAttributValue(LastUgoData, "id", "");
				string xmlBlockName = XmlUtils.GetXmlBlockName(attributValue3, false);
				// The position_type default value is passed to GetUgoName and GetUniquePosition
				// and written into the stored XML as position_type.
				string attributValue4 = XmlUtils.GetAttributValue(LastUgoData.SelectSingleNode("params").SelectSingleNode("*[@name='position_type']"), "default_value", "");
				string type = "UGO";
				// type selects the placement branch, and a device without a product_type parameter
				// is treated as "UGO". The values handled are the riser family (any value starting
				// with "riser"), "break", "line_cross", "joint", "case", "cabinet" and "UGO".
				if (LastUgoData.SelectSingleNode("params").SelectSingleNode("*[@name='product_type']") != null)
				{
					type = XmlUtils.GetAttributValue(LastUgoData.SelectSingleNode("params").SelectSingleNode("*[@name='product_type']"), "default_value", "");
				}
				string nameCAD = "";
				string str2 = "";
				if (nameCAD == "")
				{
					// The fake_space checkbox picks which drawing from the "files" list is used:
					// file_type 5 when checked, file_type 3 otherwise. The file name becomes the
					// block name with hyphens turned into underscores and ".dwg" removed, e.g.
					// "a-b.dwg" gives "a_b"; the file's hash is handed to CheckBlockAndLoad with
					// it.
					if (fake_space.Checked)
					{
						XmlNode xmlNode = LastUgoData.SelectSingleNode("files").SelectSingleNode("*[@file_type='5']");
						if (xmlNode != null)
						{
							nameCAD = xmlNode.Attributes["name"].Value.ToString().Replace("-", "_").Replace(".dwg", "");
							str2 = xmlNode.Attributes["hash"].Value.ToString();
						}
					}
					else
					{
						XmlNode xmlNode2 = LastUgoData.SelectSingleNode("files").SelectSingleNode("*[@file_type='3']");
						if (xmlNode2 != null)
						{
							nameCAD = xmlNode2.Attributes["name"].Value.ToString().Replace("-", "_").Replace(".dwg", "");
							str2 = xmlNode2.Attributes["hash"].Value.ToString();
						}
					}
				}
				// With no matching file entry the handler ends here, before the form is hidden, so
				// the finally block below does not run.
				if (nameCAD == "")
				{
					return;
				}
				// The block drawing is looked for in the Blocks folder of the install path, under
				// the normalised block name.
				string pathBlockDwg = Globals.install_path + "\\Blocks\\" + nameCAD + ".dwg";
				Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
				Autodesk.AutoCAD.DatabaseServices.Database database = mdiActiveDocument.Database;
				// dwgID identifies the active drawing for the line lookups of risers, breaks and
				// containers; the records built later get their drawing id from the same GetDwgID
				// call on the document name.
				string dwgID = BaseUtils.GetDwgID(mdiActiveDocument.Name);
				string device_acronym = "";
				CustomProperty propertyByID7 = myProperties.GetPropertyByID("acronym");
				if (propertyByID7 != null)
				{
					device_acronym = propertyByID7.Value.ToString();
				}
				// zkps starts as a sentinel that the UGO branch compares against before touching
				// ZKPS records; it keeps this value only when the grid has no zkps property.
				string zkps = "-101012012129731287";
				CustomProperty propertyByID8 = myProperties.GetPropertyByID("zkps");
				if (propertyByID8 != null)
				{
					zkps = propertyByID8.Value.ToString();
				}
				// The form is hidden so the user can work in the drawing during the jigs. The
				// current osmode is saved so that the finally block can put it back after it is
				// overridden here.
				Visible = false;
				int num = Convert.ToInt32(Application.GetSystemVariable("osmode"));
				Application.SetSystemVariable("osmode", 16383);
				try
				{
					// Each pass places one block. Joint and cabinet passes always return after the
					// first placement, and a break pass returns when its name is already used by
					// more than one record. The loop also ends when the jig is cancelled or an
					// insert fails. Otherwise the next pass starts with the grid values as the
					// previous pass left them.
					while (true)
					{
						// position_number defaults to 1 when the grid lacks the property. A
						// non-numeric value throws here, outside the inner catch, so the exception
						// leaves the handler after the outer finally has restored the form and
						// osmode.
						int position_number = 1;
						CustomProperty propertyByID = myProperties.GetPropertyByID("position_number");
						if (propertyByID != null)
						{
							position_number = int.Parse(propertyByID.Value.ToString());
						}
						// flag2 to flag6 record which grid properties exist. The UGO branch
						// combines them with non-empty values to decide which optional attributes
						// to write.
						bool flag2 = propertyByID != null;
						CustomProperty propertyByID2 = myProperties.GetPropertyByID("mounting_height");
						if (propertyByID2 != null)
						{
							str = propertyByID2.Value.ToString();
						}
						CustomProperty propertyByID3 = myProperties.GetPropertyByID("mounting_angle");
						bool flag3 = propertyByID3 != null;
						if (propertyByID3 != null)
						{
							value = propertyByID3.Value.ToString();
						}
						CustomProperty propertyByID4 = myProperties.GetPropertyByID("cabling_height");
						bool flag4 = propertyByID4 != null;
						if (propertyByID4 != null)
						{
							zoneTypeName = propertyByID4.Value.ToString();
						}
						CustomProperty propertyByID5 = myProperties.GetPropertyByID("ceiling_height");
						bool flag5 = propertyByID5 != null;
						if (propertyByID5 != null)
						{
							// ceiling_height may hold a list item or a plain value; for a list
							// item its ID, not its Text, is kept.
							if (propertyByID5.Value is CItemWithValue)
							{
								positStr = (propertyByID5.Value as CItemWithValue).ID;
							}
							else
							{
								positStr = propertyByID5.Value.ToString();
							}
						}
						CustomProperty propertyByID6 = myProperties.GetPropertyByID("zone_type");
						bool flag6 = propertyByID6 != null;
						// zone_type is cast to CItemWithValue and every branch keeps its Text. The
						// value feeds GetRadius for the zone radius and the zone_type attribute.
						if (propertyByID6 != null)
						{
							if ((propertyByID6.Value as CItemWithValue).Text == "Дымовой")
							{
								radioChannelAtt = "Дымовой";
							}
							else if ((propertyByID6.Value as CItemWithValue).Text == "Тепловой")
							{
								radioChannelAtt = "Тепловой";
							}
							else
							{
								radioChannelAtt = (propertyByID6.Value as CItemWithValue).Text;
							}
						}
						// text2 is the label written into the block's attribute and stored as
						// position_name. Riser and break labels come from the chosen list item,
						// line_cross has none, and the other kinds build it with GetUgoName from
						// the position type, acronym and number. Any other product type ends the
						// loop here without inserting.
						string text2;
						if (type.StartsWith("riser"))
						{
							Item = null;
							CustomProperty propertyByID10 = myProperties.GetPropertyByID("riser_name");
							if (propertyByID10 != null)
							{
								Item = (propertyByID10.Value as CItemWithValue);
							}
							text2 = Item.Text;
						}
						else if (type == "break")
						{
							Item = null;
							CustomProperty propertyByID11 = myProperties.GetPropertyByID("break_name");
							if (propertyByID11 != null)
							{
								Item = (propertyByID11.Value as CItemWithValue);
							}
							text2 = Item.Text;
						}
						else if (type == "line_cross")
						{
							text2 = "";
						}
						else if (type == "joint")
						{
							text2 = UgoUtils.GetUgoName("", "", attributValue4, device_acronym, position_number.ToString(), "1", "0");
						}
						else if (type == "case")
						{
							text2 = UgoUtils.GetUgoName("", "", attributValue4, device_acronym, position_number.ToString(), "1", "0");
						}
						else if (type == "cabinet")
						{
							text2 = UgoUtils.GetUgoName("", "", attributValue4, device_acronym, position_number.ToString(), "1", "0");
						}
						else
						{
							if (!(type == "UGO"))
							{
								return;
							}
							text2 = UgoUtils.GetUgoName("", "", attributValue4, device_acronym, position_number.ToString(), "1", "0");
						}
						// Drawing parameters are looked up by the drawing's file name. scale
						// multiplies the attribute text height, divides the zone radii and is
						// passed to the jigs, the leaders and LinkUgo.
						StructDwgParam dwgParams = XmlUtils.GetDwgParams(Path.GetFileName(mdiActiveDocument.Name));
						double scale = dwgParams.Scale;
						// Declared inside the loop, so a record from an earlier pass never drives
						// this pass's zone redraw.
						UgoRecord ugoRecord = null;
						// Edits from a form event need the document lock. It stays held through
						// the insert transaction, the optional attribute-moving transaction and
						// LinkUgo.
						using (mdiActiveDocument.LockDocument())
						{
							BlockTableRecord blockTableRecord = null;
							BlockReference blockReference = null;
							// flag7 decides whether the insert transaction commits. It is cleared
							// only when the jig is cancelled or AddContainer fails, and both of
							// those paths return straight after.
							bool flag7 = true;
							using (Transaction transaction = database.TransactionManager.StartTransaction())
							{
								// Text style used for the label attribute and for the riser and
								// break leaders.
								ObjectId objectId = BaseUtils.IdTextStyle(database);
								Autodesk.AutoCAD.DatabaseServices.LayerTable layerTable = transaction.GetObject(database.LayerTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;
								// Layer "0" is made current and, if frozen or locked, thawed and
								// unlocked; an exception from either change is swallowed and
								// placement goes on.
								if (layerTable.Has("0"))
								{
									database.Clayer = layerTable["0"];
								}
								LayerTableRecord layerTableRecord = transaction.GetObject(layerTable["0"], OpenMode.ForWrite) as LayerTableRecord;
								if (!layerTableRecord.IsErased && !layerTableRecord.IsDisposed)
								{
									try
									{
										if (layerTableRecord.IsFrozen)
										{
											layerTableRecord.IsFrozen = false;
										}
									}
									catch
									{
									}
									try
									{
										if (layerTableRecord.IsLocked)
										{
											layerTableRecord.IsLocked = false;
										}
									}
									catch
									{
									}
								}
								// flag9 is always true after the finally block. The catch path
								// returns before the commit, so the transaction rolls back;
								// otherwise the commit depends only on flag7.
								bool flag9 = true;
								try
								{
									if (fake_space.Checked)
									{
										// CheckBlockAndLoad yields the block definition for
										// nameCAD, using pathBlockDwg and the hash. A null result
										// returns, so the transaction is disposed without a commit
										// and the drawing is left unchanged.
										blockTableRecord = BaseUtils.CheckBlockAndLoad(transaction, mdiActiveDocument, pathBlockDwg, nameCAD, str2);
									}
									else
									{
										blockTableRecord = BaseUtils.CheckBlockAndLoad(transaction, mdiActiveDocument, pathBlockDwg, nameCAD, str2);
									}
									if (blockTableRecord == null)
									{
										return;
									}
									// New entities go into the current space, opened for write.
									BlockTableRecord blockTableRecord2 = (BlockTableRecord)transaction.GetObject(database.CurrentSpaceId, OpenMode.ForWrite);
									string str3 = LastUgoData.Attributes["id"].Value;
									// Colour settings for this device come from the settings node
									// with the same id: color_f when fake_space is checked, color
									// otherwise. An empty or non-numeric value makes short.Parse
									// throw, and the catch below turns that into a message and a
									// rolled-back insert.
									XmlNode xmlNode3 = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + str3 + "']");
									short num2 = 0;
									if (xmlNode3 != null)
									{
										if (fake_space.Checked)
										{
											num2 = short.Parse(XmlUtils.GetAttributValue(xmlNode3, "color_f", ""));
										}
										else
										{
											num2 = short.Parse(XmlUtils.GetAttributValue(xmlNode3, "color", ""));
										}
										// When num2 is 256 or less, every entity in the definition
										// gets colour index 0, which in the AutoCAD colour index
										// means BYBLOCK, so the entities follow the reference
										// colour set below. Larger values, and devices without a
										// settings node, write index 256 instead. These edits
										// change the block definition itself, so all references to
										// it in the drawing show them.
										if (num2 <= 256)
										{
											foreach (ObjectId objectId2 in blockTableRecord)
											{
												Entity entity = (Entity)transaction.GetObject(objectId2, OpenMode.ForRead);
												if (entity != null)
												{
													entity.UpgradeOpen();
													entity.Color = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, 0);
													entity.DowngradeOpen();
												}
											}
										}
										else
										{
											foreach (ObjectId objectId3 in blockTableRecord)
											{
												Entity entity2 = (Entity)transaction.GetObject(objectId3, OpenMode.ForRead);
												if (entity2 != null)
												{
													entity2.UpgradeOpen();
													entity2.Color = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, 256);
													entity2.DowngradeOpen();
												}
											}
										}
									}
									else
									{
										foreach (ObjectId objectId4 in blockTableRecord)
										{
											Entity entity3 = (Entity)transaction.GetObject(objectId4, OpenMode.ForRead);
											if (entity3 != null)
											{
												entity3.UpgradeOpen();
												entity3.Color = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, 256);
												entity3.DowngradeOpen();
											}
										}
									}
									// The reference is created at the origin, and the jig later
									// moves it to the picked point.
									Point3d position = default(Point3d);
									blockReference = new BlockReference(position, blockTableRecord.ObjectId);
									// The block layer comes from the device's layer attribute
									// through LayerName, with "0" when that yields nothing. The
									// reference is moved to it only when CheckLayer accepts it;
									// otherwise it stays on the current layer "0".
									text = BaseUtils.LayerName(XmlUtils.GetAttributValue(LastUgoData, "layer", ""));
									if (text == "")
									{
										text = "0";
									}
									if (BaseUtils.CheckLayer(database, transaction, text, null))
									{
										blockReference.Layer = text;
									}
									// The reference colour is num2 under the ByBlock method; num2
									// stays 0 when the device has no settings node.
									blockReference.Color = Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, num2);
									// The reference is appended and registered with the
									// transaction before its dynamic properties are set and before
									// the jig runs.
									blockTableRecord2.AppendEntity(blockReference);
									transaction.AddNewlyCreatedDBObject(blockReference, true);
									// Only writable properties named zone_vis and radius_circle
									// are changed. zone_vis takes its look from
									// Globals.ZonesAreaType: 0 gives "vis_circle" and 1 gives
									// "vis_hatch". For devices that are neither master nor
									// repeater this happens only when Globals.IsSZones is set. A
									// value that already matches, or any other ZonesAreaType,
									// changes nothing.
									if (blockReference.IsDynamicBlock)
									{
										foreach (DynamicBlockReferenceProperty dynamicBlockReferenceProperty in blockReference.DynamicBlockReferencePropertyCollection)
										{
											if (!dynamicBlockReferenceProperty.ReadOnly)
											{
												if (dynamicBlockReferenceProperty.PropertyName == "zone_vis")
												{
													if (!(attributValue2 == "master") && !(attributValue2 == "repeater"))
													{
														if (Globals.IsSZones)
														{
															string right = dynamicBlockReferenceProperty.Value as string;
															if (Globals.ZonesAreaType == 0 && right != "vis_circle")
															{
																dynamicBlockReferenceProperty.Value = "vis_circle";
															}
															else if (Globals.ZonesAreaType == 1 && right != "vis_hatch")
															{
																dynamicBlockReferenceProperty.Value = "vis_hatch";
															}
														}
													}
													else
													{
														string right = dynamicBlockReferenceProperty.Value as string;
														if (Globals.ZonesAreaType == 0 && right != "vis_circle")
														{
															dynamicBlockReferenceProperty.Value = "vis_circle";
														}
														else if (Globals.ZonesAreaType == 1 && right != "vis_hatch")
														{
															dynamicBlockReferenceProperty.Value = "vis_hatch";
														}
													}
												}
												else if (dynamicBlockReferenceProperty.PropertyName == "radius_circle")
												{
													// radius_circle gets its radius divided by
													// DrawingRatioTo and then by scale. Non-radio
													// devices use GetRadius of the zone type and
													// mounting height, and only when a mounting height
													// was read. Master and repeater start from 1200000,
													// e.g. DrawingRatioTo 10 and scale 100 give 1200. A
													// rejected value is reported on the command line and
													// placement goes on.
													if (attributValue2 != "master")
													{
														if (attributValue2 != "repeater")
														{
															if (!(str == ""))
															{
																double radius = XmlUtils.GetRadius(radioChannelAtt, str);
																try
																{
																	dynamicBlockReferenceProperty.Value = radius / dwgParams.DrawingRatioTo / scale;
																}
																catch (Exception ex)
																{
																	mdiActiveDocument.Editor.WriteMessage("error:" + ex.Message);
																}
															}
														}
														else
														{
															try
															{
																dynamicBlockReferenceProperty.Value = 1200000 / dwgParams.DrawingRatioTo / scale;
															}
															catch (Exception ex2)
															{
																mdiActiveDocument.Editor.WriteMessage("error:" + ex2.Message);
															}
														}
													}
													else
													{
														try
														{
															dynamicBlockReferenceProperty.Value = 1200000 / dwgParams.DrawingRatioTo / scale;
														}
														catch (Exception ex3)
														{
															mdiActiveDocument.Editor.WriteMessage("error:" + ex3.Message);
														}
													}
												}
											}
										}
									}
									// The jig mode is 2 only when the sender is the button
									// captioned "Вставить и повернуть", and 1 otherwise, including
									// a null sender. That same caption later enables the
									// attribute-moving pass.
									int num3 = 1;
									if (sender != null && ((Button)sender).Text == "Вставить и повернуть")
									{
										num3 = 2;
									}
									Point3d point3d = default(Point3d);
									// Cancelling the jig clears flag7 and returns from inside the
									// try. The transaction is then disposed without a commit, so
									// the appended reference disappears, and the outer finally
									// restores the form.
									MoveRotationScaleJig moveRotationScaleJig = new MoveRotationScaleJig(point3d, num3, scale);
									moveRotationScaleJig.AddEntity(blockReference);
									if (!moveRotationScaleJig.Jig())
									{
										flag7 = false;
										return;
									}
									// Attributes are built only after TransformEntities, so
									// SetAttributeFromBlock uses the reference's final transform
									// and the label ends up at the placed position.
									moveRotationScaleJig.TransformEntities();
									StructLayer layerFromXML = XmlUtils.GetLayerFromXML(Globals.Const_PositName);
									// Only the first non-constant attribute definition of the
									// block gets a reference, because the loop breaks after adding
									// it. Its text is text2, its height is BlocksTextHeight times
									// the drawing scale, and its oblique angle is converted from
									// degrees, e.g. a TextAngle of 30 gives about 0.524 radians.
									// It goes to the positional-name layer when CheckLayer accepts
									// that layer, and AdjustAlignment runs after it is added.
									foreach (ObjectId objectId5 in blockTableRecord)
									{
										DBObject @object = transaction.GetObject(objectId5, OpenMode.ForRead);
										if (!(@object is AttributeDefinition))
										{
											continue;
										}
										AttributeDefinition attributeDefinition = @object as AttributeDefinition;
										if (attributeDefinition != null && !attributeDefinition.Constant)
										{
											using (AttributeReference attributeReference = new AttributeReference())
											{
												StructTextSettings textSettings = XmlUtils.GetTextSettings();
												attributeReference.SetAttributeFromBlock(attributeDefinition, blockReference.BlockTransform);
												attributeReference.TextString = text2;
												attributeReference.Rotation = 0.0;
												attributeReference.Height = textSettings.BlocksTextHeight * dwgParams.Scale;
												attributeReference.WidthFactor = textSettings.TextCompression;
												attributeReference.Oblique = textSettings.TextAngle * Math.PI / 180.0;
												attributeReference.TextStyleId = objectId;
												attributeReference.ColorIndex = 256;
												if (BaseUtils.CheckLayer(database, transaction, layerFromXML.LayerName, null))
												{
													attributeReference.Layer = layerFromXML.LayerName;
												}
												blockReference.AttributeCollection.AppendAttribute(attributeReference);
												transaction.AddNewlyCreatedDBObject(attributeReference, true);
												attributeReference.AdjustAlignment(mdiActiveDocument.Database);
												break;
											}
										}
									}
									// MoveObjectUp is given the new reference once placement has
									// succeeded.
									if (flag7)
									{
										BaseUtils.MoveObjectUp(transaction, blockReference);
									}
									// The stored description is a copy of the catalogue node
									// imported into xmlProjEquipment. Its props, images, files and
									// params children are removed, so only its attributes and
									// remaining children, such as ports, are serialised.
									// LastUgoData itself is left as it was.
									XmlNode xmlNode4 = Globals.xmlProjEquipment.ImportNode(LastUgoData, true);
									if (xmlNode4.SelectSingleNode("//props") != null)
									{
										xmlNode4.RemoveChild(xmlNode4.SelectSingleNode("//props"));
									}
									if (xmlNode4.SelectSingleNode("//images") != null)
									{
										xmlNode4.RemoveChild(xmlNode4.SelectSingleNode("//images"));
									}
									if (xmlNode4.SelectSingleNode("//files") != null)
									{
										xmlNode4.RemoveChild(xmlNode4.SelectSingleNode("//files"));
									}
									// The layer attribute holds the code of the settings layer
									// whose id equals the device's layer attribute. If no such
									// layer exists, the lookup throws and the catch rolls the
									// insert back.
									XmlAttribute xmlAttribute = Globals.xmlProjEquipment.CreateAttribute("layer");
									xmlAttribute.Value = Globals.xmlSettings.DocumentElement.SelectSingleNode("layers").SelectSingleNode("*[@id='" + XmlUtils.GetAttributValue(LastUgoData, "layer", "") + "']").Attributes["code"].Value;
									xmlNode4.Attributes.Append(xmlAttribute);
									if (xmlNode4.SelectSingleNode("//params") != null)
									{
										xmlNode4.RemoveChild(xmlNode4.SelectSingleNode("//params"));
									}
									// handle stores the reference's handle as a decimal number
									// string, the same form later used to find the record by
									// handle. dwgId stores the full document name.
									XmlAttribute xmlAttribute2 = Globals.xmlProjEquipment.CreateAttribute("handle");
									xmlAttribute2.Value = blockReference.ObjectId.Handle.Value.ToString();
									xmlNode4.Attributes.Append(xmlAttribute2);
									XmlAttribute xmlAttribute4 = Globals.xmlProjEquipment.CreateAttribute("dwgId");
									xmlAttribute4.Value = mdiActiveDocument.Name;
									xmlNode4.Attributes.Append(xmlAttribute4);
									// Riser branch, used only when a riser item was chosen. The
									// subtype is turned into doc_code, e.g. "riser_to_top" gives
									// "10004", and a riser subtype not listed gives an empty code.
									// The copied node must already carry doc_code, because that
									// attribute is assigned through the indexer rather than
									// created.
									if (type.StartsWith("riser"))
									{
										if (Item != null)
										{
											string value2 = "";
											if (type == "riser")
											{
												value2 = "10001";
											}
											if (type == "riser_from_bot")
											{
												value2 = "10002";
											}
											if (type == "riser_from_bot_to_top")
											{
												value2 = "10003";
											}
											if (type == "riser_to_top")
											{
												value2 = "10004";
											}
											if (type == "riser_to_bot")
											{
												value2 = "10005";
											}
											if (type == "riser_from_top_to_bot")
											{
												value2 = "10006";
											}
											if (type == "riser_from_top")
											{
												value2 = "10007";
											}
											if (type == "riser_to_top_to_bot")
											{
												value2 = "10008";
											}
											xmlNode4.Attributes["doc_code"].Value = value2;
											// Top text, bottom text and height come from the grid
											// and default to empty strings.
											string text3 = "";
											CustomProperty propertyByID12 = myProperties.GetPropertyByID("text_top");
											if (propertyByID12 != null)
											{
												text3 = propertyByID12.Value.ToString();
											}
											string text4 = "";
											CustomProperty propertyByID13 = myProperties.GetPropertyByID("text_bottom");
											if (propertyByID13 != null)
											{
												text4 = propertyByID13.Value.ToString();
											}
											string text5 = "";
											CustomProperty propertyByID14 = myProperties.GetPropertyByID("height");
											if (propertyByID14 != null)
											{
												text5 = propertyByID14.Value.ToString();
											}
											// The chosen item supplies the acronym (Value), the
											// position number (ID) and the position name (Text).
											XmlAttribute xmlAttribute5 = Globals.xmlProjEquipment.CreateAttribute("equipment_id");
											xmlAttribute5.Value = attributValue3;
											xmlNode4.Attributes.Append(xmlAttribute5);
											XmlAttribute xmlAttribute6 = Globals.xmlProjEquipment.CreateAttribute("acronym");
											xmlAttribute6.Value = Item.Value;
											xmlNode4.Attributes.Append(xmlAttribute6);
											XmlAttribute xmlAttribute7 = Globals.xmlProjEquipment.CreateAttribute("position_number");
											xmlAttribute7.Value = Item.ID;
											xmlNode4.Attributes.Append(xmlAttribute7);
											XmlAttribute xmlAttribute8 = Globals.xmlProjEquipment.CreateAttribute("position_name");
											xmlAttribute8.Value = Item.Text;
											xmlNode4.Attributes.Append(xmlAttribute8);
											XmlAttribute xmlAttribute9 = Globals.xmlProjEquipment.CreateAttribute("position_type");
											xmlAttribute9.Value = attributValue4;
											xmlNode4.Attributes.Append(xmlAttribute9);
											XmlAttribute xmlAttribute10 = Globals.xmlProjEquipment.CreateAttribute("text_top");
											xmlAttribute10.Value = text3;
											xmlNode4.Attributes.Append(xmlAttribute10);
											XmlAttribute xmlAttribute11 = Globals.xmlProjEquipment.CreateAttribute("text_bottom");
											xmlAttribute11.Value = text4;
											xmlNode4.Attributes.Append(xmlAttribute11);
											XmlAttribute xmlAttribute12 = Globals.xmlProjEquipment.CreateAttribute("height");
											xmlAttribute12.Value = text5;
											xmlNode4.Attributes.Append(xmlAttribute12);
											// Entry 0 of GetLinesOfRiser's result is stored as the
											// incoming line names and entry 1 as the outgoing
											// ones.
											List<string> linesOfRiser = BaseUtils.GetLinesOfRiser(dwgID, blockReference.Position, Item.Text);
											XmlAttribute xmlAttribute13 = Globals.xmlProjEquipment.CreateAttribute("line_names_in");
											xmlAttribute13.Value = linesOfRiser[0];
											xmlNode4.Attributes.Append(xmlAttribute13);
											XmlAttribute xmlAttribute14 = Globals.xmlProjEquipment.CreateAttribute("line_names_out");
											xmlAttribute14.Value = linesOfRiser[1];
											xmlNode4.Attributes.Append(xmlAttribute14);
											XmlAttribute xmlAttribute15 = Globals.xmlProjEquipment.CreateAttribute("path");
											xmlAttribute15.Value = "";
											xmlNode4.Attributes.Append(xmlAttribute15);
											// An empty item ID gives riser number 0; a non-numeric
											// ID throws and rolls the insert back.
											int num4 = 0;
											if (Item.ID != "")
											{
												num4 = int.Parse(Item.ID);
											}
											// Leaders are drawn only for non-empty texts. The top
											// one starts at the upper-right corner of the
											// reference's bounds with an offset of 6,6, and the
											// bottom one at the lower-left corner with -6,-6.
											// Their handles are stored as top_handle and
											// bottom_handle.
											Extents3d value3 = blockReference.Bounds.Value;
											string text6 = "";
											string text7 = "";
											if (text3 != "")
											{
												text6 = InsertLeaderAtPoint(blockTableRecord2, transaction, new Point3d(value3.MaxPoint.X, value3.MaxPoint.Y, 0.0), 6.0, 6.0, scale, TextSettings.TextHeight, text3, false, false, true, objectId);
												XmlAttribute xmlAttribute16 = Globals.xmlProjEquipment.CreateAttribute("top_handle");
												xmlAttribute16.Value = text6;
												xmlNode4.Attributes.Append(xmlAttribute16);
											}
											if (text4 != "")
											{
												text7 = InsertLeaderAtPoint(blockTableRecord2, transaction, new Point3d(value3.MinPoint.X, value3.MinPoint.Y, 0.0), -6.0, -6.0, scale, TextSettings.TextHeight, text4, false, false, true, objectId);
												XmlAttribute xmlAttribute17 = Globals.xmlProjEquipment.CreateAttribute("bottom_handle");
												xmlAttribute17.Value = text7;
												xmlNode4.Attributes.Append(xmlAttribute17);
											}
											// The finished XML is written onto the reference as an
											// Xrecord under Globals.KeyRiser and kept in the
											// RiserRecord. Other risers of the same name are then
											// updated, and UpdateDwg is given the riser list.
											string outerXml = xmlNode4.OuterXml;
											ResultBuffer resBuf = new ResultBuffer(new TypedValue[]
											{
												new TypedValue(1, outerXml)
											});
											BaseUtils.SetXrecordByObject(transaction, blockReference, Globals.KeyRiser, resBuf);
											List<RiserRecord> riserList = Globals.RiserList;
											string dwgName = BaseUtils.GetDwgID(mdiActiveDocument.Name);
											string block_uid = attributValue3;
											riserList.Add(new RiserRecord(dwgName, block_uid, blockReference.Handle.Value.ToString(), blockReference.Id, Item.Text, Item.Value, num4, linesOfRiser[1], linesOfRiser[0], blockReference.Position, text3, text4, text5, outerXml));
											RiserUtils.SetNamesToOtherRisers(blockReference.Handle.Value.ToString(), Item.Text, linesOfRiser[0]);
											BaseUtils.UpdateDwg(transaction, null, null, null, Globals.RiserList, null);
											XmlUtils.DeleteAttributValue(xmlNode4, "line_names");
										}
									}
									else if (type == "break")
									{
										// The break branch follows the riser branch with
										// break_length in place of height and a single line_names
										// string from GetLinesOfBreak. It uses the KeyBreak
										// Xrecord key and BreakList and sets no doc_code.
										if (Item != null)
										{
											string text8 = "";
											CustomProperty propertyByID15 = myProperties.GetPropertyByID("text_top");
											if (propertyByID15 != null)
											{
												text8 = propertyByID15.Value.ToString();
											}
											string text9 = "";
											CustomProperty propertyByID16 = myProperties.GetPropertyByID("text_bottom");
											if (propertyByID16 != null)
											{
												text9 = propertyByID16.Value.ToString();
											}
											string text10 = "";
											CustomProperty propertyByID17 = myProperties.GetPropertyByID("break_length");
											if (propertyByID17 != null)
											{
												text10 = propertyByID17.Value.ToString();
											}
											XmlAttribute xmlAttribute18 = Globals.xmlProjEquipment.CreateAttribute("equipment_id");
											xmlAttribute18.Value = attributValue3;
											xmlNode4.Attributes.Append(xmlAttribute18);
											XmlAttribute xmlAttribute19 = Globals.xmlProjEquipment.CreateAttribute("acronym");
											xmlAttribute19.Value = Item.Value;
											xmlNode4.Attributes.Append(xmlAttribute19);
											XmlAttribute xmlAttribute20 = Globals.xmlProjEquipment.CreateAttribute("position_number");
											xmlAttribute20.Value = Item.ID;
											xmlNode4.Attributes.Append(xmlAttribute20);
											XmlAttribute xmlAttribute21 = Globals.xmlProjEquipment.CreateAttribute("position_name");
											xmlAttribute21.Value = Item.Text;
											xmlNode4.Attributes.Append(xmlAttribute21);
											XmlAttribute xmlAttribute22 = Globals.xmlProjEquipment.CreateAttribute("position_type");
											xmlAttribute22.Value = attributValue4;
											xmlNode4.Attributes.Append(xmlAttribute22);
											XmlAttribute xmlAttribute23 = Globals.xmlProjEquipment.CreateAttribute("text_top");
											xmlAttribute23.Value = text8;
											xmlNode4.Attributes.Append(xmlAttribute23);
											XmlAttribute xmlAttribute24 = Globals.xmlProjEquipment.CreateAttribute("text_bottom");
											xmlAttribute24.Value = text9;
											xmlNode4.Attributes.Append(xmlAttribute24);
											XmlAttribute xmlAttribute25 = Globals.xmlProjEquipment.CreateAttribute("break_length");
											xmlAttribute25.Value = text10;
											xmlNode4.Attributes.Append(xmlAttribute25);
											string linesOfBreak = BaseUtils.GetLinesOfBreak(dwgID, blockReference.Position, Item.Text);
											XmlAttribute xmlAttribute26 = Globals.xmlProjEquipment.CreateAttribute("line_names");
											xmlAttribute26.Value = linesOfBreak;
											xmlNode4.Attributes.Append(xmlAttribute26);
											XmlAttribute xmlAttribute27 = Globals.xmlProjEquipment.CreateAttribute("path");
											xmlAttribute27.Value = "";
											xmlNode4.Attributes.Append(xmlAttribute27);
											int num5 = 0;
											if (Item.ID != "")
											{
												num5 = int.Parse(Item.ID);
											}
											Extents3d value4 = blockReference.Bounds.Value;
											string text11 = "";
											string text12 = "";
											if (text8 != "")
											{
												text11 = InsertLeaderAtPoint(blockTableRecord2, transaction, new Point3d(value4.MaxPoint.X, value4.MaxPoint.Y, 0.0), 6.0, 6.0, scale, TextSettings.TextHeight, text8, false, false, true, objectId);
												XmlAttribute xmlAttribute28 = Globals.xmlProjEquipment.CreateAttribute("top_handle");
												xmlAttribute28.Value = text11;
												xmlNode4.Attributes.Append(xmlAttribute28);
											}
											if (text9 != "")
											{
												text12 = InsertLeaderAtPoint(blockTableRecord2, transaction, new Point3d(value4.MinPoint.X, value4.MinPoint.Y, 0.0), -6.0, -6.0, scale, TextSettings.TextHeight, text9, false, false, true, objectId);
												XmlAttribute xmlAttribute29 = Globals.xmlProjEquipment.CreateAttribute("bottom_handle");
												xmlAttribute29.Value = text12;
												xmlNode4.Attributes.Append(xmlAttribute29);
											}
											string outerXml2 = xmlNode4.OuterXml;
											ResultBuffer resBuf2 = new ResultBuffer(new TypedValue[]
											{
												new TypedValue(1, outerXml2)
											});
											BaseUtils.SetXrecordByObject(transaction, blockReference, Globals.KeyBreak, resBuf2);
											List<BreakRecord> breakList = Globals.BreakList;
											string dwgName2 = BaseUtils.GetDwgID(mdiActiveDocument.Name);
											string block_uid2 = attributValue3;
											breakList.Add(new BreakRecord(dwgName2, block_uid2, blockReference.Handle.Value.ToString(), blockReference.Id, Item.Text, Item.Value, num5, linesOfBreak, blockReference.Position, text8, text9, text10, outerXml2, "", ""));
											BaseUtils.SetNamesToOtherBreaks(docxml, blockReference.Handle.Value.ToString(), Item.Text, linesOfBreak);
											BaseUtils.UpdateDwg(transaction, null, null, null, null, Globals.BreakList);
										}
									}
									else if (type == "joint")
									{
										// A joint needs AddContainer to succeed with kind "unit",
										// the label, the reference handle, the layer and the text
										// style. If it fails, returning before the commit discards
										// the whole insert.
										flag7 = AddContainer(mdiActiveDocument, transaction, blockTableRecord2, text2, "unit", blockReference.Id.Handle.Value.ToString(), text, scale, objectId);
										if (!flag7)
										{
											return;
										}
										// Joint and cabinet records use the grid acronym and
										// number rather than a list item. They add
										// GetLinesOfContainer lines and a type attribute naming
										// the container kind, and both are stored under
										// Globals.KeyUnit in UnitList.
										XmlAttribute xmlAttribute30 = Globals.xmlProjEquipment.CreateAttribute("equipment_id");
										xmlAttribute30.Value = attributValue3;
										xmlNode4.Attributes.Append(xmlAttribute30);
										XmlAttribute xmlAttribute31 = Globals.xmlProjEquipment.CreateAttribute("acronym");
										xmlAttribute31.Value = device_acronym;
										xmlNode4.Attributes.Append(xmlAttribute31);
										XmlAttribute xmlAttribute32 = Globals.xmlProjEquipment.CreateAttribute("position_number");
										xmlAttribute32.Value = position_number.ToString();
										xmlNode4.Attributes.Append(xmlAttribute32);
										XmlAttribute xmlAttribute33 = Globals.xmlProjEquipment.CreateAttribute("position_name");
										xmlAttribute33.Value = text2;
										xmlNode4.Attributes.Append(xmlAttribute33);
										XmlAttribute xmlAttribute34 = Globals.xmlProjEquipment.CreateAttribute("position_type");
										xmlAttribute34.Value = attributValue4;
										xmlNode4.Attributes.Append(xmlAttribute34);
										string linesOfContainer = BaseUtils.GetLinesOfContainer(dwgID, blockReference.Position);
										XmlAttribute xmlAttribute35 = Globals.xmlProjEquipment.CreateAttribute("line_names");
										xmlAttribute35.Value = linesOfContainer;
										xmlNode4.Attributes.Append(xmlAttribute35);
										XmlAttribute xmlAttribute36 = Globals.xmlProjEquipment.CreateAttribute("path");
										xmlAttribute36.Value = "";
										xmlNode4.Attributes.Append(xmlAttribute36);
										XmlAttribute xmlAttribute37 = Globals.xmlProjEquipment.CreateAttribute("type");
										xmlAttribute37.Value = "unit";
										xmlNode4.Attributes.Append(xmlAttribute37);
										string outerXml3 = xmlNode4.OuterXml;
										ResultBuffer resBuf3 = new ResultBuffer(new TypedValue[]
										{
											new TypedValue(1, outerXml3)
										});
										BaseUtils.SetXrecordByObject(transaction, blockReference, Globals.KeyUnit, resBuf3);
										Globals.UnitList.Add(new UnitRecord(dwgID, attributValue3, blockReference.Id.Handle.Value.ToString(), "", blockReference.Id, text2, device_acronym, position_number.ToString(), linesOfContainer, blockReference.Position, "0", "unit", "", outerXml3));
										// The grid's position_number is then set to
										// GetUniqueUnitNumber for the acronym, so the next
										// placement is offered that number; a non-numeric result
										// throws and rolls the insert back.
										string uniqueUnitNumber = UnitUtils.GetUniqueUnitNumber(device_acronym);
										CustomProperty propertyByID18 = myProperties.GetPropertyByID("position_number");
										if (propertyByID18 != null)
										{
											propertyByID18.Value = int.Parse(uniqueUnitNumber);
										}
									}
									else if (type == "case")
									{
										// A case is stored like a joint but without the container
										// step or line names. It uses the Globals.KeyBox key and a
										// BoxRecord, and its next number comes from
										// GetUniqueBoxNumber.
										XmlAttribute xmlAttribute38 = Globals.xmlProjEquipment.CreateAttribute("equipment_id");
										xmlAttribute38.Value = attributValue3;
										xmlNode4.Attributes.Append(xmlAttribute38);
										XmlAttribute xmlAttribute39 = Globals.xmlProjEquipment.CreateAttribute("acronym");
										xmlAttribute39.Value = device_acronym;
										xmlNode4.Attributes.Append(xmlAttribute39);
										XmlAttribute xmlAttribute40 = Globals.xmlProjEquipment.CreateAttribute("position_number");
										xmlAttribute40.Value = position_number.ToString();
										xmlNode4.Attributes.Append(xmlAttribute40);
										XmlAttribute xmlAttribute41 = Globals.xmlProjEquipment.CreateAttribute("position_name");
										xmlAttribute41.Value = text2;
										xmlNode4.Attributes.Append(xmlAttribute41);
										XmlAttribute xmlAttribute42 = Globals.xmlProjEquipment.CreateAttribute("position_type");
										xmlAttribute42.Value = attributValue4;
										xmlNode4.Attributes.Append(xmlAttribute42);
										string outerXml4 = xmlNode4.OuterXml;
										ResultBuffer resBuf4 = new ResultBuffer(new TypedValue[]
										{
											new TypedValue(1, outerXml4)
										});
										BaseUtils.SetXrecordByObject(transaction, blockReference, Globals.KeyBox, resBuf4);
										List<BoxRecord> boxList = Globals.BoxList;
										boxList.Add(new BoxRecord(blockReference.Id.Handle.Value.ToString(), BaseUtils.GetDwgID(mdiActiveDocument.Name), text2, device_acronym, position_number.ToString(), blockReference.Position));
										string uniqueBoxNumber = UtilsBox.GetUniqueBoxNumber(device_acronym);
										CustomProperty propertyByID19 = myProperties.GetPropertyByID("position_number");
										if (propertyByID19 != null)
										{
											propertyByID19.Value = int.Parse(uniqueBoxNumber);
										}
									}
									else if (type == "cabinet")
									{
										flag7 = AddContainer(mdiActiveDocument, transaction, blockTableRecord2, text2, "cabinet", blockReference.Id.Handle.Value.ToString(), text, scale, objectId);
										if (!flag7)
										{
											return;
										}
										XmlAttribute xmlAttribute43 = Globals.xmlProjEquipment.CreateAttribute("equipment_id");
										xmlAttribute43.Value = attributValue3;
										xmlNode4.Attributes.Append(xmlAttribute43);
										XmlAttribute xmlAttribute44 = Globals.xmlProjEquipment.CreateAttribute("acronym");
										xmlAttribute44.Value = device_acronym;
										xmlNode4.Attributes.Append(xmlAttribute44);
										XmlAttribute xmlAttribute45 = Globals.xmlProjEquipment.CreateAttribute("position_number");
										xmlAttribute45.Value = position_number.ToString();
										xmlNode4.Attributes.Append(xmlAttribute45);
										XmlAttribute xmlAttribute46 = Globals.xmlProjEquipment.CreateAttribute("position_name");
										xmlAttribute46.Value = text2;
										xmlNode4.Attributes.Append(xmlAttribute46);
										XmlAttribute xmlAttribute47 = Globals.xmlProjEquipment.CreateAttribute("position_type");
										xmlAttribute47.Value = attributValue4;
										xmlNode4.Attributes.Append(xmlAttribute47);
										string linesOfContainer2 = BaseUtils.GetLinesOfContainer(dwgID, blockReference.Position);
										XmlAttribute xmlAttribute48 = Globals.xmlProjEquipment.CreateAttribute("line_names");
										xmlAttribute48.Value = linesOfContainer2;
										xmlNode4.Attributes.Append(xmlAttribute48);
										XmlAttribute xmlAttribute49 = Globals.xmlProjEquipment.CreateAttribute("path");
										xmlAttribute49.Value = "";
										xmlNode4.Attributes.Append(xmlAttribute49);
										XmlAttribute xmlAttribute50 = Globals.xmlProjEquipment.CreateAttribute("type");
										xmlAttribute50.Value = "cabinet";
										xmlNode4.Attributes.Append(xmlAttribute50);
										string outerXml5 = xmlNode4.OuterXml;
										ResultBuffer resBuf5 = new ResultBuffer(new TypedValue[]
										{
											new TypedValue(1, outerXml5)
										});
										BaseUtils.SetXrecordByObject(transaction, blockReference, Globals.KeyUnit, resBuf5);
										Globals.UnitList.Add(new UnitRecord(dwgID, attributValue3, blockReference.Id.Handle.Value.ToString(), "", blockReference.Id, text2, device_acronym, position_number.ToString(), linesOfContainer2, blockReference.Position, "0", "cabinet", "", outerXml5));
										string uniqueUnitNumber2 = UnitUtils.GetUniqueUnitNumber(device_acronym);
										CustomProperty propertyByID20 = myProperties.GetPropertyByID("position_number");
										if (propertyByID20 != null)
										{
											propertyByID20.Value = int.Parse(uniqueUnitNumber2);
										}
									}
									else if (type == "UGO")
									{
										// The ceiling height, mounting angle, mounting height and
										// cabling height are written only when non-empty and
										// paired with a presence flag from the grid reads above,
										// so absent grid properties leave no empty attributes.
										XmlAttribute xmlAttribute51 = Globals.xmlProjEquipment.CreateAttribute("equipment_id");
										xmlAttribute51.Value = attributValue3;
										xmlNode4.Attributes.Append(xmlAttribute51);
										if (positStr != "" && flag5)
										{
											XmlAttribute xmlAttribute52 = Globals.xmlProjEquipment.CreateAttribute("ceiling_height");
											xmlAttribute52.Value = positStr;
											xmlNode4.Attributes.Append(xmlAttribute52);
										}
										if (value != "" && flag3)
										{
											XmlAttribute xmlAttribute53 = Globals.xmlProjEquipment.CreateAttribute("mounting_angle");
											xmlAttribute53.Value = value;
											xmlNode4.Attributes.Append(xmlAttribute53);
										}
										if (str != "" && flag2)
										{
											XmlAttribute xmlAttribute54 = Globals.xmlProjEquipment.CreateAttribute("mounting_height");
											xmlAttribute54.Value = str;
											xmlNode4.Attributes.Append(xmlAttribute54);
										}
										if (zoneTypeName != "" && flag4)
										{
											XmlAttribute xmlAttribute55 = Globals.xmlProjEquipment.CreateAttribute("cabling_height");
											xmlAttribute55.Value = zoneTypeName;
											xmlNode4.Attributes.Append(xmlAttribute55);
										}
										// zones collects detector categories from every
										// @control_type prop, each once and ending with ";". The
										// three heat kinds map to "Тепловой", "Дымовой" maps to
										// itself, "Комбинированный" adds both, and other texts add
										// nothing. For example, "Дымовой" then "Комбинированный"
										// gives "Дымовой;Тепловой;".
										string text13 = "";
										foreach (XmlNode xmlNode5 in LastUgoData.SelectSingleNode("props").SelectNodes("*[@var='@control_type']"))
										{
											string text14 = "";
											if (xmlNode5.InnerText == "Максимально-дифференциальный" || xmlNode5.InnerText == "Дифференциальный" || xmlNode5.InnerText == "Максимальный")
											{
												text14 = "Тепловой";
											}
											else if (xmlNode5.InnerText == "Дымовой")
											{
												text14 = "Дымовой";
											}
											else if (xmlNode5.InnerText == "Комбинированный")
											{
												text14 = "Тепловой";
												if (!text13.Contains(text14))
												{
													text13 = text13 + text14 + ";";
												}
												text14 = "Дымовой";
											}
											if (text14 != "" && !text13.Contains(text14))
											{
												text13 = text13 + text14 + ";";
											}
										}
										// radioSlave stays "-1" unless the wireless value is
										// "slave", which gives an empty string. Master and
										// repeater instead get an empty RadioSlave attribute in
										// the XML.
										string radioSlave = "-1";
										if (attributValue2 != "")
										{
											XmlAttribute xmlAttribute56 = Globals.xmlProjEquipment.CreateAttribute("radiochannel");
											xmlAttribute56.Value = attributValue2;
											xmlNode4.Attributes.Append(xmlAttribute56);
											if (attributValue2 == "master" || attributValue2 == "repeater")
											{
												XmlAttribute xmlAttribute57 = Globals.xmlProjEquipment.CreateAttribute("RadioSlave");
												xmlAttribute57.Value = "";
												xmlNode4.Attributes.Append(xmlAttribute57);
											}
											else if (attributValue2 == "slave")
											{
												radioSlave = "";
											}
										}
										// zones and zone_type are written only when the grid has a
										// zone_type property.
										if (text13 != "" && flag6)
										{
											XmlAttribute xmlAttribute58 = Globals.xmlProjEquipment.CreateAttribute("zones");
											xmlAttribute58.Value = text13;
											xmlNode4.Attributes.Append(xmlAttribute58);
										}
										if (radioChannelAtt != "" && flag6)
										{
											XmlAttribute xmlAttribute59 = Globals.xmlProjEquipment.CreateAttribute("zone_type");
											xmlAttribute59.Value = radioChannelAtt;
											xmlNode4.Attributes.Append(xmlAttribute59);
										}
										// ZKPS handling runs only when the grid supplied zkps. An
										// empty name is stored as an empty attribute without
										// touching ZKPSList. A name not yet in ZKPSList creates a
										// ZKPSRecord whose handle list is this handle followed by
										// ";".
										if (zkps != "-101012012129731287")
										{
											if (zkps != "")
											{
												ZKPSRecord z_item = Globals.ZKPSList.Find((ZKPSRecord item) => item.Name == zkps);
												if (z_item != null)
												{
													int num6 = 0;
													// For an existing ZKPS, the capacity is the
													// devices_count of the ZKPS range setting, or "24"
													// when absent. Only handles still present in UgoList
													// are counted. With 24 places and 20 live devices,
													// 20 > 23 fails, so the device is added and 24 - 20
													// - 1 = 3 free places are reported. At 24 live
													// devices a message is shown and no zkps attribute
													// is written, but the insert still goes on.
													string attributValue5 = XmlUtils.GetAttributValue(Globals.xmlSettings.DocumentElement.SelectSingleNode("//Ranges").SelectSingleNode("//ZKPS"), "devices_count", "24");
													string[] ugoHandle = z_item.UgoHandle.Split(new char[]
													{
														';'
													});
													for (int m = 0; m < ugoHandle.Length; m++)
													{
														string handle = ugoHandle[m];
														if (handle != "")
														{
															UgoRecord ugoRecord2 = Globals.UgoList.Find((UgoRecord item) => item.Handle == handle);
															if (ugoRecord2 != null)
															{
																num6++;
															}
														}
													}
													if (num6 > LineUtils.StringToInt(attributValue5) - 1.0)
													{
														mdiActiveDocument.Editor.WriteMessage("\nerror: В данной ЗКСПС уже " + attributValue5 + " устройств(а). Номер ЗКСПС обнуляется, пожалуйста, измените номер ЗКСПС.\n");
													}
													else
													{
														XmlAttribute xmlAttribute60 = Globals.xmlProjEquipment.CreateAttribute("zkps");
														xmlAttribute60.Value = zkps;
														xmlNode4.Attributes.Append(xmlAttribute60);
														z_item.Add_UGO(blockReference.Handle.Value.ToString());
														Editor editor = mdiActiveDocument.Editor;
														double num8 = LineUtils.StringToInt(attributValue5) - num6 - 1.0;
														editor.WriteMessage("\nСвободных мест в " + zkps + " ЗКСПС - " + num8.ToString() + "\n");
													}
												}
												else
												{
													XmlAttribute xmlAttribute61 = Globals.xmlProjEquipment.CreateAttribute("zkps");
													xmlAttribute61.Value = zkps;
													xmlNode4.Attributes.Append(xmlAttribute61);
													List<ZKPSRecord> zkpsList = Globals.ZKPSList;
													zkpsList.Add(new ZKPSRecord(zkps, "ZIGZAG", "0", "0", "", blockReference.Handle.Value.ToString() + ";"));
												}
											}
											else
											{
												XmlAttribute xmlAttribute62 = Globals.xmlProjEquipment.CreateAttribute("zkps");
												xmlAttribute62.Value = zkps;
												xmlNode4.Attributes.Append(xmlAttribute62);
											}
										}
										XmlAttribute xmlAttribute63 = Globals.xmlProjEquipment.CreateAttribute("acronym");
										xmlAttribute63.Value = device_acronym;
										xmlNode4.Attributes.Append(xmlAttribute63);
										XmlAttribute xmlAttribute64 = Globals.xmlProjEquipment.CreateAttribute("position_number");
										xmlAttribute64.Value = position_number.ToString();
										xmlNode4.Attributes.Append(xmlAttribute64);
										XmlAttribute xmlAttribute65 = Globals.xmlProjEquipment.CreateAttribute("position_type");
										xmlAttribute65.Value = attributValue4;
										xmlNode4.Attributes.Append(xmlAttribute65);
										XmlAttribute xmlAttribute66 = Globals.xmlProjEquipment.CreateAttribute("position_name");
										xmlAttribute66.Value = text2;
										xmlNode4.Attributes.Append(xmlAttribute66);
										XmlAttribute xmlAttribute67 = Globals.xmlProjEquipment.CreateAttribute("path");
										xmlAttribute67.Value = "";
										xmlNode4.Attributes.Append(xmlAttribute67);
										// self_number is "1" only for the "addressv" position
										// type.
										string text15 = "";
										if (attributValue4 == "addressv")
										{
											text15 = "1";
										}
										int.Parse(UgoUtils.GetUniquePosition(device_acronym, attributValue4));
										// is_fixed is set when position_number differs from the
										// value GetUniquePosition returns for this acronym and
										// position type.
										if (position_number != int.Parse(UgoUtils.GetUniquePosition(device_acronym, attributValue4)))
										{
											XmlUtils.SetAttributValue(xmlNode4, "is_fixed", "1");
										}
										XmlAttribute xmlAttribute68 = Globals.xmlProjEquipment.CreateAttribute("self_number");
										xmlAttribute68.Value = text15;
										xmlNode4.Attributes.Append(xmlAttribute68);
										// address_count copies the text of the @address_count
										// prop, or stays empty when there is none.
										XmlAttribute xmlAttribute69 = Globals.xmlProjEquipment.CreateAttribute("address_count");
										if (LastUgoData.SelectSingleNode("props").SelectSingleNode("*[@var='@address_count']") != null)
										{
											xmlAttribute69.Value = LastUgoData.SelectSingleNode("props").SelectSingleNode("*[@var='@address_count']").InnerText;
										}
										else
										{
											xmlAttribute69.Value = "";
										}
										xmlNode4.Attributes.Append(xmlAttribute69);
										string outerXml6 = xmlNode4.OuterXml;
										ResultBuffer resBuf6 = new ResultBuffer(new TypedValue[]
										{
											new TypedValue(1, outerXml6)
										});
										// The finished XML goes into an Xrecord under KeyUGO. The
										// ports child kept from the catalogue node is passed as
										// inner XML into the UgoRecord, which also gets the master
										// types from Find_Master_Types.
										BaseUtils.SetXrecordByObject(transaction, blockReference, Globals.KeyUGO, resBuf6);
										string portsInfo = "";
										XmlNode xmlNode6 = xmlNode4.SelectSingleNode("//ports");
										if (xmlNode6 != null)
										{
											portsInfo = xmlNode6.InnerXml;
										}
										string dwgName3 = BaseUtils.GetDwgID(mdiActiveDocument.Name);
										string block_uid3 = attributValue3;
										UgoRecord newUgoRecord = new UgoRecord(dwgName3, block_uid3, blockReference.Handle.Value.ToString(), "", "", blockReference.Id, attributValue4, xmlAttribute66.Value, device_acronym, xmlAttribute64.Value, blockReference.Position, XmlUtils.GetAttributValue(xmlNode4, "is_fixed", ""), text15, BaseUtils.Find_Master_Types(xmlNode4), XmlUtils.GetAttributValue(xmlNode4, "address_count", ""), "", portsInfo, outerXml6, radioSlave);
										Globals.UgoList.Add(newUgoRecord);
										// Dynamic blocks are also sorted into RangeUgoList for
										// zone drawing: master and repeater as "radio", slave and
										// none as "noradio". An empty or other wireless value is
										// not added.
										if (blockReference.IsDynamicBlock)
										{
											string attributValue6 = XmlUtils.GetAttributValue(xmlNode4, "radiochannel", "");
											if (attributValue6 == "master" || attributValue6 == "repeater")
											{
												if (!Globals.RangeUgoList.ContainsKey(newUgoRecord))
												{
													Globals.RangeUgoList.Add(newUgoRecord, "radio");
												}
											}
											else if ((attributValue6 == "slave" || attributValue6 == "none") && !Globals.RangeUgoList.ContainsKey(newUgoRecord))
											{
												Globals.RangeUgoList.Add(newUgoRecord, "noradio");
											}
											// ugoRecord is set only for dynamic blocks. The zone
											// redraw after this block uses it as the key into
											// RangeUgoList when it has been added there.
											ugoRecord = newUgoRecord;
										}
									}
								}
								catch (Exception ex4)
								{
									flag9 = false;
									mdiActiveDocument.Editor.WriteMessage("error:" + ex4.Message);
									return;
								}
								finally
								{
									flag9 = true;
								}
								if (flag9)
								{
									if (flag7)
									{
										transaction.Commit();
									}
									else
									{
										transaction.Abort();
									}
								}
								else
								{
									transaction.Abort();
								}
							}
							// With the rotate button, a second transaction lets the user drag each
							// attribute of the reference with its own jig. Because the finally
							// resets flag8 to true, the commit rests on flag7 alone, which is set
							// when at least one attribute jig was accepted.
							if (sender != null && ((Button)sender).Text == "Вставить и повернуть")
							{
								using (Transaction transaction3 = database.TransactionManager.StartTransaction())
								{
									bool flag8 = true;
									flag7 = false;
									try
									{
										foreach (ObjectId objectId7 in blockReference.AttributeCollection)
										{
											Entity entity4 = (Entity)transaction3.GetObject(objectId7, OpenMode.ForWrite);
											if (!(entity4 is AttributeReference))
											{
												continue;
											}
											AttributeReference attributeReference2 = entity4 as AttributeReference;
											MoveAttributeJig moveAttributeJig = new MoveAttributeJig(attributeReference2.Position, scale);
											moveAttributeJig.AddEntity(attributeReference2);
											if (moveAttributeJig.Jig())
											{
												moveAttributeJig.TransformEntities();
												flag7 = true;
											}
										}
									}
									catch
									{
										flag8 = false;
									}
									finally
									{
										flag8 = true;
									}
									if (flag8)
									{
										if (flag7)
										{
											transaction3.Commit();
										}
										else
										{
											transaction3.Abort();
										}
									}
									else
									{
										transaction3.Abort();
									}
								}
							}
							// LinkUgo is called for every reference that reaches this point,
							// whatever its type, after its insert transaction has committed.
							LinkObjects.LinkUgo(mdiActiveDocument, blockReference.Id.Handle.Value.ToString(), scale);
							// For a UGO whose record still holds the number it was placed with and
							// has an empty Path, the grid's position_number is set to
							// GetUniquePosition's result for the next pass.
							if (type == "UGO")
							{
								UgoRecord ugoRecord3 = Globals.UgoList.Find((UgoRecord item) => item.Handle == blockReference.Id.Handle.Value.ToString());
								if (ugoRecord3.PositNumber == position_number.ToString() && ugoRecord3.Path == "")
								{
									string uniquePosition = UgoUtils.GetUniquePosition(device_acronym, attributValue4);
									CustomProperty propertyByID21 = myProperties.GetPropertyByID("position_number");
									if (propertyByID21 != null)
									{
										propertyByID21.Value = int.Parse(uniquePosition);
									}
								}
							}
							// When more than one break has the chosen name, a new number is
							// searched from the first such break's BreakNumber upward until Value
							// plus the number is used at most once. Example: Value "A", Text "A1",
							// two "A1" breaks and BreakNumber 1; "A1" counts 2, so the search
							// moves to 2, and "A2" counts 0, so the grid gets "A2" with
							// break_length "0" because no "A2" break exists. The loop then ends.
							if (type == "break" && (from item in Globals.BreakList
							where item.BreakName == Item.Text
							select item).Count<BreakRecord>() > 1)
							{
								BreakRecord breakRecord = Globals.BreakList.Find((BreakRecord item) => item.BreakName == Item.Text);
								string nextNumber = "";
								int num10 = breakRecord.BreakNumber;
								while (nextNumber == "")
								{
									if ((from item in Globals.BreakList
									where item.BreakName == Item.Value + num10.ToString()
									select item).Count<BreakRecord>() > 1)
									{
										num10++;
									}
									else
									{
										nextNumber = num10.ToString();
									}
								}
								CustomProperty propertyByID22 = myProperties.GetPropertyByID("break_name");
								if (propertyByID22 != null)
								{
									propertyByID22.Value = new CItemWithValue(Item.Value + nextNumber, Item.Value, nextNumber);
								}
								BreakRecord breakRecord2 = Globals.BreakList.Find((BreakRecord item) => item.BreakName == Item.Value + nextNumber);
								string value7 = "0";
								if (breakRecord2 != null)
								{
									value7 = breakRecord2.BreakLength;
								}
								CustomProperty propertyByID23 = myProperties.GetPropertyByID("break_length");
								if (propertyByID23 != null)
								{
									propertyByID23.Value = value7;
								}
								return;
							}
							// Joints and cabinets are placed once per click; the other kinds fall
							// through to the zone redraw and loop again.
							if (type == "joint" || type == "cabinet")
							{
								return;
							}
						}
						// The condition reduces to ShowZonesInsert or flag. Zones are drawn in a
						// new transaction only for a dynamic UGO registered in RangeUgoList, and
						// the transaction commits even when nothing was drawn.
						if ((Globals.ShowZonesInsert && !flag) || flag)
						{
							using (mdiActiveDocument.LockDocument())
							{
								using (Transaction transaction4 = database.TransactionManager.StartTransaction())
								{
									if (ugoRecord != null && Globals.RangeUgoList.ContainsKey(ugoRecord))
									{
										BaseUtils.UgoZones(transaction4, mdiActiveDocument, database, ugoRecord, Globals.RangeUgoList[ugoRecord], true, false, false, false, flag);
									}
									transaction4.Commit();
								}
							}
						}
					}
				}
				finally
				{
					// Runs on every exit from the placement loop, including cancelled jigs and
					// exceptions. The recent-items grid shows the newest item first while
					// Product_Last_list keeps it last, so grid row i matches list index Count - i
					// - 1; e.g. with 5 entries, row 0 is list index 4. An existing entry for the
					// label is dropped from both, then the device is added again at the end of the
					// list and as grid row 0.
					XmlNode lastUgoData = LastUgoData;
					int num12 = LastIndex(attributValue);
					if (num12 > -1)
					{
						Globals.Product_Last_list.RemoveAt(Globals.Product_Last_list.Count - num12 - 1);
						ListLastDevices.Rows.RemoveAt(num12);
					}
					Globals.Product_Last_list.Add(new Items_list_with_image(attributValue, lastUgoData, Properties.Resources.fav_like, "like"));
					DataGridViewTextBoxCell dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
					dataGridViewTextBoxCell.Value = attributValue;
					dataGridViewTextBoxCell.Tag = lastUgoData;
					DataGridViewRow dataGridViewRow = new DataGridViewRow();
					dataGridViewRow.Cells.AddRange(new DataGridViewCell[]
					{
						dataGridViewTextBoxCell
					});
					ListLastDevices.Rows.Insert(0, dataGridViewRow);
					// Focus goes to the grid of the selected tab; on the recent tab the new top
					// row is also selected.
					if (tabControl1.SelectedIndex == 0)
					{
						ActiveControl = ListDevices;
					}
					else if (tabControl1.SelectedIndex == 1)
					{
						ActiveControl = ListFavoriteDevices;
					}
					else if (tabControl1.SelectedIndex == 2)
					{
						ActiveControl = ListLastDevices;
						ListLastDevices.Rows[0].Selected = true;
					}
					// The form reappears, ShowZones is called again with a different set of flags
					// for radio devices, and osmode gets its saved value back.
					Show();
					if (flag)
					{
						BaseUtils.ShowZones(true, false, flag, false, true);
					}
					Application.SetSystemVariable("osmode", num);
				}
			}
			// UGO_Replace only passes the chosen id and name back through new_equipment_id and
			// new_equipment_name, both empty when the node has no id, and closes the form.
			if (Form_type == "UGO_Replace")
			{
				string attributValue7 = XmlUtils.GetAttributValue(LastUgoData, "id", "");
				string attributValue8 = XmlUtils.GetAttributValue(LastUgoData, "name", "");
				if (attributValue7 != "")
				{
					new_equipment_id = attributValue7;
					new_equipment_name = attributValue8;
				}
				else
				{
					new_equipment_id = "";
					new_equipment_name = "";
				}
				Close();
				return;
			}
			// UGO_Add reads the node from the first selected row of ListDevices rather than
			// LastUgoData. It puts tag, name, description, doc_code, brand and id, in that order,
			// into additional_equip, and a row without a tag leaves additional_equip unchanged.
			if (Form_type == "UGO_Add")
			{
				if (ListDevices.SelectedRows[0].Cells[0].Tag != null)
				{
					XmlNode xmlNode7 = (XmlNode)ListDevices.SelectedRows[0].Cells[0].Tag;
					string attributValue9 = XmlUtils.GetAttributValue(xmlNode7, "name", "");
					string attributValue10 = XmlUtils.GetAttributValue(xmlNode7, "tag", "");
					string attributValue11 = XmlUtils.GetAttributValue(xmlNode7, "brand", "");
					string attributValue12 = XmlUtils.GetAttributValue(xmlNode7, "doc_code", "");
					string attributValue13 = XmlUtils.GetAttributValue(xmlNode7, "description", "");
					string attributValue14 = XmlUtils.GetAttributValue(xmlNode7, "id", "");
					additional_equip = new string[]
					{
						attributValue10,
						attributValue9,
						attributValue13,
						attributValue12,
						attributValue11,
						attributValue14
					};
				}
				Close();
				return;
			}
			// Any other mode picks a cable; invalid parameters show two error dialogs and stop.
			if (err_count > 0)
			{
				MessageBox.Show("Установка " + attributValue + " невозможна. Неверные параметры вставки.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				MessageBox.Show("Неверные параметры кабеля", "Ошибка");
				return;
			}
			if (LastUgoData == null)
			{
				return;
			}
			string attributValue15 = XmlUtils.GetAttributValue(LastUgoData, "name", "");
			string attributValue16 = XmlUtils.GetAttributValue(LastUgoData, "id", "");
			// cabel keeps the name, the whole node XML and the id. The cable recent list uses the
			// same newest-last order as the device list, so the matching entry is removed at Count
			// - index - 1 along with its grid row. The entry is then added again under the display
			// label and the form closes.
			cabel = new CItemWithValue(attributValue15, LastUgoData.OuterXml, attributValue16);
			int num13 = LastIndex(XmlUtils.GetAttributValue(LastUgoData, "name", ""));
			XmlNode lastUgoData2 = LastUgoData;
			if (num13 > -1)
			{
				Globals.Cabel_Last_list.RemoveAt(Globals.Cabel_Last_list.Count - num13 - 1);
				ListLastDevices.Rows.RemoveAt(num13);
			}
			Globals.Cabel_Last_list.Add(new Items_list_with_image(attributValue, lastUgoData2, Properties.Resources.fav_like, "like"));
			Close();
		}
	}
}
