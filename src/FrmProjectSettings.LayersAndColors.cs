/*
 * Moves drawing objects onto layers chosen from their stored XML data, and lets the user pick
 * colours for layers and symbols in the settings form. MoveToLayers works on one database in one
 * transaction, reading each model-space object's extension-dictionary xrecord to decide its target
 * layer. The layer grid keeps each row's colour index in its LayerColor combo cell and repaints
 * the ColorBox button from that value whenever a cell is formatted. The colour dialogs are
 * modeless, so their results arrive later in FormClosing handlers that read the grid's state at
 * that moment. The symbol colour buttons record line and fill colours into UgoChanges objects kept
 * both in listOfChanges and in the Tag of ListDevices' first cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TelroVex
{
  public partial class FrmProjectSettings : Form
  {
    /// <summary>
    /// Walks every model-space object and moves symbols, cables, multileaders and tables to their
    /// target layers, rewriting symbol and cable xrecords on the way. The return value is the flag
    /// that decided between Commit and Abort, so true means the changes were committed.
    /// </summary>
    static bool MoveToLayers(string DwgName, Database db)
    {
      // This flag is never reset between objects, so once one entity has changed, every later
      // symbol also gets its xrecord rewritten and EditPosition called.
      bool modify = false;
      // One XmlDocument is reused for every object; each LoadXml replaces the previous content, so
      // a node taken from one object is not valid after the next object is loaded.
      XmlDocument xml = new XmlDocument();
      try
      {
        string xmlStr;
        ResultBuffer rBuf;
        // A single transaction covers the whole drawing, so the commit or abort at the end applies
        // to every object at once.
        Transaction tr = db.TransactionManager.StartTransaction();
        using (tr)
        {
          try
          {
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            // Enumerating the model-space record yields the ObjectId of every entity in it.
            foreach (ObjectId id in btr)
            {
              DBObject obj = tr.GetObject(id, OpenMode.ForRead);
              if (obj != null)
              {
                ResultBuffer res;

                string strParams = "";

                // Objects without an extension dictionary skip the symbol and cable handling and
                // go straight to the multileader and table checks.
                ObjectId xD = obj.ExtensionDictionary;
                if (xD != ObjectId.Null)
                {
                  DBDictionary xDict = (DBDictionary)tr.GetObject(xD, OpenMode.ForRead);

                  // The symbol key is tested first, so an object that carries it is never examined
                  // for the cable key.
                  if (xDict.Contains(Globals.KeyUGO))
                  {
                    res = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyUGO);
                    if (res != null)
                    {
                      // The first typed value holds the XML text; an empty buffer or malformed XML
                      // throws, which the outer catch turns into an abort of the whole drawing.
                      TypedValue[] outData = res.AsArray();
                      strParams = outData[0].Value.ToString();

                      xml.LoadXml(strParams);
                      XmlNode parameters = xml.DocumentElement;

                      string category_temp = XmlUtils.GetAttributValue(parameters, "category", "");
                      string position_type_temp = XmlUtils.GetAttributValue(parameters, "position_type", "");
                      // GetAttributValue returns the given default "" for a missing attribute,
                      // which is what lets the fallbacks to positText, positNumber and positName
                      // take over.
                      string position_temp = XmlUtils.GetAttributValue(parameters, "acronym", "");
                      if (position_temp == "") position_temp = XmlUtils.GetAttributValue(parameters, "positText", "");
                      string position_number_temp = XmlUtils.GetAttributValue(parameters, "position_number", "");
                      if (position_number_temp == "") position_number_temp = XmlUtils.GetAttributValue(parameters, "positNumber", "");
                      string position_name_temp = XmlUtils.GetAttributValue(parameters, "position_name", "");
                      if (position_name_temp == "") position_name_temp = XmlUtils.GetAttributValue(parameters, "positName", "");
                      string dip_temp = XmlUtils.GetAttributValue(parameters, "address_count", "");
                      string path_temp = XmlUtils.GetAttributValue(parameters, "path", "");
                      // The target layer is the symbol's own "layer" attribute passed through
                      // BaseUtils.LayerName.
                      string Layer2move = BaseUtils.LayerName(XmlUtils.GetAttributValue(parameters, "layer", ""));

                      string acronym_temp = XmlUtils.GetAttributValue(parameters, "acronym", "");

                      if (obj is Entity ent)
                      {
                        // The entity is opened for read, so UpgradeOpen is needed before the layer
                        // is written; it moves only when its layer differs and CheckLayer returns
                        // true.
                        if (ent.Layer != Layer2move && BaseUtils.CheckLayer(db, tr, Layer2move))
                        {
                          ent.UpgradeOpen();
                          ent.Layer = Layer2move;
                          modify = true;
                        }
                      }
                      string posName = position_name_temp;

                      if (modify)
                      {
                        // Nothing in this branch changes an attribute of parameters, so the
                        // xrecord gets back the same XML text it held.
                        xmlStr = parameters.OuterXml;
                        rBuf = new ResultBuffer(new TypedValue(1, xmlStr));
                        BaseUtils.SetXrecordByObject(tr, obj, Globals.KeyUGO, rBuf);

                        // The handle is passed as a decimal string; a handle of hex 2A is sent as
                        // "42".
                        UgoUtils.EditPosition(id.Handle.Value.ToString(),
                          position_temp,
                          position_number_temp,
                          posName,
                          path_temp);
                      }
                      // The position-name layer is read from the settings for each symbol.
                      StructLayer LayerPositName = XmlUtils.GetLayerFromXML(Globals.Const_PositName);
                      // The cast yields null when a symbol is not a block reference, and then
                      // there are no attributes to process.
                      BlockReference file4Upgrade = obj as BlockReference;
                      if (file4Upgrade != null)
                      foreach (var aId in file4Upgrade.AttributeCollection)
                      {
                        // Attribute references are opened for read and upgraded only when one has
                        // to change.
                        AttributeReference attdef = tr.GetObject((ObjectId)aId, OpenMode.ForRead) as AttributeReference;
                        if (attdef != null)
                        {
                          BaseUtils.CheckLayer(db, tr, LayerPositName.LayerName);
                          if (attdef.Layer != LayerPositName.LayerName)
                          {
                            modify = true;
                          }
                          // Only an attribute that was on a different layer gets the position
                          // name and layer.
                          if (attdef.Layer != LayerPositName.LayerName)
                          {
                            attdef.UpgradeOpen();
                            // The attribute text becomes the position name, which is "" when
                            // neither position_name nor positName is present.
                            attdef.TextString = posName;
                            attdef.Layer = LayerPositName.LayerName;
                          }
                        }
                      }
                      // A symbol whose xrecord was read skips the multileader and table checks; if
                      // the xrecord came back null, the object falls through to them.
                      continue;
                    }
                  }
                  else
                  {
                    // Cable data is looked at only when the object has no symbol key.
                    if (xDict.Contains(Globals.KeyCabel))
                    {
                      res = BaseUtils.GetXrecordByObject(tr, obj, Globals.KeyCabel);
                      if (res != null)
                      {
                        TypedValue[] outData = res.AsArray();
                        strParams = outData[0].Value.ToString();
                        xml.LoadXml(strParams);
                        XmlNode Cabels = xml.DocumentElement;
                        if (Cabels == null)
                        {
                          // An empty document root leaves the cable untouched.
                          continue;
                        }

                        string line_name_cabel = XmlUtils.GetAttributValue(Cabels, "line_name", "");
                        string cabelId = XmlUtils.GetAttributValue(Cabels, "id", "");
                        string type = XmlUtils.GetAttributValue(Cabels, "type", "");

                        if (obj is Entity CabelEntity)
                        {
                          // The target layer for a cable comes from its default data for the
                          // stored id and type, not from its own XML.
                          StructCabel CabelTypeInfo = XmlUtils.GetDefaultDataCabel(cabelId, type);
                          if (CabelEntity.Layer != CabelTypeInfo.Layer)
                          {
                            if (BaseUtils.CheckLayer(db, tr, CabelTypeInfo.Layer))
                            {
                              CabelEntity.UpgradeOpen();
                              CabelEntity.Layer = CabelTypeInfo.Layer;
                              // The "Layer" attribute is updated together with the entity, so the
                              // stored XML names the layer the cable now sits on.
                              XmlUtils.SetAttributValue(Cabels, "Layer", CabelTypeInfo.Layer);
                              modify = true;
                            }
                          }

                          StructLineName decodeLineName = LineUtils.DecodeLineName(line_name_cabel);
                          if (modify)
                          {
                            // The changed XML, including the new Layer attribute, is stored back
                            // under the cable key, replacing the xrecord that was read.
                            xmlStr = Cabels.OuterXml;
                            res = new ResultBuffer(new TypedValue(1, xmlStr));
                            BaseUtils.SetXrecordByObject(tr, obj, Globals.KeyCabel, res);
                          }
                          continue;
                        }

                      }
                    }
                  }
                }
                // Multileaders and tables go to fixed layers named by Globals constants; this is
                // reached for objects without an extension dictionary or without readable symbol
                // or cable data.
                if (obj is MLeader)
                {
                  MLeader MLeaderEntity = obj as MLeader;
                  string Layer2move = BaseUtils.LayerName(Globals.Const_Leads);
                  if (MLeaderEntity.Layer != Layer2move && BaseUtils.CheckLayer(db, tr, Layer2move))
                  {
                    MLeaderEntity.UpgradeOpen();
                    MLeaderEntity.Layer = Layer2move;
                    modify = true;
                  };
                }
                else
                {
                  if (obj is Table)
                  {
                    Table TableEntity = obj as Table;
                    string Layer2move = BaseUtils.LayerName(Globals.Const_Tables);
                    if (TableEntity.Layer != Layer2move && BaseUtils.CheckLayer(db, tr, Layer2move))
                    {
                      TableEntity.UpgradeOpen();
                      TableEntity.Layer = Layer2move;
                      modify = true;
                    };
                  }
                }
              }
            }
          }
          catch
          {
            // The exception is swallowed, so the caller sees only false, the same result as a
            // drawing that needed no change.
            modify = false;
          }
          // All moves in the drawing commit together or not at all. An exception partway through
          // aborts every change.
          if (modify)
          {
            tr.Commit();
          }
          else
          {
            tr.Abort();
          }
        }
      }
      finally
      {
        // Drops the reference to the shared document once the transaction is done, whichever way
        // it ended.
        xml = null;
      }
      return modify;
    }


    /// <summary>
    /// This runs for each formatted cell, so every repaint recomputes the row's swatch; ShowColor
    /// uses only the row index.
    /// </summary>
    void dgvLayers_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      int rowIndex = e.RowIndex;
      int colindex = e.ColumnIndex;
      ShowColor(rowIndex, colindex);
    }
    /// <summary>
    /// Reads the row's LayerColor value as a colour index and paints the ColorBox button cell in
    /// the matching RGB colour.
    /// </summary>
    void ShowColor(int RowIndex, int ColumnIndex)
    {
      string color;

      DataGridViewComboBoxCell devCombo = (DataGridViewComboBoxCell)dgvLayers.Rows[RowIndex].Cells["LayerColor"];

      // The cell holds either a CComboBoxItemColor, stored by LastColumnComboSelectionChanged, or
      // an index string, stored by LayerColor_OnFormClosing.
      if (devCombo.Value is CComboBoxItemColor)
      {
        CComboBoxItemColor tagTmp = (CComboBoxItemColor)devCombo.Value;
        color = (string)tagTmp.Value;
      }
      else
      {
        color = (string)devCombo.Value;
        // Mono's list cell holds the picked colour's name, not the item.
        foreach (CComboBoxItemColor item in devCombo.Items) if (item.Text == color) color = (string)item.Value;
      }

      // An empty or null value leaves the swatch as it is.
      if (!string.IsNullOrEmpty(color))
      {
        // The value must be a decimal number from 0 to 255; "7" gives 7, while "300" or a
        // non-numeric string throws out of the formatting handler.
        byte colourbyte = byte.Parse(color);

        StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(colourbyte);
        DataGridViewButtonCell colorBox = (DataGridViewButtonCell)dgvLayers.Rows[RowIndex].Cells["ColorBox"];

        // Fore, back and both selection colours are all set to one colour so the button reads as a
        // solid swatch, even when it is selected. Flat, not Popup: Mono's button cell refuses Popup.
        colorBox.FlatStyle = FlatStyle.Flat;
        colorBox.Style.BackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        colorBox.Style.ForeColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        colorBox.Style.SelectionBackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        colorBox.Style.SelectionForeColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
      }
    }
    /// <summary>
    /// The cell position is taken from CurrentCell rather than from the event arguments.
    /// </summary>
    void dgvLayers_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
      int rowIndex = dgvLayers.CurrentCell.RowIndex;
      int colindex = dgvLayers.CurrentCell.ColumnIndex;

      // Only a click in a button column opens the dialog; row index -1 is excluded.
      if (dgvLayers.Columns[colindex] is DataGridViewButtonColumn && rowIndex != -1)
      {
        FrmColorSelect layerColorDialog = new FrmColorSelect();
        layerColorDialog.FormClosing += new FormClosingEventHandler(LayerColor_OnFormClosing);
        // The dialog is modeless, so this returns at once and the picked colour is applied in
        // LayerColor_OnFormClosing.
        Application.ShowModelessDialog(layerColorDialog);
      }
    }
    private void LayerColor_OnFormClosing(object sender, FormClosingEventArgs e)
    {
      FrmColorSelect layerColorDialog = sender as FrmColorSelect;

      // Any result other than OK leaves the grid unchanged.
      if (layerColorDialog.DialogResult == DialogResult.OK)
      {
        byte setColor = layerColorDialog.SelectedColor;

        // The row is read when the dialog closes, so if the user moved to another row while it was
        // open, that row gets the colour.
        int rowIndex = dgvLayers.CurrentCell.RowIndex;
        DataGridViewComboBoxCell devCombo = (DataGridViewComboBoxCell)dgvLayers.Rows[rowIndex].Cells["LayerColor"];

        // When the index is not found among the items, a new item is added whose name is the
        // colour in hex; RGB 255,128,16 gives "#FF8010".
        if (devCombo.Items.IndexOf(setColor.ToString()) < 0)
        {
          StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(setColor);
          string colorName = "#" + rgb.Red.ToString("X") + rgb.Green.ToString("X") + rgb.Blue.ToString("X");
          devCombo.Items.Add(new CComboBoxItemColor(colorName, setColor.ToString(), Color.White));
        }
        // The value is stored as the index string, which ShowColor resolves through its string
        // branch.
        devCombo.Value = setColor.ToString();
        // Repainting the grid raises CellFormatting, which calls ShowColor and updates the swatch.
        dgvLayers.Invalidate();
      }
    }

    /// <summary>
    /// Repainting after any value change makes the ColorBox swatches follow the new values.
    /// </summary>
    void dgvLayers_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      dgvLayers.Invalidate();
    }

    void dgvLayers_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      // Mono's list editor opens with no item chosen (it looks for the cell's text among the items)
      // and stores "" when left without a pick: the item the cell shows is chosen.
      if (e.Control is ComboBox && (e.Control as ComboBox).SelectedIndex < 0)
        foreach (object item in (e.Control as ComboBox).Items) if (item.ToString() == Convert.ToString(dgvLayers.CurrentCell.Value)) (e.Control as ComboBox).SelectedItem = item;
      // Only the editor for column 3 gets the selection handler.
      if (dgvLayers.CurrentCell.ColumnIndex == 3)
      {
        ComboBox comboBox = e.Control as ComboBox;
        if (comboBox != null)
        {
          // The grid can hand out the same editing control again, so the handler is removed before
          // it is added to keep it from being attached twice.
          comboBox.SelectedIndexChanged -= LastColumnComboSelectionChanged;
          comboBox.SelectedIndexChanged += LastColumnComboSelectionChanged;
        }
      }
    }
    /// <summary>
    /// Updates the swatch as soon as a colour is picked in the list, before the edit is committed.
    /// </summary>
    private void LastColumnComboSelectionChanged(object sender, EventArgs e)
    {
      Point current = dgvLayers.CurrentCellAddress;
      DataGridViewComboBoxEditingControl combobox = sender as DataGridViewComboBoxEditingControl;

      // The text shown in the editor is matched against item Text to find the picked item.
      string colorItem = combobox.EditingControlFormattedValue.ToString();

      int rowIndex = dgvLayers.CurrentCell.RowIndex;
      int colindex = dgvLayers.CurrentCell.ColumnIndex;

      DataGridViewComboBoxCell devCombo = (DataGridViewComboBoxCell)dgvLayers.Rows[rowIndex].Cells["LayerColor"];

      foreach (CComboBoxItemColor tag in devCombo.Items)
      {
        if (tag.Text == colorItem)
        {
          // The item object itself becomes the cell value, so ShowColor takes its
          // CComboBoxItemColor branch.
          devCombo.Value = tag;
          break;
        }
      }
      ShowColor(rowIndex, colindex);
    }
    /// <summary>
    /// Counts the nodes at every depth; two roots, the first with three children, give 2 + 3 = 5.
    /// </summary>
    int GetNodeCount(TreeNodeCollection Nodes)
    {
      int count = 0;
      foreach (TreeNode tn in Nodes)
      {
        count++;
        count += GetNodeCount(tn.Nodes);
      }
      return count;
    }





    /// <summary>
    /// Opens a colour dialog that allows a by-layer choice; the pick is applied to the symbols'
    /// line colour in UgoColor_OnFormClosing.
    /// </summary>
    private void btnUGOColour_Click(object sender, EventArgs e)
    {

      FrmColorSelect colorDialog = new FrmColorSelect();
      colorDialog.byLayer = true;
      colorDialog.FormClosing += new FormClosingEventHandler(UgoColor_OnFormClosing);
      Application.ShowModelessDialog(colorDialog);


    }

    /// <summary>
    /// Same as btnUGOColour_Click, but the pick goes to the fill colour through
    /// UgoFillColor_OnFormClosing.
    /// </summary>
    private void btnUGOColour_F_Click(object sender, EventArgs e)
    {
      FrmColorSelect colorDialog = new FrmColorSelect();
      colorDialog.byLayer = true;
      colorDialog.FormClosing += new FormClosingEventHandler(UgoFillColor_OnFormClosing);
      Application.ShowModelessDialog(colorDialog);
    }

    /// <summary>
    /// Applies a picked line colour to one of three scopes, chosen in order: every row when nothing
    /// is current in ListDevices and nothing is selected in listView_UGO, the rows matching the
    /// selected list items when no grid row is selected, and otherwise the symbol in
    /// lastChoosenUgo.
    /// </summary>
    private void UgoColor_OnFormClosing(object sender, FormClosingEventArgs e)
    {
      FrmColorSelect colorDialog = sender as FrmColorSelect;

      if (colorDialog.DialogResult == DialogResult.OK)
      {
        // In this scope only UgoColor is set; "By layer" is turned into 256 here as it is in
        // the other scopes.
        if (ListDevices.CurrentCell == null && listView_UGO.SelectedItems.Count == 0)
        {
          byte setColor = colorDialog.SelectedColor;
          var isLayer = colorDialog.isLayer;

          StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(setColor);
          string colorName = "#" + rgb.Red.ToString("X") + rgb.Green.ToString("X") + rgb.Blue.ToString("X");

          // Every row's cell 0 Tag must hold a UgoChanges.
          foreach (DataGridViewRow row in ListDevices.Rows)
          {
            int rowNum = row.Cells[0].RowIndex;

            UgoChanges curr = (UgoChanges)row.Cells[0].Tag;
            curr.UgoColor = isLayer ? (short)256 : setColor;
            ListDevices[0, rowNum].Tag = curr;
            string ugoId = curr.id;
            // Entries in listOfChanges are matched by id, so each symbol appears there once.
            UgoChanges ugoEntryExist = listOfChanges.Find(item => item.id == ugoId);
            if (ugoEntryExist == null)
            {
              listOfChanges.Add(curr);
            }
            else
            {
              // The row's own object replaces the entry, so the list and the row tag then share
              // one object.
              listOfChanges[listOfChanges.IndexOf(ugoEntryExist)] = curr;
            }
          }

          // The button shows the "By layer" label on the system control colour, or the hex name on
          // the picked colour.
          if (isLayer)
          {
            btnUGOColour.Text = "По слою";
            btnUGOColour.BackColor = SystemColors.Control;
          }
          else
          {
            btnUGOColour.Text = colorName;
            btnUGOColour.BackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
          }
          return;
        }

        if (listView_UGO.SelectedItems.Count > 0 && ListDevices.SelectedRows.Count == 0)
        {
          byte setColor = colorDialog.SelectedColor;
          var isLayer = colorDialog.isLayer;

          StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(setColor);
          string colorName = "#" + rgb.Red.ToString("X") + rgb.Green.ToString("X") + rgb.Blue.ToString("X");

          // Ids come from the Tags of the selected list items, which must be UgoChanges.
          List<string> ugoIds = new List<string>();
          foreach (ListViewItem li in listView_UGO.SelectedItems)
          {
            ugoIds.Add((li.Tag as UgoChanges).id);
          }

          List<UgoChanges> uComboItems = new List<UgoChanges>();
          // Only rows whose tag id is among the selected ids are changed.
          foreach (DataGridViewRow row in ListDevices.Rows)
          {
            if (ugoIds.Contains((row.Cells[0].Tag as UgoChanges).id))
            {
              uComboItems.Add((UgoChanges)row.Cells[0].Tag);
            }
          }

          foreach (UgoChanges curr in uComboItems)
          {
            string ugoId = curr.id;

            UgoChanges ugoEntryExist = listOfChanges.Find(item => item.id == ugoId);

            if (ugoEntryExist == null)
            {
              // Settings for a symbol not yet in listOfChanges are looked up by id in the settings
              // XML.
              XmlNode ugoTag = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + ugoId + "']");
              if (ugoTag != null)
              {
                // Both height attributes are read straight from the node, so each must be present.
                string cabel_height = ugoTag.Attributes["cabling_height"].Value;
                string mount_height = ugoTag.Attributes["mounting_height"].Value;

                // A new entry gets the pick as both line and fill colour, while an existing entry
                // only has its line colour changed.
                short defaultColor = setColor;
                short defaultcolorF = setColor;
                if (isLayer) { defaultColor = 256; defaultcolorF = 256; }

                string category = XmlUtils.GetAttributValue(ugoTag, "category", "");
                string name = XmlUtils.GetAttributValue(ugoTag, "name", "");

                listOfChanges.Add(new UgoChanges(name, ugoId, category, cabel_height, mount_height, defaultColor, defaultcolorF));
                lastChoosenUgo = listOfChanges.Find(item => item.id == ugoId);
                // The row found by id gets the new entry as its tag, and lastChoosenUgo points to
                // it.
                this.ListDevices[0, FindRowIndexById(ugoId)].Tag = lastChoosenUgo;
              }
              else
              {
                // Without a settings node, the new entry is built from the row's own UgoChanges.
                string name = curr.name;
                string category = curr.category;
                string mount_height = curr.mount_height;
                string cabel_height = curr.cabel_height;

                short defaultColor = setColor;
                short defaultcolorF = setColor;
                if (isLayer) { defaultColor = 256; defaultcolorF = 256; }

                listOfChanges.Add(new UgoChanges(name, ugoId, category, cabel_height, mount_height, defaultColor, defaultcolorF));
                lastChoosenUgo = listOfChanges.Find(item => item.id == ugoId);
                this.ListDevices[0, FindRowIndexById(ugoId)].Tag = lastChoosenUgo;
              }
            }
            else
            {
              // An existing entry gets the picked index, or 256 when "By layer" was picked.
              ugoEntryExist.UgoColor = isLayer ? (short)256 : setColor;
            }
          }


          if (isLayer)
          {
            btnUGOColour.Text = "По слою";
            btnUGOColour.BackColor = SystemColors.Control;
          }
          else
          {
            btnUGOColour.Text = colorName;
            btnUGOColour.BackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
          }

          return;
        }

        // The third scope needs lastChoosenUgo set and at least one selected row in ListDevices.
        byte setColor1 = colorDialog.SelectedColor;
        var isLayer1 = colorDialog.isLayer;

        if (isLayer1)
        {
          btnUGOColour.Text = "По слою";
          btnUGOColour.BackColor = SystemColors.Control;
        }
        else
        {
          StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(setColor1);
          string colorName = "#" + rgb.Red.ToString("X") + rgb.Green.ToString("X") + rgb.Blue.ToString("X");
          btnUGOColour.Text = colorName;
          btnUGOColour.BackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        }

        // The entry for the last chosen symbol is updated in place or added to listOfChanges.
        string LastUgoId = lastChoosenUgo.id;
        UgoChanges ugoEntryExist1 = listOfChanges.Find(item => item.id == LastUgoId);

        if (ugoEntryExist1 == null)
        {
          string name = lastChoosenUgo.name;
          string category = lastChoosenUgo.category;

          string cabel_height = lastChoosenUgo.cabel_height;
          string mount_height = lastChoosenUgo.mount_height;

          short defaultColor = setColor1;
          short defaultcolorF = setColor1;
          if (isLayer1) { defaultColor = 256; defaultcolorF = 256; }

          listOfChanges.Add(new UgoChanges(name, LastUgoId, category, cabel_height, mount_height, defaultColor, defaultcolorF));
          lastChoosenUgo = listOfChanges.Find(item => item.id == LastUgoId);
          this.ListDevices[0, ListDevices.SelectedRows[0].Index].Tag = lastChoosenUgo;
        }
        else
        {
          ugoEntryExist1.UgoColor = isLayer1 ? (short)256 : setColor1;
          lastChoosenUgo = listOfChanges.Find(item => item.id == LastUgoId);
        }

        // The first selected row's tag is set to the entry now held in listOfChanges.
        this.ListDevices[0, ListDevices.SelectedRows[0].Index].Tag = lastChoosenUgo;
      }
    }
    /// <summary>
    /// Same three scopes as UgoColor_OnFormClosing, but it sets the fill colour, UgoColorF, and
    /// updates btnUGOColour_F.
    /// </summary>
    private void UgoFillColor_OnFormClosing(object sender, FormClosingEventArgs e)
    {
      FrmColorSelect colorDialog = sender as FrmColorSelect;

      if (colorDialog.DialogResult == DialogResult.OK)
      {
        if (ListDevices.CurrentCell == null && listView_UGO.SelectedItems.Count == 0)
        {
          byte setColor = colorDialog.SelectedColor;
          var isLayer = colorDialog.isLayer;

          StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(setColor);
          string colorName = "#" + rgb.Red.ToString("X") + rgb.Green.ToString("X") + rgb.Blue.ToString("X");

          foreach (DataGridViewRow row in ListDevices.Rows)
          {
            int rowNum = row.Cells[0].RowIndex;

            UgoChanges curr = (UgoChanges)row.Cells[0].Tag;
            // In the first scope only the fill colour of each row changes; 256 stands for "By
            // layer".
            curr.UgoColorF = isLayer ? (short)256 : setColor;
            ListDevices[0, rowNum].Tag = curr;

            string ugoId = curr.id;
            UgoChanges ugoEntryExist = listOfChanges.Find(item => item.id == ugoId);

            if (ugoEntryExist == null)
            {
              listOfChanges.Add(curr);
            }
            else
            {
              listOfChanges[listOfChanges.IndexOf(ugoEntryExist)] = curr;
            }
          }

          if (isLayer)
          {
            btnUGOColour_F.Text = "По слою";
            btnUGOColour_F.BackColor = SystemColors.Control;
          }
          else
          {
            btnUGOColour_F.Text = colorName;
            btnUGOColour_F.BackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
          }
          return;
        }

        if (listView_UGO.SelectedItems.Count > 0 && ListDevices.SelectedRows.Count == 0)
        {
          byte setColor = colorDialog.SelectedColor;
          var isLayer = colorDialog.isLayer;

          StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(setColor);
          string colorName = "#" + rgb.Red.ToString("X") + rgb.Green.ToString("X") + rgb.Blue.ToString("X");

          List<string> ugoIds = new List<string>();
          foreach (ListViewItem li in listView_UGO.SelectedItems)
          {
            ugoIds.Add((li.Tag as UgoChanges).id);
          }

          List<UgoChanges> uComboItems = new List<UgoChanges>();
          foreach (DataGridViewRow row in ListDevices.Rows)
          {
            if (ugoIds.Contains((row.Cells[0].Tag as UgoChanges).id))
            {
              uComboItems.Add((UgoChanges)row.Cells[0].Tag);
            }
          }

          foreach (UgoChanges curr in uComboItems)
          {
            string ugoId = curr.id;

            UgoChanges ugoEntryExist = listOfChanges.Find(item => item.id == ugoId);

            if (ugoEntryExist == null)
            {
              XmlNode ugoTag = Globals.xmlSettings.SelectSingleNode("//UGO[@id='" + ugoId + "']");
              if (ugoTag != null)
              {
                string cabel_height = ugoTag.Attributes["cabling_height"].Value;
                string mount_height = ugoTag.Attributes["mounting_height"].Value;

                // A new entry keeps the line colour from the settings "color" attribute, which
                // must parse as a short, and gets the pick as its fill colour.
                short defaultColor = short.Parse(ugoTag.Attributes["color"].Value);
                short defaultcolorF = setColor;
                // A "By layer" pick sets both colours of a new entry to 256, including the line
                // colour just read.
                if (isLayer) { defaultColor = 256; defaultcolorF = 256; }

                string category = XmlUtils.GetAttributValue(ugoTag, "category", "");
                string name = XmlUtils.GetAttributValue(ugoTag, "name", "");

                listOfChanges.Add(new UgoChanges(name, ugoId, category, cabel_height, mount_height, defaultColor, defaultcolorF));
                lastChoosenUgo = listOfChanges.Find(item => item.id == ugoId);
                this.ListDevices[0, FindRowIndexById(ugoId)].Tag = lastChoosenUgo;
              }
              else
              {
                string name = curr.name;
                string category = curr.category;
                string mount_height = curr.mount_height;
                string cabel_height = curr.cabel_height;

                // Without a settings node, the line colour comes from the row's own UgoChanges.
                short defaultColor = curr.UgoColor;
                short defaultcolorF = setColor;
                if (isLayer) { defaultColor = 256; defaultcolorF = 256; }

                listOfChanges.Add(new UgoChanges(name, ugoId, category, cabel_height, mount_height, defaultColor, defaultcolorF));
                lastChoosenUgo = listOfChanges.Find(item => item.id == ugoId);
                this.ListDevices[0, FindRowIndexById(ugoId)].Tag = lastChoosenUgo;
              }
            }
            else
            {
              // An existing entry only has its fill colour changed.
              ugoEntryExist.UgoColorF = isLayer ? (short)256 : setColor;
            }
          }

          if (isLayer)
          {
            btnUGOColour_F.Text = "По слою";
            btnUGOColour_F.BackColor = SystemColors.Control;
          }
          else
          {
            btnUGOColour_F.Text = colorName;
            btnUGOColour_F.BackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
          }

          return;
        }

        byte setColor1 = colorDialog.SelectedColor;
        var isLayer1 = colorDialog.isLayer;

        if (isLayer1)
        {
          btnUGOColour_F.Text = "По слою";
          btnUGOColour_F.BackColor = SystemColors.Control;
        }
        else
        {
          StructRGB rgb = UtilsGraphic.ColorByte_To_RGB(setColor1);
          string colorName = "#" + rgb.Red.ToString("X") + rgb.Green.ToString("X") + rgb.Blue.ToString("X");
          btnUGOColour_F.Text = colorName;
          btnUGOColour_F.BackColor = Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        }
        string LastUgoId = lastChoosenUgo.id;
        UgoChanges ugoEntryExist1 = listOfChanges.Find(item => item.id == LastUgoId);

        if (ugoEntryExist1 == null)
        {
          string name = lastChoosenUgo.name;
          string category = lastChoosenUgo.category;

          string cabel_height = lastChoosenUgo.cabel_height;
          string mount_height = lastChoosenUgo.mount_height;

          // The line colour of a new entry comes from lastChoosenUgo, so only the fill colour
          // takes the pick.
          short defaultColor = lastChoosenUgo.UgoColor;
          short defaultcolorF = setColor1;
          if (isLayer1) { defaultColor = 256; defaultcolorF = 256; }

          listOfChanges.Add(new UgoChanges(name, LastUgoId, category, cabel_height, mount_height, defaultColor, defaultcolorF));
          lastChoosenUgo = listOfChanges.Find(item => item.id == LastUgoId);
          this.ListDevices[0, ListDevices.SelectedRows[0].Index].Tag = lastChoosenUgo;
        }
        else
        {
          ugoEntryExist1.UgoColorF = isLayer1 ? (short)256 : setColor1;
          lastChoosenUgo = listOfChanges.Find(item => item.id == LastUgoId);
        }

        // The first selected row's tag is set to the entry now held in listOfChanges.
        this.ListDevices[0, ListDevices.SelectedRows[0].Index].Tag = lastChoosenUgo;
      }
    }
  }
}
