/*
 * Draws sheet frames and title blocks for report sheets into an AutoCAD database and fills them
 * with fixed labels and with values looked up by key from a list of ClassValueList entries. Line
 * work and fixed text go into a BlockTableRecord passed in by the caller. Editable values are
 * attached as AttributeReference objects to a BlockReference. The main frame has two layouts: a
 * five-row title block 40 units high and a six-row one 55 units high, chosen by how many values
 * the list holds. LittleTable_Draw builds its own uniquely named block with a smaller title block,
 * inserts it into the current space and attaches the page attributes. Every object created here is
 * registered with the caller's Transaction, so nothing persists until the caller commits it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using g = Autodesk.AutoCAD.GraphicsInterface;

namespace TelroVex
{
    /// <summary>
    /// Hard-coded offsets assume a fixed grid. The title block runs from x = MaxX - 190 to MaxX -
    /// 5, which makes it 185 units wide. The inner frame is 20 units in from the left edge and 5
    /// units in from the other edges. The binding strip at the left lies between x = 5 and x = 20.
    /// All points are relative to the block's own origin at the sheet's lower-left corner.
    /// </summary>
    static class Rep_Select
    {
        public static List<SectionRecord> ReportSectionList = null;
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. LittleTable_Draw appends this to
        /// Globals.KeyReport so that every call defines a block with a new name.
        /// </summary>
        public static string GenerateID()
        {
            return System.Guid.NewGuid().ToString("N");
        }
        /// <summary>
        /// Draws only the sheet's outer rectangle from (0,0) to (MaxX,MaxY). It adds no inner
        /// frame, title block or text. The lines go on the layer named by the frames entry of the
        /// XML settings.
        /// </summary>
        public static void Frame_for_KP_Draw(Database db, Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID)
        {
            StructLayer LayerFrame = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
            // The layer is checked in the database before any line is given its name, so the lines
            // below never reference a layer that CheckLayer has not yet handled.
            BaseUtils.CheckLayer(db, tr, LayerFrame.LayerName);
            // The four sides are drawn in order bottom, right, top, left. Each is a separate Line
            // entity rather than one closed polyline.
            InnerAddLine(btrRecord, tr, new Point3d(0, 0, 0), new Point3d(MaxX, 0, 0), LayerFrame.LayerName);
            InnerAddLine(btrRecord, tr, new Point3d(MaxX, 0, 0), new Point3d(MaxX, MaxY, 0), LayerFrame.LayerName);
            InnerAddLine(btrRecord, tr, new Point3d(MaxX, MaxY, 0), new Point3d(0, MaxY, 0), LayerFrame.LayerName);
            InnerAddLine(btrRecord, tr, new Point3d(0, MaxY, 0), new Point3d(0, 0, 0), LayerFrame.LayerName);
           
        }
        //формы
        public static void Frame_Draw(Database db, Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID, List<ClassValueList> ValueList, string format)
        {
            // The split is by count only. For example, 59 entries give the five-row _5 frame, and
            // 60 or more give the six-row _3 frame.
            if (ValueList.Count<60)
            {BigFrame_Draw_5(db, tr, btrRecord, MaxX, MaxY, TextStyleID);
            // The drawing always comes before the fill. If the Fill method returns early because
            // the list is too short, the frame lines and fixed labels are still present. For
            // example, 10 entries draw the full _5 frame, and BigFrame_Fill_5 then writes nothing.
            BigFrame_Fill_5(db, tr, btrRecord, MaxX, MaxY, TextStyleID, ValueList, format);}
            else
            {BigFrame_Draw_3(db, tr, btrRecord, MaxX, MaxY, TextStyleID);
            // The six-row layout is filled with the _3 keys. It needs at least 48 entries, or
            // BigFrame_Fill_3 returns without adding text.
            BigFrame_Fill_3(db, tr, btrRecord, MaxX, MaxY, TextStyleID, ValueList, format);}
         }
        /// <summary>
        /// Draws the five-row frame. It consists of the outer sheet edge, the inner frame, a title
        /// block 40 units high between y = 5 and y = 45, and the left binding strip. It finishes by
        /// calling BigTable_Fill, which places the column and cell captions.
        /// </summary>
        public static void BigFrame_Draw_5(Database db, Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID)
            {
                StructLayer LayerFrame = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                BaseUtils.CheckLayer(db, tr, LayerFrame.LayerName);
                // The outer border lies on the sheet edge itself, from (0,0) to (MaxX,MaxY).
                InnerAddLine(btrRecord, tr, new Point3d(0, 0, 0), new Point3d(MaxX, 0, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(MaxX, 0, 0), new Point3d(MaxX, MaxY, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(MaxX, MaxY, 0), new Point3d(0, MaxY, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(0, MaxY, 0), new Point3d(0, 0, 0), LayerFrame.LayerName); //рамка
                // The inner frame leaves a 20-unit margin on the left and 5 units elsewhere. For
                // example, MaxX = 420 and MaxY = 297 give an inner rectangle from (20,5) to
                // (415,292).
                InnerAddLine(btrRecord, tr, new Point3d(20, 5, 0), new Point3d(MaxX - 5, 5, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, 5, 0), new Point3d(MaxX - 5, MaxY - 5, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, MaxY - 5, 0), new Point3d(20, MaxY - 5, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(20, MaxY - 5, 0), new Point3d(20, 5, 0), LayerFrame.LayerName); //рамка
                // This is the top edge of the title block at y = 45. It spans the full 185-unit
                // width from MaxX - 5 back to MaxX - 190.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, 45, 0), new Point3d(MaxX - 190, 45, 0), LayerFrame.LayerName);//таблица 
                // The title block's left edge at MaxX - 190 is drawn only when MaxX exceeds 210.
                // At MaxX = 210 that edge would be x = 20, exactly on the inner frame line already
                // drawn, so no second line is added there.
                if (MaxX - 210 > 0)
                    InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 45, 0), new Point3d(MaxX - 190, 5, 0), LayerFrame.LayerName);//таблица  
                // Row lines every 5 units cross only the first 65 units of the title block, from
                // MaxX - 190 to MaxX - 125. The line at y = 30 (drawn separately) crosses the
                // whole width and separates the upper rows from the lower band.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 40, 0), new Point3d(MaxX - 190 + 65, 40, 0), LayerFrame.LayerName);//таблица  
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 35, 0), new Point3d(MaxX - 190 + 65, 35, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, 30, 0), new Point3d(MaxX - 190, 30, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 25, 0), new Point3d(MaxX - 190 + 65, 25, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 20, 0), new Point3d(MaxX - 190 + 65, 20, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 15, 0), new Point3d(MaxX - 190 + 65, 15, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 10, 0), new Point3d(MaxX - 190 + 65, 10, 0), LayerFrame.LayerName);//таблица 
                // The column lines sit at offsets 10, 20, 30, 40, 55 and 65, giving widths of 10,
                // 10, 10, 10, 15 and 10. The lines at 10 and 30 stop at y = 30, so below that line
                // the first two pairs of columns merge into 20-unit cells.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 10, 45, 0), new Point3d(MaxX - 190 + 10, 30, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 20, 45, 0), new Point3d(MaxX - 190 + 20, 5, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 30, 45, 0), new Point3d(MaxX - 190 + 30, 30, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 40, 45, 0), new Point3d(MaxX - 190 + 40, 5, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 55, 45, 0), new Point3d(MaxX - 190 + 55, 5, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 65, 45, 0), new Point3d(MaxX - 190 + 65, 5, 0), LayerFrame.LayerName);//таблица 
                // The right end of the block is set off by a vertical at MaxX - 55 below y = 30.
                // Horizontals at 25 and 20 and verticals at MaxX - 40 and MaxX - 25 split the band
                // from 20 to 30 into three cells, 15, 15 and 20 units wide.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 55, 30, 0), new Point3d(MaxX - 55, 5, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 55, 25, 0), new Point3d(MaxX - 5, 25, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 55, 20, 0), new Point3d(MaxX - 5, 20, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 40, 20, 0), new Point3d(MaxX - 40, 30, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 25, 20, 0), new Point3d(MaxX - 25, 30, 0), LayerFrame.LayerName);//таблица 
                // In the binding strip, the lower part between x = 8 and x = 20 has a divider at x
                // = 13 and rows at y = 5, 30, 65 and 90. The upper part between x = 5 and x = 20
                // runs from y = 90 to y = 155, with dividers at x = 10 and x = 15 and rows at 110,
                // 130 and 145.
                InnerAddLine(btrRecord, tr, new Point3d(5, 90, 0), new Point3d(20, 90, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(8, 5, 0), new Point3d(20, 5, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(8, 30, 0), new Point3d(20, 30, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(8, 65, 0), new Point3d(20, 65, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(13, 5, 0), new Point3d(13, 90, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(8, 5, 0), new Point3d(8, 90, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(5, 90, 0), new Point3d(5, 155, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(10, 90, 0), new Point3d(10, 155, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(15, 90, 0), new Point3d(15, 155, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(10, 110, 0), new Point3d(20, 110, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(10, 130, 0), new Point3d(20, 130, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(10, 145, 0), new Point3d(20, 145, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(5, 155, 0), new Point3d(20, 155, 0), LayerFrame.LayerName);//левая таблица 
                // Passing 5 lowers the header captions by 5 units. That places them in this
                // layout's header row between y = 30 and y = 35, instead of the row between 35 and
                // 40 used by the taller layout.
                BigTable_Fill(db, tr, btrRecord, MaxX, TextStyleID,LayerFrame.LayerName, 5);
            }
            /// <summary>
            /// Draws the six-row frame. The edges, inner frame and binding strip are the same as in
            /// BigFrame_Draw_5, but the title block is 55 units high, between y = 5 and y = 60. It
            /// has one more row of cells, and its right-hand area is split by full-width lines at
            /// 50, 35 and 20.
            /// </summary>
            public static void BigFrame_Draw_3(Database db, Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID)//формат 3 без фамилий и дат
            {
                StructLayer LayerFrame = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                BaseUtils.CheckLayer(db, tr, LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(0, 0, 0), new Point3d(MaxX, 0, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(MaxX, 0, 0), new Point3d(MaxX, MaxY, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(MaxX, MaxY, 0), new Point3d(0, MaxY, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(0, MaxY, 0), new Point3d(0, 0, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(20, 5, 0), new Point3d(MaxX - 5, 5, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, 5, 0), new Point3d(MaxX - 5, MaxY - 5, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, MaxY - 5, 0), new Point3d(20, MaxY - 5, 0), LayerFrame.LayerName); //рамка
                InnerAddLine(btrRecord, tr, new Point3d(20, MaxY - 5, 0), new Point3d(20, 5, 0), LayerFrame.LayerName); //рамка
                // The top edge of the taller title block is at y = 60, 15 units higher than in the
                // five-row layout.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, 60, 0), new Point3d(MaxX - 190, 60, 0), LayerFrame.LayerName);//таблица 
                // This is the same guard as in the five-row frame. At MaxX of 210 or less, the
                // left edge would fall on or left of the inner frame line at x = 20.
                if (MaxX - 210 > 0)
                    InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 60, 0), new Point3d(MaxX - 190, 5, 0), LayerFrame.LayerName);//таблица  
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 55, 0), new Point3d(MaxX - 190 + 65, 55, 0), LayerFrame.LayerName);//таблица  
                // Lines at 50 and 35 run the whole 185-unit width. Together with the one at 20
                // below, they split the right side into bands 10, 15 and 15 units high, in which
                // BigFrame_FillAtributes_3 centers its texts.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, 50, 0), new Point3d(MaxX - 190, 50, 0), LayerFrame.LayerName);//таблица  
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 45, 0), new Point3d(MaxX - 190 + 65, 45, 0), LayerFrame.LayerName);//таблица  
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 40, 0), new Point3d(MaxX - 190 + 65, 40, 0), LayerFrame.LayerName);//таблица  
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 5, 35, 0), new Point3d(MaxX - 190, 35, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 30, 0), new Point3d(MaxX - 190 + 65, 30, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 25, 0), new Point3d(MaxX - 190 + 65, 25, 0), LayerFrame.LayerName);//таблица 
                // Unlike in the five-row layout, the line at y = 20 crosses the full title block.
                // This closes the band from 20 to 35 that holds the stage, sheet and sheet-count
                // cells.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 20, 0), new Point3d(MaxX - 5, 20, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 15, 0), new Point3d(MaxX - 190 + 65, 15, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190, 10, 0), new Point3d(MaxX - 190 + 65, 10, 0), LayerFrame.LayerName);//таблица 
                // The column offsets match the five-row layout. Here the short columns at 10 and
                // 30 stop at y = 35, which is the bottom of the header row.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 10, 60, 0), new Point3d(MaxX - 190 + 10, 35, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 20, 60, 0), new Point3d(MaxX - 190 + 20, 5, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 30, 60, 0), new Point3d(MaxX - 190 + 30, 35, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 40, 60, 0), new Point3d(MaxX - 190 + 40, 5, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 55, 60, 0), new Point3d(MaxX - 190 + 55, 5, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 190 + 65, 60, 0), new Point3d(MaxX - 190 + 65, 5, 0), LayerFrame.LayerName);//таблица 
                // The vertical at MaxX - 55 runs from 35 down to 5. The line at 30 separates the
                // caption row (30 to 35) from the value row (20 to 30) of the three right-hand
                // cells.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 55, 35, 0), new Point3d(MaxX - 55, 5, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 55, 30, 0), new Point3d(MaxX - 5, 30, 0), LayerFrame.LayerName);//таблица 
                // The verticals at MaxX - 40 and MaxX - 25 span 20 to 35, covering both the
                // caption row and the value row of the stage, sheet and sheet-count cells.
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 40, 20, 0), new Point3d(MaxX - 40, 35, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(MaxX - 25, 20, 0), new Point3d(MaxX - 25, 35, 0), LayerFrame.LayerName);//таблица 
                InnerAddLine(btrRecord, tr, new Point3d(5, 90, 0), new Point3d(20, 90, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(8, 5, 0), new Point3d(20, 5, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(8, 30, 0), new Point3d(20, 30, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(8, 65, 0), new Point3d(20, 65, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(13, 5, 0), new Point3d(13, 90, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(8, 5, 0), new Point3d(8, 90, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(5, 90, 0), new Point3d(5, 155, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(10, 90, 0), new Point3d(10, 155, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(15, 90, 0), new Point3d(15, 155, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(10, 110, 0), new Point3d(20, 110, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(10, 130, 0), new Point3d(20, 130, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(10, 145, 0), new Point3d(20, 145, 0), LayerFrame.LayerName);//левая таблица 
                InnerAddLine(btrRecord, tr, new Point3d(5, 155, 0), new Point3d(20, 155, 0), LayerFrame.LayerName);//левая таблица 
                // An offset of 0 keeps the header captions at y = 37.5, in the middle of this
                // layout's header row between 35 and 40.
                BigTable_Fill(db, tr, btrRecord, MaxX, TextStyleID,LayerFrame.LayerName, 0);
            }
            /// <summary>
            /// Writes plain text values into the five-row title block and the binding strip. Each
            /// value is fetched by key from ValueList with ClassUtils.GetValueByName. The text is
            /// placed on the frames layer at the table text height from the XML settings.
            /// </summary>
            public static void BigFrame_Fill_5(Database db, Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID, List<ClassValueList> ValueList, string form)
            {
                // The guard tests the count only, not whether particular keys exist. A list of 22
                // entries writes nothing, while 23 entries proceed even if some of the keys below
                // are absent.
                if(ValueList.Count < 23) return;
                // The text settings provide TableTextHeight for every string here and TextName,
                // which CheckTextSize uses to measure the wrapped title.
                StructTextSettings text = XmlUtils.GetTextSettings();
                StructLayer LayerFrame = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                BaseUtils.CheckLayer(db, tr, LayerFrame.LayerName);
                //нагрузить таблицу
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 65 + 35, 17.5, 0), CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB2"), 70, text), TextStyleID, AttachmentPoint.MiddleCenter/*прямо*/, 110, 9, 0, LayerFrame.LayerName, text.TableTextHeight);
                // These rows fill the two cells above the header row. Their middles are 37.5 (row
                // 35 to 40) and 42.5 (row 40 to 45). The x offset of +1 keeps the left-aligned
                // text one unit clear of the cell line.
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 1, 37.5, 0), ClassUtils.GetValueByName(ValueList, "TB11"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 1, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB12"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 11, 37.5, 0), ClassUtils.GetValueByName(ValueList, "TB21"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 11, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB22"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 21, 37.5, 0), ClassUtils.GetValueByName(ValueList, "TB31"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 21, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB32"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 31, 37.5, 0), ClassUtils.GetValueByName(ValueList, "TB41"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 31, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB42"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 37.5, 0), ClassUtils.GetValueByName(ValueList, "TB51"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB52"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 56, 37.5, 0), ClassUtils.GetValueByName(ValueList, "TB61"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 56, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB62"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);

                // Offset +41 puts the text one unit inside the column that starts at 40. The five
                // values step down from 27.5 to 7.5, the middles of the rows from 25 to 30 down to
                // 5 to 10.
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 27.5, 0), ClassUtils.GetValueByName(ValueList, "TB121"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 22.5, 0), ClassUtils.GetValueByName(ValueList, "TB122"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 17.5, 0), ClassUtils.GetValueByName(ValueList, "TB123"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 12.5, 0), ClassUtils.GetValueByName(ValueList, "TB124"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 7.5, 0), ClassUtils.GetValueByName(ValueList, "TB125"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                //форма
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 5, 4, 0), form, TextStyleID, AttachmentPoint.TopRight, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);

                //левая страница
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 7, 0), ClassUtils.GetValueByName(ValueList, "TB211"), TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);
                // The text is rotated a quarter turn so that it reads upward along the strip. The
                // x position 16 lies inside the column from 13 to 20. The y positions 7, 32 and 67
                // sit two units above the row lines at 5, 30 and 65.
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 32, 0), ClassUtils.GetValueByName(ValueList, "TB221"), TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 67, 0), ClassUtils.GetValueByName(ValueList, "TB231"), TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);
                // The positions x = 12.5 and x = 17.5 are the middles of the columns from 10 to 15
                // and from 15 to 20. The text starts at y = 131, just inside the row that begins
                // at 130.
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(12.5, 131, 0), ClassUtils.GetValueByName(ValueList, "TB261"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(17.5, 131, 0), ClassUtils.GetValueByName(ValueList, "TB262"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);

            }
            /// <summary>
            /// Fills the six-row title block in the same way as BigFrame_Fill_5. It uses four value
            /// rows above the header row, six rows in the lower column, and the key TB4 for the
            /// wrapped title.
            /// </summary>
            public static void BigFrame_Fill_3(Database db, Transaction tr, BlockTableRecord btrRecord, double MaxX, double MaxY, ObjectId TextStyleID, List<ClassValueList> ValueList, string form)
            {
                // At least 48 entries are required. With fewer, the frame from BigFrame_Draw_3
                // stays without values.
                if(ValueList.Count < 48) return;
                StructTextSettings text = XmlUtils.GetTextSettings();
                StructLayer LayerFrame = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
                BaseUtils.CheckLayer(db, tr, LayerFrame.LayerName);
                //нагрузить таблицу
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 65 + 35, 12.5, 0), CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB4"), 70, text), TextStyleID, AttachmentPoint.MiddleCenter/*прямо*/, 110, 9, 0, LayerFrame.LayerName, text.TableTextHeight);
                // Four rows between y = 40 and y = 60 take values ending in 1 to 4, with middles
                // at 57.5, 52.5, 47.5 and 42.5. The header row from 35 to 40 below them holds the
                // captions.
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 1, 57.5, 0), ClassUtils.GetValueByName(ValueList, "TB11"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 1, 52.5, 0), ClassUtils.GetValueByName(ValueList, "TB12"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 1, 47.5, 0), ClassUtils.GetValueByName(ValueList, "TB13"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 1, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB14"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);                
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 11, 57.5, 0), ClassUtils.GetValueByName(ValueList, "TB21"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 11, 52.5, 0), ClassUtils.GetValueByName(ValueList, "TB22"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 11, 47.5, 0), ClassUtils.GetValueByName(ValueList, "TB23"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 11, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB24"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 21, 57.5, 0), ClassUtils.GetValueByName(ValueList, "TB31"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 21, 52.5, 0), ClassUtils.GetValueByName(ValueList, "TB32"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 21, 47.5, 0), ClassUtils.GetValueByName(ValueList, "TB33"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 21, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB34"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 31, 57.5, 0), ClassUtils.GetValueByName(ValueList, "TB41"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 31, 52.5, 0), ClassUtils.GetValueByName(ValueList, "TB42"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 31, 47.5, 0), ClassUtils.GetValueByName(ValueList, "TB43"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 31, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB44"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);                
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 57.5, 0), ClassUtils.GetValueByName(ValueList, "TB51"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 52.5, 0), ClassUtils.GetValueByName(ValueList, "TB52"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 47.5, 0), ClassUtils.GetValueByName(ValueList, "TB53"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB54"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);                
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 56, 57.5, 0), ClassUtils.GetValueByName(ValueList, "TB61"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 56, 52.5, 0), ClassUtils.GetValueByName(ValueList, "TB62"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 56, 47.5, 0), ClassUtils.GetValueByName(ValueList, "TB63"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 56, 42.5, 0), ClassUtils.GetValueByName(ValueList, "TB64"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                
                // Six values run down the column at offset 40, from the middle of row 30 to 35
                // (32.5) to the middle of row 5 to 10 (7.5).
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 32.5, 0), ClassUtils.GetValueByName(ValueList, "TB121"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 27.5, 0), ClassUtils.GetValueByName(ValueList, "TB122"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 22.5, 0), ClassUtils.GetValueByName(ValueList, "TB123"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 17.5, 0), ClassUtils.GetValueByName(ValueList, "TB124"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 12.5, 0), ClassUtils.GetValueByName(ValueList, "TB125"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 7.5, 0), ClassUtils.GetValueByName(ValueList, "TB126"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);
                //форма
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 5, 4, 0), form, TextStyleID, AttachmentPoint.TopRight, 0, 0, 0, LayerFrame.LayerName, text.TableTextHeight);

                //левая страница
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 7, 0), ClassUtils.GetValueByName(ValueList, "TB211"), TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);
                // The binding strip values use the same keys and coordinates as in the five-row
                // fill, because both layouts draw an identical strip.
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 32, 0), ClassUtils.GetValueByName(ValueList, "TB221"), TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 67, 0), ClassUtils.GetValueByName(ValueList, "TB231"), TextStyleID, AttachmentPoint.MiddleCenter, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(12.5, 131, 0), ClassUtils.GetValueByName(ValueList, "TB261"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(17.5, 131, 0), ClassUtils.GetValueByName(ValueList, "TB262"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, LayerFrame.LayerName, text.TableTextHeight);

            }
        /// <summary>
        /// Adds the fixed captions and plain text values for the small title block drawn by
        /// LittleTable_Draw. Only the header row, the title and the "Лист" caption add StartPoint.
        /// The binding strip and the lower value rows use absolute block coordinates, and these
        /// coincide when StartPoint is the origin, as LittleTable_Draw passes.
        /// </summary>
        public static void LittleTable_Fill(Database db, Transaction tr, BlockTableRecord btrRecord, Point3d StartPoint, double MaxX, double MaxY, ObjectId TextStyleID, List<ClassValueList> ValueList, string Layer, string PageNumber)
        {
            StructTextSettings text = XmlUtils.GetTextSettings();
            //Заполнить первую строку таблицы
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190 + 5, StartPoint.Y + 7.25, 0), "Изм.", TextStyleID, AttachmentPoint.MiddleCenter, 10, 5, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190 + 15, StartPoint.Y + 7.25, 0), "Кол.уч.", TextStyleID, AttachmentPoint.MiddleCenter, 10, 5, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190 + 25, StartPoint.Y + 7.25, 0), "Лист", TextStyleID, AttachmentPoint.MiddleCenter, 10, 5, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190 + 35, StartPoint.Y + 7.25, 0), "№ док.", TextStyleID, AttachmentPoint.MiddleCenter, 10, 5, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190 + 45, StartPoint.Y + 7.25, 0), "Подп.", TextStyleID, AttachmentPoint.MiddleCenter, 15, 5, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190 + 60, StartPoint.Y + 7.25, 0), "Дата", TextStyleID, AttachmentPoint.MiddleCenter, 10, 5, 0, Layer, 2);
            // For an empty list, only the fixed captions are written: the header row, the "Лист"
            // caption and the binding strip labels.
            if (ValueList.Count > 0)
            {
                // More than 60 entries selects key TB4 for the title, and otherwise TB2 is used.
                // For example, 61 entries use TB4 and 60 use TB2. Either value is wrapped to 70
                // units and centered at MaxX - 65, y = 12.
                if (ValueList.Count > 60)
                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190 + 125, StartPoint.Y + 12, 0), CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB4"), 70, text), TextStyleID, AttachmentPoint.MiddleCenter, 100, 6, 0, Layer, text.TableTextHeight);
                else
                    BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190 + 125, StartPoint.Y + 12, 0), CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB2"), 70, text), TextStyleID, AttachmentPoint.MiddleCenter, 100, 6, 0, Layer, text.TableTextHeight);
                // These binding strip values use the same coordinates as in the big frames, but
                // with MiddleLeft attachment, so the text starts at the given point instead of
                // centering on it.
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 7, 0), ClassUtils.GetValueByName(ValueList, "TB211"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 32, 0), ClassUtils.GetValueByName(ValueList, "TB221"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(16, 67, 0), ClassUtils.GetValueByName(ValueList, "TB231"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(12.5, 131, 0), ClassUtils.GetValueByName(ValueList, "TB261"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(17.5, 131, 0), ClassUtils.GetValueByName(ValueList, "TB262"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, text.TableTextHeight);
                //картотека            
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 1, 17.5, 0), ClassUtils.GetValueByName(ValueList, "TB11"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 1, 12.5, 0), ClassUtils.GetValueByName(ValueList, "TB12"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 11, 17.5, 0), ClassUtils.GetValueByName(ValueList, "TB21"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 11, 12.5, 0), ClassUtils.GetValueByName(ValueList, "TB22"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 21, 17.5, 0), ClassUtils.GetValueByName(ValueList, "TB31"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 21, 12.5, 0), ClassUtils.GetValueByName(ValueList, "TB32"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 31, 17.5, 0), ClassUtils.GetValueByName(ValueList, "TB41"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 31, 12.5, 0), ClassUtils.GetValueByName(ValueList, "TB42"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 17.5, 0), ClassUtils.GetValueByName(ValueList, "TB51"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 41, 12.5, 0), ClassUtils.GetValueByName(ValueList, "TB52"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 56, 17.5, 0), ClassUtils.GetValueByName(ValueList, "TB61"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
                BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 56, 12.5, 0), ClassUtils.GetValueByName(ValueList, "TB62"), TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, 0, Layer, text.TableTextHeight);
            }
            // The "Лист" caption goes in the upper part of the right-hand cell, from 13 to 20. The
            // page number attribute from BigFrame_FillAtributesList goes in the lower part, from 5
            // to 13.
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 10, StartPoint.Y + 17, 0), "Лист", TextStyleID, AttachmentPoint.MiddleCenter, 10, 6, 0, Layer, 2);
            //Заполнить боковую сторону малой таблицы
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(11, 6, 0), "Инв. № подл.", TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, 2);
            // The captions sit at x = 11, inside the column from 8 to 13 and beside the value
            // column from 13 to 20. Each starts one unit above its row line.
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(11, 31, 0), "Подп. и дата", TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(11, 66, 0), "Взам. инв. №", TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(7.5, 91, 0), "Согласовано", TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, 2);
        }
        /// <summary>
        /// Writes only the fixed captions of the big title block: the column headers, the stage,
        /// sheet and sheet-count captions, and the binding strip labels. The old_table parameter
        /// moves the first two groups down by that many units so that one method serves both
        /// layouts.
        /// </summary>
        public static void BigTable_Fill(Database db, Transaction tr, BlockTableRecord btrRecord, double MaxX, ObjectId TextStyleID,string Layer,int old_table = 0)
        {
            StructTextSettings text = XmlUtils.GetTextSettings();
            //Заполнить первую строку таблицы
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 5, 37.5-old_table, 0), "Изм.", TextStyleID, AttachmentPoint.MiddleCenter, 10, 0, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 15, 37.5-old_table, 0), "Кол.уч.", TextStyleID, AttachmentPoint.MiddleCenter, 10, 0, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 25, 37.5-old_table, 0), "Лист", TextStyleID, AttachmentPoint.MiddleCenter, 10, 0, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 35, 37.5-old_table, 0), "№док.", TextStyleID, AttachmentPoint.MiddleCenter, 10, 0, 0, Layer, 2);
            // The x offset 47 is close to 47.5, the middle of the 15-unit column from 40 to 55.
            // The other offsets are the middles of 10-unit columns.
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 47, 37.5-old_table, 0), "Подп.", TextStyleID, AttachmentPoint.MiddleCenter, 15, 0, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 190 + 60, 37.5-old_table, 0), "Дата", TextStyleID, AttachmentPoint.MiddleCenter, 10, 0, 0, Layer, 2);
            // The x positions MaxX - 48, MaxX - 33 and MaxX - 15 are at or near the middles of the
            // cells from MaxX - 55 to MaxX - 40, MaxX - 40 to MaxX - 25 and MaxX - 25 to MaxX - 5.
            // The y of 32.5 - old_table gives 27.5 in row 25 to 30 for the five-row layout and
            // 32.5 in row 30 to 35 for the six-row layout.
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 48, 32.5-old_table, 0), "Стадия", TextStyleID, AttachmentPoint.MiddleCenter, 15, 0, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 33, 32.5-old_table, 0), "Лист", TextStyleID, AttachmentPoint.MiddleCenter, 15, 0, 0, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(MaxX - 15, 32.5-old_table, 0), "Листов", TextStyleID, AttachmentPoint.MiddleCenter, 20, 0, 0, Layer, 2);
            // The binding strip labels take no old_table offset, because both layouts draw the
            // strip at the same coordinates.
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(11, 6, 0), "Инв. № подл.", TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(11, 31, 0), "Подп. и дата", TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(11, 66, 0), "Взам. инв. №", TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, 2);
            BaseUtils.InsertTextAtPoint(btrRecord, tr, new Point3d(7.5, 91, 0), "Согласовано", TextStyleID, AttachmentPoint.MiddleLeft, 0, 0, Math.PI / 2, Layer, 2);

        }
        /// <summary>
        /// Attaches the editable title block values to br as attributes. It reads the text settings
        /// once and hands them to the layout-specific method, then adds the binding strip
        /// attributes. The binding strip is positioned from the origin, whereas LittleTable_Draw
        /// positions it from its insertion point.
        /// </summary>
        public static void BigFrame_FillAtributes(Database db, Transaction tr, BlockReference br, ObjectId TextStyleID, List<ClassValueList> ValueList, double MaxX)
        {
            StructTextSettings text = XmlUtils.GetTextSettings();
             // More than 60 entries selects the six-row attribute set, and otherwise the five-row
             // set is used. For example, 61 entries go to _3 and 60 go to _5.
             if (ValueList.Count>60)
            {BigFrame_FillAtributes_3(db, tr, br, TextStyleID, text, ValueList,MaxX);}
            else
            {BigFrame_FillAtributes_5(db, tr, br, TextStyleID, text, ValueList,MaxX);}
            BigFrame_FillAtributes_LeftTable(db, tr, br, TextStyleID, text, ValueList, new Point3d(0, 0, 0));
        }
        /// <summary>
        /// Adds the five-row attributes. The tags are the Russian captions, and the values are
        /// looked up by key. Text wider than its cell is wrapped by CheckTextSize before it is
        /// attached.
        /// </summary>
        public static void BigFrame_FillAtributes_5(Database db, Transaction tr, BlockReference br, ObjectId TextStyleID, StructTextSettings Text, List<ClassValueList> ValueList, double MaxX)
        {
            // The document designation is centered at MaxX - 65, y = 37.5. That is the middle of
            // the band from 30 to 45, which runs from MaxX - 125 to MaxX - 5. The band's 120-unit
            // width is the wrap limit.
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 65 + 60, 37.5, 0), TextStyleID, "Обозначение документа", CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB1"), 120, Text), Text, 0, AttachmentPoint.MiddleCenter);
            // The stage, sheet and sheet-count values use BottomCenter at y = 20, so they rest on
            // the bottom line of the value row from 20 to 25. Their x positions are the middles of
            // the three cells.
            AddTableAtribute(tr, br, new Point3d(MaxX - 47.5, 20, 0), TextStyleID, "Стадия", ClassUtils.GetValueByName(ValueList, "TB3"), Text, 0, AttachmentPoint.BottomCenter);
            AddTableAtribute(tr, br, new Point3d(MaxX - 32.5, 20, 0), TextStyleID, "Лист", ClassUtils.GetValueByName(ValueList, "TB4"), Text, 0, AttachmentPoint.BottomCenter);
            AddTableAtribute(tr, br, new Point3d(MaxX - 15, 20, 0), TextStyleID, "Листов", ClassUtils.GetValueByName(ValueList, "TB5"), Text, 0, AttachmentPoint.BottomCenter);
            // The performer value is wrapped to 50 units, the width from MaxX - 55 to MaxX - 5,
            // and sits on y = 10 in the lower band.
            AddTableAtribute(tr, br, new Point3d(MaxX - 30, 10, 0), TextStyleID, "Исполнитель", CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB6"), 50, Text), Text, 0, AttachmentPoint.BottomCenter);

            // Five rows each have their baseline half a unit above the row line, at 25.5 down to
            // 5.5. Work type is at offset +1, surname at +21 and date at +56, one unit inside the
            // columns that start at 0, 20 and 55.
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 25.5, 0), TextStyleID, "Характер работы 1", ClassUtils.GetValueByName(ValueList, "TB101"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 20.5, 0), TextStyleID, "Характер работы 2", ClassUtils.GetValueByName(ValueList, "TB102"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 15.5, 0), TextStyleID, "Характер работы 3", ClassUtils.GetValueByName(ValueList, "TB103"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 10.5, 0), TextStyleID, "Характер работы 4", ClassUtils.GetValueByName(ValueList, "TB104"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 5.5, 0), TextStyleID, "Характер работы 5", ClassUtils.GetValueByName(ValueList, "TB105"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 25.5, 0), TextStyleID, "Фамилия 1", ClassUtils.GetValueByName(ValueList, "TB111"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 20.5, 0), TextStyleID, "Фамилия 2", ClassUtils.GetValueByName(ValueList, "TB112"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 15.5, 0), TextStyleID, "Фамилия 3", ClassUtils.GetValueByName(ValueList, "TB113"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 10.5, 0), TextStyleID, "Фамилия 4", ClassUtils.GetValueByName(ValueList, "TB114"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 5.5, 0), TextStyleID, "Фамилия 5", ClassUtils.GetValueByName(ValueList, "TB115"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 25.5, 0), TextStyleID, "Дата 1", ClassUtils.GetValueByName(ValueList, "TB131"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 20.5, 0), TextStyleID, "Дата 2", ClassUtils.GetValueByName(ValueList, "TB132"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 15.5, 0), TextStyleID, "Дата 3", ClassUtils.GetValueByName(ValueList, "TB133"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 10.5, 0), TextStyleID, "Дата 4", ClassUtils.GetValueByName(ValueList, "TB134"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 5.5, 0), TextStyleID, "Дата 5", ClassUtils.GetValueByName(ValueList, "TB135"), Text, 0, AttachmentPoint.BottomLeft);
        }
        /// <summary>
        /// Adds the six-row attributes. Compared with the five-row set, it has two more wrapped
        /// headings and a sixth work type, surname and date row. The stage, sheet and sheet-count
        /// keys shift to TB5 to TB7, and the performer key shifts to TB8.
        /// </summary>
        public static void BigFrame_FillAtributes_3(Database db, Transaction tr, BlockReference br, ObjectId TextStyleID, StructTextSettings Text, List<ClassValueList> ValueList,double MaxX)
        {
            // The designation is centered in the band from 50 to 60 (y = 55) and the enterprise
            // name in the band from 35 to 50 (y = 42.5). Both use the 120-unit cell from MaxX -
            // 125 to MaxX - 5 as the wrap width.
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 65 + 60, 55, 0), TextStyleID, "Обозначение документа", CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB1"), 120, Text), Text, 0, AttachmentPoint.MiddleCenter);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 65 + 60, 42.5, 0), TextStyleID, "Наименование предприятия", CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB2"), 120, Text), Text, 0, AttachmentPoint.MiddleCenter);
            // The building name is wrapped to 70 units and centered at MaxX - 90, y = 27.5. That
            // is the middle of the 70-unit cell in the band from 20 to 35.
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 65 + 35, 27.5, 0), TextStyleID, "Наименование здания (сооружение)", CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB3"), 70, Text), Text, 0, AttachmentPoint.MiddleCenter);
            // These values rest at y = 22.5, inside the value row from 20 to 30 below the captions
            // placed by BigTable_Fill in the row from 30 to 35.
            AddTableAtribute(tr, br, new Point3d(MaxX - 47.5, 22.5, 0), TextStyleID, "Стадия", ClassUtils.GetValueByName(ValueList, "TB5"), Text, 0, AttachmentPoint.BottomCenter);
            AddTableAtribute(tr, br, new Point3d(MaxX - 32.5, 22.5, 0), TextStyleID, "Лист", ClassUtils.GetValueByName(ValueList, "TB6"), Text, 0, AttachmentPoint.BottomCenter);
            AddTableAtribute(tr, br, new Point3d(MaxX - 15, 22.5, 0), TextStyleID, "Листов", ClassUtils.GetValueByName(ValueList, "TB7"), Text, 0, AttachmentPoint.BottomCenter);
            // This performer value uses MiddleCenter at y = 12.5, the middle of the bottom band
            // from 5 to 20, rather than a bottom-aligned baseline as in the five-row set.
            AddTableAtribute(tr, br, new Point3d(MaxX - 30, 12.5, 0), TextStyleID, "Исполнитель", CheckTextSize(ClassUtils.GetValueByName(ValueList, "TB8"), 50, Text), Text, 0, AttachmentPoint.MiddleCenter);

            // Six rows each have their baseline half a unit above the row line, from 30.5 down to
            // 5.5. The column offsets are the same as in the five-row set.
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 30.5, 0), TextStyleID, "Характер работы 1", ClassUtils.GetValueByName(ValueList, "TB101"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 25.5, 0), TextStyleID, "Характер работы 2", ClassUtils.GetValueByName(ValueList, "TB102"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 20.5, 0), TextStyleID, "Характер работы 3", ClassUtils.GetValueByName(ValueList, "TB103"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 15.5, 0), TextStyleID, "Характер работы 4", ClassUtils.GetValueByName(ValueList, "TB104"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 10.5, 0), TextStyleID, "Характер работы 5", ClassUtils.GetValueByName(ValueList, "TB105"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 1, 5.5, 0), TextStyleID, "Характер работы 6", ClassUtils.GetValueByName(ValueList, "TB106"), Text, 0, AttachmentPoint.BottomLeft);           
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 30.5, 0), TextStyleID, "Фамилия 1", ClassUtils.GetValueByName(ValueList, "TB111"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 25.5, 0), TextStyleID, "Фамилия 2", ClassUtils.GetValueByName(ValueList, "TB112"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 20.5, 0), TextStyleID, "Фамилия 3", ClassUtils.GetValueByName(ValueList, "TB113"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 15.5, 0), TextStyleID, "Фамилия 4", ClassUtils.GetValueByName(ValueList, "TB114"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 10.5, 0), TextStyleID, "Фамилия 5", ClassUtils.GetValueByName(ValueList, "TB115"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 21, 5.5, 0), TextStyleID, "Фамилия 6", ClassUtils.GetValueByName(ValueList, "TB116"), Text, 0, AttachmentPoint.BottomLeft);           
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 30.5, 0), TextStyleID, "Дата 1", ClassUtils.GetValueByName(ValueList, "TB131"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 25.5, 0), TextStyleID, "Дата 2", ClassUtils.GetValueByName(ValueList, "TB132"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 20.5, 0), TextStyleID, "Дата 3", ClassUtils.GetValueByName(ValueList, "TB133"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 15.5, 0), TextStyleID, "Дата 4", ClassUtils.GetValueByName(ValueList, "TB134"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 10.5, 0), TextStyleID, "Дата 5", ClassUtils.GetValueByName(ValueList, "TB135"), Text, 0, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(MaxX - 190 + 56, 5, 0), TextStyleID, "Дата 6", ClassUtils.GetValueByName(ValueList, "TB136"), Text, 0, AttachmentPoint.BottomLeft);
        }
        /// <summary>
        /// Returns text unchanged when it measures narrower than cell_wight. Otherwise it rewraps
        /// the text greedily on spaces, joining lines with "\n". AddTableAtribute detects that
        /// character and switches to a multiline attribute. Widths come from GDI measurement in
        /// pixels of a 2-point font from Text.TextName, and they are compared directly with the
        /// cell width given in drawing units.
        /// </summary>
        public static string CheckTextSize(string text, double cell_wight, StructTextSettings Text)
        {
            string TextString = "";
            // The FontFamily constructor throws if no installed font has the name in
            // Text.TextName, so an unknown font name stops the whole fill.
            FontFamily ff = new FontFamily(Text.TextName);
            Font font = new Font(ff, float.Parse("2"));
            Size size_font_space = System.Windows.Forms.TextRenderer.MeasureText(text, font);
            // For example, text measuring 40 against a 70-unit cell is returned as is, including
            // any line breaks it already holds. The 0.854 factor applied in the loop is not used
            // in this first comparison.
            if (size_font_space.Width < cell_wight)
            {
                TextString = text;
            }
            else
            {
                // Existing line breaks are flattened so that the text can be rewrapped on spaces
                // alone. A CRLF pair becomes a single space because the carriage return is removed
                // after the newline is replaced.
                text = text.Replace("\n", " ");
                text = text.Replace("\r", "");
                double TekWid = 0;
                // Trace with a 70-unit cell, word widths of 30, 30 and 20, and a space width of 5.
                // The first word adds 30 × 0.854 = 25.62. The second adds (30 + 5) × 0.854 =
                // 29.89, giving 55.51. The third would add (20 + 5) × 0.854 = 21.35, reaching
                // 76.86, so it starts a new line.
                foreach (string item in text.Split(' '))
                {
                    Size size_font_add = System.Windows.Forms.TextRenderer.MeasureText(item, font);
                    Size size_font_space_add = System.Windows.Forms.TextRenderer.MeasureText(" ", font);
                    string add_TextString = item;
                    double add_size = size_font_add.Width;
                    // TekWid is zero only before anything has been placed. After that, every word
                    // carries a leading space and its width in the running total.
                    if (TekWid != 0 && item != " ")
                    {
                        add_size += size_font_space_add.Width;
                        add_TextString = " " + item;
                    }
                    // The scaling applies to both the word and its leading space before the
                    // comparison, so a line can hold more measured width than the cell value
                    // itself.
                    add_size *= 0.854;
                    if (add_size + TekWid < cell_wight)
                    {
                        TekWid += add_size;
                        TextString += add_TextString;
                    }
                    else
                    {
                        // After a break, the new line's running width starts from the word's
                        // unscaled width without a space. The break is written as "\n" before the
                        // word. A word that alone exceeds the cell still gets its own line, and
                        // when it is the very first word the result begins with a break.
                        TekWid = size_font_add.Width;
                        TextString += "\n" + item;
                    }
                }
            }
            return TextString;
        }
        /// <summary>
        /// Adds the approval attributes in the upper part of the binding strip, offset by
        /// StartPoint. Each uses a rotation of 1.57 radians, just under the Math.PI / 2 used for
        /// the plain strip text.
        /// </summary>
        public static void BigFrame_FillAtributes_LeftTable(Database db, Transaction tr, BlockReference br, ObjectId TextStyleID, StructTextSettings Text, List<ClassValueList> ValueList, Point3d StartPoint)
        {
            // Rotated about a quarter turn with BottomLeft justification, the text lies to the
            // left of its point. At x = 14.75 it rests a quarter unit inside the line at 15. The y
            // positions 91, 111 and 146 are one unit above the rows at 90, 110 and 145.
            AddTableAtribute(tr, br, new Point3d(StartPoint.X + 14.75, StartPoint.Y + 91, 0), TextStyleID, "Должность 1", ClassUtils.GetValueByName(ValueList, "TB241"), Text, 1.57, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(StartPoint.X + 19.75, StartPoint.Y + 91, 0), TextStyleID, "Должность 2", ClassUtils.GetValueByName(ValueList, "TB242"), Text, 1.57, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(StartPoint.X + 14.75, StartPoint.Y + 111, 0), TextStyleID, "Фамилия 1", ClassUtils.GetValueByName(ValueList, "TB251"), Text, 1.57, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(StartPoint.X + 19.75, StartPoint.Y + 111, 0), TextStyleID, "Фамилия 2", ClassUtils.GetValueByName(ValueList, "TB252"), Text, 1.57, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(StartPoint.X + 14.75, StartPoint.Y + 146, 0), TextStyleID, "Дата 1", ClassUtils.GetValueByName(ValueList, "TB271"), Text, 1.57, AttachmentPoint.BottomLeft);
            AddTableAtribute(tr, br, new Point3d(StartPoint.X + 19.75, StartPoint.Y + 146, 0), TextStyleID, "Дата 2", ClassUtils.GetValueByName(ValueList, "TB272"), Text, 1.57, AttachmentPoint.BottomLeft);
        }
        /// <summary>
        /// Adds the page number as the "Лист" attribute, centered at MaxX - 10, y = 9.5 from
        /// StartPoint. That places it in the lower part of the right-hand cell, from 5 to 13.
        /// </summary>
        public static void BigFrame_FillAtributesList(Database db, Transaction tr, BlockReference br, ObjectId TextStyleID, StructTextSettings Text,string PageNumber, Point3d StartPoint,double MaxX)
        {
            
            AddTableAtribute(tr, br, new Point3d(StartPoint.X + MaxX - 10, StartPoint.Y + 9.5, 0), TextStyleID, "Лист", PageNumber, Text, 0, AttachmentPoint.MiddleCenter);
        }
        /// <summary>
        /// Builds one AttributeReference on br with a tag and a value, without an
        /// AttributeDefinition. The text height, oblique angle and width factor come from the
        /// settings. The attribute is appended to br's collection and registered with tr.
        /// </summary>
        public static void AddTableAtribute(Transaction tr, BlockReference br, Point3d point, ObjectId TextStyleID, string tag, string value, StructTextSettings Text,
            double rotation=0, AttachmentPoint alig = AttachmentPoint.BottomLeft)
        {
            // The defaults 0, 0.7 and 2.5 stay in effect only when reading the matching setting
            // throws. Otherwise the configured values replace them.
            double angle = 0.0;
            double size_x = 0.7;
            double text_height = 2.5;
            // TextAngle is stored in degrees and converted to radians for Oblique. For example,
            // 15° becomes 0.2618.
            try { angle = Text.TextAngle * Math.PI / 180; } catch { }
            try { size_x = Text.TextCompression; } catch { }
            try { text_height = Text.TableTextHeight; } catch { }
            AttributeReference attribute_descr = new AttributeReference();
            // Justify is set before AlignmentPoint because the justification determines which part
            // of the text the point anchors.
            attribute_descr.Justify = alig;
            attribute_descr.AlignmentPoint = point;

            attribute_descr.Height = text_height;
            attribute_descr.Oblique = angle;
            attribute_descr.WidthFactor = size_x;
            attribute_descr.TextStyleId = TextStyleID;
            attribute_descr.TextString = value;
            attribute_descr.Tag = tag;
            // A value containing "\n", as CheckTextSize produces when wrapping, is turned into a
            // multiline attribute. Its justification is forced to MiddleCenter whatever alig asked
            // for, and the point is set again after that change, so the wrapped block centers on
            // the given point.
            if (value.Contains("\n"))
            {
                attribute_descr.IsMTextAttribute = true;
                attribute_descr.Justify = AttachmentPoint.MiddleCenter;
                attribute_descr.AlignmentPoint = point;
            }
            // The rotation is in radians: 0 for the title block and 1.57 for the binding strip.
            attribute_descr.Rotation = rotation;
            attribute_descr.Visible = true;
            // Locking the position keeps the attribute from being dragged on its own apart from
            // the block reference.
            attribute_descr.LockPositionInBlock = true;
            // The attribute is appended to br and then registered with the transaction. In
            // LittleTable_Draw the reference is already appended to the current space before this
            // is called.
            br.AttributeCollection.AppendAttribute(attribute_descr);
            tr.AddNewlyCreatedDBObject(attribute_descr, true);

        }
        #region Формы в таблице
        /// <summary>
        /// Creates a new block definition with a unique name and draws the frame, the small title
        /// block and the binding strip in it. It fills these with LittleTable_Fill, inserts a
        /// reference at InsertPoint in the current space and attaches the binding strip and page
        /// attributes. It returns the reference's ObjectId.
        /// </summary>
        public static ObjectId LittleTable_Draw(Point3d InsertPoint, Transaction tr, Database db, int PageNumber, double MaxX, double MaxY, double Scale, ObjectId TextStyleID, List<ClassValueList> ValueList)
        {
            ObjectId BlockRefRecord = new ObjectId();
            StructLayer LayerFrame = XmlUtils.GetLayerFromXML(Globals.Const_Frames);
            BaseUtils.CheckLayer(db, tr, LayerFrame.LayerName);
            StructTextSettings text = XmlUtils.GetTextSettings();
            Point3d StartPoint = new Point3d(0, 0, 0);
            //Создать блок
            string BlockID = Globals.KeyReport + Rep_Select.GenerateID();
            // btrRecord is declared outside the using block so that it can be the using variable,
            // and so the later reference creation can read its ObjectId.
            BlockTableRecord btrRecord;
            BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            // A name clash happens only if the generated ID repeats. The branch then erases the
            // existing definition so that the Add below does not hit a duplicate name.
            if (blockTable.Has(BlockID)) // block reference with the same name already exists in destination block table
            {
                BlockTableRecord btrRecord2 = (BlockTableRecord)tr.GetObject(blockTable[BlockID], OpenMode.ForWrite);
                btrRecord2.Erase();
                btrRecord2.Dispose(); // erase it if it already exists
            }
            // The using statement disposes only the managed wrapper at the end of the block. By
            // then the record has been added to the block table and handed to the transaction.
            using (btrRecord = new BlockTableRecord())
            {
                btrRecord.Name = BlockID;
                // The block table was opened for read, so it is upgraded to write before the new
                // record is added.
                blockTable.UpgradeOpen();
                ObjectId btrId = blockTable.Add(btrRecord);
                tr.AddNewlyCreatedDBObject(btrRecord, true);
                //нарисовать формат
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 0, StartPoint.Y + 0, 0), new Point3d(StartPoint.X + MaxX, StartPoint.Y + 0, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX, StartPoint.Y + 0, 0), new Point3d(StartPoint.X + MaxX, StartPoint.Y + MaxY, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX, StartPoint.Y + MaxY, 0), new Point3d(StartPoint.X + 0, StartPoint.Y + MaxY, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 0, StartPoint.Y + MaxY, 0), new Point3d(StartPoint.X + 0, StartPoint.Y + 0, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 20, StartPoint.Y + 5, 0), new Point3d(StartPoint.X + MaxX - 5, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 5, StartPoint.Y + 5, 0), new Point3d(StartPoint.X + MaxX - 5, StartPoint.Y + MaxY - 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 5, StartPoint.Y + MaxY - 5, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + MaxY - 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 20, StartPoint.Y + MaxY - 5, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                // The small title block is 15 units high, from y = 5 to y = 20, and spans MaxX -
                // 190 to MaxX - 5. It has no internal check for MaxX as the big frames do.
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 5, StartPoint.Y + 20, 0), new Point3d(StartPoint.X +MaxX - 190, StartPoint.Y + 20, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 190, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                // Rows at 10, 15 and 20 cross only the first 65 units, up to MaxX - 125.
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190, StartPoint.Y + 10, 0), new Point3d(StartPoint.X + MaxX - 125, StartPoint.Y + 10, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190, StartPoint.Y + 15, 0), new Point3d(StartPoint.X + MaxX - 125, StartPoint.Y + 15, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 190, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 125, StartPoint.Y + 20, 0), LayerFrame.LayerName);
                // Columns at MaxX - 180, -170, -160, -150, -135 and -125 give widths of 10, 10,
                // 10, 10, 15 and 10, matching the big title block's header columns.
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 180, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 180, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 170, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 170, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 160, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 160, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 150, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 150, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 135, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 135, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 125, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 125, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                // A 10-unit cell at the right end is split at y = 13. The "Лист" caption goes
                // above the split and the page number below it.
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 15, StartPoint.Y + 20, 0), new Point3d(StartPoint.X + MaxX - 15, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + MaxX - 15, StartPoint.Y + 13, 0), new Point3d(StartPoint.X + MaxX - 5, StartPoint.Y + 13, 0), LayerFrame.LayerName);
                // The binding strip has the same rows and columns as in the big frames, drawn as
                // separate segments.
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 5, StartPoint.Y + 90, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 90, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 5, StartPoint.Y + 155, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 155, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 13, StartPoint.Y + 5, 0), new Point3d(StartPoint.X + 13, StartPoint.Y + 90, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 8, StartPoint.Y + 5, 0), new Point3d(StartPoint.X + 8, StartPoint.Y + 90, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 8, StartPoint.Y + 5, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 5, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 8, StartPoint.Y + 30, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 30, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 8, StartPoint.Y + 65, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 65, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 5, StartPoint.Y + 90, 0), new Point3d(StartPoint.X + 5, StartPoint.Y + 155, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 10, StartPoint.Y + 90, 0), new Point3d(StartPoint.X + 10, StartPoint.Y + 155, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 15, StartPoint.Y + 90, 0), new Point3d(StartPoint.X + 15, StartPoint.Y + 155, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 10, StartPoint.Y + 110, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 110, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 10, StartPoint.Y + 130, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 130, 0), LayerFrame.LayerName);
                InnerAddLine(btrRecord, tr, new Point3d(StartPoint.X + 10, StartPoint.Y + 145, 0), new Point3d(StartPoint.X + 20, StartPoint.Y + 145, 0), LayerFrame.LayerName);
                //заполнить таблицу
                LittleTable_Fill(db, tr, btrRecord, StartPoint, MaxX, MaxY, TextStyleID, ValueList, LayerFrame.LayerName, PageNumber.ToString());
                //запихаю формат в блок
                BlockTableRecord currentSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                //в текущий лист
                using (BlockReference br = new BlockReference(new Point3d(0, 0, 0), btrRecord.ObjectId))
                {
                    // Colour index 256 is ByLayer, so the reference takes the frames layer's
                    // colour.
                    br.ColorIndex = 256;
                    br.Layer = LayerFrame.LayerName;
                    // The reference is created at the origin and then moved to InsertPoint. The
                    // attributes below are also given InsertPoint as their start, so they land
                    // over the frame at its final position.
                    br.Position = InsertPoint;
                    BlockTableRecord ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                    // The reference is appended to the current space and registered before any
                    // attribute is added to it.
                    ms.AppendEntity(br);

                    tr.AddNewlyCreatedDBObject(br, true);
                    // The ObjectId is read while the reference is still in scope, because the
                    // using statement disposes the wrapper on exit.
                    BlockRefRecord = br.ObjectId;
                    //нагрузить таблицу
                    BigFrame_FillAtributes_LeftTable(db, tr, br, TextStyleID, text, ValueList, InsertPoint);
                    BigFrame_FillAtributesList(db, tr, br, TextStyleID, text, PageNumber.ToString(), InsertPoint, MaxX);
                }
            }
            // Returns the ObjectId of the inserted reference. It stays ObjectId.Null only if the
            // reference was never created.
            return BlockRefRecord;
        }

        #endregion
        #region Таблица
        /// <summary>
        /// Applies a text style and height to every cell, scales the table about InsertPoint and
        /// moves it to TablePosition. It puts the table on the tables layer when CheckLayer allows,
        /// appends it to the current space and registers it with tr.
        /// </summary>
        public static void InsertAndFormatTable(
            Document doc, Database db, Transaction tr,
    Autodesk.AutoCAD.DatabaseServices.Table _tb,
    Point3d InsertPoint, Point3d TablePosition,
    double Scale, ObjectId TextStyleID, double TextHeight)
        {
            //вставка таблицы
            for (int i = 0; i < _tb.Rows.Count; i++)
            {
                // Every cell in every row and column is visited, so a large table is updated in
                // rows × columns steps.
                for (int j = 0; j < _tb.Columns.Count; j++)
                {
                    // A null style id leaves each cell's current style untouched.
                    if (TextStyleID != ObjectId.Null)
                    {
                        _tb.Cells[i, j].TextStyleId = TextStyleID;
                    }
                    // A height of zero or less leaves each cell's current height untouched.
                    if (TextHeight > 0)
                    {
                        _tb.Cells[i, j].TextHeight = TextHeight;
                    }
                }
            }

            // insPt is a copy of InsertPoint, so the rotation below is about the same point and
            // the displacement below is the zero vector.
            Point3d insPt = new Point3d(InsertPoint.X, InsertPoint.Y, InsertPoint.Z);
            Matrix3d curUCSMatrix = doc.Editor.CurrentUserCoordinateSystem;
            // The rotation angle is 0 and the displacement is from InsertPoint to itself, so only
            // the scaling changes the table. For example, with Scale = 2, a point 10 units from
            // InsertPoint ends up 20 units away.
            _tb.TransformBy((Matrix3d.Scaling(Scale, insPt)).PostMultiplyBy(Matrix3d.Rotation(0, Vector3d.ZAxis.TransformBy(curUCSMatrix), insPt)).PostMultiplyBy(Matrix3d.Displacement(InsertPoint.GetVectorTo(insPt))));

            StructLayer LayerTable = XmlUtils.GetLayerFromXML(Globals.Const_Tables);
            // The layer is assigned only when CheckLayer returns true. Otherwise the table keeps
            // whatever layer it already had.
            if(BaseUtils.CheckLayer(db, tr, LayerTable.LayerName))
            {
                _tb.Layer = LayerTable.LayerName;
            }

            _tb.ColorIndex = 256;
            // Position is set after the scaling, so the table's insertion point ends up at
            // TablePosition wherever the scaling moved it.
            _tb.Position = TablePosition;

            BlockTableRecord curSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

            curSpace.AppendEntity(_tb);

            // The table is only appended and registered here. It is saved when the caller commits
            // tr.
            tr.AddNewlyCreatedDBObject(_tb, true);
        }
        /// <summary>
        /// Sets one cell's alignment and value. Alignment is nullable and is assigned exactly as
        /// passed, including null.
        /// </summary>
        public static void InnerCell(Autodesk.AutoCAD.DatabaseServices.Table tb, int Row, int Column, string Value, CellAlignment? Alignment)
        {
            Autodesk.AutoCAD.DatabaseServices.Cell Cell = tb.Cells[Row, Column];
            Cell.Alignment = Alignment;
            Cell.Value = Value;
        }
        /// <summary>
        /// Appends one Line from StartPoint2 to EndPoint2 to btr. The line uses colour ByLayer
        /// (index 256) on the given layer and is registered with tr. Every frame and grid line in
        /// this class goes through it.
        /// </summary>
        private static void InnerAddLine(
    BlockTableRecord btr,
    Transaction tr, Point3d StartPoint2,
    Point3d EndPoint2, string Layer)
        {
            using (Line ln = new Line())
            {
                // Z is reset to 0 on both ends, so any elevation in the points passed in is
                // dropped and the frame stays in the XY plane.
                ln.StartPoint = new Point3d(StartPoint2.X, StartPoint2.Y, 0);
                ln.EndPoint = new Point3d(EndPoint2.X, EndPoint2.Y, 0);
                ln.ColorIndex = 256;
                ln.Layer = Layer;
                btr.AppendEntity(ln);
                tr.AddNewlyCreatedDBObject(ln, true);
            }
        }
        #endregion
    }
}
