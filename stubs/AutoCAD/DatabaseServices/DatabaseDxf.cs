// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        /// <summary>
        /// Reads an ASCII DXF file into this (new, empty) database: the layers, linetypes and text
        /// styles of its tables and the LINE, LWPOLYLINE and TEXT entities of its ENTITIES section,
        /// into model space. What it does not read is counted in the log file.
        /// </summary>
        public void DxfIn(string fileName, string logFilename)
        {
            string path = MapPath(fileName);
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "File not found: " + fileName);
            string[] lines = ReadTextAnyEncoding(path).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            List<KeyValuePair<int, string>> pairs = new List<KeyValuePair<int, string>>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code;
                // Only ASCII DXF gets past this check, so a binary DXF file fails here with
                // InvalidInput, whereas AutoCAD's DxfIn reads binary DXF as well.
                if (!int.TryParse(lines[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, "Not an ASCII DXF file: " + fileName + " (line " + (i + 1) + ")");
                pairs.Add(new KeyValuePair<int, string>(code, lines[i + 1].Trim()));
            }

            objects.Clear();
            // The file's HEADER variables are never applied: the header starts from this stub's
            // defaults and HEADER records are only passed over, whereas AutoCAD's DxfIn takes the
            // header variables from the file.
            header = new DatabaseHeader();
            BuildDefaultDrawing();
            filename = fileName;
            originalFileName = fileName;

            Dictionary<string, int> read = new Dictionary<string, int>();
            Dictionary<string, int> skipped = new Dictionary<string, int>();
            string section = null;
            int p = 0;
            while (p < pairs.Count)
            {
                KeyValuePair<int, string> kv = pairs[p];
                if (kv.Key != 0) { p++; continue; }
                if (kv.Value == "SECTION")
                {
                    section = p + 1 < pairs.Count && pairs[p + 1].Key == 2 ? pairs[p + 1].Value : null;
                    p += 2;
                    continue;
                }
                if (kv.Value == "ENDSEC" || kv.Value == "EOF") { section = null; p++; continue; }
                // One record: from this 0-pair to the next one.
                int end = p + 1;
                while (end < pairs.Count && pairs[end].Key != 0) end++;
                List<KeyValuePair<int, string>> rec = pairs.GetRange(p + 1, end - p - 1);
                string kind = kv.Value;
                bool done = false;
                if (kind == "TABLE" || kind == "ENDTAB") { p = end; continue; }
                if (section == "TABLES") done = DxfTableRecord(kind, rec);
                else if (section == "ENTITIES") done = DxfEntity(kind, rec);
                else if (section == "HEADER" || section == "CLASSES") done = true;
                Dictionary<string, int> count = done ? read : skipped;
                if (section == "ENTITIES" || section == "TABLES" || !done)
                {
                    int n;
                    count.TryGetValue(kind, out n);
                    count[kind] = n + 1;
                }
                p = end;
            }
            foreach (DBObject o in objects.Values) o.openMode = OpenMode.ForRead;

            if (!string.IsNullOrEmpty(logFilename))
            {
                StringBuilder log = new StringBuilder();
                log.AppendLine("DXFIN " + fileName);
                foreach (KeyValuePair<string, int> c in read) log.AppendLine("read " + c.Key + ": " + c.Value);
                foreach (KeyValuePair<string, int> c in skipped) log.AppendLine("not read " + c.Key + ": " + c.Value);
                File.WriteAllText(MapPath(logFilename), log.ToString(), Encoding.UTF8);
            }
        }

        private static string DxfString(List<KeyValuePair<int, string>> rec, int code, string def)
        {
            foreach (KeyValuePair<int, string> kv in rec) if (kv.Key == code) return kv.Value;
            return def;
        }

        private static double DxfDouble(List<KeyValuePair<int, string>> rec, int code, double def)
        {
            double d;
            string s = DxfString(rec, code, null);
            return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : def;
        }

        private static int DxfInt(List<KeyValuePair<int, string>> rec, int code, int def)
        {
            int v;
            string s = DxfString(rec, code, null);
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
        }

        private bool DxfTableRecord(string kind, List<KeyValuePair<int, string>> rec)
        {
            string name = DxfString(rec, 2, "");
            if (name.Length == 0) return false;
            if (kind == "LAYER")
            {
                LayerTable lt = (LayerTable)LayerTableId.Target;
                LayerTableRecord layer = lt.Has(name) ? (LayerTableRecord)lt[name].Target : new LayerTableRecord { Name = name };
                int color = DxfInt(rec, 62, 7);
                layer.Color = Color.FromColorIndex(ColorMethod.ByAci, (short)Math.Max(1, Math.Min(255, Math.Abs(color))));
                layer.IsOff = color < 0;
                int flags = DxfInt(rec, 70, 0);
                layer.IsFrozen = (flags & 1) != 0;
                layer.IsLocked = (flags & 4) != 0;
                string ltName = DxfString(rec, 6, "Continuous");
                LinetypeTable ltt = (LinetypeTable)LinetypeTableId.Target;
                if (ltt.Has(ltName)) layer.LinetypeObjectId = ltt[ltName];
                if (layer.Database == null) lt.Add(layer);
                return true;
            }
            if (kind == "LTYPE")
            {
                LinetypeTable ltt = (LinetypeTable)LinetypeTableId.Target;
                if (ltt.Has(name)) return true;
                LinetypeTableRecord ltr = new LinetypeTableRecord { Name = name, AsciiDescription = DxfString(rec, 3, "") };
                List<double> dashes = new List<double>();
                foreach (KeyValuePair<int, string> kv in rec)
                {
                    double d;
                    if (kv.Key == 49 && double.TryParse(kv.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) dashes.Add(d);
                }
                ltr.NumDashes = dashes.Count;
                for (int i = 0; i < dashes.Count; i++) ltr.SetDashLengthAt(i, dashes[i]);
                ltt.Add(ltr);
                return true;
            }
            if (kind == "STYLE")
            {
                TextStyleTable tst = (TextStyleTable)TextStyleTableId.Target;
                TextStyleTableRecord style = tst.Has(name) ? (TextStyleTableRecord)tst[name].Target : new TextStyleTableRecord { Name = name };
                style.FileName = DxfString(rec, 3, style.FileName);
                style.TextSize = DxfDouble(rec, 40, style.TextSize);
                style.XScale = DxfDouble(rec, 41, style.XScale);
                style.ObliquingAngle = DxfDouble(rec, 50, 0) * Math.PI / 180.0;
                if (style.Database == null) tst.Add(style);
                return true;
            }
            return false;
        }

        private bool DxfEntity(string kind, List<KeyValuePair<int, string>> rec)
        {
            Entity e = null;
            if (kind == "LINE")
            {
                e = new Line(new Point3d(DxfDouble(rec, 10, 0), DxfDouble(rec, 20, 0), DxfDouble(rec, 30, 0)),
                             new Point3d(DxfDouble(rec, 11, 0), DxfDouble(rec, 21, 0), DxfDouble(rec, 31, 0)));
            }
            else if (kind == "LWPOLYLINE")
            {
                Polyline pl = new Polyline();
                double x = 0;
                bool haveX = false;
                List<Point2d> points = new List<Point2d>();
                List<double> bulges = new List<double>();
                foreach (KeyValuePair<int, string> kv in rec)
                {
                    double d;
                    if (!double.TryParse(kv.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) continue;
                    if (kv.Key == 10) { x = d; haveX = true; }
                    else if (kv.Key == 20 && haveX) { points.Add(new Point2d(x, d)); bulges.Add(0); haveX = false; }
                    else if (kv.Key == 42 && points.Count > 0) bulges[points.Count - 1] = d;
                }
                for (int i = 0; i < points.Count; i++) pl.AddVertexAt(i, points[i], bulges[i], 0, 0);
                pl.Closed = (DxfInt(rec, 70, 0) & 1) != 0;
                e = pl;
            }
            else if (kind == "TEXT")
            {
                DBText t = new DBText();
                t.Position = new Point3d(DxfDouble(rec, 10, 0), DxfDouble(rec, 20, 0), DxfDouble(rec, 30, 0));
                t.Height = DxfDouble(rec, 40, header.Textsize);
                t.TextString = DxfString(rec, 1, "");
                t.Rotation = DxfDouble(rec, 50, 0) * Math.PI / 180.0;
                e = t;
            }
            if (e == null) return false;
            string layer = DxfString(rec, 8, "0");
            LayerTable lt = (LayerTable)LayerTableId.Target;
            if (!lt.Has(layer)) lt.Add(new LayerTableRecord { Name = layer });
            BlockTableRecord ms = (BlockTableRecord)ModelSpaceId.Target;
            ms.AppendEntity(e);
            e.Layer = layer;
            e.ColorIndex = DxfInt(rec, 62, 256);
            return true;
        }
    }
}
