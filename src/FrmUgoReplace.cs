/*
 * Lets the user pick replacement equipment for a set of drawing symbols and then applies the
 * replacements to the drawing. When the form is shown, LoadListView lists every handle in
 * UgoHandles that has a record in Globals.UgoList. A selection change starts a short one-shot
 * timer, and the timer runs LoadProperties, which fills the property grid with the source device
 * and a "new device" row. Choosing equipment in the InsertBLocks dialog writes id_new into each
 * selected item's ItemData XML, and the fake switch is kept as the item's icon. BtnSave_Click
 * reads both back, rebuilds records and block references, then calls BaseUtils.UpdateDwg once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Collections;
using TordezoPlot;
using PropertyGridExEspace;


namespace TelroVex
{
	public partial class FrmUgoReplace : Form
	{
		/// <summary>
		/// Has no members of its own beyond an empty constructor, so only the base TypeConverter
		/// behaviour applies. LoadProperties assigns it as the CustomTypeConverter of the id_new
		/// row, in place of whatever converter the grid would otherwise pick for a CItemWithValue.
		/// </summary>
		public class VoidTypeConverter : System.ComponentModel.TypeConverter
		{
			public VoidTypeConverter() { }
		}

		public bool IsOK;
		/// <summary>
		/// Scratch document reused by LoadListView and ChangePropertyValue. Each LoadXml replaces
		/// the previous content, so a node read from it is only usable until the next load.
		/// </summary>
		XmlDocument xmldoc = new XmlDocument();
		/// <summary>
		/// Second scratch document, reloaded several times inside one LoadProperties pass: first
		/// with the record's XML, then with the item's working XML. Values are copied into strings
		/// before each reload, because the earlier DocumentElement is replaced.
		/// </summary>
		XmlDocument xmldoc2 = new XmlDocument();
		/// <summary>
		/// Non-null only while a deferred property reload is pending. SetTimer tests it for null to
		/// merge a burst of selection events into one reload.
		/// </summary>
		private System.Windows.Forms.Timer Timer;
		/// <summary>
		/// Handles of the symbols to list. They must be assigned before the form is shown, because
		/// LoadListView enumerates them from the Shown event. Each one is matched against
		/// UgoRecord.Handle by plain string equality.
		/// </summary>
		public List<string> UgoHandles;

		/// <summary>
		/// Static field initializers run before any instance is built, so UgosAll already holds its
		/// text when this array is filled. The array therefore holds the header of the single group
		/// that LoadListView creates.
		/// </summary>
		string[] GroupNames = new string[] {UgosAll };
		static string UgosAll = "Устройства";
		/// <summary>
		/// Static, so the chosen list view mode carries over to the next instance of the form in
		/// the same session. It must equal the Text of one of the three drop-down menu items for
		/// GetListViewType and DropDownOpened to recognise it.
		/// </summary>
		static string ListViewName = "Маленькие иконки";

		public FrmUgoReplace()
		{
			InitializeComponent();
		}

		/// <summary>
		/// DoEvents lets the form paint before the slower loading starts. The wait cursor is put
		/// back in the finally block, even if LoadListView throws.
		/// </summary>
		void FrmUgoReplace_Shown(object sender, EventArgs e)
		{
			System.Windows.Forms.Application.DoEvents();
			Icon = Properties.Resources.favicon;
			propertyGrid1.ShowCustomProperties = true;

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				LoadListView();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		/// <summary>
		/// KeyPreview is set on the form, so Escape closes it even while the list or the grid has
		/// focus. Nothing is saved on this path.
		/// </summary>
		void FrmUgoReplace_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}
		/// <summary>
		/// Builds one list item per known handle. Each item's Tag is a new ItemData holding a copy
		/// of the record's XML string. That copy is the working state that later edits change, and
		/// records are only updated in BtnSave_Click. Handles with no matching record are skipped
		/// without notice.
		/// </summary>
		void LoadListView()
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

			ListViewDevices.LargeImageList = Globals.Imagelist1;
			ListViewDevices.SmallImageList = Globals.Imagelist2;
			ListViewDevices.View = GetListViewType(ListViewName);
			ListViewDevices.Groups.Clear();

			ListViewItem lvItem;
			
			// Groups.Add returns the index of the new group, and every item is put into this one
			// group. Its header is UgosAll, which is the text the selection loop at the end
			// searches for.
			int Grp1 = ListViewDevices.Groups.Add(new ListViewGroup("Ugos", UgosAll));
			int GroupIndex;
			foreach (string UgoHandle in UgoHandles)
			{
				// List.Find walks the list and returns the first record whose Handle equals the
				// string, or null.
				UgoRecord RecElem = Globals.UgoList.Find(delegate (UgoRecord Item)
				{
					return Item.Handle == UgoHandle;
				});
				if (RecElem != null)
				{
					// KeyCode is set to Globals.KeyUGO. LoadProperties and BtnSave_Click only
					// process items with that code.
					ItemData NewData = new ItemData();
					NewData.Handle = RecElem.Handle;
					NewData.KeyCode = Globals.KeyUGO;
					NewData.XmlContent = RecElem.XmlContent;


                    // Only the root's id attribute is needed here. It keys the image and
                    // block-file lookups below.
                    xmldoc.LoadXml(RecElem.XmlContent);
                    XmlNode xmlnode = xmldoc.DocumentElement;

                    string BlockName = "";
                    Document doc1 = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Database db1 = doc1.Database;
                    // Read-only transaction, never committed. It only reads the name of the block
                    // the reference currently uses. DynamicBlockTableRecord gives the base
                    // definition even for a dynamic block shown through an anonymous definition.
                    using (Transaction tr = db1.TransactionManager.StartTransaction())
                    {
                        // Each handle must resolve to a block reference in the active drawing;
                        // otherwise the cast throws and the list stops loading.
                        BlockReference br1 = (BlockReference)tr.GetObject(BaseUtils.GetObjectIDByHandle(db1, UgoHandle), OpenMode.ForRead);
                        BlockTableRecord btr1 = (BlockTableRecord)tr.GetObject(br1.DynamicBlockTableRecord, OpenMode.ForRead);
                        BlockName = btr1.Name;
                    }
                    string id = XmlUtils.GetAttributValue(xmlnode, "id", "");
                    string ImageName = "";
                    // Picks the icon that matches the block in the drawing. If the block name
                    // equals the file name of the id's fake-variant block, the fake image is used;
                    // otherwise the normal image is used. Later steps read this choice back from
                    // the icon.
                    if (Path.GetFileNameWithoutExtension(XmlUtils.GetXmlBlockName(id, true)) == BlockName)
                    {
                        ImageName = XmlUtils.GetXmlImageName(id, true);
                    }
                    else
                    {
                        ImageName = XmlUtils.GetXmlImageName(id, false);
                    }
                    // Image list keys are image file names without extension. IndexOfKey returns
                    // -1 when the key is missing, which leaves the item without an icon.
                    string BlockKey = Path.GetFileNameWithoutExtension(ImageName);
                    int CrownIndex1 = Globals.Imagelist1.Images.IndexOfKey(BlockKey);

                    GroupIndex = Grp1;
                    lvItem = new ListViewItem();
                    // The visible text is the record's position name.
                    lvItem.Text = RecElem.PositName;
                    lvItem.ImageIndex = CrownIndex1;
                    lvItem.Group = ListViewDevices.Groups[GroupIndex];
                    lvItem.Tag = NewData;
                    ListViewDevices.Items.Add(lvItem);

                }
			}
			this.ListViewDevices.Sort();
			// With exactly one item it is selected at once. That raises SelectedIndexChanged,
			// which schedules the property grid load.
			if (ListViewDevices.Items.Count == 1)
			{
				ListViewDevices.Items[0].Selected = true;
				return;
			}
			// With several items, the first item whose group header matches an entry of GroupNames
			// is selected, and the return stops after that one. With the single group this is the
			// first listed item. With no items nothing is selected and the grid stays empty.
			for	(int i = 0; i < GroupNames.Length; i++)
			{
				foreach (ListViewItem lv in ListViewDevices.Items)
				{
					string k = GroupNames[i];
					
					if (lv.Group != null)
					{
						if (lv.Group.Header == k)
						{
							lv.Selected = true;
							return;
						}
					}
				}
			}
		}
		/// <summary>
		/// Maps a menu item's text to a ListView mode. Any text other than the three known ones
		/// falls back to LargeIcon.
		/// </summary>
		System.Windows.Forms.View GetListViewType(string ItemName)
		{
			System.Windows.Forms.View ViewType = System.Windows.Forms.View.LargeIcon;
			if (ItemName == "Большие иконки")
			{
				ViewType = System.Windows.Forms.View.LargeIcon;
			}
			else if (ItemName == "Маленькие иконки")
			{
				ViewType = System.Windows.Forms.View.SmallIcon;
			}
			else if (ItemName == "Список")
			{
				ViewType = System.Windows.Forms.View.List;
			}
			return ViewType;
		}
		/// <summary>
		/// Stores the clicked text in the static ListViewName so DropDownOpened and later instances
		/// use it. The cast expects every drop-down entry to be a ToolStripMenuItem, and all three
		/// of them are.
		/// </summary>
		void ToolStripDropDownButton1_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			if (e.ClickedItem != null)
			{
				ListViewName = e.ClickedItem.Text;
				ListViewDevices.View = GetListViewType(ListViewName);
				(e.ClickedItem as ToolStripMenuItem).Checked = true;
			}
		}
		/// <summary>
		/// Puts the check marks in line every time the menu opens: only the item whose text equals
		/// ListViewName stays checked. This is needed because the click handler sets Checked on the
		/// new item but never clears the old one.
		/// </summary>
		void ToolStripDropDownButton1_DropDownOpened(object sender, EventArgs e)
		{
			foreach (var currentItem in toolStripDropDownButton1.DropDownItems)
			{
				if (currentItem is ToolStripMenuItem)
				{
					(currentItem as ToolStripMenuItem).Checked = (currentItem as ToolStripMenuItem).Text == ListViewName;
				}
			}
			return;
		}
		/// <summary>
		/// Ignores events that leave nothing selected, so a bare deselection does not clear the
		/// grid. ChangePropertyValue also calls this with null arguments to force a reload, and the
		/// arguments are never read.
		/// </summary>
		void ListViewDevices_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ListViewDevices.SelectedItems.Count > 0)
			{
				SetTimer();
			}
		}
		/// <summary>
		/// Starts a 75 ms timer only when none is pending; later calls in that window return at
		/// once. For example, selecting five items in one sweep can raise many selection events,
		/// yet only one LoadProperties call follows.
		/// </summary>
		void SetTimer()
		{
			if (Timer == null)
			{
				Timer = new System.Windows.Forms.Timer();
				Timer.Interval = 75;
				Timer.Tag = "select";
				Timer.Tick += new EventHandler(Timer_Tick);
				Timer.Start();
			}
			else
			{
				return;
			}

		}
		/// <summary>
		/// The Timer field is set to null so the next SetTimer creates a fresh timer. Any later
		/// tick from the detached instance fails the sender test and is ignored. The grid is then
		/// rebuilt from whatever is selected at that moment.
		/// </summary>
		public void Timer_Tick(object sender, EventArgs eArgs)
		{
			if (sender == Timer)
			{
				Timer.Interval = 10000;
				Timer = null;
				if (ListViewDevices.SelectedItems.Count > 0)
				{
					LoadProperties(ListViewDevices.SelectedItems);
				}
			}
		}
		/// <summary>
		/// Rebuilds the grid in one of two modes. For a single selection it shows the device's
		/// exact values and the currently chosen replacement. For several selected items it merges
		/// the values, and a field that differs between items shows "*Различные*". It accepts
		/// TreeNode or ListViewItem entries, and the grid is refreshed in the finally block even
		/// after an early return.
		/// </summary>
		void LoadProperties(IList SelectedNodes)
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
		
			// Clearing first also means GetPropertyByID("id_new") returns null further down, so
			// the new-device rows are built once per reload.
			propertyGrid1.Item.Clear();
			try
			{
				if (SelectedNodes.Count < 1)
					return;
				if (SelectedNodes.Count == 1)
				{
					ItemData Data = null;
					// Both node kinds carry an ItemData in Tag; from this form's list only
					// ListViewItem entries arrive.
					if (SelectedNodes[0] is TreeNode)
					{
						Data = (SelectedNodes[0] as TreeNode).Tag as ItemData;
					}
					else if (SelectedNodes[0] is ListViewItem)
					{
						Data = (SelectedNodes[0] as ListViewItem).Tag as ItemData;
					}
					if (Data == null)
						return;

					if (Data.KeyCode == Globals.KeyUGO)
					{
						// An entry whose handle equals the group label is not a device and is
						// skipped.
						if (Data.Handle != UgosAll)
						{
							UgoRecord RecElem = Globals.UgoList.Find(delegate(UgoRecord Item)
							{
								return Item.Handle == Data.Handle;
							});
							if (RecElem != null)
							{
								// Source-device values come from the record as stored, not from
								// the working XML, so they still describe the original device
								// after a replacement is chosen.
								xmldoc2.LoadXml(RecElem.XmlContent);
								XmlNode xmlnode2 = xmldoc2.DocumentElement;
								if (xmlnode2 != null)
								{

									string id = XmlUtils.GetAttributValue(xmlnode2, "id", "");
									string Grp = XmlUtils.GetAttributValue(xmlnode2, "grp", "");
									string Name = XmlUtils.GetAttributValue(xmlnode2, "name", "");
									string Position_Number = XmlUtils.GetAttributValue(xmlnode2, "position_number", "");
									string Brand = XmlUtils.GetAttributValue(xmlnode2, "brand", "");
									string Position_Name = XmlUtils.GetAttributValue(xmlnode2, "position_name", "");
									string path = XmlUtils.GetAttributValue(xmlnode2, "path", "");
									string self_number = XmlUtils.GetAttributValue(xmlnode2, "self_number", "");
									
									// The handle row is added with its last flag false, unlike the
									// others. CustomEventItem_OnClick reads it back by ID to know
									// which symbol the picker is for.
									propertyGrid1.Item.Add("handle", "Исходное устройство", "handle", Data.Handle, true, "", false);
									propertyGrid1.Item.Add("name", "Исходное устройство", "Наименование", Name, true, "", true);
									propertyGrid1.Item.Add("brand", "Исходное устройство", "Производитель", Brand, true, "", true);
									propertyGrid1.Item.Add("position_name", "Исходное устройство", "Позиционное обозначение", Position_Name, true, "", true);

									// Reloads the shared document with the item's working XML,
									// because id_new exists only there, written by
									// ChangePropertyValue.
									xmldoc2.LoadXml(Data.XmlContent);
									XmlNode xmlnode3 = xmldoc2.DocumentElement;
									if (xmlnode3 != null)
									{
										string id_new = XmlUtils.GetAttributValue(xmlnode3, "id_new", "");
										PropertyGridExEspace.CustomProperty prop = propertyGrid1.Item.GetPropertyByID("id_new");
										if (prop == null)
										{
											// The first entry, with an empty ID, stands for "no
											// replacement chosen". CurrValue starts on it, so the
											// row stays blank when id_new is empty or matches no
											// compatible catalog entry.
											CItemWithValue CurrValue;
											List<CItemWithValue> Source = new List<CItemWithValue>();
											CItemWithValue Item = new CItemWithValue();
											Item.ID = "";
											Item.Text = "";
											Item.Value = "";
											Source.Add(Item);
											CurrValue = Item;

											XmlNode xmlnodeequipment = Globals.xmlEquipment.DocumentElement;
											// Only catalog equipment of the same group is
											// considered. CheckEquipment then narrows it to
											// entries that could take this device's place.
											XmlNodeList xmlnodeequipmentlist = xmlnodeequipment.SelectNodes("//equipment[@grp='" + Grp + "']");
											if (xmlnodeequipmentlist != null)
											{
												foreach (XmlNode xmlNode in xmlnodeequipmentlist)
												{
													string Grp1 = XmlUtils.GetAttributValue(xmlNode, "grp", "");
													// CheckEquipment rejects the device's own equipment,
													// any with a different position type, and any whose
													// ports cannot cover the ports now in use.
													if (CheckEquipment(Data.XmlContent, xmlNode.OuterXml))
													{
														string EquipmentID = XmlUtils.GetAttributValue(xmlNode, "id", "");
														string Name1 = XmlUtils.GetAttributValue(xmlNode, "name", "");
														string Brand1 = XmlUtils.GetAttributValue(xmlNode, "brand", "");
														// Skips an ID already in Source, so a catalog entry
														// listed twice is added once. When an entry's ID
														// equals id_new it becomes the row's current value.
														if (Source.Find(delegate (CItemWithValue Item1)
														{
															return Item1.ID == EquipmentID;
														}) == null)
														{
															Item = new CItemWithValue();
															Item.ID = EquipmentID;
															Item.Text = Name1;
															Item.Value = EquipmentID;
															Source.Add(Item);
															if (id_new == EquipmentID)
															{
																CurrValue = Item;
															}
														}
													}
												}
											}
											// The new-device name row holds a CItemWithValue and
											// is not read-only. Its OnClick handler opens the
											// equipment picker, which fills the row in
											// UgoReplace_OnFormClosing.
											propertyGrid1.Item.Add("id_new", "Новое устройство", "Наименование", CurrValue, false, "", true);
											propertyGrid1.Item[propertyGrid1.Item.Count - 1].OnClick += new UICustomEventEditor.OnClick(CustomEventItem_OnClick);
											var property = propertyGrid1.Item[propertyGrid1.Item.Count - 1];
											property.CustomTypeConverter = new VoidTypeConverter();

											// The fake row appears only when the original
											// equipment defines a fake image. Its value is "Да"
											// when the selected item's icon key equals that
											// image's file name, so the icon carries the fake
											// state. With a single selection the loop visits one
											// item.
											string imagename = XmlUtils.GetXmlImageName(id, true);
											if (imagename != "")
											{
												string imagekey = "";
												foreach (ListViewItem OneItem in ListViewDevices.SelectedItems)
												{
													int tt = OneItem.ImageIndex;
													imagekey = Globals.Imagelist1.Images.Keys[tt];
												}
												List<CItemWithValue> source_bool = new List<CItemWithValue>();
												source_bool.Add(new CItemWithValue("Да", "", "1"));
												source_bool.Add(new CItemWithValue("Нет", "", "2"));
												object valueBool;
												if (imagekey == Path.GetFileNameWithoutExtension(imagename))
													valueBool = "Да";
												else
													valueBool = "Нет";
												propertyGrid1.Item.Add("fake", "Новое устройство", "Фальш-пространсво", valueBool, false, "", true);
												// Choices limits the row to the two values "Да" and
												// "Нет". ChangeDevices and BtnSave_Click compare
												// against exactly these strings.
												propertyGrid1.Item[propertyGrid1.Item.Count - 1].Choices = new CustomChoices(new string[] { "Да", "Нет" }, true);
											}

											// Looks up the chosen catalog entry. When it is found,
											// the grid shows its brand and the position name the
											// device would get.
											XmlNode xmlnodeselect = xmlnodeequipment.SelectSingleNode("//equipment[@id='" + CurrValue.Value + "']");
											if (xmlnodeselect != null)
											{
												propertyGrid1.Item.Add("brand_new", "Новое устройство", "Производитель", XmlUtils.GetAttributValue(xmlnodeselect, "brand", ""), true, "", true);
												XmlNode xmlnodetype = xmlnodeselect.SelectSingleNode("*//param[@name='position_type']");
												string param_position_type = XmlUtils.GetAttributValue(xmlnodetype, "default_value", "");
												XmlNode xmlnodeacronym = xmlnodeselect.SelectSingleNode("*//param[@name='position_name']");
												string param_acronym = XmlUtils.GetAttributValue(xmlnodeacronym, "default_value", "");
												// The position name is rebuilt from the original
												// path, the line part taken from the current
												// position name, and the new entry's position_type
												// and position_name defaults. The original number,
												// the entry's address_count and self_number are also
												// passed in.
												string linelimbers = UgoUtils.GetLineLimbersFromUgo(Position_Name);
												string ugoname = UgoUtils.GetUgoName(path, linelimbers, param_position_type, param_acronym, Position_Number, XmlUtils.GetAttributValue(xmlnodeselect, "address_count", ""), self_number);
												propertyGrid1.Item.Add("position_name_new", "Новое устройство", "Позиционное обозначение", ugoname, true, "", true);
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
					// Accumulators for several selected items: each starts empty, takes the first
					// item's value, and becomes "*Различные*" as soon as a later item differs. For
					// example, names A, A, B give "A", "A", then "*Различные*". ItemNull starts
					// with ID "-1" to mean no choice merged yet.
					string Name = "";
					string Brand = "";
					string Grp = "";
					string handle = "";
					CItemWithValue ItemNull = new CItemWithValue("", "", "-1");
					CItemWithValue Item1;
					// The fake state has four outcomes: "" (not set yet), "Да", "Нет", or
					// "*Различные*" when items disagree. "не поддерживает" is set when any item
					// lacks a fake image, and once set it stays.
					string fake = "";
					string Position_Name_New = "";
					string Brand_New = "";
					for (int i = 0; i < SelectedNodes.Count; i++)
					{
						ItemData Data = null;
						if (SelectedNodes[i] is TreeNode)
						{
							Data = (SelectedNodes[i] as TreeNode).Tag as ItemData;
						}
						else if (SelectedNodes[i] is ListViewItem)
						{
							Data = (SelectedNodes[i] as ListViewItem).Tag as ItemData;
						}
						// Stops the whole loop at the first entry without ItemData, so entries
						// after it are not merged.
						if (Data == null)
							break;
						if (Data.KeyCode == Globals.KeyUGO)
						{
							if (Data.Handle != UgosAll)
							{
								UgoRecord RecElem = Globals.UgoList.Find(delegate(UgoRecord Item)
								{
									return Item.Handle == Data.Handle;
								});
								if (RecElem != null)
								{
									xmldoc2.LoadXml(RecElem.XmlContent);
									XmlNode xmlnode2 = xmldoc2.DocumentElement;
									if (xmlnode2 != null)
									{
										string id = XmlUtils.GetAttributValue(xmlnode2, "id", "");
										string Grp1 = XmlUtils.GetAttributValue(xmlnode2, "grp", "");
										string Name1 = XmlUtils.GetAttributValue(xmlnode2, "name", "");
										string Position_Number = XmlUtils.GetAttributValue(xmlnode2, "position_number", "");
										string Brand1 = XmlUtils.GetAttributValue(xmlnode2, "brand", "");
										string Position_Name = XmlUtils.GetAttributValue(xmlnode2, "position_name", "");
										string path = XmlUtils.GetAttributValue(xmlnode2, "path", "");
										string SelfNumber = XmlUtils.GetAttributValue(xmlnode2, "self_number", "");
										// The handle is taken from the first item with a group. In
										// multi-selection mode that handle drives the picker for
										// every selected item.
										if (Grp == "")
										{
											Grp = Grp1;
											handle = Data.Handle;
										}
										else
										{
											if (Grp != Grp1)
											{
												Grp = "*Различные*";
											}
										}
										if (Name == "")
										{
											Name = Name1;
										}
										else
										{
											if (Name != Name1)
											{
												Name = "*Различные*";
											}
										}
										if (Brand == "")
										{
											Brand = Brand1;
										}
										else
										{
											if (Brand != Brand1)
											{
												Brand = "*Различные*";
											}
										}
										
										xmldoc2.LoadXml(Data.XmlContent);
										XmlNode xmlnode3 = xmldoc2.DocumentElement;
										if (xmlnode3 != null)
										{
											string id_new = XmlUtils.GetAttributValue(xmlnode3, "id_new", "");

											// The grid gains an id_new row only after this loop,
											// so the test holds on every pass and each item's
											// replacement is merged.
											PropertyGridExEspace.CustomProperty prop = propertyGrid1.Item.GetPropertyByID("id_new");
											if (prop == null)
											{
												List<CItemWithValue> Source = new List<CItemWithValue>();
												CItemWithValue Item = new CItemWithValue();
												Item.ID = "";
												Item.Text = "";
												Item.Value = "";
												Source.Add(Item);
												Item1 = Item;
												XmlNode xmlnodeequipment = Globals.xmlEquipment.DocumentElement;

												XmlNodeList xmlnodeequipmentlist = xmlnodeequipment.SelectNodes("//equipment[@grp='" + Grp1 + "']");
												if (xmlnodeequipmentlist != null)
												{
													foreach (XmlNode xmlNode in xmlnodeequipmentlist)
													{
														string Grp2 = XmlUtils.GetAttributValue(xmlNode, "grp", "");
														if (CheckEquipment(Data.XmlContent, xmlNode.OuterXml))
														{
															string EquipmentID = XmlUtils.GetAttributValue(xmlNode, "id", "");
															string Name2 = XmlUtils.GetAttributValue(xmlNode, "name", "");
															string Brand2 = XmlUtils.GetAttributValue(xmlNode, "brand", "");
															if (Source.Find(delegate (CItemWithValue Item2)
															{
																return Item2.ID == EquipmentID;
															}) == null)
															{
																Item = new CItemWithValue();
																Item.ID = EquipmentID;
																Item.Text = Name2;
																Item.Value = EquipmentID;
																Source.Add(Item);
																// Item1 takes the entry matching this item's id_new;
																// it stays on the blank entry when there is no
																// match.
																if (id_new == EquipmentID)
																{
																	Item1 = Item;
																}
																
															
															}
														}
													}
												}
												// Merges the replacement choice by ID. For example,
												// items with choices X, X, Y end with "*Различные*"
												// and an empty value, and the brand and position
												// rows are then left out.
												if (ItemNull.ID == "-1")
												{
													ItemNull = Item1;
												}
												else
												{
													if (ItemNull.ID != Item1.ID)
													{
														ItemNull = new CItemWithValue("*Различные*", "", "");
													}
												}
												// Each item's fake state is read from its own icon.
												// The inner loop finds this entry among
												// SelectedItems by reference.
												string imagename = XmlUtils.GetXmlImageName(id, true);
												if (imagename != "")
												{
													string imagekey = "";
													foreach (ListViewItem OneItem in ListViewDevices.SelectedItems)
													{
														if (OneItem != SelectedNodes[i])
															continue;
														int tt = OneItem.ImageIndex;
														imagekey = Globals.Imagelist1.Images.Keys[tt];
													}
													List<CItemWithValue> source_bool = new List<CItemWithValue>();
													source_bool.Add(new CItemWithValue("Да", "", "1"));
													source_bool.Add(new CItemWithValue("Нет", "", "2"));
													if (fake != "не поддерживает")
													{
														// Example: icons fake, then normal, turn fake into
														// "Да" and then "*Различные*". A row is only added
														// later when the result is "Да" or "Нет".
														if (imagekey == Path.GetFileNameWithoutExtension(imagename))
														{
															if (fake == "")
																fake = "Да";
															else if (fake == "Нет")
																fake = "*Различные*";
														}
														else
														{
															if (fake == "")
																fake = "Нет";
															else if (fake == "Да")
																fake = "*Различные*";
														}
													}
												}
												else
												{
													fake = "не поддерживает";
												}

												// Per-item preview of the replacement's brand and
												// position name, merged the same way as the other
												// fields.
												XmlNode xmlnodeselect = xmlnodeequipment.SelectSingleNode("//equipment[@id='" + Item1.Value + "']");
												if (xmlnodeselect != null)
												{
													string Brand_New_Temp = XmlUtils.GetAttributValue(xmlnodeselect, "brand", "");
													XmlNode xmlnodetype = xmlnodeselect.SelectSingleNode("*//param[@name='position_type']");
													string param_position_type = XmlUtils.GetAttributValue(xmlnodetype, "default_value", "");
													XmlNode xmlnodeacronym = xmlnodeselect.SelectSingleNode("*//param[@name='position_name']");
													string param_acronym = XmlUtils.GetAttributValue(xmlnodeacronym, "default_value", "");
													string linelimbers = UgoUtils.GetLineLimbersFromUgo(Position_Name);
													string work_name = UgoUtils.GetUgoName(path, linelimbers, param_position_type, param_acronym, Position_Number, XmlUtils.GetAttributValue(xmlnodeselect, "address_count", ""), SelfNumber);
													if (Position_Name_New == "")
													{
														Position_Name_New = work_name;
													}
													else
													{
														if (Position_Name_New != work_name)
														{
															Position_Name_New = "*Различные*";
														}
													}
													if (Brand_New == "")
													{
														Brand_New = Brand_New_Temp;
													}
													else
													{
														if (Brand_New != Brand_New_Temp)
														{
															Brand_New = "*Различные*";
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					

					// Rows are added only after all items are merged, because each merged value
					// can still change up to the last item.
					propertyGrid1.Item.Add("name", "Исходное устройство", "Наименование", Name, true, "", true);
					propertyGrid1.Item.Add("brand", "Исходное устройство", "Производитель", Brand, true, "", true);

					// Clears the "-1" marker when no item reached the merge, so no placeholder ID
					// is left on the value.
					if (ItemNull.ID == "-1")
					{
						ItemNull.ID = "";
					}
					// A replacement can only be picked when all items share one group, because the
					// catalog list is filtered by group. Mixed groups get a plain text row instead
					// of the picker.
					if (Grp != "*Различные*")
					{
						propertyGrid1.Item.Add("handle", "Исходное устройство", "handle", handle, true, "", false);
						propertyGrid1.Item.Add("id_new", "Новое устройство", "Наименование", ItemNull, false, "", true);
						propertyGrid1.Item[propertyGrid1.Item.Count - 1].OnClick += new UICustomEventEditor.OnClick(CustomEventItem_OnClick);
						var property = propertyGrid1.Item[propertyGrid1.Item.Count - 1]; 
						property.CustomTypeConverter = new VoidTypeConverter();

					}
					else
					{
						propertyGrid1.Item.Add("id_new", "Новое устройство", "Наименование", "Разный тип устройств", false, "", true);

					}

					// The fake row appears only when every item agrees and supports fake.
					if (fake == "Да" || fake == "Нет")
					{
						propertyGrid1.Item.Add("fake", "Новое устройство", "Фальш-пространсво", fake, false, "", true);
						propertyGrid1.Item[propertyGrid1.Item.Count - 1].Choices = new CustomChoices(new string[] { "Да", "Нет" }, true);
					}
					
					// Brand and position-name previews are shown only when all items picked the
					// same, non-empty replacement.
					if (ItemNull.Text != "*Различные*" && ItemNull.Text != "")
					{
						propertyGrid1.Item.Add("brand_new", "Новое устройство", "Производитель", Brand_New, true, "", true);
						propertyGrid1.Item.Add("position_name_new", "Новое устройство", "Позиционное обозначение", Position_Name_New, true, "", true);

					}


				}
			}
			finally
			{	
				propertyGrid1.Refresh();
			}
		}
		/// <summary>
		/// Opens the equipment picker for the handle shown in the grid (the first item's handle
		/// when several are selected). The picker is modeless, so this method returns before
		/// anything is chosen; the result arrives through FormClosing.
		/// </summary>
		object CustomEventItem_OnClick(object sender, EventArgs e)
		{
			PropertyGridExEspace.CustomProperty prop = propertyGrid1.Item.GetPropertyByID("handle");
			if (prop != null)
			{
				InsertBLocks Frm = new InsertBLocks("UGO_Replace", prop.Value.ToString());
				Frm.FormClosing += new FormClosingEventHandler(UgoReplace_OnFormClosing);

				// ShowModelessDialog keeps AutoCAD usable while the picker is open. The handler
				// attached above is what carries the choice back.
				Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(Frm);
			}

			return "";
		}
		/// <summary>
		/// An empty new_equipment_id means nothing was chosen, and the form is left as it was.
		/// Otherwise the choice is set on the id_new row and written into every selected item's
		/// XML. The fake row and the icons are then updated from the picker's fake flag.
		/// </summary>
		void UgoReplace_OnFormClosing(object sender, FormClosingEventArgs e)
		{
			InsertBLocks Frm = sender as InsertBLocks;
			if (Frm != null)
			{
				if (Frm.new_equipment_id != "")
				{
					PropertyGridExEspace.CustomProperty prop = propertyGrid1.Item.GetPropertyByID("id_new");
					if (prop != null)
					{
						CItemWithValue itemvalue = new CItemWithValue();
						itemvalue.ID = Frm.new_equipment_id;
						itemvalue.Text = Frm.new_equipment_name;
						itemvalue.Value = Frm.new_equipment_id;
						prop.Value = itemvalue;
						// ChangePropertyValue also calls the selection handler. That schedules a
						// grid rebuild from the updated XML about 75 ms later.
						ChangePropertyValue("id_new", Frm.new_equipment_fake);
					}
					// Icons are only updated when a fake row exists, that is, when the grid showed
					// one uniform, supported fake state.
					prop = propertyGrid1.Item.GetPropertyByID("fake");
					if (prop != null)
					{
						foreach (ListViewItem OneItem in ListViewDevices.SelectedItems)
						{
							int tt = OneItem.ImageIndex;
							string imagekey = Globals.Imagelist1.Images.Keys[tt];
							if (Frm.new_equipment_fake)
							{
								prop.Value = "Да";
							}
							else
							{
								prop.Value = "Нет";
							}
							bool IsChangedImage = false;
							// The icon key is recomputed from the new equipment and the picker's
							// fake flag. Changing the icon here is what later tells BtnSave_Click
							// which block variant to insert. IndexOfKey gives -1 when the key is
							// missing.
							string imagekey1 = Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(Frm.new_equipment_id, Frm.new_equipment_fake));
							if (imagekey1 != imagekey)
							{
								IsChangedImage = true;
							}
							if (IsChangedImage == true)
							{
								string imagekey2 = Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(Frm.new_equipment_id, Frm.new_equipment_fake));
								int tt1 = Globals.Imagelist1.Images.IndexOfKey(imagekey2);
								OneItem.ImageIndex = tt1;
							}
						}
					}
					propertyGrid1.Refresh();
				}
			}
		}
		/// <summary>
		/// Each grid edit is applied to all selected items at once.
		/// </summary>
		void PropertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			ChangeDevices(ListViewDevices.SelectedItems, e);
		}
		#region Полезные функции
		/// <summary>
		/// Reacts only to edits of the fake row. It gives every selected item the icon of the
		/// matching variant: from id_new when a replacement is chosen, otherwise from the original
		/// id. The icon, not the XML, holds the fake choice until saving.
		/// </summary>
		void ChangeDevices(IList SelectedNodes, PropertyValueChangedEventArgs e)
		{
			if (e.ChangedItem.Label == "Фальш-пространсво")
			{
				foreach (ListViewItem oneitem in SelectedNodes)
				{
					ItemData Data = null;
					// A local document, so the shared xmldoc field is not touched here.
					XmlDocument xmldoc = new XmlDocument();
					if (oneitem != null)
					{
						Data = oneitem.Tag as ItemData;
					}

					int tt = oneitem.ImageIndex;
					string imagekey = Globals.Imagelist1.Images.Keys[tt];
					xmldoc.LoadXml(Data.XmlContent);
					XmlNode xmlnode = xmldoc.DocumentElement;
					string id = XmlUtils.GetAttributValue(xmlnode, "id", "");
					string id_new = XmlUtils.GetAttributValue(xmlnode, "id_new", "");
					bool IsFake = false;
					bool IsChangedImage = false;
					PropertyGridExEspace.CustomProperty prop = propertyGrid1.Item.GetPropertyByID("fake");
					if (prop != null)
					{
						// The fake flag is true only when the row's value is the string "Да"; any
						// other value counts as not fake.
						if (prop.Value == "Да")
							IsFake = true;
					}

					if (id_new == "")
					{
						string imagekey2 = Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(id, IsFake));
						if (imagekey2 != imagekey)
						{
							IsChangedImage = true;
						}
						if (IsChangedImage == true)
						{
							string imagekey3 = Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(id, IsFake));
							int tt1 = Globals.Imagelist1.Images.IndexOfKey(imagekey3);
							oneitem.ImageIndex = tt1;
						}
					}
					else
					{
						string imagekey2 = Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(id_new, IsFake));
						if (imagekey2 != imagekey)
						{
							IsChangedImage = true;
						}
						if (IsChangedImage == true)
						{
							string imagekey3 = Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(id_new, IsFake));
							int tt1 = Globals.Imagelist1.Images.IndexOfKey(imagekey3);
							oneitem.ImageIndex = tt1;
						}

					}

					// Marks the changed grid item through its Tag.
					e.ChangedItem.Tag = true;
				}
			}

		}
		/// <summary>
		/// Pushes one grid value into the working XML of every selected item. An empty XmlContent
		/// is first refilled from the record. Only id_new is written to the root, while every XML
		/// string in ChildList gets the attribute named by the property's ID. The fake row is set
		/// from IsFake, and the grid reload is scheduled at the end.
		/// </summary>
		void ChangePropertyValue(string PropertyID, bool IsFake)
		{
			IList SelectedNodes = ListViewDevices.SelectedItems;
			foreach (object oneitem in SelectedNodes)
			{
				ItemData Data = null;
				if (oneitem is ListViewItem)
				{
					Data = (oneitem as ListViewItem).Tag as ItemData;
				}
				if (Data != null)
				{
					if (Data.XmlContent == "")
					{
						UgoRecord RecElem = Globals.UgoList.Find(delegate(UgoRecord Item)
						{
							return Item.Handle == Data.Handle;
						});
						if (RecElem != null)
						{
							Data.XmlContent = RecElem.XmlContent;
						}
					}
					if (Data.XmlContent != "")
					{
						xmldoc.LoadXml(Data.XmlContent);
						XmlNode xmlnode = xmldoc.DocumentElement;
						for (int i = 0; i < propertyGrid1.Item.Count; i++)
						{
							PropertyGridExEspace.CustomProperty prop = propertyGrid1.Item[i];
							// Only an editable, visible row with the requested ID is copied into
							// the XML. Data.IsChanged marks the item as edited.
							if ((prop.IsReadOnly == false) && (prop.Visible == true) && (prop.ID == PropertyID))
							{
								Data.IsChanged = true;
								string PropertyValue;
								
								// A CItemWithValue row contributes its ID, and any other value is
								// used as a string; a non-string value gives null.
								if (prop.Value is CItemWithValue)
								{
									PropertyValue = (prop.Value as CItemWithValue).ID;
								}
								else
								{
									PropertyValue = prop.Value as string;
								}
								if (PropertyID == "id_new")
								{
									XmlUtils.SetAttributValue(xmlnode, prop.ID, PropertyValue);
									Data.XmlContent = xmlnode.OuterXml;
								}

								// Each child entry is a separate XML string: it is parsed, gets
								// the same attribute, and is stored back in place.
								if (Data.ChildList.Count > 0)
								{
									for (int j = 0; j < Data.ChildList.Count; j++)
									{
										xmldoc2.LoadXml(Data.ChildList[j]);
										XmlNode xmlnode2 = xmldoc2.DocumentElement;
										if (xmlnode2 != null)
										{
											XmlUtils.SetAttributValue(xmlnode2, prop.ID, PropertyValue);
											Data.ChildList[j] = xmlnode2.OuterXml;
										}
									}
								}
							}
							else if (prop.ID == "fake")
							{
								if (IsFake == true)
								{
									prop.Value = "Да";
								}
								else
								{
									prop.Value = "Нет";
								}

							}
						}
					}
				}
			}
			// Simulates a selection change so the grid is rebuilt from the updated XML.
			if ((SelectedNodes.Count > 0) && (SelectedNodes[0] is ListViewItem))
			{
				ListViewDevices_SelectedIndexChanged(null, null);
			}
		}
		/// <summary>
		/// Applies the edits for all listed items, not only the selected ones. An item whose id_new
		/// differs from id gets new equipment XML, moved port connections, an updated record and,
		/// when the block file changes, a new block reference. An item with no id_new gets its
		/// block re-inserted when the drawing's block differs from the variant its icon shows. One
		/// UpdateDwg call then runs and the form closes.
		/// </summary>
		void BtnSave_Click(object sender, EventArgs e)
		{			
			XmlDocument xmldoc = new XmlDocument();
			XmlDocument xmldoc1 = new XmlDocument();
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Database db = doc.Database;
			string dwgid_current = BaseUtils.GetDwgID(doc.Name);
			StructDwgParam sdp = XmlUtils.GetDwgParams(Path.GetFileName(doc.Name));
			// Drawing scale from the drawing's parameters. It scales inserted references and
			// attribute text height.
			double scale = sdp.Scale;
			bool Input2RiserIsChange = false;
			foreach (ListViewItem oneitem in ListViewDevices.Items)
			{
				ItemData Data = null;
				string xml_old = "";
				string xml_new = "";
				if (oneitem != null)
				{
					Data = oneitem.Tag as ItemData;
				}
				if (Data != null)
				{
					if (Data.XmlContent != "")
					{
						xmldoc.LoadXml(Data.XmlContent);
						XmlNode xmlnode = xmldoc.DocumentElement;
						if (xmlnode != null)
						{
							// Instance data is read from the old XML before the new node is built,
							// because the catalog node does not carry these values.
							string position_type = XmlUtils.GetAttributValue(xmlnode, "position_type", "");
							string acronym = XmlUtils.GetAttributValue(xmlnode, "acronym", "");
							string position_number = XmlUtils.GetAttributValue(xmlnode, "position_number", "");
							string position_name = XmlUtils.GetAttributValue(xmlnode, "position_name", "");
							string master_types = BaseUtils.Find_Master_Types(xmlnode);
							string address_count = XmlUtils.GetAttributValue(xmlnode, "address_count", "");
							string path = XmlUtils.GetAttributValue(xmlnode, "path", "");
							string parent_handle = XmlUtils.GetAttributValue(xmlnode, "parent_handle", "");
							string parent_line = XmlUtils.GetAttributValue(xmlnode, "parent_line", "");
							string is_fixed = XmlUtils.GetAttributValue(xmlnode, "is_fixed", "");
							string self_number = XmlUtils.GetAttributValue(xmlnode, "self_number", "");
							string zones = XmlUtils.GetAttributValue(xmlnode, "zones", "");
							string zone_type = XmlUtils.GetAttributValue(xmlnode, "zone_type", "");
							string circlehandle = XmlUtils.GetAttributValue(xmlnode, "Circle_Handle", "");
							string hatchhandle = XmlUtils.GetAttributValue(xmlnode, "Hatch_Handle", "");
							// zkps is later compared with the same literal given here; when they
							// are equal, the new XML gets an empty zkps instead of the old value.
							string zkps = XmlUtils.GetAttributValue(xmlnode, "zkps", "-1s1aadg3xx23ssdf1");

							// Falls back to layer "0" when no layer name is resolved.
							string layer_name = BaseUtils.LayerName(XmlUtils.GetAttributValue(xmlnode, "layer", ""));
							if (layer_name == "")
							{
								layer_name = "0";
							}
							string id = XmlUtils.GetAttributValue(xmlnode, "id", "");
							string id_new = XmlUtils.GetAttributValue(xmlnode, "id_new", "");
							bool IsZKPS = false;

							// For example, id "A" with id_new "B" is replaced; id_new "A" changes
							// nothing; id_new "" goes to the branch that only checks the block
							// variant.
							if (id_new != id && id_new != "")
							{
								xml_old = Data.XmlContent;
								if (Data.KeyCode == Globals.KeyUGO)
								{
									
									UgoRecord RecElem = Globals.UgoList.Find(delegate(UgoRecord I)
									{
										return I.Handle == Data.Handle;
									});

									if (RecElem != null)
									{
										XmlNode xmlnodeequipment = Globals.xmlEquipment.DocumentElement;
										if (xmlnodeequipment != null)
										{
											// A replacement ID missing from the catalog leaves
											// this item unchanged, with no message.
											XmlNode xmlnodeselect = xmlnodeequipment.SelectSingleNode("//equipment[@id='" + id_new + "']");
											if (xmlnodeselect != null)
											{
												xml_new = xmlnodeselect.OuterXml;
												// ImportNode makes a deep copy owned by xmldoc1, so
												// attributes added below never change
												// Globals.xmlEquipment.
												XmlNode xmlnode1 = xmldoc1.ImportNode(xmlnodeselect, true);
                                                string master_types_new = "";
                                                string zone_type_new = "";
                                                // Turns the new equipment's control_type values into
                                                // a zone list ending in ';'. The three heat variants
                                                // give "Тепловой", smoke gives "Дымовой", and
                                                // combined adds both. For example, combined then
                                                // smoke gives "Тепловой;Дымовой;". The Contains
                                                // checks keep each name once.
                                                XmlNodeList xmlnodezoneslist = xmlnode1.SelectSingleNode("props").SelectNodes("*[@var='@control_type']");
                                                foreach (XmlNode xmlNode in xmlnodezoneslist)
                                                {
                                                    string zone_type1 = "";
                                                    if (xmlNode.InnerText == "Максимально-дифференциальный")
                                                    {
                                                        zone_type1 = "Тепловой";
                                                    }
                                                    else if (xmlNode.InnerText == "Дифференциальный")
                                                    {
                                                        zone_type1 = "Тепловой";
                                                    }
                                                    else if (xmlNode.InnerText == "Максимальный")
                                                    {
                                                        zone_type1 = "Тепловой";
                                                    }
                                                    else if (xmlNode.InnerText == "Дымовой")
                                                    {
                                                        zone_type1 = "Дымовой";
													}
													else if (xmlNode.InnerText == "Комбинированный")
													{
														zone_type1 = "Тепловой";
														if (!master_types_new.Contains(zone_type1))
														{
															master_types_new = master_types_new + zone_type1 + ";";
														}
														zone_type1 = "Дымовой";
													}
													if (zone_type1 != "")
                                                    {
                                                        if (master_types_new.Contains(zone_type1) == false)
                                                        {
                                                            master_types_new = master_types_new + zone_type1 + ";";
                                                        }
                                                    }
                                                }
                                                if (master_types_new != "")
                                                {
                                                    XmlAttribute xmlattr = xmldoc1.CreateAttribute("zones");
                                                    xmlattr.Value = master_types_new;
                                                    xmlnode1.Attributes.Append(xmlattr);
                                                }
                                                // Keeps the old zone type if the new list still
                                                // contains it, otherwise takes the first list entry.
                                                // For example, old "Дымовой" with new list
                                                // "Тепловой;" becomes "Тепловой". An empty old zone
                                                // type is always contained and so stays empty.
                                                if (master_types_new != "")
                                                {
                                                    if (master_types_new.Contains(zone_type))
                                                    {
                                                        zone_type_new = zone_type;
                                                    }
                                                    else
                                                    {
                                                        zone_type_new = master_types_new.Substring(0, master_types_new.IndexOf(';'));
														Input2RiserIsChange = true;
													}
                                                    XmlAttribute xmlattr1 = xmldoc1.CreateAttribute("zone_type");
                                                    xmlattr1.Value = zone_type_new;
                                                    xmlnode1.Attributes.Append(xmlattr1);

                                                }
                                                // Circle and hatch handles of the old symbol carry
                                                // over only when present.
                                                if (circlehandle != "")
                                                {
                                                    XmlAttribute xmlattr2 = xmldoc1.CreateAttribute("Circle_Handle");
                                                    xmlattr2.Value = circlehandle;
                                                    xmlnode1.Attributes.Append(xmlattr2);
                                                }
                                                if (hatchhandle != "")
                                                {
                                                    XmlAttribute xmlattr3 = xmldoc1.CreateAttribute("Hatch_Handle");
                                                    xmlattr3.Value = hatchhandle;
                                                    xmlnode1.Attributes.Append(xmlattr3);
                                                }
                                                // The zone value is copied only when the new
                                                // equipment's control_zone parameter defaults to
                                                // "true". IsZKPS later triggers the ZKPS handle
                                                // update.
                                                if (zkps != "-1s1aadg3xx23ssdf1")
                                                {
                                                    XmlNode xmlnoderight = xmlnodeselect.SelectSingleNode("params").SelectSingleNode("*[@name='control_zone']");
                                                    if (xmlnoderight != null && xmlnoderight.Attributes["default_value"] != null && xmlnoderight.Attributes["default_value"].Value == "true")
                                                    {
                                                        XmlAttribute xmlattr4 = xmldoc1.CreateAttribute("zkps");
                                                        xmlattr4.Value = zkps;
                                                        xmlnode1.Attributes.Append(xmlattr4);
                                                        if (zkps != "")
                                                        {
                                                            IsZKPS = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    XmlNode xmlnoderight = xmlnodeselect.SelectSingleNode("params").SelectSingleNode("*[@name='control_zone']");
                                                    if (xmlnoderight != null && xmlnoderight.Attributes["default_value"] != null && xmlnoderight.Attributes["default_value"].Value == "true")
                                                    {
                                                        XmlAttribute xmlattr4 = xmldoc1.CreateAttribute("zkps");
                                                        xmlattr4.Value = "";
                                                        xmlnode1.Attributes.Append(xmlattr4);
                                                        if (zkps != "")
                                                        {
                                                            IsZKPS = true;
                                                        }
                                                    }
                                                }
                                                // Instance attributes: layer from the old XML, the
                                                // record's handle and drawing ID, and the equipment
                                                // ID. The handle is replaced again if a new
                                                // reference is inserted.
                                                XmlAttribute xmlattr5 = xmldoc1.CreateAttribute("layer");
												xmlattr5.Value = XmlUtils.GetAttributValue(xmlnode, "layer", "");
												xmlnode1.Attributes.Append(xmlattr5);
												XmlAttribute xmlattr6 = xmldoc1.CreateAttribute("handle");
												xmlattr6.Value = RecElem.Handle;
												xmlnode1.Attributes.Append(xmlattr6);
												XmlAttribute xmlattr7 = xmldoc1.CreateAttribute("dwgId");
												xmlattr7.Value = RecElem.DwgID;
												xmlnode1.Attributes.Append(xmlattr7);
												
												XmlAttribute xmlattr8 = xmldoc1.CreateAttribute("equipment_id");
												xmlattr8.Value = id_new;
												xmlnode1.Attributes.Append(xmlattr8);
												// The acronym and position type come from the new
												// equipment's parameter defaults. address_count is
												// the text of the props entry, or empty when there
												// is none.
												XmlNode xmlnoderight1 = xmlnodeselect.SelectSingleNode("*//param[@name='position_name']");
												string attr1 = XmlUtils.GetAttributValue(xmlnoderight1, "default_value", "");
												XmlUtils.SetAttributValue(xmlnode1, "acronym", attr1);
												XmlNode xmlnoderight2 = xmlnodeselect.SelectSingleNode("*//param[@name='position_type']");
												string attr2 = XmlUtils.GetAttributValue(xmlnoderight2, "default_value", "");
												XmlUtils.SetAttributValue(xmlnode1, "position_type", attr2);
												string attr3 = "";
												if (xmlnodeselect.SelectSingleNode("props").SelectSingleNode("*[@var='@address_count']") != null)
												{
													attr3 = xmlnodeselect.SelectSingleNode("props").SelectSingleNode("*[@var='@address_count']").InnerText;
												}
												XmlUtils.SetAttributValue(xmlnode1, "address_count", attr3);
                                                // Mounting and cabling geometry carries over only
                                                // when the old XML had it.
                                                if (xmlnode.Attributes["ceiling_height"] != null)
                                                {
                                                    XmlAttribute xmlattr22 = xmldoc1.CreateAttribute("ceiling_height");
                                                    xmlattr22.Value = xmlnode.Attributes["ceiling_height"].Value;
                                                    xmlnode1.Attributes.Append(xmlattr22);
                                                }
                                                if (xmlnode.Attributes["mounting_angle"] != null)
                                                {
                                                    XmlAttribute xmlattr23 = xmldoc1.CreateAttribute("mounting_angle");
                                                    xmlattr23.Value = xmlnode.Attributes["mounting_angle"].Value;
                                                    xmlnode1.Attributes.Append(xmlattr23);
                                                }
                                                if (xmlnode.Attributes["mounting_height"] != null)
                                                {
                                                    XmlAttribute xmlattr24 = xmldoc1.CreateAttribute("mounting_height");
                                                    xmlattr24.Value = xmlnode.Attributes["mounting_height"].Value;
                                                    xmlnode1.Attributes.Append(xmlattr24);
                                                }
                                                if (xmlnode.Attributes["cabling_height"] != null)
                                                {
                                                    XmlAttribute xmlattr25 = xmldoc1.CreateAttribute("cabling_height");
                                                    xmlattr25.Value = xmlnode.Attributes["cabling_height"].Value;
                                                    xmlnode1.Attributes.Append(xmlattr25);
                                                }
                                                //Разберемся с лимберами
                                                string linelimbers = UgoUtils.GetLineLimbersFromUgo(position_name);
												// The new position name is built from the old path,
												// the old line part, number and self number, plus
												// the new type, acronym and address count.
												string work_name = UgoUtils.GetUgoName(path, linelimbers, XmlUtils.GetAttributValue(xmlnode1, "position_type", ""), XmlUtils.GetAttributValue(xmlnode1, "acronym", ""), position_number, XmlUtils.GetAttributValue(xmlnode1, "address_count", ""), self_number);
												
												XmlUtils.SetAttributValue(xmlnode1, "parent_handle", parent_handle);
												XmlUtils.SetAttributValue(xmlnode1, "parent_line", parent_line);
												XmlUtils.SetAttributValue(xmlnode1, "path", path);
												XmlUtils.SetAttributValue(xmlnode1, "self_number", self_number);
												XmlUtils.SetAttributValue(xmlnode1, "is_fixed", is_fixed);
												XmlUtils.SetAttributValue(xmlnode1, "position_name", work_name);
												// Catalog-only sections are removed so the stored
												// XML keeps instance data and ports.
												if (xmlnode1.SelectSingleNode("//props") != null)
													xmlnode1.RemoveChild(xmlnode1.SelectSingleNode("//props"));
												if (xmlnode1.SelectSingleNode("//images") != null)
													xmlnode1.RemoveChild(xmlnode1.SelectSingleNode("//images"));
												if (xmlnode1.SelectSingleNode("//files") != null)
													xmlnode1.RemoveChild(xmlnode1.SelectSingleNode("//files"));
												if (xmlnode1.SelectSingleNode("//params") != null)
													xmlnode1.RemoveChild(xmlnode1.SelectSingleNode("//params"));


												// Moves connections from old ports to free ports of
												// the new equipment. The first pass needs an equal
												// sort_order and one shared supported type; the
												// second pass only needs a shared type. For example,
												// an old port with order "2" and types "A;B", facing
												// new ports (order "1", "B") and (order "2", "C"),
												// ends up on the first. A filled port is never
												// reused, and an old port with no match loses its
												// line.
												XmlNodeList xmlnodeportslist = xmlnode.SelectNodes("//port");
												XmlNodeList xmlnodeportslist1 = xmlnode1.SelectNodes("//port");
												foreach (XmlNode item in xmlnodeportslist)
												{
													string oldportname = XmlUtils.GetAttributValue(item, "line_name", "");
													if (oldportname != "")
													{
														string supported_types = XmlUtils.GetAttributValue(item, "supported_types", "");
														string sort_order = XmlUtils.GetAttributValue(item, "sort_order", "");
														//Создм список всех типов порта
														List<string> types1 = new List<string>();
														string[] types433E = supported_types.Split(';');
														foreach (string x in types433E)
														{
															if (types1.IndexOf(x) < 0)
															{
																types1.Add(x);
															}
														}
														bool IsFind = false;
														if (!IsFind)
														{
															foreach (XmlNode item1 in xmlnodeportslist1)
															{
																string supported_types1 = XmlUtils.GetAttributValue(item1, "supported_types", "");
																string sort_order1 = XmlUtils.GetAttributValue(item1, "sort_order", "");
																string work_name1 = XmlUtils.GetAttributValue(item1, "line_name", "");
																if (work_name1 == "")
																{
																	List<string> types2 = new List<string>();
																	string[] types433E1 = supported_types1.Split(';');
																	foreach (string x in types433E1)
																	{
																		if (types2.IndexOf(x) < 0)
																		{
																			types2.Add(x);
																		}
																	}
																	if ((sort_order1 == sort_order) && (IsSamePort(types1, types2)))
																	{
																		XmlUtils.SetAttributValue(item1, "line_name", oldportname);
																		IsFind = true;
																		break;
																	}
																}
															}
														}
														//Второй проход по порту
														if (!IsFind)
														{
															foreach (XmlNode item1 in xmlnodeportslist1)
															{
																string supported_types1 = XmlUtils.GetAttributValue(item1, "supported_types", "");
																string sort_order1 = XmlUtils.GetAttributValue(item1, "sort_order", "");
																string work_name1 = XmlUtils.GetAttributValue(item1, "line_name", "");
																if (work_name1 == "")
																{
																	List<string> types2 = new List<string>();
																	string[] types433E1 = supported_types1.Split(';');
																	foreach (string x in types433E1)
																	{
																		if (types2.IndexOf(x) < 0)
																		{
																			types2.Add(x);
																		}
																	}
																	if (IsSamePort(types1, types2))
																	{
																		XmlUtils.SetAttributValue(item1, "line_name", oldportname);
																		IsFind = true;
																		break;
																	}
																}
															}
														}
													}
												}
												// The new ports element; its inner XML becomes the
												// record's port list.
												XmlNode PortsAll = xmlnode1.SelectSingleNode("//ports");
												

												

												// Record fields are updated inside try. A failure is
												// written to the AutoCAD command line and saving
												// goes on.
												try
												{
													RecElem.EquipmentID = id_new;
													RecElem.PositNumber = position_number;
													RecElem.Acronym = XmlUtils.GetAttributValue(xmlnode1, "acronym", "");
													RecElem.PositName = work_name;
													RecElem.PositType = position_type;
													RecElem.Path = path;
													RecElem.master_types = BaseUtils.Find_Master_Types(xmlnode1);
													RecElem.address_count = XmlUtils.GetAttributValue(xmlnode1, "address_count", "");
													RecElem.ParentHandle = parent_handle;
													RecElem.ParentLine = parent_line;
													RecElem.IsFixed = is_fixed;
													RecElem.self_number = self_number;
													if (PortsAll != null)
													{
														RecElem.Ports = PortsAll.InnerXml;
													}
													RecElem.IsChanged = true;
												}
												catch (System.Exception ex)
												{
													doc.Editor.WriteMessage("error:" + ex.Message);
												}
												// Both fake flags are read from the icon. If it
												// matches the old id's fake image the old variant
												// was fake; if it matches the new id's fake image
												// the new variant is fake. The block file names from
												// these flags decide whether the block is swapped.
												int OldPicIndex = oneitem.ImageIndex;
												string PicKey = Globals.Imagelist1.Images.Keys[OldPicIndex];
												bool IsFake = false;
												bool NewIsFake = false;
												if (Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(id, true)) == PicKey)
												{
													IsFake = true;
												}
												if (Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(id_new, true)) == PicKey)
												{
													NewIsFake = true;
												}
												string OldKey = XmlUtils.GetXmlBlockName(id, IsFake);

												string NewKey = XmlUtils.GetXmlBlockName(id_new, NewIsFake);
												// The block is replaced only when the block file
												// changes. Otherwise only the record is updated and
												// the drawing reference is kept.
												// The XRecord and the PSTN label follow from the
												// record in the UpdateDwg call after the loop.
												if (OldKey == NewKey)
												{
													RecElem.XmlContent = xmlnode1.OuterXml;
												}
												if (OldKey != NewKey)
												{									
													// Writes started from a form need the document lock.
													// Erase and insert run in one transaction, so they
													// are saved together or not at all.
													using (DocumentLock docLock = doc.LockDocument())
													{
														using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
														{
															// The old reference is erased unless it is already
															// erased.
															ObjectId block_id = BaseUtils.GetObjectIDByHandle(db, RecElem.Handle);
															if (!block_id.IsErased)
															{
																Entity currentEntity =
																  (Entity)tr.GetObject(block_id, OpenMode.ForWrite);
																currentEntity.Erase();
															}
															BlockTableRecord btr = null;

															string sPath = Globals.install_path + "\\Blocks\\" + NewKey;

															BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

															// The definition is obtained by name, using the
															// block file path and the catalog hash for that
															// variant.
															string checkSum = XmlUtils.GetXmlBlockHash(id_new, NewIsFake);
															btr = BaseUtils.CheckBlockAndLoad(tr, doc, sPath, Path.GetFileNameWithoutExtension(NewKey), checkSum);


															// Открываем пространство модели для записи
															BlockTableRecord btrSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
															// The reference is placed at the record's stored
															// position with rotation 0, then transformed by the
															// current UCS, so the stored point is read as UCS
															// coordinates.
															using (BlockReference acBlkRef = new BlockReference(new Point3d(0, 0, 0), btr.ObjectId))
															{
																acBlkRef.Position = RecElem.Position;
																acBlkRef.Rotation = 0;
																acBlkRef.TransformBy(doc.Editor.CurrentUserCoordinateSystem);


																if (BaseUtils.CheckLayer(db, tr, layer_name))
																{

																	acBlkRef.Layer = layer_name;
																}
																// A color from the settings between 0 and 256 is
																// written ByBlock to every entity of the block
																// definition, so all references of that block
																// change. Any other value sets this reference to
																// color index 256.
																XmlNode settingsnode = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + id_new + "']");
																if (settingsnode != null)
																{
																	short color_index = short.Parse(XmlUtils.GetAttributValue(settingsnode, "color", ""));
																	if ((color_index >= 0) && (color_index <= 256))
																	{
																		foreach (ObjectId acObjId in btr)
																		{
																			Entity acEnt = (Entity)tr.GetObject(acObjId, OpenMode.ForRead);
																			if (acEnt != null)
																			{
																				acEnt.UpgradeOpen();
																				acEnt.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, color_index);
																			}
																		}
																	}
																	else
																	{
																		acBlkRef.ColorIndex = 256;
																	}
																}
																acBlkRef.ScaleFactors = new Scale3d(scale);
																btrSpace.AppendEntity(acBlkRef);
																tr.AddNewlyCreatedDBObject(acBlkRef, true);

																// The handle is stored as the decimal text of its
																// numeric value. The same string goes into the
																// record, the new XML and, below, the ZKPS list.
																RecElem.Handle = acBlkRef.Id.Handle.Value.ToString();
																XmlUtils.SetAttributValue(xmlnode1, "handle", RecElem.Handle);
																if (IsZKPS)
																{
																	// Finds the zone record by name. For example, with
																	// UgoHandle "1A;2B;3C" and old handle "2B", the new
																	// handle replaces only that entry.
																	ZKPSRecord ZKPSElem = Globals.ZKPSList.Find(delegate(ZKPSRecord item)
																	{
																		return item.Name == zkps;
																	});
																	if (ZKPSElem != null)
																	{
																		// The erased reference's handle is swapped for the
																		// new one, matching whole handles only.
																		ZKPSElem.UgoHandle = string.Join(";", Array.ConvertAll(ZKPSElem.UgoHandle.Split(';'), h => h == XmlUtils.GetAttributValue(xmlnode, "handle", "") ? RecElem.Handle : h));
																	}
																}
																

																// The final XML goes both to the record and to an
																// XRecord on the new reference, stored as one text
																// value under Globals.KeyUGO.
																RecElem.XmlContent = xmlnode1.OuterXml;
																string xrecString = xmlnode1.OuterXml;
																ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.Text, xrecString));
																//Сохраняем в XRecord данные об УГО
																BaseUtils.SetXrecordByObject(tr, acBlkRef, Globals.KeyUGO, rb);

																// Only the first non-constant attribute definition
																// gets an attribute reference. Height is
																// BlocksTextHeight times the drawing scale. Oblique
																// is converted from degrees, for example 15 becomes
																// about 0.2618 rad. The text style table must
																// contain "TelroVex", or the indexer throws.
																StructLayer SL1 = XmlUtils.GetLayerFromXML(Globals.Const_PositName);
																// Добавляем атрибут
																if (work_name != "")
																{
																	foreach (ObjectId arId in btr)
																	{
																		DBObject obj = tr.GetObject(arId, OpenMode.ForRead);
																		AttributeDefinition attDef = (obj as AttributeDefinition);
																		if (attDef != null && !attDef.Constant)
																		{
																			using (AttributeReference attr = new AttributeReference())
																			{
																				TextStyleTable txtStyleTbl = ((obj = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead)) as TextStyleTable);
																				StructTextSettings ste = XmlUtils.GetTextSettings();
																				attr.SetAttributeFromBlock(attDef, acBlkRef.BlockTransform);
																				attr.TextString = work_name;
																				attr.Rotation = 0;
																				attr.Height = ste.BlocksTextHeight * sdp.Scale;
																				attr.WidthFactor = ste.TextCompression;
																				attr.Oblique = ste.TextAngle * System.Math.PI / 180d;
																				attr.TextStyleId = txtStyleTbl["TelroVex"];
																				if (BaseUtils.CheckLayer(db, tr, SL1.LayerName))
																				{

																					attr.Layer = SL1.LayerName;
																				}
																				acBlkRef.AttributeCollection.AppendAttribute(attr);
																				tr.AddNewlyCreatedDBObject(attr, true);
																				attr.AdjustAlignment(db);
																			}
																			break;
																		}
																	}
																}
															}
															// Without this commit the erase and the new
															// reference would both be discarded.
															tr.Commit();
														}
													}
												}
											}
										}
									}

								}
								
							}
							else if (id != "" && id_new == "")
							{
								// No replacement chosen: the block is only re-inserted when the
								// drawing shows a different variant than the icon. This happens
								// after the fake switch was toggled for unchanged equipment.
								xml_old = Data.XmlContent;
								if (Data.KeyCode == Globals.KeyUGO)
								{
									
									UgoRecord RecElem = Globals.UgoList.Find(delegate(UgoRecord I)
									{
										return I.Handle == Data.Handle;
									});
									if (RecElem != null)
									{
										int OldPicIndex = oneitem.ImageIndex;
										string PicKey = Globals.Imagelist1.Images.Keys[OldPicIndex];
										bool IsOldIsFake = false;
										bool IsNewIsFake = false;
										if (Path.GetFileNameWithoutExtension(XmlUtils.GetXmlImageName(id, true)) == PicKey)
										{
											IsOldIsFake = true;
										}
										PropertyGridExEspace.CustomProperty prop = propertyGrid1.Item.GetPropertyByID("fake");
										if (prop != null)
										{
											if (prop.Value == "Да")
												IsNewIsFake = true;
										}

										// OldKey_ is the block file for the icon's variant. OldKey
										// is overwritten just below with the name of the block now
										// in the drawing.
										string OldKey = XmlUtils.GetXmlBlockName(id, IsOldIsFake);
										string OldKey_ = XmlUtils.GetXmlBlockName(id, IsOldIsFake);

										// Read-only transaction that is never committed. ".dwg" is
										// appended so the current block name can be compared with
										// the file name form.
										using (Transaction tr = db.TransactionManager.StartTransaction())
										{
											
											BlockReference br1 = (BlockReference)tr.GetObject(BaseUtils.GetObjectIDByHandle(db, RecElem.Handle), OpenMode.ForRead);
											BlockTableRecord btr1 = (BlockTableRecord)tr.GetObject(br1.DynamicBlockTableRecord, OpenMode.ForRead);
											OldKey = btr1.Name + ".dwg";

										}
										
										// The block is only swapped when the names differ;
										// otherwise this item needs no drawing change.
										if (OldKey != OldKey_)
										{
											using (DocumentLock docLock = doc.LockDocument())
											{
												using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
												{
													ObjectId block_id = BaseUtils.GetObjectIDByHandle(db, RecElem.Handle);
													if (!block_id.IsErased)
													{
														Entity currentEntity =
														  (Entity)tr.GetObject(block_id, OpenMode.ForWrite);
														currentEntity.Erase();
													}
													BlockTableRecord btr = null;

													string sPath = Globals.install_path + "\\Blocks\\" + OldKey_;

													BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

													string checkSum = XmlUtils.GetXmlBlockHash(id, IsNewIsFake);
													btr = BaseUtils.CheckBlockAndLoad(tr, doc, sPath, Path.GetFileNameWithoutExtension(OldKey_), checkSum);


													BlockTableRecord btrSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
													using (BlockReference acBlkRef = new BlockReference(new Point3d(0, 0, 0), btr.ObjectId))
													{
														acBlkRef.Position = RecElem.Position;
														acBlkRef.Rotation = 0;
														acBlkRef.TransformBy(doc.Editor.CurrentUserCoordinateSystem);


														if (BaseUtils.CheckLayer(db, tr, layer_name))
														{

															acBlkRef.Layer = layer_name;
														}

														XmlNode settingsnode = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + id_new + "']");
														if (settingsnode != null)
														{
															short color_index = short.Parse(XmlUtils.GetAttributValue(settingsnode, "color", ""));
															if ((color_index >= 0) && (color_index <= 256))
															{
																foreach (ObjectId acObjId in btr)
																{
																	Entity acEnt = (Entity)tr.GetObject(acObjId, OpenMode.ForRead);
																	if (acEnt != null)
																	{
																		acEnt.UpgradeOpen();

																		acEnt.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, color_index);
																	}
																}
															}
															else
															{
																acBlkRef.ColorIndex = 256;
															}
														}
														acBlkRef.ScaleFactors = new Scale3d(scale);
														btrSpace.AppendEntity(acBlkRef);
														tr.AddNewlyCreatedDBObject(acBlkRef, true);

														// The new handle is written into the original XML,
														// which is kept unchanged otherwise. That XML goes
														// to the record and to the XRecord on the new
														// reference.
														RecElem.Handle = acBlkRef.Id.Handle.Value.ToString();
														XmlUtils.SetAttributValue(xmlnode, "handle", RecElem.Handle);

														RecElem.XmlContent = xmlnode.OuterXml;
														string xrecString = xmlnode.OuterXml;
														ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.Text, xrecString));
														BaseUtils.SetXrecordByObject(tr, acBlkRef, Globals.KeyUGO, rb);

														StructLayer SL1 = XmlUtils.GetLayerFromXML(Globals.Const_PositName);
														// The attribute text is the old position name, since
														// the equipment did not change.
														if (position_name != "")
														{
															foreach (ObjectId arId in btr)
															{
																DBObject obj = tr.GetObject(arId, OpenMode.ForRead);
																AttributeDefinition attDef = (obj as AttributeDefinition);
																if (attDef != null && !attDef.Constant)
																{
																	using (AttributeReference attr = new AttributeReference())
																	{
																		TextStyleTable txtStyleTbl = ((obj = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead)) as TextStyleTable);
																		StructTextSettings ste = XmlUtils.GetTextSettings();
																		attr.SetAttributeFromBlock(attDef, acBlkRef.BlockTransform);
																		attr.TextString = position_name;
																		attr.Rotation = 0;
																		attr.Height = ste.BlocksTextHeight * sdp.Scale;
																		attr.WidthFactor = ste.TextCompression;
																		attr.Oblique = ste.TextAngle * System.Math.PI / 180d;
																		attr.TextStyleId = txtStyleTbl["TelroVex"];
																		if (BaseUtils.CheckLayer(db, tr, SL1.LayerName))
																		{

																			attr.Layer = SL1.LayerName;
																		}
																		acBlkRef.AttributeCollection.AppendAttribute(attr);
																		tr.AddNewlyCreatedDBObject(attr, true);
																		attr.AdjustAlignment(db);
																	}
																	break;
																}
															}
														}
													}
													tr.Commit();
												}
											}
										}
									}
								}
							}
						}
					}
				}

			}
			// A single UpdateDwg pass over all global lists under its own lock and transaction. It
			// runs even when no item changed, before the form closes.
			using (DocumentLock docLock = doc.LockDocument())
			{
				using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
				{
					BaseUtils.UpdateDwg(tr, Globals.LineList, Globals.UgoList, Globals.UnitList, Globals.RiserList, Globals.BreakList);
					tr.Commit();
				}
			}
			Close();
		}
		#endregion
		/// <summary>
		/// Проверяет разницу оборудования
		/// </summary>
		/// <param name="OldXml"></param>
		/// <param name="NewXml"></param>
		/// <returns></returns>
		bool CheckEquipment(string OldXml, string NewXml)
		{
			// Decides whether catalog XML NewXml may replace the device in OldXml. Empty input,
			// the same id, or a different position type gives false. Otherwise every supported
			// type of the old device's connected ports must appear on at least as many new ports.
			// Example: old ports "A;B" and "A" give A:2, B:1; new ports "A" and "A;B" pass, while
			// a single new port "A;B" fails on A.
			bool flag = true;
			if (OldXml == "")
				return false;
			if (NewXml == "")
				return false;
			string OldID = "";
			string NewID = "";
            string OldType = "";
            string NewType = "";
            XmlDocument xmldoc = new XmlDocument();
			XmlDocument xmldoc1 = new XmlDocument();
			List<PortRecord> SpisOld = new List<PortRecord>();
			List<PortRecord> SpisNew = new List<PortRecord>();
			xmldoc.LoadXml(OldXml);
			XmlNode xmlnodeold = xmldoc.DocumentElement;
			XmlNode xmlnodenew;
			if (xmlnodeold != null)
			{
				OldID = XmlUtils.GetAttributValue(xmlnodeold, "id", "");
                OldType = XmlUtils.GetAttributValue(xmlnodeold, "position_type", "");
                // Only old ports with a line_name count, so free ports never block a candidate. A
                // type listed twice in one port's string is counted twice.
                XmlNodeList xmlnodeportslist = xmlnodeold.SelectNodes("//port");
				foreach (XmlNode item in xmlnodeportslist)
				{
					string oldportname = XmlUtils.GetAttributValue(item, "line_name", "");
					if (oldportname != "")
					{
						string supported_types = XmlUtils.GetAttributValue(item, "supported_types", "");
						string[] types433E = supported_types.Split(';');
						foreach (string str in types433E)
						{
							PortRecord RecElem = SpisOld.Find(delegate(PortRecord Item)
							{
								return Item.Name == str;
							});
							if (RecElem == null)
							{
								RecElem = new PortRecord();
								RecElem.Name = str;
								SpisOld.Add(RecElem);
							}
							RecElem.Count = RecElem.Count + 1;
						}
					}
				}
			}

			xmldoc1.LoadXml(NewXml);
			xmlnodenew = xmldoc1.DocumentElement;
			if (xmlnodenew != null)
			{
				NewID = XmlUtils.GetAttributValue(xmlnodenew, "id", "");
                NewType = XmlUtils.GetAttributValue(xmlnodenew, "position_type", "");
                // Every port of the candidate counts, connected or not.
                XmlNodeList xmlnodeportslist = xmlnodenew.SelectNodes("//port");
				foreach (XmlNode item in xmlnodeportslist)
				{

					string supported_types = XmlUtils.GetAttributValue(item, "supported_types", "");
					string[] types433E = supported_types.Split(';');
					foreach (string str in types433E)
					{
						PortRecord RecElem = SpisNew.Find(delegate(PortRecord Item)
						{
							return Item.Name == str;
						});
						if (RecElem == null)
						{
							RecElem = new PortRecord();
							RecElem.Name = str;
							SpisNew.Add(RecElem);
						}
						RecElem.Count = RecElem.Count + 1;
					}
				}
			}
			// The device's own equipment is never offered as its replacement.
			if ((OldID == NewID) && (NewID != ""))
			{
				return false;
			}
			// A candidate without a position type is not rejected on type.
			if ((OldType != NewType) && (NewType != ""))
			{
				return false;
			}
			// Stops at the first old type that the candidate lacks or has on too few ports.
			foreach (PortRecord Rec in SpisOld)
			{
				PortRecord NewRec = SpisNew.Find(delegate(PortRecord Item)
				{
					return Item.Name == Rec.Name;
				});
				if (NewRec == null)
				{
					flag = false;
					break;
				}
				else
				{
					if (NewRec.Count < Rec.Count)
					{
						flag = false;
						break;
					}
				}


			}
			return flag;
		}
		/// <summary>
		/// True when the two lists share at least one string. Two empty lists give false. Splitting
		/// an empty supported_types gives one empty string, so two ports that both lack types still
		/// match.
		/// </summary>
		bool IsSamePort(List<string> list1, List<string> list2)
		{
			bool IsSame = false;
			foreach (string i1 in list1)
			{
				foreach (string i2 in list2)
				{
					if (i1 == i2)
					{
						return true;
					}
				}
			}
			return IsSame;
		}
		/// <summary>
		/// Closes without saving. Chosen replacements live only in the items' ItemData and are
		/// dropped with the form.
		/// </summary>
		void BtnClose_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
