/*
 * Edits project settings stored in Globals.xmlSettings and builds the equipment category tree.
 * BtnSave_Click writes the general options, port types, layers and UGO changes back into that XML,
 * saves it, resets the backup timer and backup count, then pushes layer, font and UGO changes into
 * the project's drawings. The order matters: SaveGeneralParams runs first, so globals it sets,
 * such as Globals.SaveCabel, are current when Saveport_types reads them. CreateCategoriesXML turns
 * catalog category nodes into nested EquipTreeXmlItem elements in Globals.xmlEquipmentTreeView.
 * AddChildNodes turns those items into TreeView nodes and keeps only categories that hold
 * equipment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace TelroVex
{
	public partial class FrmProjectSettings : System.Windows.Forms.Form
	{
		#region Fields
		/// <summary>
		/// Instance-level XML document; CreateCategoriesXML builds its items in
		/// Globals.xmlEquipmentTreeView, not in this field.
		/// </summary>
		public XmlDocument xmlEquipmentTreeView = new XmlDocument();
		private int count_col_pic;

		/// <summary>
		/// Holds the general settings as properties with string IDs. SaveGeneralParams looks each
		/// setting up by ID, and an ID it cannot find leaves that setting's XML untouched.
		/// </summary>
		private CustomClass PropGeneral = new CustomClass();

		private List<string> FontList = new List<string>();

		/// <summary>
		/// UGO edits collected on the form. BtnSave_Click passes them to SaveUgoSettings, and if
		/// the list is not empty it also applies them to every project drawing through
		/// ChangeDwgFilesUGOs.
		/// </summary>
		private List<UgoChanges> listOfChanges = new List<UgoChanges>();

		private Dictionary<string, System.Drawing.Image> ImagesDictionary =
			new Dictionary<string, System.Drawing.Image>();

		public bool tree_load = true;
		private string last_ugo = ""; //стартовое значение последнего выбранного устройства
		public int last_bold = -1;
		public static string old_product_handle; //если пустое - значит это первое вхождение
		public bool ParamsChanged = false;

		public XmlNode LastUgoData = null;

		public UgoChanges lastChoosenUgo = null;

		private int last_col;
		private bool activate_serach;
		private bool skipChanging;
		private string previousMount;
		private string previousCabel;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.TabPage tabUGOSettings;
		private System.Windows.Forms.TableLayoutPanel tlpDevices;
		private System.Windows.Forms.TextBox txtBox_SearchDevice;
		private System.Windows.Forms.DataGridView ListDevices;
		private System.Windows.Forms.TableLayoutPanel tlpCatalog;
		private System.Windows.Forms.Label lab_kat;
		private System.Windows.Forms.TableLayoutPanel tlpInfo;
		private System.Windows.Forms.TableLayoutPanel tlpInfo_Inner;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.PropertyGrid pgGeneral;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.DataGridView dgvLayers;
		private System.Windows.Forms.DataGridViewTextBoxColumn LayerName;
		private System.Windows.Forms.DataGridViewTextBoxColumn Section;
		private System.Windows.Forms.DataGridViewComboBoxColumn LayerLineType;
		private System.Windows.Forms.DataGridViewComboBoxColumn LayerColor;
		private System.Windows.Forms.DataGridViewButtonColumn ColorBox;
		private System.Windows.Forms.DataGridViewComboBoxColumn LayerLineWeight;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.DataGridView dgvCommunicationLines;
		private System.Windows.Forms.DataGridViewTextBoxColumn NameLC;
		private System.Windows.Forms.DataGridViewTextBoxColumn AcronymLC;
		private System.Windows.Forms.DataGridViewComboBoxColumn LayerLC;
		private System.Windows.Forms.DataGridViewTextBoxColumn LineName;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.DataGridViewTextBoxColumn InitColumn;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TableLayoutPanel tlpInfo_Main;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnUGOColour;
		private System.Windows.Forms.TextBox txtB_mounting_height;
		private System.Windows.Forms.TextBox txtB_cabling_height;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel Pic_lab;
		private System.Windows.Forms.ListView listView_UGO;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.PictureBox err_picMount;
		private System.Windows.Forms.PictureBox err_picCab;
		private System.Windows.Forms.ToolTip ToolTipWar;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.TreeView TreeViewGroups;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.DataGridView WarmDataGrid;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.ToolStripLabel toolStripLabel2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton warn_add_row;
		private System.Windows.Forms.ToolStripButton warn_remove_row;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.DataGridView SmokeDataGrid;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton smoke_add_row;
		private System.Windows.Forms.ToolStripButton smoke_remove_row;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox ZKPS_Count;
		private System.Windows.Forms.DataGridViewTextBoxColumn SmokeMinHeight;
		private System.Windows.Forms.DataGridViewTextBoxColumn SmokeMaxHeight;
		private System.Windows.Forms.DataGridViewTextBoxColumn SmokeRaduis;
		private System.Windows.Forms.DataGridViewTextBoxColumn WarmMinHeight;
		private System.Windows.Forms.DataGridViewTextBoxColumn WarmMaxHeight;
		private System.Windows.Forms.DataGridViewTextBoxColumn WarmRadius;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btnUGOColour_F;
		#endregion

		public FrmProjectSettings()
		{
			//
			// Необходимый для работы конструктора вызов
			//
			InitializeComponent();

		}

		/// <summary>
		/// Nests a flat list of category elements under Elem. It finds TreeIn's direct "category"
		/// children whose parent_id equals Elem's id, recurses into any that have children of their
		/// own, and appends each one to Elem. AppendChild moves a node that is already in the
		/// document, so each child leaves TreeIn's level and carries its nested subtree along. For
		/// example, with ids 1, 2 (parent 1) and 3 (parent 2), calling this on 1 moves 3 into 2 and
		/// then 2 into 1. Elem must have an id attribute, because GetNamedItem returning null would
		/// make .Value throw.
		/// </summary>
		private static XmlNode SerchTree(XmlNode TreeIn, XmlNode Elem)
		{
			XmlNode OutNode = Elem;
			string Parent_Id = Elem.Attributes.GetNamedItem("id").Value;
			// The XPath is relative to TreeIn, so it only matches categories that are still direct
			// children and have not already been moved under some other element.
			XmlNodeList nods = TreeIn.SelectNodes("category[@parent_id='" + Parent_Id + "']");

			string nod_s = "";

			foreach (XmlNode nd in nods)
			{
				XmlNode NewInderNode = nd;
				string Id = NewInderNode.Attributes.GetNamedItem("id").Value;
				// This lookup only decides whether to recurse. The recursion changes nd in place,
				// so appending nd afterwards brings its whole subtree with it.
				XmlNodeList nods_inner = TreeIn.SelectNodes("category[@parent_id='" + Id + "']");
				if (nods_inner.Count > 0)
				{
					NewInderNode = SerchTree(TreeIn, nd);
				}
				OutNode.AppendChild(nd);
				nod_s = nod_s + nd.OuterXml + "\n";
			}
			return OutNode;

		}


		/// <summary>
		/// Converts each catalog category node into an EquipTreeXmlItem with Name, Type, category
		/// (an id list), Items and IsExpanded children, appends it to rootXml, and then recurses
		/// into the node's children using the new Items element as their root. type_cat is the
		/// parent's computed type, so a cable type passes down to a whole subtree.
		/// </summary>
		private void CreateCategoriesXML(XmlElement rootXml, XmlNodeList NodeList, string type_cat = "UGO")
		{
			foreach (XmlNode nd in NodeList)
			{
				string CatName = "";
				string CatId = "";
				string CatType = "";
				// A node with no attributes gets an empty name and id. It still produces an item,
				// but its category list stays empty and no ancestor receives an id from it.
				if (nd.Attributes.Count > 0)
				{
					CatName = XmlUtils.GetAttributValue(nd, "name", "");
					CatId = XmlUtils.GetAttributValue(nd, "id", "");
				}

				XmlElement CategoryElement;
				XmlElement NameElement;
				XmlElement TypeElement;

				XmlElement CategoryIds;
				XmlElement CategoryId;

				XmlElement StrCategories;

				XmlElement ItemElement;
				XmlElement IsExpandedElement;

				// The elements are created by Globals.xmlEquipmentTreeView, so rootXml must belong
				// to that same document or AppendChild will throw.
				CategoryElement = Globals.xmlEquipmentTreeView.CreateElement("EquipTreeXmlItem");

				//Тип категории
				if (CatId == "804030197"
					|| (type_cat != "UGO" && type_cat != ""))
				{
					// A node is a cable category if it has this fixed id or if its parent passed
					// down any non-empty type other than "UGO". Every descendant of a cable
					// category is therefore a cable category too.
					CatType = "Cabel";
				}
				else if (CatName != "Группы")
				{
					// A node named "Группы" keeps an empty type. Its children receive "" as
					// type_cat and are classified again on their own, so they can become UGO.
					CatType = "UGO";
				}

				//Имя
				NameElement = Globals.xmlEquipmentTreeView.CreateElement("Name");
				NameElement.InnerText = CatName;
				CategoryElement.AppendChild(NameElement);

				//Тип
				TypeElement = Globals.xmlEquipmentTreeView.CreateElement("Type");
				TypeElement.InnerText = CatType;
				CategoryElement.AppendChild(TypeElement);

				//Ид категории
				CategoryIds = Globals.xmlEquipmentTreeView.CreateElement("category");
				if ("" != CatId)
				{
					CategoryId = Globals.xmlEquipmentTreeView.CreateElement("string");
					CategoryId.InnerText = CatId;
					CategoryIds.AppendChild(CategoryId);
				}
				CategoryElement.AppendChild(CategoryIds);

				//Дочерние элементы
				ItemElement = Globals.xmlEquipmentTreeView.CreateElement("Items");
				// Left empty here; the recursive call at the end of the loop fills it with the
				// child items.
				ItemElement.InnerText = "";
				CategoryElement.AppendChild(ItemElement);
				//
				//Развернут или свернут элемент
				//
				IsExpandedElement = Globals.xmlEquipmentTreeView.CreateElement("IsExpanded");
				// New items always start collapsed. AddChildNodes expands a tree node only when
				// this text is "True".
				IsExpandedElement.InnerText = "False";
				CategoryElement.AppendChild(IsExpandedElement);

				// Appended before the ancestor walk, so the item is already in place when the
				// node's children are processed.
				rootXml.AppendChild(CategoryElement);

				//Вставка Id дочерних элементов в Id родителей
				XmlNode FatherNode = rootXml.ParentNode;

				//Пока не обработается последний узел 
				//(не исключено,что id элемента будет вставлен в корневой элемент, а этого ни когда не должно быть)
				while (FatherNode != null)
				{
					if ("" != CatId)
					{
						//Если у родителя есть свой список категорий
						XmlNode CategoryElementss = FatherNode.SelectSingleNode("category");
						if (CategoryElementss != null)
						{
							StrCategories = Globals.xmlEquipmentTreeView.CreateElement("string");
							StrCategories.InnerText = CatId;
							CategoryElementss.AppendChild(StrCategories);
						}
					}

					//переход к следующему родительскому элементу
					FatherNode = FatherNode.ParentNode;
					// The guard stops the second step from running once the walk has passed the
					// top of the document.
					if (FatherNode != null)
						FatherNode = FatherNode.ParentNode;
				}
				//Если есть дочерние элементы - рекурсия
				if (nd.HasChildNodes)
					CreateCategoriesXML(ItemElement, nd.ChildNodes, CatType);
			}
		}

		//Строим ветки дерева
		private void AddChildNodes(XmlNode nodeact, TreeNode TreeNodeAct)
		{
			/*
			 nodeact - текущий xml-ный узел (из основного xml-текстовика 
			 категорий каталога)
			 */
			if (nodeact == null)
				return;
			// Adds a tree node for each child item whose Type is "UGO" or empty. Cable items are
			// skipped along with their whole subtrees. Each new node uses the comma-wrapped id
			// list as its key, the Name as its text and the XML item as its Tag, and the method
			// recurses into the item's Items element.
			if (nodeact.HasChildNodes)//если есть узлы
			{
				foreach (XmlNode nd in nodeact.ChildNodes)
				{
					string Name = "";
					string Ids = "";
					string CatType = "";
					if (nd.SelectSingleNode("Type") != null)
					{
						CatType = nd.SelectSingleNode("Type").InnerText;
					}

					if (CatType == "UGO" || CatType == "")
					{
						XmlNode nd_Name = nd.SelectSingleNode("Name");
						if (nd_Name != null)
							Name = nd_Name.InnerText;

						XmlNode nd_ids = nd.SelectSingleNode("category");
						if (nd_ids != null)
						{
							// Ids becomes ",id1,id2,...," from the item's category list. That list
							// already contains the ids of every descendant, so the checks below
							// look at the whole subtree.
							Ids = ",";
							foreach (XmlNode nd_strs in nd_ids.ChildNodes)
							{
								Ids = Ids + nd_strs.InnerText + ",";
							}
						}
						// This is a plain substring test, so the item and its entire subtree are
						// left out when any id in the list contains this fixed value.
						if (!Ids.Contains("2102449097"))
						{
							XmlNode nd_items = nd.SelectSingleNode("Items");
							bool nod_removed = true;
							// The node is kept if at least one id in the list has an element under
							// equipment_list with that category. A parent therefore appears
							// whenever any descendant category holds equipment. Splitting on the
							// leading and trailing commas also produces empty strings, and those
							// query for an empty category attribute.
							foreach (string sss in Ids.Split(','))
							{

								if (Globals.xmlEquipment.SelectSingleNode("//equipment_list").SelectSingleNode("*[@category='" +
										sss + "']") != null)
								{
									nod_removed = false;
								}
							}
							if ((Name != "") && (!nod_removed))
							{
								// Nodes.Add(key, text) stores Ids as the node's key, which makes
								// it possible to find the node later by its id list.
								TreeNode NewTreeNodeAct = TreeNodeAct.Nodes.Add(Ids, Name);
								NewTreeNodeAct.Tag = nd;
								NewTreeNodeAct.NodeFont =
									new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, System.Drawing.FontStyle.Bold);
								//Рекурсия
								AddChildNodes(nd_items, NewTreeNodeAct);
								//
								if (NewTreeNodeAct.Nodes.Count > 0)
								{
									NewTreeNodeAct.ImageIndex = 1;
									NewTreeNodeAct.SelectedImageIndex = 1;
								}
								else
								{
									NewTreeNodeAct.ImageIndex = 1;
									NewTreeNodeAct.SelectedImageIndex = 1;
								}

								// The expanded state is restored from the XML item. An item
								// without an IsExpanded element stays collapsed.
								XmlNode nd_items_expanded = nd.SelectSingleNode("IsExpanded");
								if (nd_items_expanded != null)
								{
									string str_expanded = nd_items_expanded.InnerText;
									if (str_expanded == "True")
									{
										NewTreeNodeAct.Expand();
									}
								}
							}
						}

					}

				}

			}

		}


		/// <summary>
		/// Copies each communication-line grid row into the port_type element whose name attribute
		/// equals the row's LineName. If several elements match, the last one wins. Only attributes
		/// that already exist are overwritten, and a row with no matching port_type changes
		/// nothing.
		/// </summary>
		private void Saveport_types()
		{
			XmlElement root = Globals.xmlSettings.DocumentElement;
			if (root != null)
			{
				XmlNode port_types = root.SelectSingleNode("//port_types");
				for (int i = 0; i <= this.dgvCommunicationLines.Rows.Count - 1; i++)
				{
					// .ToString() on a null cell value throws here, unlike Convert.ToString on the
					// next line, which returns an empty string for null.
					string position_name = dgvCommunicationLines.Rows[i].Cells["AcronymLC"].Value.ToString();
					// Loadport_types leaves the cell empty when the port's layer id matches no layer.
					string layer = Convert.ToString(dgvCommunicationLines.Rows[i].Cells["LayerLC"].Value);
					string line_name = dgvCommunicationLines.Rows[i].Cells["LineName"].Value.ToString();
					XmlNode attr;
					if (port_types != null)
					{
						XmlNode port_node = null;
						foreach (XmlNode port in port_types.SelectNodes("port_type"))
						{
							if (port.Attributes["name"].Value == line_name)
								port_node = port;
						}
						if (port_node != null)
						{
							attr = port_node.Attributes["position_name"];
							if (attr != null)
								attr.Value = position_name;
							attr = port_node.Attributes["layer"];
							// The grid holds the layer code, while the XML stores the layer id, so
							// the code is translated through the layers element. An empty layer
							// string leaves the stored id as it is.
							if (attr != null && layer != "")
								attr.Value = Globals.xmlSettings.DocumentElement.SelectSingleNode("//layers")
									.SelectSingleNode("*[@code='" + layer + "']").Attributes["id"].Value;

							// Globals.SaveCabel has already been updated by SaveGeneralParams in
							// BtnSave_Click, so the option just chosen decides whether
							// default_line is cleared.
							if (!Globals.SaveCabel)
							{
								attr = port_node.Attributes["default_line"];
								if (attr != null)
									attr.Value = "";
							}
						}

					}

				}
			}
		}

		/// <summary>
		/// Writes line type, color and line weight from each layer grid row into the layer element
		/// whose code matches the row's LayerName, and overwrites only attributes that exist and
		/// differ. It returns one StructLayer for each row where at least one attribute changed.
		/// BtnSave_Click uses an empty list to skip updating the drawings.
		/// </summary>
		private List<StructLayer> SaveLayers()
		{
			List<StructLayer> layers = new List<StructLayer>();
			bool is_changed = false;
			XmlElement root = Globals.xmlSettings.DocumentElement;

			XmlNode dom_node;
			if (root != null)
			{
				XmlNode layer_node = root.SelectSingleNode("//layers");
				for (int i = 0; i <= this.dgvLayers.Rows.Count - 1; i++)
				{
					// Reset for every row, so a layer is returned only for its own changes.
					is_changed = false;
					string layer_name = dgvLayers.Rows[i].Cells["LayerName"].Value.ToString();
					string value_type;
					// A combo cell's value can be either the item object or its display text. Both
					// paths end with the item's stored Value.
					if (dgvLayers.Rows[i].Cells["LayerLineType"].Value is CItemWithValue)
					{
						value_type = (((dgvLayers.Rows[i].Cells["LayerLineType"].Value as CItemWithValue).Value));
					}
					else
					{
						value_type = dgvLayers.Rows[i].Cells["LayerLineType"].Value.ToString();
						// Mono's list cell holds the picked item's text, not its value.
						foreach (CItemWithValue item in ((DataGridViewComboBoxCell)dgvLayers.Rows[i].Cells["LayerLineType"]).Items) if (item.Text == value_type) value_type = item.Value;
					}

					string value_col;
					if (dgvLayers.Rows[i].Cells["LayerColor"].Value is CComboBoxItemColor)
					{
						value_col = (string)((CComboBoxItemColor)(dgvLayers.Rows[i].Cells["LayerColor"].Value)).Value;
					}
					else
					{
						// Same text-to-value mapping as for the line type. If no item's Text
						// matches, the display text itself is written.
						value_col = dgvLayers.Rows[i].Cells["LayerColor"].Value.ToString();
						foreach (CComboBoxItemColor item in ((DataGridViewComboBoxCell)dgvLayers.Rows[i].Cells["LayerColor"]).Items) if (item.Text == value_col) value_col = (string)item.Value;
					}

					string value_width = dgvLayers.Rows[i].Cells["LayerLineWeight"].Value.ToString();

					if (layer_node != null)
					{
						XmlNode layer = layer_node.SelectSingleNode("*[@code='" + layer_name + "']");
						if (layer != null)
						{
							dom_node = layer.Attributes["line_type"];
							if (dom_node != null && dom_node.Value != value_type)
							{ dom_node.Value = value_type; is_changed = true; }
							dom_node = layer.Attributes["color"];
							if (dom_node != null && dom_node.Value != value_col)
							{ dom_node.Value = value_col; is_changed = true; }
							dom_node = layer.Attributes["line_weight"];
							if (dom_node != null && dom_node.Value != value_width)
							{ dom_node.Value = value_width; is_changed = true; }
						}
					}

					// Called only after the attributes above have been written.
					if (is_changed)
						layers.Add(XmlUtils.GetLayerFromXMLbyName(layer_name));
				}

			}
			return layers;
		}

		/// <summary>
		/// Copies the property values into the text and common sections of the settings XML. It
		/// updates an existing element or appends a new one, sets the matching Globals fields, and
		/// finally redraws zones once. The return value is true only when a text setting was
		/// changed or added, and BtnSave_Click uses it to decide whether to refresh fonts in the
		/// drawings.
		/// </summary>
		private bool SaveGeneralParams()
		{
			XmlNode Dom_Node;
			XmlElement root = Globals.xmlSettings.DocumentElement;
			bool dwg_changed = false;
			bool dwg_z_changed = false;
			bool is_text_chnaged = false;
			if (root != null)
			{
				//текстовые настройки
				XmlNode text_nodes = root.SelectSingleNode("//text");
				if (text_nodes != null)
				{
					CustomProperty PText_name = PropGeneral.GetPropertyByID("text_name");
					if (PText_name != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("text_name");
						if (Dom_Node != null)
						{
							// Text settings are compared before writing, so the flag only turns on
							// for real changes.
							if (Dom_Node.InnerText !=
								PText_name.Value.ToString())
							{
								Dom_Node.InnerText =
									PText_name.Value.ToString();
								is_text_chnaged = true;
							}
						}
						else
						{
							is_text_chnaged = true;
							XmlElement newElem = Globals.xmlSettings.CreateElement("text_name");
							newElem.InnerText = PText_name.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}
					CustomProperty Ptable_text_height = PropGeneral.GetPropertyByID("table_text_height");
					if (Ptable_text_height != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("table_text_height");
						if (Dom_Node != null)
						{
							if (Dom_Node.InnerText !=
								Ptable_text_height.Value.ToString())
							{
								Dom_Node.InnerText =
									Ptable_text_height.Value.ToString();
								is_text_chnaged = true;
							}
						}
						else
						{
							is_text_chnaged = true;
							XmlElement newElem = Globals.xmlSettings.CreateElement("table_text_height");
							newElem.InnerText = Ptable_text_height.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}
					CustomProperty Pframe_text_height = PropGeneral.GetPropertyByID("frame_text_height");
					if (Pframe_text_height != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("frame_text_height");
						if (Dom_Node != null)
						{
							if (Dom_Node.InnerText != Pframe_text_height.Value.ToString())
							{
								Dom_Node.InnerText = Pframe_text_height.Value.ToString();
								is_text_chnaged = true;
							}
						}
						else
						{
							is_text_chnaged = true;
							XmlElement newElem = Globals.xmlSettings.CreateElement("frame_text_height");
							newElem.InnerText = Pframe_text_height.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}
					CustomProperty Ptext_height = PropGeneral.GetPropertyByID("text_height");
					if (Ptext_height != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("text_height");
						if (Dom_Node != null)
						{
							if (Dom_Node.InnerText !=
								Ptext_height.Value.ToString())
							{
								Dom_Node.InnerText = Ptext_height.Value.ToString();
								is_text_chnaged = true;
							}
						}
						else
						{
							is_text_chnaged = true;
							XmlElement newElem = Globals.xmlSettings.CreateElement("text_height");
							newElem.InnerText = Ptext_height.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}
					CustomProperty Pblock_text_height = PropGeneral.GetPropertyByID("block_text_height");
					if (Pblock_text_height != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("block_text_height");
						if (Dom_Node != null)
						{
							if (Dom_Node.InnerText !=
								Pblock_text_height.Value.ToString())
							{
								Dom_Node.InnerText =
									Pblock_text_height.Value.ToString();
								is_text_chnaged = true;
							}
						}
						else
						{
							is_text_chnaged = true;
							XmlElement newElem = Globals.xmlSettings.CreateElement("block_text_height");
							newElem.InnerText = Pblock_text_height.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}
					CustomProperty Ptext_angle = PropGeneral.GetPropertyByID("text_angle");
					if (Ptext_angle != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("text_angle");
						if (Dom_Node != null)
						{
							if (Dom_Node.InnerText !=
								Ptext_angle.Value.ToString())
							{
								Dom_Node.InnerText = Ptext_angle.Value.ToString();
								is_text_chnaged = true;
							}
						}
						else
						{
							is_text_chnaged = true;
							XmlElement newElem = Globals.xmlSettings.CreateElement("text_angle");
							newElem.InnerText = Ptext_angle.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}
					CustomProperty Ptext_compression = PropGeneral.GetPropertyByID("text_compression");
					if (Ptext_compression != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("text_compression");
						if (Dom_Node != null)
						{
							if (Dom_Node.InnerText !=
								Ptext_compression.Value.ToString())
							{
								Dom_Node.InnerText =
									Ptext_compression.Value.ToString();
								is_text_chnaged = true;
							}
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("text_compression");
							newElem.InnerText = Ptext_compression.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}

				}
				//выбор параметров работы с устройствами
				text_nodes = root.SelectSingleNode("//common");
				if (text_nodes != null)
				{
					// Common settings are written without comparing, because they only update XML
					// and globals and do not feed the return flag. List-type options store the
					// chosen item's ID, and booleans are derived by comparing that ID with "true".
					CustomProperty Pdebug_mood = PropGeneral.GetPropertyByID("debug_mode");
					if (Pdebug_mood != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("debug_mode");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Pdebug_mood.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("debug_mode");
							newElem.InnerText = ((CItemWithValue)(Pdebug_mood.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
					}
					CustomProperty Pcabel_reserve = PropGeneral.GetPropertyByID("cabel_reserve");
					if (Pcabel_reserve != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("cabel_reserve");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = Pcabel_reserve.Value.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("cabel_reserve");
							newElem.InnerText = Pcabel_reserve.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
						// int.Parse throws on a non-integer value, after the XML text has already
						// been written.
						Globals.CabelReserve = int.Parse(Pcabel_reserve.Value.ToString());

					}
					CustomProperty Pugo_reserve = PropGeneral.GetPropertyByID("ugo_reserve");
					if (Pugo_reserve != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("ugo_reserve");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = Pugo_reserve.Value.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("ugo_reserve");
							newElem.InnerText = Pugo_reserve.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
						Globals.UgoReserve = int.Parse(Pugo_reserve.Value.ToString());
					}
					CustomProperty PPull_object = PropGeneral.GetPropertyByID("pull_object");
					if (PPull_object != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("pull_object");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(PPull_object.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("pull_object");
							newElem.InnerText = ((CItemWithValue)(PPull_object.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
						Globals.PullLine = ((CItemWithValue)(PPull_object.Value)).ID.ToString() == "true";
					}
					CustomProperty Pshow_zones = PropGeneral.GetPropertyByID("show_zones");
					if (Pshow_zones != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("show_zones");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Pshow_zones.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("show_zones");
							newElem.InnerText = ((CItemWithValue)(Pshow_zones.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
						Globals.ShowZonesInsert = ((CItemWithValue)(Pshow_zones.Value)).ID.ToString() == "false";
					}
					CustomProperty Pshow_radio_zones = PropGeneral.GetPropertyByID("show_radio_zones");
					if (Pshow_radio_zones != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("show_radio_zones");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Pshow_radio_zones.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("show_radio_zones");
							newElem.InnerText = ((CItemWithValue)(Pshow_radio_zones.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
						Globals.ShowZonesRadio = ((CItemWithValue)(Pshow_radio_zones.Value)).ID.ToString() == "true";
					}
					CustomProperty Pundo_b = PropGeneral.GetPropertyByID("undo");
					if (Pundo_b != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("break_undo");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Pundo_b.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("break_undo");
							newElem.InnerText = ((CItemWithValue)(Pundo_b.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
						// The undo handling runs only when the setting actually changes: switching
						// it off calls Commands.AddUNDO, and switching it on calls
						// Commands.CheckUNDO. If the value is unchanged, only the global is
						// reassigned.
						if (Globals.UNDOBreak != (((CItemWithValue)(Pundo_b.Value)).ID.ToString() == "true"))
						{
							Globals.UNDOBreak = ((CItemWithValue)(Pundo_b.Value)).ID.ToString() == "true";
							if (!Globals.UNDOBreak)
							{ Commands.AddUNDO(); }
							else
							{ Commands.CheckUNDO(); }


						}
						else
							Globals.UNDOBreak = ((CItemWithValue)(Pundo_b.Value)).ID.ToString() == "true";
					}
					CustomProperty Pcabel_ortog = PropGeneral.GetPropertyByID("cabel_ortog");
					if (Pcabel_ortog != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("cabel_ortog");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Pcabel_ortog.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("cabel_ortog");
							newElem.InnerText = ((CItemWithValue)(Pcabel_ortog.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
						Globals.СabelOrtog = ((CItemWithValue)(Pcabel_ortog.Value)).ID.ToString() == "true";

					}
					CustomProperty Psave_cabels = PropGeneral.GetPropertyByID("save_cabels");
					if (Psave_cabels != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("save_cabels");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Psave_cabels.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("save_cabels");
							newElem.InnerText = ((CItemWithValue)(Psave_cabels.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
						Globals.SaveCabel = ((CItemWithValue)(Psave_cabels.Value)).ID.ToString() == "true";
					}
					CustomProperty Pbackup_interval = PropGeneral.GetPropertyByID("backup_interval");
					if (Pbackup_interval != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("backup_interval");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = Pbackup_interval.Value.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("backup_interval");
							newElem.InnerText = Pbackup_interval.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}
					CustomProperty Pbackup_count = PropGeneral.GetPropertyByID("backup_count");
					if (Pbackup_count != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("backup_count");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = Pbackup_count.Value.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("backup_count");
							newElem.InnerText = Pbackup_count.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
					}

					CustomProperty Preport_direction = PropGeneral.GetPropertyByID("report_direction");
					if (Preport_direction != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("report_direction");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Preport_direction.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("report_direction");
							newElem.InnerText = ((CItemWithValue)(Preport_direction.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
					}

					CustomProperty Pzone_visible = PropGeneral.GetPropertyByID("zone_visible");
					if (Pzone_visible != null)
					{
						// The old value is captured before the update so that a change can be
						// detected for the zone redraw below.
						bool old_status = TelroVex.Globals.IsSZones;
						Dom_Node = text_nodes.SelectSingleNode("zone_visible");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Pzone_visible.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("zone_visible");
							newElem.InnerText = ((CItemWithValue)(Pzone_visible.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
						// Zones count as visible when the chosen item has the same ID as the
						// second entry of ZoneVisibleList.
						Globals.IsSZones = ((CItemWithValue)(Pzone_visible.Value)).ID == ZoneVisibleList[1].ID;
						if (Globals.IsSZones != old_status)
						{ dwg_changed = true; }
					}

					CustomProperty Pzone_type = PropGeneral.GetPropertyByID("zone_type");
					if (Pzone_type != null)
					{
						int old_status = Globals.ZonesAreaType;
						Dom_Node = text_nodes.SelectSingleNode("zone_type");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Pzone_type.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("zone_type");
							newElem.InnerText = ((CItemWithValue)(Pzone_type.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}

						// Maps the choice to 0 or 1 by its position in ZoneTypeList. An ID that
						// matches neither entry leaves Globals.ZonesAreaType as it was.
						if (((CItemWithValue)(Pzone_type.Value)).ID == ZoneTypeList[0].ID)
						{ Globals.ZonesAreaType = 0; }
						else if (((CItemWithValue)(Pzone_type.Value)).ID == ZoneTypeList[1].ID)
						{ Globals.ZonesAreaType = 1; }
						if (Globals.ZonesAreaType != old_status)
						{ dwg_changed = true; }

					}

					CustomProperty Pzone_accuracy = PropGeneral.GetPropertyByID("zone_accuracy");
					if (Pzone_accuracy != null)
					{
						Dom_Node = text_nodes.SelectSingleNode("zone_accuracy");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = Pzone_accuracy.Value.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("zone_accuracy");
							newElem.InnerText = Pzone_accuracy.Value.ToString();
							text_nodes.AppendChild(newElem);
						}
						// Despite its name, oldvalue holds the new accuracy. For example, if the
						// stored value is 1.0 and the new text is "0.5", Globals.ZoneAccuracy
						// becomes 0.5 and dwg_z_changed is set. An equal value changes nothing.
						double oldvalue = float.Parse(Pzone_accuracy.Value.ToString());
						if (Globals.ZoneAccuracy != oldvalue)
						{ Globals.ZoneAccuracy = oldvalue; dwg_z_changed = true; }

					}

					CustomProperty Pd_zone_type = PropGeneral.GetPropertyByID("d_zone_type");
					if (Pd_zone_type != null)
					{
						int old_status = Globals.DinZonesAreaType;
						Dom_Node = text_nodes.SelectSingleNode("d_zone_type");
						if (Dom_Node != null)
						{
							Dom_Node.InnerText = ((CItemWithValue)(Pd_zone_type.Value)).ID.ToString();
						}
						else
						{
							XmlElement newElem = Globals.xmlSettings.CreateElement("d_zone_type");
							newElem.InnerText = ((CItemWithValue)(Pd_zone_type.Value)).ID.ToString();
							text_nodes.AppendChild(newElem);
						}
						// Reuses ZoneTypeList, so this setting uses the same 0/1 encoding as
						// zone_type. A change here sets dwg_z_changed rather than dwg_changed.
						if (((CItemWithValue)(Pd_zone_type.Value)).ID == ZoneTypeList[0].ID)
						{ Globals.DinZonesAreaType = 0; }
						else if (((CItemWithValue)(Pd_zone_type.Value)).ID == ZoneTypeList[1].ID)
						{ Globals.DinZonesAreaType = 1; }
						if (Globals.DinZonesAreaType != old_status)
						{ dwg_z_changed = true; }

					}

					// Called once, after every zone setting has been applied, and only when a
					// common section exists. It receives both change flags together.
					BaseUtils.ShowZones(dwg_changed, dwg_z_changed, false, false, true);
				}
			}
			return is_text_chnaged;

		}

		/// <summary>
		/// Hides the form, then runs the save steps in a fixed order: general options first,
		/// because later steps read the globals they set. The finally block saves the settings file
		/// and reconfigures backups even if a save step throws. The exception then continues past
		/// the finally block, so Close is not reached in that case.
		/// </summary>
		private void BtnSave_Click(object sender, EventArgs e)
		{
			this.Visible = false;
			List<StructLayer> layers = new List<StructLayer>();

			bool is_text_changed = false;
			bool is_zone_changed = false;
			try
			{
				is_text_changed = SaveGeneralParams();
				Saveport_types();

				layers = SaveLayers();
				SaveUgoSettings(listOfChanges);
				SaveRange();

			}
			finally
			{

				// Writes Globals.xmlSettings, including any changes made before a failed step.
				Globals.Save_Settings();

				XmlNode aaa = Globals.xmlSettings.DocumentElement.SelectSingleNode("//common")
								.SelectSingleNode("backup_interval");
				int len = 0;
				try
				{
					// backup_interval is in minutes and is converted to milliseconds. For example,
					// 5 gives 5 × 60000 = 300000. A value of 0 falls back to the ten-minute
					// default. There is no catch, so if parsing throws, the finally still sets the
					// interval from len's starting value of 0 before the exception leaves.
					len = int.Parse(aaa.InnerText);
				}
				finally
				{
					if (len != 0)
					{
						Globals.aTimer.Interval = len * 60000;
					}
					else
					{
						Globals.aTimer.Interval = 600000;//10 минут
					}
				}

				aaa = Globals.xmlSettings.DocumentElement.SelectSingleNode("//common")
							.SelectSingleNode("backup_count");
				// -1 marks that parsing did not succeed. A parsed 0 is still a valid count and is
				// assigned.
				len = -1;
				try
				{
					len = int.Parse(aaa.InnerText);
				}
				finally
				{
					if (len != -1)
					{
						Globals.BackupCount = len;
					}
				}

				// Drawing updates run only when the project has drawings, and each kind runs only
				// when something of that kind changed.
				List<string> dwg_list = XmlUtils.GetDwgList();
				if (dwg_list.Count > 0)
				{
					if (layers.Count > 0)
					{
						ChangeDwgFiles(dwg_list, layers);
					}
					if (is_text_changed)
					{
						ChangeDwgFonts(dwg_list);
					}
					if (listOfChanges.Count > 0)
					{
						ChangeDwgFilesUGOs(dwg_list, listOfChanges);
					}
				}

			}

			this.Close();
		}


		/// <summary>
		/// Closes without running any of the save steps.
		/// </summary>
		private void BtnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}


		/// <summary>
		/// Shows the wait cursor while the changed layers are applied to the drawings, and restores
		/// the default cursor in finally even if that work throws.
		/// </summary>
		private void ChangeDwgFiles(List<string> DwgList, List<StructLayer> Layers)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				DoChangesInDwgFiles(DwgList, Layers);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Applies the text settings to the drawings under a wait cursor, and restores the default
		/// cursor even on failure.
		/// </summary>
		private void ChangeDwgFonts(List<string> DwgList)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				DoChangesInDwgFonts(DwgList);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
	}
}
