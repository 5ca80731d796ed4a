// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        /// <summary>
        /// Loads a linetype ("*" for all of them) from a .lin file: "*NAME,description" lines, each
        /// followed by its "A,dash,gap,..." pattern line. A name the drawing has already is refused.
        /// </summary>
        public void LoadLineTypeFile(string ltName, string filename)
        {
            if (string.IsNullOrEmpty(ltName)) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            string path = MapPath(filename);
            // The file is looked up only at the given path; AutoCAD also searches its support file
            // search path for a bare file name such as acad.lin.
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "File not found: " + filename);
            LinetypeTable table = LinetypeTableId.Target as LinetypeTable;
            if (table == null) throw new Runtime.Exception(ErrorStatus.NoDatabase);
            bool all = ltName == "*";
            if (!all && table.Has(ltName)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "Linetype " + ltName + " is already loaded.");

            string[] lines = ReadTextAnyEncoding(path).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            bool found = false;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (!line.StartsWith("*")) continue;
                int comma = line.IndexOf(',');
                string name = (comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1)).Trim();
                string description = comma < 0 ? "" : line.Substring(comma + 1).Trim();
                if (name.Length == 0) continue;
                if (!all && !string.Equals(name, ltName, StringComparison.OrdinalIgnoreCase)) continue;
                found = true;
                if (table.Has(name)) continue;
                List<double> dashes = new List<double>();
                // Only the plain dash and gap lengths reach the record here, so a complex linetype
                // loses its text and shape parts, which AutoCAD loads into the record.
                if (i + 1 < lines.Length) dashes = ParsePattern(lines[i + 1]);
                LinetypeTableRecord rec = new LinetypeTableRecord { Name = name, AsciiDescription = description };
                rec.NumDashes = dashes.Count;
                for (int k = 0; k < dashes.Count; k++) rec.SetDashLengthAt(k, dashes[k]);
                table.SetOpenMode(OpenMode.ForWrite);
                table.Add(rec);
                rec.openMode = OpenMode.ForRead;
                if (!all) break;
            }
            if (!found) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "Linetype " + ltName + " is not in " + filename + ".");
        }

        /// <summary>The numbers of an "A,12.7,-2.54,0" pattern line; bracketed text or shape parts are skipped.</summary>
        private static List<double> ParsePattern(string line)
        {
            List<double> result = new List<double>();
            string s = line.Trim();
            if (!s.StartsWith("A", StringComparison.OrdinalIgnoreCase)) return result;
            StringBuilder plain = new StringBuilder();
            int depth = 0;
            foreach (char c in s)
            {
                if (c == '[') depth++;
                else if (c == ']') depth--;
                else if (depth == 0) plain.Append(c);
            }
            string[] parts = plain.ToString().Split(',');
            for (int k = 1; k < parts.Length; k++)
            {
                double d;
                if (double.TryParse(parts[k].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) result.Add(d);
            }
            return result;
        }

        /// <summary>UTF-8 when the bytes are valid UTF-8, otherwise Windows-1251 (the code page of the program's files).</summary>
        internal static string ReadTextAnyEncoding(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            try
            {
                return new UTF8Encoding(false, true).GetString(bytes).TrimStart('\uFEFF');
            }
            catch (DecoderFallbackException)
            {
                return Encoding.GetEncoding(1251).GetString(bytes);
            }
        }

        // ---- external references ----

        /// <summary>Unloads xref blocks: their contents leave the drawing until they are reloaded.</summary>
        public void UnloadXrefs(ObjectIdCollection xrefIds)
        {
            if (xrefIds == null) throw new ArgumentNullException("xrefIds");
            foreach (ObjectId id in xrefIds)
            {
                BlockTableRecord btr = id.Target as BlockTableRecord;
                if (btr == null || !btr.IsFromExternalReference) throw new Runtime.Exception(ErrorStatus.InvalidInput);
                btr.SetOpenMode(OpenMode.ForWrite);
                foreach (ObjectId e in new List<ObjectId>(btr.EntityIds))
                {
                    DBObject o = e.Target;
                    if (o != null) DropObject(o);
                }
                btr.EntityIds = new List<ObjectId>();
                btr.IsUnloaded = true;
            }
        }

        /// <summary>Reloads xref blocks from their files (a relative path is taken from this drawing's folder).</summary>
        public void ReloadXrefs(ObjectIdCollection xrefIds)
        {
            if (xrefIds == null) throw new ArgumentNullException("xrefIds");
            foreach (ObjectId id in xrefIds)
            {
                BlockTableRecord btr = id.Target as BlockTableRecord;
                if (btr == null || !btr.IsFromExternalReference) throw new Runtime.Exception(ErrorStatus.InvalidInput);
                string path = btr.PathName;
                if (!Path.IsPathRooted(MapPath(path)) && !string.IsNullOrEmpty(filename))
                    path = Path.Combine(Path.GetDirectoryName(MapPath(filename)) ?? "", MapPath(path));
                using (Database xdb = new Database(false, true))
                {
                    xdb.ReadDwgFile(path, FileShare.Read, true, "");
                    Insert(btr.Name, xdb, true);
                }
                btr.IsUnloaded = false;
            }
        }
    }
}
