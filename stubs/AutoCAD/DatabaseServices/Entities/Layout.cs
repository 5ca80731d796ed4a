// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
// Layouts live in the layout dictionary (ACAD_LAYOUT) of the working database, each with its own
// paper-space block. Plot settings only store their values: nothing is plotted.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Page setup values: device, paper, rotation, units and scale.</summary>
    public class PlotSettings : DBObject
    {
        private bool modelType;
        private string plotConfigurationName = "";
        private string canonicalMediaName = "";
        private PlotRotation plotRotation = PlotRotation.Degrees000;
        private PlotPaperUnit plotPaperUnits = PlotPaperUnit.Millimeters;
        private double customScaleNumerator = 1;
        private double customScaleDenominator = 1;

        protected PlotSettings() { }

        public PlotSettings(bool modelType) { this.modelType = modelType; }

        public bool ModelType { get { return modelType; } }

        /// <summary>Takes the page setup values of another plot settings object (or layout).</summary>
        public void CopyFrom(DBObject otherObject)
        {
            PlotSettings other = otherObject as PlotSettings;
            if (other == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.WrongObjectType);
            plotConfigurationName = other.plotConfigurationName;
            canonicalMediaName = other.canonicalMediaName;
            plotRotation = other.plotRotation;
            plotPaperUnits = other.plotPaperUnits;
            customScaleNumerator = other.customScaleNumerator;
            customScaleDenominator = other.customScaleDenominator;
        }

        internal void SetDevice(string device, string media) { plotConfigurationName = device ?? ""; canonicalMediaName = media ?? ""; }
        internal void SetRotation(PlotRotation rotation) { plotRotation = rotation; }
        internal void SetUnits(PlotPaperUnit units) { plotPaperUnits = units; }
        internal void SetScale(CustomScale scale) { customScaleNumerator = scale.Numerator; customScaleDenominator = scale.Denominator; }
    }

    /// <summary>Sets the values of plot settings (the stand-in stores them; there are no devices to check against).</summary>
    public class PlotSettingsValidator
    {
        private static readonly PlotSettingsValidator current = new PlotSettingsValidator();

        private PlotSettingsValidator() { }

        public static PlotSettingsValidator Current { get { return current; } }

        public void SetPlotConfigurationName(PlotSettings plotSet, string plotDeviceName, string mediaName)
        {
            if (plotSet == null) throw new ArgumentNullException("plotSet");
            plotSet.SetDevice(plotDeviceName, mediaName);
        }

        public void SetPlotRotation(PlotSettings plotSet, PlotRotation plotRotation)
        {
            if (plotSet == null) throw new ArgumentNullException("plotSet");
            plotSet.SetRotation(plotRotation);
        }

        public void SetPlotPaperUnits(PlotSettings plotSet, PlotPaperUnit plotPaperUnits)
        {
            if (plotSet == null) throw new ArgumentNullException("plotSet");
            plotSet.SetUnits(plotPaperUnits);
        }

        public void SetCustomPrintScale(PlotSettings plotSet, CustomScale scale)
        {
            if (plotSet == null) throw new ArgumentNullException("plotSet");
            if (!(scale.Numerator > 0) || !(scale.Denominator > 0))
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            plotSet.SetScale(scale);
        }
    }

    /// <summary>A plot scale: Numerator paper units to Denominator drawing units.</summary>
    public struct CustomScale
    {
        private readonly double numerator;
        private readonly double denominator;

        public CustomScale(double numerator, double denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        internal double Numerator { get { return numerator; } }
        internal double Denominator { get { return denominator; } }
    }

    public enum PlotRotation
    {
        Degrees000 = 0,
        Degrees090 = 1,
        Degrees180 = 2,
        Degrees270 = 3,
    }

    public enum PlotPaperUnit
    {
        Inches = 0,
        Millimeters = 1,
        Pixels = 2,
    }

    /// <summary>A layout (tab): its name, its order among the tabs and the block that holds its entities.</summary>
    public class Layout : PlotSettings
    {
        private string layoutName = "";
        private int tabOrder;
        private ObjectId blockTableRecordId;

        protected Layout() { }

        internal Layout(string name, int tabOrder, ObjectId blockTableRecordId, bool modelType) : base(modelType)
        {
            layoutName = name;
            this.tabOrder = tabOrder;
            this.blockTableRecordId = blockTableRecordId;
        }

        internal string LayoutName
        {
            get { return layoutName; }
            set { layoutName = value; }
        }

        internal int TabOrder
        {
            get { return tabOrder; }
            set { tabOrder = value; }
        }

        public ObjectId BlockTableRecordId { get { return blockTableRecordId; } }
    }

    /// <summary>
    /// The layouts of the working database: which one is current (model space while TILEMODE is on)
    /// and making, finding and deleting them.
    /// </summary>
    public class LayoutManager
    {
        private static readonly LayoutManager current = new LayoutManager();

        private LayoutManager() { }

        public static LayoutManager Current { get { return current; } }

        private static Database WorkingDatabase
        {
            get
            {
                Database db = HostApplicationServices.WorkingDatabase;
                if (db == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoDatabase);
                return db;
            }
        }

        private static DBDictionary Dictionary(Database db)
        {
            DBDictionary dict = EntityDatabase.Get(db.LayoutDictionaryId) as DBDictionary;
            if (dict == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoDatabase);
            return dict;
        }

        /// <summary>The layouts of the database that are not erased.</summary>
        private static List<Layout> Layouts(Database db)
        {
            var list = new List<Layout>();
            foreach (DBDictionaryEntry entry in Dictionary(db))
            {
                Layout l = EntityDatabase.Get(entry.Value) as Layout;
                if (l != null && !l.IsErased) list.Add(l);
            }
            return list;
        }

        private static Layout Find(Database db, string name)
        {
            foreach (Layout l in Layouts(db))
                if (string.Equals(l.LayoutName, name, StringComparison.OrdinalIgnoreCase)) return l;
            return null;
        }

        public bool LayoutExists(string name)
        {
            return Find(WorkingDatabase, name) != null;
        }

        /// <summary>The block of the layout, as a record.</summary>
        private static BlockTableRecord BlockOf(Layout l)
        {
            return EntityDatabase.Get(l.BlockTableRecordId) as BlockTableRecord;
        }

        /// <summary>
        /// Makes a paper layout the active one: as in the drawing file, the active paper layout's block
        /// is the one named *Paper_Space, so the names of the two blocks are swapped.
        /// </summary>
        private static void Activate(Database db, Layout l)
        {
            BlockTableRecord target = BlockOf(l);
            if (target == null || target.Name == BlockTableRecord.PaperSpace) return;
            BlockTable bt = EntityDatabase.Get(db.BlockTableId) as BlockTable;
            BlockTableRecord active = bt.Has(BlockTableRecord.PaperSpace) ? EntityDatabase.Get(bt[BlockTableRecord.PaperSpace]) as BlockTableRecord : null;
            string targetName = target.Name;
            target.UpgradeOpen();
            target.Name = BlockTableRecord.PaperSpace;
            if (active != null)
            {
                active.UpgradeOpen();
                active.Name = targetName;
            }
        }

        /// <summary>The current layout: the model layout while TILEMODE is on, else the layout whose block is *Paper_Space.</summary>
        public string CurrentLayout
        {
            get
            {
                Database db = WorkingDatabase;
                foreach (Layout l in Layouts(db))
                {
                    if (db.TileMode && l.ModelType) return l.LayoutName;
                    BlockTableRecord btr = BlockOf(l);
                    if (!db.TileMode && !l.ModelType && btr != null && btr.Name == BlockTableRecord.PaperSpace) return l.LayoutName;
                }
                return "";
            }
            set
            {
                Database db = WorkingDatabase;
                Layout l = Find(db, value);
                if (l == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
                if (l.ModelType) { db.TileMode = true; return; }
                Activate(db, l);
                db.TileMode = false;
            }
        }

        /// <summary>Makes a layout with a new paper-space block, placed after the other tabs.</summary>
        public ObjectId CreateLayout(string newName)
        {
            Database db = WorkingDatabase;
            if (string.IsNullOrEmpty(newName)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            if (Find(db, newName) != null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.DuplicateRecordName);
            BlockTable bt = EntityDatabase.Get(db.BlockTableId) as BlockTable;
            int n = 0;
            while (bt.Has("*Paper_Space" + n)) n++;
            var btr = new BlockTableRecord { Name = "*Paper_Space" + n };
            bt.UpgradeOpen();
            bt.Add(btr);
            int tab = 0;
            foreach (Layout l in Layouts(db)) tab = Math.Max(tab, l.TabOrder + 1);
            var layout = new Layout(newName, tab, btr.ObjectId, false);
            DBDictionary dict = Dictionary(db);
            dict.UpgradeOpen();
            ObjectId id = dict.SetAt(newName, layout);
            btr.LayoutId = id;
            return id;
        }

        /// <summary>
        /// Erases a paper-space layout and its block. The model layout and the last paper layout stay;
        /// when the active paper layout goes, the next one by tab order becomes active.
        /// </summary>
        public void DeleteLayout(string delName)
        {
            Database db = WorkingDatabase;
            Layout l = Find(db, delName);
            if (l == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.KeyNotFound);
            if (l.ModelType) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable);
            Layout next = null;
            foreach (Layout other in Layouts(db))
                if (!other.ModelType && other != l && (next == null || other.TabOrder < next.TabOrder)) next = other;
            if (next == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable, "eDelLastLayout");
            BlockTableRecord btr = BlockOf(l);
            if (btr != null && btr.Name == BlockTableRecord.PaperSpace) Activate(db, next);
            DBDictionary dict = Dictionary(db);
            dict.UpgradeOpen();
            string key = null;
            foreach (DBDictionaryEntry entry in dict) if (entry.Value == l.ObjectId) key = entry.Key;
            if (key != null) dict.Remove(key);
            l.UpgradeOpen();
            l.Erase();
            if (btr != null)
            {
                btr.UpgradeOpen();
                btr.Erase();
            }
        }
    }
}
