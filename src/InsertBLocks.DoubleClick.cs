/*
 * Handles double-clicks in the three device grids and switches the preview image when the
 * fake_space checkbox changes, and can look up the ObjectId of a dimension arrowhead block. Each
 * double-click handler selects the first cell of the clicked row and then calls
 * BtnInsertBlock_Click with null arguments, so insertion works from the current grid selection.
 * The checkbox handler reads LastUgoData, sets new_equipment_fake and shows the matching image,
 * first from Globals._ImageListUgo and otherwise from a file under the install path's Images
 * folder.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Security.Cryptography;
using Exception = System.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using Image = System.Drawing.Image;
using WFA = System.Windows.Forms.Application;

namespace TelroVex
{
    public partial class InsertBLocks : Form
    {
        /// <summary>
        /// Setting DIMBLK to newArrName makes AutoCAD load that arrowhead block definition into the
        /// drawing, so once the old value is restored the block can be found by name in the block
        /// table.
        /// </summary>
        private static ObjectId GetArrowObjectId(string newArrName)

        {
            ObjectId arrowId = ObjectId.Null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // Change AutoCAD settings just to fool it
            string curArrName = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DIMBLK")
                as string;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("DIMBLK", newArrName);
            // Restore the current setting; an empty DIMBLK (the default arrow) is set back with "."
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("DIMBLK", curArrName.Length > 0 ? curArrName : ".");
            // Find the block matching the current setting
            // (or the same one, if nothing was reset)
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // The transaction only reads the block table; committing it just closes it.
                arrowId = bt[newArrName];
                tr.Commit();
            }
            return arrowId;
        }
        #region Insert block
        private void ListDevices_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Both sender and event args are passed as null, so the insert handler has to get the
            // device from this selection rather than from its parameters.
            ListDevices[0, e.RowIndex].Selected = true;
            BtnInsertBlock_Click(null, null);
        }

        private void ListFavoriteDevice_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            ListFavoriteDevices[0, e.RowIndex].Selected = true;
            BtnInsertBlock_Click(null, null);
        }

        private void ListLastDevices_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            ListLastDevices[0, e.RowIndex].Selected = true;
            BtnInsertBlock_Click(null, null);
        }

        private void fake_space_CheckedChanged(object sender, System.EventArgs e)
        {
            // The cache key is the tag, or the name attribute when tag is empty, plus "-1" for the
            // fake image and "-0" for the normal one; for example, tag "K1" with the box checked
            // looks up "K1-1".
            string tag = XmlUtils.GetAttributValue(LastUgoData, "tag", "");
            if (tag == "")
            {
                tag = XmlUtils.GetAttributValue(LastUgoData, "name", "");
            }
            string name = "";
            if (fake_space.Checked)
            {
                new_equipment_fake = true;
                // The fake view uses the image node with image_type 3. If that node is absent, the
                // flag is still set but the preview stays as it was.
                XmlNode sp_v_2 = LastUgoData.SelectSingleNode("images").SelectSingleNode("*[@image_type='3']");
                if (sp_v_2 != null)
                {
                    // Hyphens in the stored name become underscores to form the file name under
                    // Images.
                    name = sp_v_2.Attributes["name"].Value.ToString().Replace("-", "_");
                    Image imageout;
                    if (Globals._ImageListUgo.TryGetValue(tag + "-1", out imageout))
                    {
                        UGOImage.Image = imageout;
                    }
                    else
                    {
                        if (File.Exists(Globals.install_path + "\\Images\\" + name))
                        {
                            UGOImage.Image = Image.FromStream(File.OpenRead(Globals.install_path + "\\Images\\" + name));
                        }
                    }
                }
            }
            else
            {
                new_equipment_fake = false;
                // The normal view uses the image node with image_type 2.
                name = LastUgoData.SelectSingleNode("images").SelectSingleNode("*[@image_type='2']").Attributes["name"].Value.ToString().Replace("-", "_");
                Image imageout;
                if (Globals._ImageListUgo.TryGetValue(tag + "-0", out imageout))
                {
                    UGOImage.Image = imageout;
                }
                else
                {
                    if (File.Exists(Globals.install_path + "\\Images\\" + name))
                    {
                        UGOImage.Image = Image.FromStream(File.OpenRead(Globals.install_path + "\\Images\\" + name));
                    }
                }
            }
        }
        #endregion
    }
}
