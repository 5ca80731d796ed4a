// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
//
// THE STAND-IN'S OWN DRAWING FILE FORMAT. Drawings (".dwg" files here) are not DWG: they are XML
// files written and read by this code:
//   <drawing format="TelroVex-AutoCAD-stand-in" version="1" dwgVersion="AC1032">
//     <header> one <f n="DatabaseHeader.Name" .../> per header variable </header>
//     <objects> one <o t="class" h="HANDLE(hex)"> per object that is not erased, holding
//       one <f n="DeclaringClass.field"> per stored instance field of the object </o> </objects>
//   </drawing>
// A value is written as: v="text" (numbers in invariant culture, enums as numbers, ObjectId and
// Handle as hex handles, strings; b64="..." for byte[] and strings with characters XML can't hold),
// ref="HANDLE" (a field holding a database-resident DBObject), null="1", or child elements:
// s="x;y;z" for a struct or class of plain numbers (points, vectors, colours), <i> per item of an array or list, <e><k/><v/></e> per dictionary entry, <f n="field"> per field of
// any other object or struct. t="type" is given when the value's class is not the field's own.
// Every DBObject subclass is saved this way without code of its own; [NonSerialized] fields are not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        internal const string FileFormatName = "TelroVex-AutoCAD-stand-in";
        private DwgVersion fileVersion = DwgVersion.Current;

        /// <summary>Paths come with backslashes from the program; on Unix they are turned into slashes.</summary>
        internal static string MapPath(string path)
        {
            if (path == null) return null;
            if (Path.DirectorySeparatorChar == '/' && path.IndexOf('\\') >= 0 && !File.Exists(path)) return path.Replace('\\', '/');
            return path;
        }

        // ---- reading ----

        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            // This stub ignores fileSharing, allowCPConversion and password, while AutoCAD uses
            // the password to open an encrypted drawing and honours the sharing mode when it opens
            // the file.
            ReadFile(fileName);
        }

        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            // The mode, allowCPConversion and password are ignored here as well, and the file is
            // always opened for reading with read-write sharing, while AutoCAD opens it in the
            // given FileOpenMode.
            ReadFile(fileName);
        }

        /// <summary>The whole file is read at once, so closing the input only marks it closed.</summary>
        public void CloseInput(bool closeFile)
        {
        }

        private void ReadFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound);
            string path = MapPath(fileName);
            if (!File.Exists(path)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "File not found: " + fileName);
            XDocument doc;
            // AutoCAD refuses a zero-length drawing file, whereas this stub accepts it.
            if (new FileInfo(path).Length == 0)
            {
                // An empty file (a blank placeholder drawing) reads as an empty new drawing.
                objects.Clear();
                header = new DatabaseHeader();
                BuildDefaultDrawing();
            }
            else
            {
                try
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        doc = XDocument.Load(fs);
                }
                catch (XmlException ex)
                {
                    throw new Runtime.Exception(ErrorStatus.DwgNeedsRecovery, "Not a drawing of this stand-in: " + fileName + " (" + ex.Message + ")");
                }
                XElement root = doc.Root;
                if (root == null || root.Name != "drawing" || (string)root.Attribute("format") != FileFormatName)
                    throw new Runtime.Exception(ErrorStatus.DwgNeedsRecovery, "Not a drawing of this stand-in: " + fileName);
                Load(root);
            }
            filename = fileName;
            originalFileName = fileName;
        }

        private void Load(XElement root)
        {
            objects.Clear();
            header = new DatabaseHeader();
            DwgVersion v;
            fileVersion = Enum.TryParse((string)root.Attribute("dwgVersion") ?? "", out v) ? v : DwgVersion.Current;
            FileReader reader = new FileReader(this);

            // First every object, so that references between them resolve; then their fields.
            List<KeyValuePair<DBObject, XElement>> loaded = new List<KeyValuePair<DBObject, XElement>>();
            XElement objs = root.Element("objects");
            if (objs != null)
            {
                foreach (XElement o in objs.Elements("o"))
                {
                    Type t = FileReader.ResolveType((string)o.Attribute("t"));
                    if (t == null || !typeof(DBObject).IsAssignableFrom(t) || t.IsAbstract) continue;
                    long h = long.Parse((string)o.Attribute("h"), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    DBObject obj = (DBObject)ObjectCopier.NewInstance(t);
                    AddLoaded(obj, h);
                    loaded.Add(new KeyValuePair<DBObject, XElement>(obj, o));
                }
            }
            XElement hd = root.Element("header");
            if (hd != null) reader.ReadFields(header, typeof(DatabaseHeader), hd);
            long nextHandle = header.NextHandle;
            foreach (KeyValuePair<DBObject, XElement> p in loaded)
                reader.ReadFields(p.Key, p.Key.GetType(), p.Value);
            foreach (DBObject o in objects.Values)
                if (o.handle >= nextHandle) nextHandle = o.handle + 1;
            header.NextHandle = nextHandle;
        }

        // ---- writing ----

        public void SaveAs(string fileName, DwgVersion version)
        {
            SaveAs(fileName, false, version, null);
        }

        /// <summary>Writes the drawing; with bBakAndRename an existing file is kept as NAME.bak.</summary>
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, SecurityParameters security)
        {
            if (string.IsNullOrEmpty(fileName)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "No file name.");
            string path = MapPath(fileName);
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dir)) throw new Runtime.Exception(ErrorStatus.FileAccessErr, "No folder " + dir);

            // The version only goes into the dwgVersion attribute, so the content is the same for
            // every DwgVersion, unlike AutoCAD, which writes the older DWG format asked for. The
            // security argument is ignored here, while AutoCAD applies its password and signature
            // settings.
            XDocument doc = new XDocument(ToXml(version));
            string temp = path + ".tmp";
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter w = XmlWriter.Create(temp, settings)) doc.Save(w);
            if (File.Exists(path))
            {
                if (bBakAndRename)
                {
                    string bak = Path.ChangeExtension(path, ".bak");
                    if (File.Exists(bak)) File.Delete(bak);
                    File.Copy(path, bak);
                }
                File.Delete(path);
            }
            File.Move(temp, path);
            fileVersion = version;
            filename = fileName;
            if (SavedToFile != null) SavedToFile(this, EventArgs.Empty);
        }

        /// <summary>Raised after the drawing is written (its document is then no longer modified).</summary>
        internal event EventHandler SavedToFile;

        /// <summary>Writes the drawing back to the file it was read from (or last saved as).</summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(filename)) throw new Runtime.Exception(ErrorStatus.FileAccessErr, "The drawing has no file name.");
            SaveAs(filename, false, fileVersion, null);
        }

        private XElement ToXml(DwgVersion version)
        {
            FileWriter writer = new FileWriter();
            XElement root = new XElement("drawing",
                new XAttribute("format", FileFormatName),
                new XAttribute("version", "1"),
                new XAttribute("dwgVersion", version.ToString()));
            XElement hd = new XElement("header");
            writer.WriteFields(hd, header, typeof(DatabaseHeader));
            root.Add(hd);
            XElement objs = new XElement("objects");
            List<long> handles = new List<long>(objects.Keys);
            handles.Sort();
            foreach (long h in handles)
            {
                DBObject o = objects[h];
                if (o.IsErased) continue;
                XElement e = new XElement("o",
                    new XAttribute("t", FileWriter.TypeKey(o.GetType())),
                    new XAttribute("h", h.ToString("X")));
                writer.WriteFields(e, o, o.GetType());
                objs.Add(e);
            }
            root.Add(objs);
            return root;
        }

        // ---- value writer and reader ----

        private static readonly Dictionary<Type, bool> flatStructs = new Dictionary<Type, bool>();

        /// <summary>A struct or plain class (points, vectors, colours) whose stored fields are all numbers, booleans or enums.</summary>
        private static bool IsFlatStruct(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(decimal) || t.IsGenericType || t.IsArray || t.IsAbstract || t.IsInterface
                || t == typeof(string) || typeof(DBObject).IsAssignableFrom(t) || ObjectCopier.IsShared(t)) return false;
            lock (flatStructs)
            {
                bool flat;
                if (flatStructs.TryGetValue(t, out flat)) return flat;
                FieldInfo[] fields = ObjectCopier.Fields(t);
                flat = fields.Length > 0;
                foreach (FieldInfo f in fields)
                    if (!(f.FieldType.IsPrimitive && f.FieldType != typeof(IntPtr) && f.FieldType != typeof(char)) && !f.FieldType.IsEnum) { flat = false; break; }
                flatStructs[t] = flat;
                return flat;
            }
        }

        private sealed class FileWriter
        {
            private int depth;

            public static string TypeKey(Type t)
            {
                if (t.Assembly == typeof(Database).Assembly || t.Assembly == typeof(object).Assembly) return t.FullName;
                return t.AssemblyQualifiedName;
            }

            public void WriteFields(XElement target, object obj, Type type)
            {
                foreach (FieldInfo f in ObjectCopier.Fields(type))
                {
                    XElement fe = new XElement("f", new XAttribute("n", f.DeclaringType.Name + "." + f.Name));
                    WriteValue(fe, f.FieldType, f.GetValue(obj));
                    target.Add(fe);
                }
            }

            public void WriteValue(XElement target, Type declared, object value)
            {
                if (value == null) { target.Add(new XAttribute("null", "1")); return; }
                Type rt = value.GetType();
                if (rt != declared) target.Add(new XAttribute("t", TypeKey(rt)));
                if (value is string)
                {
                    string s = (string)value;
                    if (IsXmlSafe(s)) target.Add(new XAttribute("v", s));
                    else target.Add(new XAttribute("b64", Convert.ToBase64String(Encoding.UTF8.GetBytes(s))));
                    return;
                }
                if (value is ObjectId) { target.Add(new XAttribute("v", ((ObjectId)value).Handle.Value.ToString("X"))); return; }
                if (value is Handle) { target.Add(new XAttribute("v", ((Handle)value).Value.ToString("X"))); return; }
                if (rt.IsEnum) { target.Add(new XAttribute("v", Convert.ToString(Convert.ChangeType(value, Enum.GetUnderlyingType(rt)), CultureInfo.InvariantCulture))); return; }
                if (value is double) { target.Add(new XAttribute("v", ((double)value).ToString("R", CultureInfo.InvariantCulture))); return; }
                if (value is float) { target.Add(new XAttribute("v", ((float)value).ToString("R", CultureInfo.InvariantCulture))); return; }
                if (value is char) { target.Add(new XAttribute("v", ((int)(char)value).ToString(CultureInfo.InvariantCulture))); return; }
                if (value is DateTime) { target.Add(new XAttribute("v", ((DateTime)value).ToBinary().ToString(CultureInfo.InvariantCulture))); return; }
                if (value is TimeSpan) { target.Add(new XAttribute("v", ((TimeSpan)value).Ticks.ToString(CultureInfo.InvariantCulture))); return; }
                if (value is Guid) { target.Add(new XAttribute("v", value.ToString())); return; }
                if (rt.IsPrimitive || value is decimal) { target.Add(new XAttribute("v", Convert.ToString(value, CultureInfo.InvariantCulture))); return; }
                if (IsFlatStruct(rt))
                {
                    // Plain numbers (points, vectors, colours...): the fields in order, separated by ';'.
                    List<string> parts = new List<string>();
                    foreach (FieldInfo f in ObjectCopier.Fields(rt)) parts.Add(Flat(f.GetValue(value)));
                    target.Add(new XAttribute("s", string.Join(";", parts)));
                    return;
                }
                if (value is byte[]) { target.Add(new XAttribute("b64", Convert.ToBase64String((byte[])value))); return; }
                DBObject dbo = value as DBObject;
                if (dbo != null && dbo.IsPersistent) { target.Add(new XAttribute("ref", dbo.handle.ToString("X"))); return; }
                if (ObjectCopier.IsShared(rt)) { target.Attribute("t")?.Remove(); target.Add(new XAttribute("null", "1")); return; }
                if (depth > 64) { target.Add(new XAttribute("null", "1")); return; }
                depth++;
                try
                {
                    if (rt.IsArray)
                    {
                        Type et = rt.GetElementType();
                        foreach (object item in (Array)value)
                        {
                            XElement ie = new XElement("i");
                            WriteValue(ie, et, item);
                            target.Add(ie);
                        }
                    }
                    else if (value is IDictionary && rt.IsGenericType)
                    {
                        Type[] args = rt.GetGenericArguments();
                        foreach (DictionaryEntry de in (IDictionary)value)
                        {
                            XElement k = new XElement("k"); WriteValue(k, args[0], de.Key);
                            XElement v = new XElement("v"); WriteValue(v, args.Length > 1 ? args[1] : typeof(object), de.Value);
                            target.Add(new XElement("e", k, v));
                        }
                    }
                    else if (value is IList && rt.IsGenericType)
                    {
                        Type et = rt.GetGenericArguments()[0];
                        foreach (object item in (IList)value)
                        {
                            XElement ie = new XElement("i");
                            WriteValue(ie, et, item);
                            target.Add(ie);
                        }
                    }
                    else
                    {
                        WriteFields(target, value, rt);
                    }
                }
                finally { depth--; }
            }

            private static string Flat(object v)
            {
                if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
                if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
                if (v is Enum) return Convert.ToString(Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType())), CultureInfo.InvariantCulture);
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            }

            private static bool IsXmlSafe(string s)
            {
                foreach (char c in s)
                    if (c < 0x20 && c != '\t' && c != '\n' && c != '\r' || c == '\uFFFE' || c == '\uFFFF' || char.IsSurrogate(c))
                        return false;
                return true;
            }
        }

        private sealed class FileReader
        {
            private readonly Database db;
            private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

            public FileReader(Database db) { this.db = db; }

            public static Type ResolveType(string key)
            {
                if (string.IsNullOrEmpty(key)) return null;
                lock (types)
                {
                    Type t;
                    if (types.TryGetValue(key, out t)) return t;
                    t = typeof(Database).Assembly.GetType(key) ?? Type.GetType(key);
                    if (t == null)
                        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            t = a.GetType(key);
                            if (t != null) break;
                        }
                    types[key] = t;
                    return t;
                }
            }

            public void ReadFields(object obj, Type type, XElement source)
            {
                Dictionary<string, XElement> byName = new Dictionary<string, XElement>();
                foreach (XElement fe in source.Elements("f")) byName[(string)fe.Attribute("n")] = fe;
                foreach (FieldInfo f in ObjectCopier.Fields(type))
                {
                    XElement fe;
                    if (!byName.TryGetValue(f.DeclaringType.Name + "." + f.Name, out fe)) continue;
                    object value;
                    if (TryReadValue(fe, f.FieldType, out value)) f.SetValue(obj, value);
                }
            }

            private bool TryReadValue(XElement e, Type declared, out object value)
            {
                value = null;
                if ((string)e.Attribute("null") == "1")
                {
                    value = declared.IsValueType ? Activator.CreateInstance(declared) : null;
                    return true;
                }
                Type t = declared;
                string tk = (string)e.Attribute("t");
                if (tk != null)
                {
                    t = ResolveType(tk);
                    if (t == null) return false;
                }
                Type under = Nullable.GetUnderlyingType(t);
                if (under != null) t = under;
                string v = (string)e.Attribute("v");
                string b64 = (string)e.Attribute("b64");
                string r = (string)e.Attribute("ref");

                if (t == typeof(string)) { value = b64 != null ? Encoding.UTF8.GetString(Convert.FromBase64String(b64)) : (v ?? ""); return true; }
                if (t == typeof(byte[])) { value = b64 == null ? new byte[0] : Convert.FromBase64String(b64); return true; }
                if (r != null)
                {
                    value = db.Lookup(long.Parse(r, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    return value != null && t.IsInstanceOfType(value);
                }
                if (t == typeof(ObjectId))
                {
                    long h = long.Parse(v ?? "0", NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    value = h == 0 ? ObjectId.Null : new ObjectId(db, h);
                    return true;
                }
                if (t == typeof(Handle)) { value = new Handle(long.Parse(v ?? "0", NumberStyles.HexNumber, CultureInfo.InvariantCulture)); return true; }
                string flat = (string)e.Attribute("s");
                if (flat != null && IsFlatStruct(t))
                {
                    object st = ObjectCopier.NewInstance(t);
                    FieldInfo[] fields = ObjectCopier.Fields(t);
                    string[] parts = flat.Split(';');
                    for (int i = 0; i < fields.Length && i < parts.Length; i++)
                    {
                        Type ft = fields[i].FieldType;
                        object fv = ft.IsEnum
                            ? Enum.ToObject(ft, Convert.ChangeType(parts[i], Enum.GetUnderlyingType(ft), CultureInfo.InvariantCulture))
                            : Convert.ChangeType(parts[i], ft, CultureInfo.InvariantCulture);
                        fields[i].SetValue(st, fv);
                    }
                    value = st;
                    return true;
                }
                if (v != null)
                {
                    if (t.IsEnum) { value = Enum.ToObject(t, Convert.ChangeType(v, Enum.GetUnderlyingType(t), CultureInfo.InvariantCulture)); return true; }
                    if (t == typeof(char)) { value = (char)int.Parse(v, CultureInfo.InvariantCulture); return true; }
                    if (t == typeof(DateTime)) { value = DateTime.FromBinary(long.Parse(v, CultureInfo.InvariantCulture)); return true; }
                    if (t == typeof(TimeSpan)) { value = new TimeSpan(long.Parse(v, CultureInfo.InvariantCulture)); return true; }
                    if (t == typeof(Guid)) { value = new Guid(v); return true; }
                    if (t.IsPrimitive || t == typeof(decimal)) { value = Convert.ChangeType(v, t, CultureInfo.InvariantCulture); return true; }
                    return false;
                }
                if (t.IsArray)
                {
                    Type et = t.GetElementType();
                    List<object> items = ReadItems(e, et);
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    value = a;
                    return true;
                }
                if (t.IsGenericType && typeof(IDictionary).IsAssignableFrom(t))
                {
                    Type[] args = t.GetGenericArguments();
                    IDictionary d = (IDictionary)ObjectCopier.NewInstance(t);
                    foreach (XElement de in e.Elements("e"))
                    {
                        object k, dv;
                        if (TryReadValue(de.Element("k"), args[0], out k) && k != null
                            && TryReadValue(de.Element("v"), args.Length > 1 ? args[1] : typeof(object), out dv))
                            d[k] = dv;
                    }
                    value = d;
                    return true;
                }
                if (t.IsGenericType && typeof(IList).IsAssignableFrom(t))
                {
                    IList list = (IList)ObjectCopier.NewInstance(t);
                    foreach (object item in ReadItems(e, t.GetGenericArguments()[0])) list.Add(item);
                    value = list;
                    return true;
                }
                if (t.IsAbstract || t.IsInterface) return false;
                object obj = ObjectCopier.NewInstance(t);
                ReadFields(obj, t, e);
                value = obj;
                return true;
            }

            private List<object> ReadItems(XElement e, Type elementType)
            {
                List<object> items = new List<object>();
                foreach (XElement ie in e.Elements("i"))
                {
                    object item;
                    if (TryReadValue(ie, elementType, out item)) items.Add(item);
                    else if (!elementType.IsValueType) items.Add(null);
                }
                return items;
            }
        }
    }
}
