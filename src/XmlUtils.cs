/*
 * Reads and updates XML data for the program: a project file at Globals.project_path joined to
 * Globals.ProjectFileName, plus documents already held in Globals (xmlSettings, xmlEquipment,
 * xmlGlobalBC). Project-file methods load the file from disk on every call and build fresh result
 * lists, so nothing is cached here. Settings and equipment lookups query the in-memory documents,
 * mostly through XPath attribute predicates built from caller strings, and fall back to fixed
 * defaults when elements or attributes are absent. GetAttributValue is the null-tolerant attribute
 * read that most lookups reuse. A static table of string rows closes the class.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Windows.Forms;


namespace TelroVex
{
    /// <summary>
    /// Every member is static, so the class is used without an instance; apart from the table at
    /// the bottom it keeps no fields, and results reflect whatever the XML sources hold at the
    /// moment of each call.
    /// </summary>
    class XmlUtils
    {
        /// <summary>
        /// Returns the named attribute's text, or DefaultValue when Node is null or has no such
        /// attribute. Many lookups below rely on the null case: passing the result of a
        /// SelectSingleNode that found nothing yields the default instead of an exception. For
        /// example GetAttributValue(range, "max", "-1") gives "-1" for a range with no max
        /// attribute, which GetRadius treats as a sentinel. Node must be a node kind with an
        /// attribute collection; for text or comment nodes Attributes is null and the indexer
        /// throws.
        /// </summary>
        public static string GetAttributValue(XmlNode Node, string Attrib, string DefaultValue = "")
        {
            string result = DefaultValue;
            if (Node != null)
            {
                XmlAttribute attribute = Node.Attributes[Attrib];
                if (attribute != null)
                {
                    // An attribute that exists but is empty returns "", not DefaultValue, so a
                    // caller cannot tell an empty attribute from a real value by comparing against
                    // the default.
                    result = attribute.Value.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Writes Value into the named attribute, creating it if absent; a null Node is ignored. An
        /// existing attribute is changed in place, so its position among the node's attributes is
        /// kept, while a new one is appended after the others. Node must be an element owned by a
        /// document, because the new attribute is made by that document.
        /// </summary>
        public static void SetAttributValue(XmlNode Node, string Attrib, string Value)
        {
            if (Node == null)
                return;
            XmlAttribute attribute = Node.Attributes[Attrib];
            if (attribute != null)
            {
                attribute.InnerXml = Value;
                // Returning here keeps an existing attribute from being added a second time by the
                // creation path below.
                return;
            }
            // The attribute must be created by Node's own document; the attribute collection
            // rejects an attribute that belongs to a different XmlDocument.
            XmlAttribute newAttribute = Node.OwnerDocument.CreateAttribute(Attrib);
            newAttribute.Value = Value;
            Node.Attributes.Append(newAttribute);
        }

        /// <summary>
        /// Returns the inner text of the first element named NodeName, or DefaultValue when none is
        /// found. The leading "//" makes the XPath absolute, so the search covers the whole
        /// document that owns ParentNode, in document order, and not only the subtree under
        /// ParentNode. With two project_file elements, passing the second one and "file_name"
        /// returns the first one's file name. ParentNode is used without a null test, so it must be
        /// non-null.
        /// </summary>
        public static string GetChildNodeValue(XmlNode ParentNode, string NodeName, string DefaultValue = "")
        {
            string result = DefaultValue;
            XmlNode node = ParentNode.SelectSingleNode("//" + NodeName);
            if (node != null)
            {
                // InnerText joins the text of all descendants, so an element with nested children
                // returns their text run together.
                result = node.InnerText;
            }
            return result;
        }

        /// <summary>
        /// Removes the named attribute from Node, skipping a null Node. The attribute is looked up
        /// and handed to Remove in one step, so Node must be a node kind that has an attribute
        /// collection.
        /// </summary>
        public static void DeleteAttributValue(XmlNode Node, string Attrib)
        {
            if (Node != null)
            {
                Node.Attributes.Remove(Node.Attributes[Attrib]);
            }
        }

        /// <summary>
        /// Lists the non-empty file_name values recorded under project_file elements of the project
        /// file, in document order. The file is read from disk on each call; when the path is unset
        /// or the file does not exist the result is an empty list, not null. Duplicate names are
        /// kept as they appear. A malformed file makes Load throw XmlException, which is not caught
        /// here.
        /// </summary>
        public static List<string> GetDwgList()
        {
            XmlDocument doc = new XmlDocument();
            List<string> dwgList = new List<string>();
            // The empty-path test comes first; without it the joined path would be a backslash
            // plus the file name, which resolves against the root of the current drive.
            if (Globals.project_path != "" && File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName))
            {
                // The loaded XmlDocument is local and dropped on return, so nothing changed
                // through it would reach the file.
                doc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlElement root = doc.DocumentElement;
                // The "//" query finds project_file elements at any depth, not only directly under
                // the root.
                XmlNodeList files = root.SelectNodes("//project_file");
                foreach (XmlNode file in files)
                {
                    // file_name is read as a direct child only; a project_file without one
                    // contributes nothing.
                    XmlNode nameNode = file.SelectSingleNode("file_name");
                    if (nameNode != null)
                    {
                        string fileName = nameNode.InnerText;
                        // Empty names are dropped so the caller receives no blank entries.
                        if (fileName != "")
                        {
                            dwgList.Add(fileName);
                        }
                    }
                }
            }
            return dwgList;
        }

        /// <summary>
        /// Builds range records from zkps_range elements of the project file, loading it from disk
        /// each time. Globals.ZKPSList is emptied first, even when no file is found, and is not
        /// refilled here: the records reach the caller only through the returned list. Ranges
        /// without a name child are skipped, while a present but empty name is kept. Missing color,
        /// algorithm, hatch and angle fall back to "0", "", "ZIGZAG" and "0".
        /// </summary>
        public static List<ZKPSRecord> GetZKPSList()
        {
            // Globals.ZKPSList is used without a null test, so it must exist before this call;
            // GetDopEquipList, by contrast, tolerates a null global list.
            Globals.ZKPSList.Clear();
            XmlDocument doc = new XmlDocument();
            List<ZKPSRecord> zkpsList = new List<ZKPSRecord>();
            if (Globals.project_path != "" && File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName))
            {
                doc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlElement root = doc.DocumentElement;
                // zkps_range elements are found at any depth; inside each, name, color, algorithm,
                // hatch and angle are read only as direct children.
                XmlNodeList ranges = root.SelectNodes("//zkps_range");
                foreach (XmlNode range in ranges)
                {
                    XmlNode nameNode = range.SelectSingleNode("name");
                    if (nameNode == null)
                        continue;
                    string name = nameNode.InnerText;
                    // Defaults are reset for every range, so a value read for one range cannot
                    // carry over into the next.
                    string color = "0";
                    string hatch = "ZIGZAG";
                    string angle = "0";
                    string algorithm = "";
                    XmlNode node = range.SelectSingleNode("color");
                    if (node != null)
                        color = node.InnerText;
                    node = range.SelectSingleNode("algorithm");
                    if (node != null)
                        algorithm = node.InnerText;
                    node = range.SelectSingleNode("hatch");
                    if (node != null)
                        hatch = node.InnerText;
                    node = range.SelectSingleNode("angle");
                    if (node != null)
                        angle = node.InnerText;
                    // The constructor order differs from the read order: name, hatch, angle,
                    // color, algorithm, then an empty sixth argument.
                    ZKPSRecord record = new ZKPSRecord(name, hatch, angle, color, algorithm, "");
                    zkpsList.Add(record);
                }
            }
            return zkpsList;
        }

        /// <summary>
        /// Builds specification lines from dop_equip elements of the project file, read from disk
        /// on each call. Globals.DopEquipList is cleared when it exists and is not refilled; the
        /// new lines come back only through the return value. Items without a name child are
        /// skipped; tag, code, brand, guid and parentGuid default to empty strings when their child
        /// elements are absent. An unset path or absent file gives an empty list.
        /// </summary>
        public static List<SpecificationLine> GetDopEquipList()
        {
            // The null test lets this run before the global list has been created.
            if (Globals.DopEquipList != null)
            {
                Globals.DopEquipList.Clear();
            }
            XmlDocument doc = new XmlDocument();
            List<SpecificationLine> equipList = new List<SpecificationLine>();
            if (Globals.project_path != "" && File.Exists(Globals.project_path + "\\" + Globals.ProjectFileName))
            {
                doc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
                XmlElement root = doc.DocumentElement;
                // dop_equip elements are found at any depth; their fields are read from direct
                // children only.
                XmlNodeList items = root.SelectNodes("//dop_equip");
                foreach (XmlNode item in items)
                {
                    XmlNode nameNode = item.SelectSingleNode("name");
                    if (nameNode == null)
                        continue;
                    string name = nameNode.InnerText;
                    string tag = "";
                    string code = "";
                    string brand = "";
                    string guid = "";
                    string parentGuid = "";
                    XmlNode node = item.SelectSingleNode("tag");
                    if (node != null)
                        tag = node.InnerText;
                    node = item.SelectSingleNode("code");
                    if (node != null)
                        code = node.InnerText;
                    node = item.SelectSingleNode("brand");
                    if (node != null)
                        brand = node.InnerText;
                    node = item.SelectSingleNode("guid");
                    if (node != null)
                        guid = node.InnerText;
                    // XML element names are case-sensitive, so only an element spelled exactly
                    // parentGuid is read; any other spelling leaves the value empty.
                    node = item.SelectSingleNode("parentGuid");
                    if (node != null)
                        parentGuid = node.InnerText;
                    // Apart from the six strings read above, every argument is fixed: the numeric
                    // argument is 1d, the other text arguments are empty, and the two flags are
                    // false then true.
                    SpecificationLine line = new SpecificationLine(name, tag, code, brand, "", 1d, "", "", "", "", guid, parentGuid, "", false, true);
                    equipList.Add(line);
                }
            }
            return equipList;
        }

        /// <summary>
        /// Returns the stored settings of one drawing: the project_file whose file_name equals
        /// DwgName after its directory is stripped. Scale starts at 1 and the other fields keep
        /// default values when no entry matches, so an unmatched name leaves FileName null. Unlike
        /// the list readers, the project file's existence is not checked, so an absent file makes
        /// Load throw. Only the first matching entry is read.
        /// </summary>
        public static StructDwgParam GetDwgParams(string DwgName)
        {
            // Stripping the directory lets a full path match the bare name stored in the file:
            // "D:\\work\\plan.dwg" becomes "plan.dwg".
            DwgName = Path.GetFileName(DwgName);
            StructDwgParam dwgParam = default(StructDwgParam);
            dwgParam.Scale = 1d;
            XmlDocument doc = new XmlDocument();
            doc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
            XmlElement root = doc.DocumentElement;
            XmlNodeList files = root.SelectNodes("//project_file");
            foreach (XmlNode file in files)
            {
                XmlNode node = file.SelectSingleNode("file_name");
                if (node == null)
                    continue;
                string fileName = node.InnerText;
                // The empty-name test keeps a blank DwgName from matching a project_file whose
                // file_name is also blank.
                if (DwgName != fileName || DwgName == "")
                    continue;

                dwgParam.FileName = DwgName;
                // is_dwg_new is copied as raw text, with no conversion.
                node = file.SelectSingleNode("is_dwg_new");
                if (node != null)
                    dwgParam.IsDwgNew = node.InnerText;
                node = file.SelectSingleNode("drawing_ratio_from");
                // int.Parse throws FormatException on empty or non-numeric text and
                // OverflowException outside the Int32 range; none of the four parses is guarded,
                // so one bad ratio element aborts the whole lookup.
                if (node != null)
                    dwgParam.DrawingRatioFrom = int.Parse(node.InnerText);
                node = file.SelectSingleNode("drawing_ratio_to");
                if (node != null)
                    dwgParam.DrawingRatioTo = int.Parse(node.InnerText);
                node = file.SelectSingleNode("print_ratio_from");
                if (node != null)
                    dwgParam.PrintRatioFrom = int.Parse(node.InnerText);
                node = file.SelectSingleNode("print_ratio_to");
                if (node != null)
                    dwgParam.PrintRatioTo = int.Parse(node.InnerText);
                // Scale is the drawing ratio divided by the print ratio: for drawing 1:100 and
                // print 1:50 it is 1/100 × 50/1 = 0.5. Only DrawingRatioTo is tested for zero; a
                // PrintRatioFrom of 0 makes the double division yield Infinity, or NaN when
                // PrintRatioTo is also 0, so an entry with drawing ratios but no print elements
                // ends up with NaN.
                if (dwgParam.FileName != "" && dwgParam.FileName != null && dwgParam.DrawingRatioTo != 0)
                {
                    dwgParam.Scale = (double)dwgParam.DrawingRatioFrom / (double)dwgParam.DrawingRatioTo * ((double)dwgParam.PrintRatioTo / (double)dwgParam.PrintRatioFrom);
                }
                // Stop at the first matching entry; later entries with the same file_name are
                // ignored.
                break;
            }
            return dwgParam;
        }

        /// <summary>
        /// Sets the text of one parameter element under the project_file whose file_name equals
        /// DwgName, and saves the project file only if a value actually changed. DwgName is
        /// compared as given, without the directory stripping GetDwgParams applies, so callers must
        /// pass the bare file name. A parameter element that does not exist is not created, and the
        /// call then does nothing. Every project_file checked before the match must have a
        /// file_name child, since it is indexed without a null test.
        /// </summary>
        public static void SetDwgParamByName(string DwgName, string ParamName, string ParamValue)
        {
            bool changed = false;
            XmlDocument doc = new XmlDocument();
            doc.Load(Globals.project_path + "\\" + Globals.ProjectFileName);
            XmlElement root = doc.DocumentElement;
            XmlNodeList files = root.SelectNodes("//project_file");
            foreach (XmlNode file in files)
            {
                if (file["file_name"].InnerText != DwgName)
                    continue;
                // ChildNodes holds every child kind; non-element children carry names such as
                // #text or #comment, which do not equal an ordinary parameter name.
                foreach (XmlNode param in file.ChildNodes)
                {
                    // The inequality is part of the match, so when several children share
                    // ParamName the first one whose text differs is updated; one that already
                    // holds ParamValue is passed over and later duplicates are still checked.
                    if (param.Name == ParamName && param.InnerText != ParamValue)
                    {
                        param.InnerText = ParamValue;
                        changed = true;
                        break;
                    }
                }
                if (changed)
                {
                    // Saving only on change avoids rewriting the file, and updating its
                    // modification time, when the value is already current.
                    doc.Save(Globals.project_path + "\\" + Globals.ProjectFileName);
                }
                // Processing ends after the first project_file with a matching name, whether or
                // not anything changed.
                break;
            }
        }

        /// <summary>
        /// Returns every entry under the settings document's layers element as a StructLayer, in
        /// document order. An empty list comes back when the document has no root or no layers
        /// element. Every child of layers is treated as a layer and must carry a code attribute,
        /// which becomes LayerName; section, line_type, color and line_weight are optional and
        /// default to empty strings. Globals.xmlSettings itself must not be null.
        /// </summary>
        public static List<StructLayer> GetLayersFromXml()
        {
            List<StructLayer> layers = new List<StructLayer>();
            XmlElement root = Globals.xmlSettings.DocumentElement;
            if (root == null)
                return layers;
            // The "//" query accepts a layers element anywhere in the document; the first one in
            // document order is used.
            XmlNode layersNode = root.SelectSingleNode("//layers");
            if (layersNode == null)
                return layers;
            foreach (XmlNode layerNode in layersNode.ChildNodes)
            {
                XmlNode attribute;
                string section = "";
                string color = "";
                string weight = "";
                string lineType = "";
                // code is read without a null test: a child lacking it throws
                // NullReferenceException, and so does a comment node inside layers, whose
                // Attributes is null.
                string name = layerNode.Attributes["code"].Value;
                attribute = layerNode.Attributes["section"];
                if (attribute != null)
                    section = attribute.Value;
                attribute = layerNode.Attributes["line_type"];
                if (attribute != null)
                    lineType = attribute.Value;
                attribute = layerNode.Attributes["color"];
                if (attribute != null)
                    color = attribute.Value;
                attribute = layerNode.Attributes["line_weight"];
                // For an attribute InnerText and Value return the same text, so this line reads
                // the weight the same way the others read their values.
                if (attribute != null)
                    weight = attribute.InnerText;
                StructLayer layer = default(StructLayer);
                layer.LayerName = name;
                layer.Section = section;
                layer.LineType = lineType;
                layer.Color = color;
                layer.Weight = weight;
                layers.Add(layer);
            }
            return layers;
        }

        /// <summary>
        /// Collects text options from the children of the settings document's text element.
        /// Children are matched by element name; unknown names are ignored and a repeated name
        /// overwrites the earlier value. Options with no element keep the values of a newly
        /// constructed StructTextSettings. A missing root or text element returns those constructed
        /// values unchanged.
        /// </summary>
        public static StructTextSettings GetTextSettings()
        {
            StructTextSettings settings = new StructTextSettings();
            XmlNode root = Globals.xmlSettings.DocumentElement;
            if (root == null)
                return settings;
            // Only the first text element in document order is read, wherever it sits in the
            // document.
            XmlNode textNode = root.SelectSingleNode("//text");
            if (textNode == null)
                return settings;
            foreach (XmlNode node in textNode.ChildNodes)
            {
                string value = node.InnerText;
                if (node.Name == "text_name")
                {
                    settings.TextName = node.InnerText;
                }
                else if (node.Name == "text_height")
                {
                    settings.TextHeight = LineUtils.StringToDouble(value);
                }
                else if (node.Name == "table_text_height")
                {
                    settings.TableTextHeight = LineUtils.StringToDouble(value);
                }
                else if (node.Name == "frame_text_height")
                {
                    settings.FramesTextHeight = LineUtils.StringToDouble(value);
                }
                else if (node.Name == "block_text_height")
                {
                    settings.BlocksTextHeight = LineUtils.StringToDouble(value);
                }
                else if (node.Name == "text_angle")
                {
                    // Negative angles are set to 0 rather than wrapped, while values above 360 are
                    // reduced modulo 360: 370 becomes 10, 725 becomes 5, -30 becomes 0, and
                    // exactly 360 is kept as 360.
                    settings.TextAngle = LineUtils.StringToDouble(value);
                    if (settings.TextAngle < 0d)
                        settings.TextAngle = 0d;
                    else if (settings.TextAngle > 360d)
                        settings.TextAngle = settings.TextAngle % 360d;
                }
                else if (node.Name == "text_compression")
                {
                    // Compression is held in the range above 0 up to 100: 0 or any negative value
                    // becomes 0.1, 150 becomes 100, and 0.5 is kept.
                    settings.TextCompression = LineUtils.StringToDouble(value);
                    if (settings.TextCompression <= 0d)
                        settings.TextCompression = 0.1;
                    else if (settings.TextCompression > 100d)
                        settings.TextCompression = 100d;
                }
            }
            return settings;
        }

        /// <summary>
        /// Looks up a layer by its code attribute under the first layers element found anywhere in
        /// the settings document. When layers or the code is not found, the defaults "0",
        /// "continuous", "0", "1" and "" come back, so LayerName is "0". A match sets LayerName to
        /// the requested code and overrides only the attributes present on the layer. The settings
        /// document must have a root element, as DocumentElement is used without a test.
        /// </summary>
        public static StructLayer GetLayerFromXMLOld(string LayerName)
        {
            StructLayer layer = default(StructLayer);
            layer.LayerName = "0";
            layer.LineType = "continuous";
            layer.Color = "0";
            layer.Weight = "1";
            layer.Section = "";
            XmlNode layersNode = Globals.xmlSettings.DocumentElement.SelectSingleNode("//layers");
            if (layersNode != null)
            {
                // The "*" step matches a direct child of layers with any element name, so layer
                // elements need not share a tag; the first one whose code matches wins.
                XmlNode layerNode = layersNode.SelectSingleNode("*[@code='" + LayerName + "']");
                if (layerNode != null)
                {
                    layer.LayerName = LayerName;
                    XmlNode attribute = layerNode.Attributes["color"];
                    if (attribute != null)
                        layer.Color = attribute.InnerText;
                    attribute = layerNode.Attributes["line_type"];
                    if (attribute != null)
                        layer.LineType = attribute.InnerText;
                    attribute = layerNode.Attributes["line_weight"];
                    if (attribute != null)
                        layer.Weight = attribute.InnerText;
                    attribute = layerNode.Attributes["section"];
                    if (attribute != null)
                        layer.Section = attribute.InnerText;
                }
            }
            return layer;
        }

        /// <summary>
        /// Same lookup and defaults as GetLayerFromXMLOld, except that "layers" here is relative to
        /// the root element: only a layers element that is a direct child of the root is searched,
        /// and one nested deeper is not found, so the defaults are returned.
        /// </summary>
        public static StructLayer GetLayerFromXMLbyName(string LayerName)
        {
            StructLayer layer = default(StructLayer);
            layer.LayerName = "0";
            layer.LineType = "continuous";
            layer.Color = "0";
            layer.Weight = "1";
            layer.Section = "";
            XmlNode layersNode = Globals.xmlSettings.DocumentElement.SelectSingleNode("layers");
            if (layersNode != null)
            {
                XmlNode layerNode = layersNode.SelectSingleNode("*[@code='" + LayerName + "']");
                if (layerNode != null)
                {
                    layer.LayerName = LayerName;
                    XmlAttribute attribute = layerNode.Attributes["color"];
                    if (attribute != null)
                        layer.Color = attribute.Value;
                    attribute = layerNode.Attributes["line_type"];
                    if (attribute != null)
                        layer.LineType = attribute.Value;
                    attribute = layerNode.Attributes["line_weight"];
                    if (attribute != null)
                        layer.Weight = attribute.Value;
                    attribute = layerNode.Attributes["section"];
                    if (attribute != null)
                        layer.Section = attribute.Value;
                }
            }
            return layer;
        }

        /// <summary>
        /// Looks up a layer by its id attribute instead of its code. LayerName comes from the
        /// matched layer's code attribute; a layer that exists without code keeps LayerName "0"
        /// while its other attributes are still applied. An unmatched id returns the same defaults
        /// as the name lookups. GetDefaultDataCabel resolves a port type's layer id to a code the
        /// same way, but without these defaults.
        /// </summary>
        public static StructLayer GetLayerFromXML(string LayerId)
        {
            StructLayer layer = default(StructLayer);
            layer.LayerName = "0";
            layer.LineType = "continuous";
            layer.Color = "0";
            layer.Weight = "1";
            layer.Section = "";
            XmlNode layersNode = Globals.xmlSettings.DocumentElement.SelectSingleNode("//layers");
            if (layersNode != null)
            {
                // The id is compared as text, so "07" does not find id="7".
                XmlNode layerNode = layersNode.SelectSingleNode("*[@id='" + LayerId + "']");
                if (layerNode != null)
                {
                    XmlAttribute attribute = layerNode.Attributes["code"];
                    if (attribute != null)
                        layer.LayerName = attribute.Value;
                    attribute = layerNode.Attributes["color"];
                    if (attribute != null)
                        layer.Color = attribute.Value;
                    attribute = layerNode.Attributes["line_type"];
                    if (attribute != null)
                        layer.LineType = attribute.Value;
                    attribute = layerNode.Attributes["line_weight"];
                    if (attribute != null)
                        layer.Weight = attribute.Value;
                    attribute = layerNode.Attributes["section"];
                    if (attribute != null)
                        layer.Section = attribute.Value;
                }
            }
            return layer;
        }

        /// <summary>
        /// Reads the default values of one params group, chosen by its category attribute, from the
        /// settings document. Each setting is a child of that group whose name attribute is a fixed
        /// key, and its value is that child's default_value attribute. Keys are matched exactly,
        /// including their mixed spellings such as NoLetters, mountingHeight and ceiling_height. A
        /// setting whose child is absent keeps the struct default, which for a string is null, not
        /// empty; a missing root or category returns the struct with all fields at their defaults.
        /// </summary>
        public static StructUgoSettings GetUgoSettingsByCategory(string category)
        {
            StructUgoSettings settings = default(StructUgoSettings);
            XmlElement root = Globals.xmlSettings.DocumentElement;
            if (root == null)
                return settings;
            // Only the first params element with the category is read; any later group with the
            // same category is ignored.
            XmlNode paramsNode = root.SelectSingleNode("//params[@category='" + category + "']");
            if (paramsNode == null)
                return settings;
            XmlNode param = paramsNode.SelectSingleNode("*[@name='position_name']");
            // Once a keyed child is found its default_value attribute must exist; otherwise
            // reading Value on the null attribute throws NullReferenceException.
            if (param != null)
                settings.acronym = param.Attributes["default_value"].Value.ToString();
            param = paramsNode.SelectSingleNode("*[@name='layer']");
            if (param != null)
                settings.LayerName = param.Attributes["default_value"].Value.ToString();
            param = paramsNode.SelectSingleNode("*[@name='NoLetters']");
            if (param != null)
                settings.NoLetters = param.Attributes["default_value"].Value.ToString();
            param = paramsNode.SelectSingleNode("*[@name='ceiling_height']");
            if (param != null)
                settings.ceilingHeight = param.Attributes["default_value"].Value.ToString();
            param = paramsNode.SelectSingleNode("*[@name='mountingHeight']");
            if (param != null)
                settings.mountingHeight = param.Attributes["default_value"].Value.ToString();
            param = paramsNode.SelectSingleNode("*[@name='cabling_height']");
            if (param != null)
                settings.cablingHeight = param.Attributes["default_value"].Value.ToString();
            return settings;
        }

        /// <summary>
        /// Returns the default_value of the position_name parameter of the equipment whose id
        /// attribute equals ID, searched anywhere in the equipment document, or "" when the
        /// equipment or that parameter is absent. The match is on the equipment's id attribute
        /// only.
        /// </summary>
        public static string GetAcronymByCategory(string ID)
        {
            string acronym = "";
            XmlElement root = Globals.xmlEquipment.DocumentElement;
            // The document root is used without a null test, so the equipment document must be
            // loaded with a root element.
            XmlNode equipment = root.SelectSingleNode("//equipment[@id='" + ID + "']");
            if (equipment != null)
            {
                XmlNode param = equipment.SelectSingleNode("*[@name='position_name']");
                // As in GetUgoSettingsByCategory, a found parameter must carry default_value or
                // this line throws.
                if (param != null)
                    acronym = param.Attributes["default_value"].Value.ToString();
            }
            return acronym;
        }

        /// <summary>
        /// Finds equipment by its id attribute and passes its layer attribute, or "" when that
        /// attribute is absent, through BaseUtils.LayerName. When no equipment matches, "" is
        /// returned without calling BaseUtils.LayerName.
        /// </summary>
        public static string GetLayerNameByCategory(string CatID)
        {
            string layerName = "";
            XmlElement root = Globals.xmlEquipment.DocumentElement;
            XmlNode equipment = root.SelectSingleNode("//equipment[@id='" + CatID + "']");
            if (equipment != null)
            {
                layerName = BaseUtils.LayerName(GetAttributValue(equipment, "layer", ""));
            }
            return layerName;
        }

        /// <summary>
        /// Fills a StructCabelType from the cable element whose id attribute equals Cabel_ID,
        /// searched anywhere in the equipment document. A found cable yields its name, tag, code
        /// and brand attributes, each empty when absent, plus a fixed unit string; an unknown id
        /// yields empty strings for those four fields and leaves Units at its default. GroupCount,
        /// CoresCount and Cross are assigned on neither path, so they keep their default values.
        /// </summary>
        public static StructCabelType GetDataCabelByID(string Cabel_ID)
        {
            StructCabelType cabelType = default(StructCabelType);
            // SelectSingleNode is called on the document itself rather than its root; with a "//"
            // path both search the whole tree.
            XmlNode cable = Globals.xmlEquipment.SelectSingleNode("//cable[@id='" + Cabel_ID + "']");
            if (cable != null)
            {
                cabelType.Name = GetAttributValue(cable, "name", "");
                cabelType.Tag = GetAttributValue(cable, "tag", "");
                cabelType.doc_code = GetAttributValue(cable, "code", "");
                cabelType.Brand = GetAttributValue(cable, "brand", "");
                cabelType.Units = "м";
            }
            else
            {
                cabelType.Name = "";
                cabelType.Tag = "";
                cabelType.doc_code = "";
                cabelType.Brand = "";
            }
            return cabelType;
        }

        /// <summary>
        /// Returns the name attribute of the cable with the given id, or "" when no cable matches,
        /// because GetAttributValue turns the null node into its default.
        /// </summary>
        public static string GetFullCabelName(string Cabel_ID)
        {
            XmlNode cable = Globals.xmlEquipment.SelectSingleNode("//cable[@id='" + Cabel_ID + "']");
            return GetAttributValue(cable, "name", "");
        }

        /// <summary>
        /// Scans the children of the first port_types element for one whose name attribute equals
        /// SelectedLineType and returns its position_name, or "" when there is no port_types, no
        /// match, or the match lacks position_name. The first match ends the scan even when it has
        /// no position_name. Each child examined before a match must have a name attribute, since
        /// it is read without a null test.
        /// </summary>
        public static string GetAcronymByLineType(string SelectedLineType)
        {
            string acronym = "";
            XmlElement root = Globals.xmlSettings.DocumentElement;
            XmlNode portTypes = root.SelectSingleNode("//port_types");
            if (portTypes != null)
            {
                foreach (XmlNode portType in portTypes.ChildNodes)
                {
                    if (portType.Attributes["name"].Value == SelectedLineType)
                    {
                        XmlNode attribute = portType.Attributes["position_name"];
                        if (attribute != null)
                            acronym = attribute.Value;
                        break;
                    }
                }
            }
            return acronym;
        }

        /// <summary>
        /// Assembles cable defaults from two sources: the cable record for ID in the equipment
        /// document and the port type named LineType in the settings document. Visual_name,
        /// DEf_LS_NAME, Layer and IsCommon start as "", "", "0" and "0" and stay that way when both
        /// inputs are empty or when LineType matches no port type. Tag, Brand, GroupCount,
        /// CoresCount, Cross and FullName are copied from GetDataCabelByID, so an unknown ID gives
        /// empty strings for the text fields among them.
        /// </summary>
        public static StructCabel GetDefaultDataCabel(string ID, string LineType)
        {
            StructCabel cabel = new StructCabel();
            cabel.Visual_name = "";
            cabel.DEf_LS_NAME = "";
            cabel.Layer = "0";
            cabel.IsCommon = "0";
            // && binds tighter than ||, so the block runs when either input is non-empty: ID ""
            // with LineType "A" still enters, and the cable lookup then searches for id '' and
            // matches only a cable whose id attribute is empty.
            if (ID != "" && ID != null || LineType != "" && LineType != null)
            {
                cabel.Cabel_ID = ID;
                // The cable lookup runs even when only LineType was supplied; an empty result then
                // provides empty Tag, Brand and FullName.
                StructCabelType cabelType = GetDataCabelByID(cabel.Cabel_ID);
                cabel.Tag = cabelType.Tag;
                cabel.Brand = cabelType.Brand;
                cabel.GroupCount = cabelType.GroupCount;
                cabel.CoresCount = cabelType.CoresCount;
                cabel.Cross = cabelType.Cross;
                cabel.FullName = cabelType.Name;
                // Type takes LineType as given, whether or not a port type with that name exists.
                cabel.Type = LineType;
                XmlNode portType = null;
                XmlNode portTypes = Globals.xmlSettings.DocumentElement.SelectSingleNode("//port_types");
                // port_types is used without a null test here, unlike in GetAcronymByLineType, so
                // the settings document must contain it whenever this block runs; each child
                // before the match must carry a name attribute.
                foreach (XmlNode node in portTypes.ChildNodes)
                {
                    if (node.Attributes["name"].Value == LineType)
                    {
                        portType = node;
                        break;
                    }
                }
                // With no matching port type, Layer, DEf_LS_NAME, Visual_name and IsCommon keep
                // their starting values.
                if (portType != null)
                {
                    XmlNode attribute = portType.Attributes["layer"];
                    // The port type's layer attribute holds a layer id, which is resolved to that
                    // layer's code. The chain has no null checks: the settings document needs a
                    // layers element, a direct child with that id, and a code attribute on it, or
                    // NullReferenceException is thrown. Example: layer="7" with a child id="7"
                    // code="CABLES" under layers sets Layer to "CABLES".
                    if (attribute != null)
                        cabel.Layer = Globals.xmlSettings.DocumentElement.SelectSingleNode("//layers").SelectSingleNode("*[@id='" + attribute.Value + "']").Attributes["code"].Value;
                    attribute = portType.Attributes["position_name"];
                    if (attribute != null)
                        cabel.DEf_LS_NAME = attribute.Value;
                    attribute = portType.Attributes["visual_type_name"];
                    if (attribute != null)
                        cabel.Visual_name = attribute.Value;
                    attribute = portType.Attributes["is_common"];
                    // IsCommon keeps the attribute's text, "0" by default; it is not turned into a
                    // bool here.
                    if (attribute != null)
                        cabel.IsCommon = attribute.Value;
                }
            }
            return cabel;
        }

        /// <summary>
        /// Reads the debug_mode element under a common element anywhere in the settings document.
        /// Only the exact text "true" enables it: "True", "1" or " true" all give false, as does an
        /// absent element.
        /// </summary>
        public static bool IsDebugMode()
        {
            bool debugMode = false;
            XmlNode node = Globals.xmlSettings.SelectSingleNode("//common/debug_mode");
            if (node != null)
                debugMode = node.InnerText == "true";
            return debugMode;
        }

        /// <summary>
        /// Returns the backup_interval number from the settings document, or 10 when the element is
        /// absent, empty or not a valid integer. Parse errors, including FormatException and
        /// OverflowException, are swallowed and leave 10 in place. No range is enforced, so "0" or
        /// "-5" is returned as written.
        /// </summary>
        public static int GetBackupTimerInterval()
        {
            int interval = 10;
            XmlNode node = Globals.xmlSettings.SelectSingleNode("//common/backup_interval");
            // The empty-text test keeps the default for an empty element without going through the
            // catch.
            if (node != null && node.InnerText != "")
            {
                try
                {
                    interval = int.Parse(node.InnerText);
                }
                catch
                {
                }
            }
            return interval;
        }

        /// <summary>
        /// Reports whether LineType appears in MasterLsTypes, a list separated by ';'. Items are
        /// compared exactly, without trimming or case folding: "A;B" with "B" gives true, "A; B"
        /// with "B" gives false. A null or empty list gives false. Split keeps empty items, so
        /// "A;;B" matches a LineType of "".
        /// </summary>
        public static bool IsMasterType(string MasterLsTypes, string LineType)
        {
            if (MasterLsTypes != "" && MasterLsTypes != null)
            {
                foreach (string type in MasterLsTypes.Split(new char[] { ';' }))
                {
                    if (type == LineType)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the distinct non-empty line_name values of ports whose supported_types list
        /// includes LineType, for the UgoRecord with the given handle. A handle not in
        /// Globals.UgoList gives an empty list. The record's XmlContent is parsed on every call,
        /// and malformed content makes LoadXml throw. Names keep the order of first appearance:
        /// ports (A;B → L1), (B → L1) and (B;C → L2) with LineType B give [L1, L2].
        /// </summary>
        public static List<string> GetLinesByType(string UgoHandle, string LineType)
        {
            List<string> lines = new List<string>();
            // Find returns the first record with that handle; later records with the same handle
            // are not consulted.
            UgoRecord ugo = Globals.UgoList.Find(Item => Item.Handle == UgoHandle);
            if (ugo == null)
                return lines;
            XmlDocument doc = new XmlDocument();
            // A new document is parsed each time; the record in UgoList is not modified.
            doc.LoadXml(ugo.XmlContent);
            XmlNode root = doc.DocumentElement;
            if (root != null)
            {
                // The "//" query takes port elements at any depth of the record's XML.
                XmlNodeList ports = root.SelectNodes("//port");
                foreach (XmlNode port in ports)
                {
                    string supportedTypes = GetAttributValue(port, "supported_types", "");
                    // Split keeps empty items, so an empty LineType matches a list like "A;;B" and
                    // also a port with no supported_types attribute, whose default "" splits into
                    // one empty item.
                    foreach (string type in supportedTypes.Split(new char[] { ';' }))
                    {
                        if (type != LineType)
                            continue;
                        string lineName = GetAttributValue(port, "line_name", "");
                        // The IndexOf test drops repeats, which also covers a type listed twice in
                        // one supported_types value; IndexOf is a linear scan, so cost grows with
                        // the square of the number of distinct names.
                        if (lineName != "" && lines.IndexOf(lineName) < 0)
                            lines.Add(lineName);
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Removes projects whose project_folder no longer exists on disk from the in-memory global
        /// project list, and saves that document to Globals.GlobalBC if any were found. If
        /// current_project equals a missing folder its text becomes "none". Nothing happens when
        /// the GlobalBC file does not exist or the document has no root. The document is the one
        /// already held in Globals.xmlGlobalBC; it is not reread from the file.
        /// </summary>
        public static void CheckGlobalBC()
        {
            bool changed = false;
            string currentProject = "";
            List<string> missingFolders = new List<string>();
            // The file test only decides whether to proceed; the edits are made to the in-memory
            // document and written over that file.
            if (!File.Exists(Globals.GlobalBC))
                return;
            XmlElement root = Globals.xmlGlobalBC.DocumentElement;
            if (root == null)
                return;
            // current_project is searched anywhere in the document; when it is absent
            // currentProject stays "" and no reset happens.
            XmlNode currentNode = root.SelectSingleNode("//current_project");
            if (currentNode != null)
                currentProject = currentNode.InnerText;
            XmlNode folderNode;
            // project_folder is read as a direct child of each project; a project without one
            // counts as having an empty folder.
            foreach (XmlNode project in root.SelectNodes("//project"))
            {
                string folder = "";
                folderNode = project.SelectSingleNode("project_folder");
                if (folderNode != null)
                    folder = folderNode.InnerText;
                // Empty folder values are not treated as missing, so such projects are kept.
                if (folder != "" && !Directory.Exists(folder))
                {
                    changed = true;
                    // The comparison is exact string equality, so a current_project that differs
                    // only in case or a trailing separator is left unchanged.
                    if (currentProject == folder && currentNode != null)
                        currentNode.InnerText = "none";
                    missingFolders.Add(folder);
                }
            }
            // Removal happens in a second pass so the first pass does not alter the tree while
            // enumerating nodes it selected. Each missing folder removes only the first remaining
            // project with that folder, and the project list is queried again for the next one; a
            // folder shared by two projects was added twice above, so both entries are removed.
            foreach (string missing in missingFolders)
            {
                foreach (XmlNode project in root.SelectNodes("//project"))
                {
                    string folder = "";
                    folderNode = project.SelectSingleNode("project_folder");
                    if (folderNode != null)
                        folder = folderNode.InnerText;
                    if (folder == missing && project.ParentNode != null)
                    {
                        project.ParentNode.RemoveChild(project);
                        break;
                    }
                }
            }
            // The save happens only when at least one missing folder was found.
            if (changed)
                Globals.xmlGlobalBC.Save(Globals.GlobalBC);
        }

        /// <summary>
        /// Returns a radius for a type and a mounting height, multiplied by 1000, from range tables
        /// in the settings document. The two recognised type strings select the Smokes or the Warms
        /// element; any other type returns 1. Each child range carries a max height and a radius,
        /// and the radius of the range whose interval from the previous max (exclusive) to its own
        /// max (inclusive) contains the height is used. A height not below the last range's max, or
        /// a last range without max, also returns 1.
        /// </summary>
        public static double GetRadius(string type, string mounting_height)
        {
            string radiusText = "";
            double height = LineUtils.StringToDouble(mounting_height);
            string rangesPath = null;
            // Type names are compared exactly; any other text leaves rangesPath null and the
            // result 1.
            if (type == "Дымовой")
                rangesPath = "//Smokes";
            else if (type == "Тепловой")
                rangesPath = "//Warms";
            if (rangesPath != null)
            {
                // The selected element must exist once a type matches, as it is used without a
                // null test.
                XmlNode ranges = Globals.xmlSettings.DocumentElement.SelectSingleNode(rangesPath);
                if (ranges.ChildNodes.Count > 0)
                {
                    string lastMax = GetAttributValue(ranges.LastChild, "max", "-1");
                    // The height must be strictly below the last max to be looked up: with a last
                    // max of 10, a height of 10 returns 1 even though the loop would place it in
                    // the last range.
                    if (lastMax != "-1" && LineUtils.StringToDouble(lastMax) > height)
                    {
                        double radius = 0d;
                        // Starting just below zero lets a height of exactly 0 fall into the first
                        // range, whose lower bound is otherwise exclusive.
                        double prevMax = -0.0001;
                        foreach (XmlNode range in ranges.ChildNodes)
                        {
                            string max = GetAttributValue(range, "max", "-1");
                            if (max != "-1")
                            {
                                double maxValue = LineUtils.StringToDouble(max);
                                // Ranges are read in document order with inclusive upper bounds.
                                // Example with maxima 3.5, 6 and 10 and radii 6.4, 6 and 5.7:
                                // height 4 fails the first range, then 3.5 < 4 ≤ 6 picks radius 6;
                                // a height of exactly 3.5 picks the first range. If no range
                                // matches, radius stays 0 and the method returns 0, not 1.
                                if (height > prevMax && height <= maxValue)
                                    radius = LineUtils.StringToDouble(GetAttributValue(range, "radius", "-1"));
                            }
                            // prevMax advances for every range, including one without max, whose
                            // "-1" default is converted the same way.
                            prevMax = LineUtils.StringToDouble(max);
                        }
                        // The -1 test pairs with the "-1" default given when the matching range
                        // has no radius attribute; when radius equals -1 radiusText stays empty
                        // and the result is 1.
                        if (radius != -1d)
                            radiusText = radius.ToString();
                    }
                }
            }
            double result = 1d;
            if (radiusText != "")
                result = float.Parse(radiusText) * 1000f;
            return result;
        }

        /// <summary>
        /// Returns the name attribute of the first file element, at any depth inside the equipment
        /// with id EquipmentID, whose file_type is '3', or '5' when IsFake is set. An empty id,
        /// unknown equipment or absent file gives "".
        /// </summary>
        public static string GetXmlBlockName(string EquipmentID, bool IsFake = false)
        {
            string name = "";
            if (EquipmentID != "")
            {
                XmlNode equipment = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + EquipmentID + "']");
                if (equipment != null)
                {
                    // The ".//" prefix keeps the file search inside this equipment element, at any
                    // depth, unlike the "//" used to find the equipment itself.
                    XmlNode file = equipment.SelectSingleNode(IsFake ? ".//file[@file_type='5']" : ".//file[@file_type='3']");
                    if (file != null)
                        name = GetAttributValue(file, "name", "");
                }
            }
            return name;
        }

        /// <summary>
        /// Same lookup as GetXmlBlockName but returns the file's hash attribute, so for one id and
        /// flag the name and the hash come from the same file element.
        /// </summary>
        public static string GetXmlBlockHash(string EquipmentID, bool IsFake = false)
        {
            string hash = "";
            if (EquipmentID != "")
            {
                XmlNode equipment = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + EquipmentID + "']");
                if (equipment != null)
                {
                    XmlNode file = equipment.SelectSingleNode(IsFake ? ".//file[@file_type='5']" : ".//file[@file_type='3']");
                    if (file != null)
                        hash = GetAttributValue(file, "hash", "");
                }
            }
            return hash;
        }

        /// <summary>
        /// Same pattern for images: the first image element at any depth inside the equipment with
        /// image_type '2', or '3' when IsFake is set, and its name attribute; "" when anything
        /// along the way is absent.
        /// </summary>
        public static string GetXmlImageName(string EquipmentID, bool IsFake = false)
        {
            string name = "";
            if (EquipmentID != "")
            {
                XmlNode equipment = Globals.xmlEquipment.SelectSingleNode("//equipment[@id='" + EquipmentID + "']");
                if (equipment != null)
                {
                    XmlNode image = equipment.SelectSingleNode(IsFake ? ".//image[@image_type='3']" : ".//image[@image_type='2']");
                    if (image != null)
                        name = GetAttributValue(image, "name", "");
                }
            }
            return name;
        }

        /// <summary>
        /// Fixed table held in a public static list that is initialized before its first use. The
        /// rows as written hold six strings; several texts are built by concatenation with a
        /// non-breaking space (U+00A0) or a newline, so they do not compare equal to the same words
        /// typed with ordinary spaces. Because the field is public and not readonly, any code can
        /// add, remove or replace rows, and every user of the table sees the change.
        /// </summary>
        public static List<String[]> DopOborudovanieList = new List<String[]>() {
            new string [] { "TORDEZO TK-Ex-5M1 Исп.1", "TORDEZO TK-Ex-5M1 Исп.1", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из низкоуглеродистой оцинкованной стали с полимерно-порошковым покрытием, без ИК-подсветки, IP66/IP68.", "", "Belnovio", "1102401725" },
            new string [] { "TORDEZO TK-Ex-5M1 Исп.2", "TORDEZO TK-Ex-5M1 Исп.2", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из низкоуглеродистой оцинкованной стали с полимерно-порошковым покрытием, без ИК-подсветки, IP66/IP68.", "", "Belnovio", "1102401125" },
            new string [] { "TORDEZO TK-Ex-5M1 Исп.3", "TORDEZO TK-Ex-5M1 Исп.3", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из низкоуглеродистой оцинкованной стали с полимерно-порошковым покрытием, без ИК-подсветки, IP66/IP68.", "", "Belnovio", "1102401940" },
            new string [] { "Ethernet-FX-MM", "Ethernet-FX-MM Преобразователь Ethernet 10/100 Мбит/с в оптику. Многомодовое волокно до 2 км. Для обмена данными используются два волокна.", "Предназначен для использования с одномодовым оптическим волокном. Длина оптической линии до 40 км, прием и передача осуществляется по одному волокну на разных длинах волн", "АЦДР.426469.044", "Belnovio", "852170700" },
            new string [] { "Ethernet-FX-SM40", "Ethernet-FX-SM40 Преобразователь Ethernet 10/100 Мбит/с в оптику. Одномодовое волокно до 40 км. Для обмена данными используются два волокна.", "Предназначен для использования с одномодовым оптическим волокном. Длина оптической линии до 40 км, прием и передача осуществляется по одному волокну на разных длинах волн", "АЦДР.426469.044-01", "Belnovio", "852170754" },
            new string [] { "Ethernet-FX-SM40SA", "Ethernet-FX-SM40SA Преобразователь Ethernet 10/100 Мбит/с в оптику. Одномодовое волокно до 40 км. Для обмена данными используются одно волокно.", "Предназначен для использования с одномодовым оптическим волокном. Длина оптической линии до 40 км, прием и передача осуществляется по одному волокну на разных длинах волн", "АЦДР.426469.044-02", "Belnovio", "852170835" },
            new string [] { "Ethernet-FX-SM40SB", "Ethernet-FX-SM40SB Преобразователь Ethernet 10/100 Мбит/с в оптику. Одномодовое волокно до 40 км. Для обмена данными используются одно волокно.", "Предназначен для использования с одномодовым оптическим волокном. Длина оптической линии до 40 км, прием и передача осуществляется по одному волокну на разных длинах волн", "АЦДР.426469.044-03", "Belnovio", "852170926" },
            new string [] { "Ethernet-SW8", "Ethernet-SW8 Ethernet-коммутатор, 8 портов 10/100 Мбит/с.", "Предназначен для для разветвеления сетей Ethernet стандартов 10/100Base-T(X). Неуправляемый.", "АЦДР.426469.046", "Belnovio", "852171330" },
            new string [] { "OPC сервер"+"\u00A0"+"Орион Про исп.100000+", "OPC сервер"+"\u00A0"+" для АРМ «Орион Про» исп.100 000+ - ОРС сервер для интеграции с АРМ Орион Про в SCADA системы."+"\u00A0"+" Поддержка протокола OPC UA."+"\u00A0"+" Более 100 000 элементов (зон, шлейфов, выходов, считывателей)", "OPC сервер"+"\u00A0"+" для АРМ «Орион Про» исп.100 000+ - ОРС сервер для интеграции с АРМ Орион Про в SCADA системы."+"\u00A0"+" Поддержка протокола OPC UA."+"\u00A0"+" Более 100 000 элементов (зон, шлейфов, выходов, считывателей)", "", "Belnovio", "2002653869" },
            new string [] { "OPC сервер"+"\u00A0"+"Орион Про исп.100000", "OPC сервер"+"\u00A0"+" для АРМ «Орион Про» исп.100 000 - ОРС сервер для интеграции с АРМ Орион Про в SCADA системы."+"\u00A0"+" Поддержка протокола OPC UA."+"\u00A0"+" До 100 000 элементов (зон, шлейфов, выходов, считывателей)", "OPC сервер"+"\u00A0"+" для АРМ «Орион Про» исп.100 000 - ОРС сервер для интеграции с АРМ Орион Про в SCADA системы."+"\u00A0"+" Поддержка протокола OPC UA."+"\u00A0"+" До 100 000 элементов (зон, шлейфов, выходов, считывателей)", "", "Belnovio", "2002653796" },
            new string [] { "OPC сервер"+"\u00A0"+"Орион Про исп.1000", "OPC сервер"+"\u00A0"+" для АРМ «Орион Про» исп.1000 - ОРС сервер для интеграции с АРМ Орион Про в SCADA системы."+"\u00A0"+" Поддержка протокола OPC UA."+"\u00A0"+" До 1000 элементов (зон, шлейфов, выходов, считывателей)", "OPC сервер"+"\u00A0"+" для АРМ «Орион Про» исп.1000 - ОРС сервер для интеграции с АРМ Орион Про в SCADA системы."+"\u00A0"+" Поддержка протокола OPC UA."+"\u00A0"+" До 1000 элементов (зон, шлейфов, выходов, считывателей)", "", "Belnovio", "2002653400" },
            new string [] { "OPC сервер"+"\u00A0"+"Орион Про исп.20000", "OPC сервер"+"\u00A0"+" для АРМ «Орион Про» исп.20 000 - ОРС сервер для интеграции с АРМ Орион Про в SCADA системы."+"\u00A0"+" Поддержка протокола OPC UA."+"\u00A0"+" До 20000 элементов (зон, шлейфов, выходов, считывателей)", "OPC сервер"+"\u00A0"+" для АРМ «Орион Про» исп.20 000 - ОРС сервер для интеграции с АРМ Орион Про в SCADA системы."+"\u00A0"+" Поддержка протокола OPC UA."+"\u00A0"+" До 20000 элементов (зон, шлейфов, выходов, считывателей)", "", "Belnovio", "2002653624" },
            new string [] { "Proxy-5MS-USB", "Proxy-5MS-USB - Считыватель для программирования мастер-карт и пользовательских карт  \"Мифайр\" для работы со считывателями Proxy-5MSB и Proxy-5MSG", "Предназначен для программирования мастер-карт и пользовательских карт, предназначенных для использования совместно со считывателями бесконтактными \"Proxy-5MSG\" и \"Proxy-5MSB\" в защищенных режимах работы. Кроме этого, считыватель позволяет заносить коды идентификационных карточек в базу АРМ \"Орион Про\".", "АЦДР.425729.011", "Belnovio", "873044294" },
            new string [] { "Proxy-6-USB-B", "Proxy-6-USB-B Считыватель бесконтактный настольный (чёрный)", "Proxy-6-USB-B, Proxy-6-USB-G, Proxy-6-USB-W предназначены для считывания кода с идентификационных карточек и передачи его на персональный компьютер через USB-порт, а также для программирования мастер-карт и пользовательских карт, предназначенных для использования совместно со считывателями бесконтактными Proxy-6EHM-B, Proxy-6EHM-G и Proxy-6EHM-W в защищенных режимах работы.", "АЦДР.425729.016-02", "Belnovio", "1980516549" },
            new string [] { "Proxy-6-USB-G", "Proxy-6-USB-G Считыватель бесконтактный настольный (серый)", "Proxy-6-USB-B, Proxy-6-USB-G, Proxy-6-USB-W предназначены для считывания кода с идентификационных карточек и передачи его на персональный компьютер через USB-порт, а также для программирования мастер-карт и пользовательских карт, предназначенных для использования совместно со считывателями бесконтактными Proxy-6EHM-B, Proxy-6EHM-G и Proxy-6EHM-W в защищенных режимах работы.", "АЦДР.425729.015", "Belnovio", "1980521049" },
            new string [] { "Proxy-6-USB-W", "Proxy-6-USB-W Считыватель бесконтактный настольный (белый)", "Proxy-6-USB-B, Proxy-6-USB-G, Proxy-6-USB-W предназначены для считывания кода с идентификационных карточек и передачи его на персональный компьютер через USB-порт, а также для программирования мастер-карт и пользовательских карт, предназначенных для использования совместно со считывателями бесконтактными Proxy-6EHM-B, Proxy-6EHM-G и Proxy-6EHM-W в защищенных режимах работы.", "АЦДР.425729.017-02", "Belnovio", "2026664464" },
            new string [] { "iDA-ST200P", "SNMP iDA-ST200P - Встраиваемый в UPS-1000,  UPS-3001 модуль для мониторинга и управления  через Ethernet", "Модуль удаленного мониторинга SNMP iDA-ST200P для ИБП предназначен для установки в источники бесперебойного питания Tordezo UPS-1000 и Tordezo UPS-3001, обеспечивая дистанционный мониторинг параметров.", "", "Belnovio", "1843892280" },
            new string [] { "USB-RS", "USB-RS - Универсальный преобразователь интерфейсов: USB  в RS-485, RS232", "Универсальный преобразователь интерфейсов \"USB-RS\" предназначен для преобразования сигналов интерфейсов:\n- «USB» – «RS-485» с гальванической изоляцией\n- «USB» – «RS-232» с гальванической изоляцией\n- «USB» – «TTL» с настраиваемым уровнем напряжения логики (5В / 3.3В) и гальванической изоляцией\n- «RS-232» – «RS-485»(автоматическое управление передатчиком)\n- «RS-232» –«TTL» с настраиваемым уровнем напряжения логики (5В / 3.3В)\n- «TM» – чтение и эмуляция ключей\nОбласть применения изделия – вспомогательное оборудование для настройки систем охранно-пожарной сигнализации, контроля доступа, видеонаблюдения, автоматического пожаротушения, а также для наладки систем контроля и диспетчеризации объектов.", "АЦДР.426469.053", "Belnovio", "1271985912" },
            new string [] { "АБД Орион Про", "\"АБД Орион Про\" - ПО Администратор базы данных Орион Про", "Предназначен для создания базы данных охраняемого объекта для ОПС, СКУД, пожаротушения и системы видеонаблюдения; занесения планов охраняемых объектов в базу и размещение на них объектов охраны; конфигурирования логических объектов охраны, таких как: зона, раздел, группа разделов, точка доступа, зона доступа; и т.д.", "", "Belnovio", "99879422" },
            new string [] { "Орион Авто исп.01", "Авто Орион Про исп.01 - Программное обеспечение и ключ защиты. Распознавание автомобильных номеров по изображению с камер видеосистемы «Орион Видео», до 30 км/ч, цена за 1 канал", "Предназначен для организации системы распознавания автомобильных номеров.", "", "Belnovio", "1809641193" },
            new string [] { "Орион Авто исп.02", "Авто Орион Про исп.02 - Программное обеспечение и ключ защиты. Распознавание автомобильных номеров по изображению с камер видеосистемы «Орион Видео», распознавание типов, марки, до 30 км/ч, цена за 1 канал", "Предназначен для организации системы распознавания автомобильных номеров.", "", "Belnovio", "1809641683" },
            new string [] { "Орион Авто исп.03", "Авто Орион Про исп.03 - Программное обеспечение и ключ защиты. Распознавание автомобильных номеров по изображению с камер видеосистемы «Орион Видео», до 150 км/ч, цена за 1 канал", "Предназначен для организации системы распознавания автомобильных номеров.", "", "Belnovio", "1809641932" },
            new string [] { "Орион Авто исп.04", "Авто Орион Про исп.04 - Программное обеспечение и ключ защиты. Распознавание автомобильных номеров по изображению с камер видеосистемы «Орион Видео», распознавание типов, марки,  до 150 км/ч, цена за 1 канал", "Предназначен для организации системы распознавания автомобильных номеров.", "", "Belnovio", "1809642443" },
            new string [] { "BR-301", "Адаптер-удлинитель TORDEZO BR-301", "Предназначен для увеличения длины кронштейна.", "", "Belnovio", "905769864" },
            new string [] { "BR-302", "Адаптер-удлинитель TORDEZO BR-302", "Предназначен для увеличения длины кронштейна.", "", "Belnovio", "905771402" },
            new string [] { "АБ 12100С", "Аккумулятор 12 В, 100 А*ч (АБ 12100С) срок службы 12 лет (Тип С)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "2011684181" },
            new string [] { "АБ 12150С", "Аккумулятор 12 В, 150 А*ч (АБ 12150С) срок службы 12 лет (Тип С)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "2011675947" },
            new string [] { "АБ 1217К", "Аккумулятор 12 В, 17 А*ч (АБ 1217К) срок службы 5 лет (Тип К)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224213895" },
            new string [] { "АБ 1217М", "Аккумулятор 12 В, 17 А*ч (АБ 1217М) срок службы 15 лет (Тип М)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214773" },
            new string [] { "АБ 1217C", "Аккумулятор 12 В, 17 А*ч (АБ 1217С) срок службы 12 лет (Тип С)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214246" },
            new string [] { "АБ 1226К", "Аккумулятор 12 В, 26 А*ч (АБ 1226К) срок службы 5 лет (Тип К)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224213921" },
            new string [] { "АБ 1226М", "Аккумулятор 12 В, 26 А*ч (АБ 1226М) срок службы 15 лет (Тип М)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214815" },
            new string [] { "АБ 1226C", "Аккумулятор 12 В, 26 А*ч (АБ 1226С) срок службы 12 лет (Тип С)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214291" },
            new string [] { "АБ 1240М", "Аккумулятор 12 В, 40 А*ч (АБ 1240М) срок службы 15 лет (Тип М)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214855" },
            new string [] { "АБ 1205К", "Аккумулятор 12 В, 5 А*ч (АБ 1205К) срок службы 5 лет (Тип К)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224213764" },
            new string [] { "АБ 1205М", "Аккумулятор 12 В, 5 А*ч (АБ 1205М) срок службы 15 лет (Тип М)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214685" },
            new string [] { "АБ 1205С", "Аккумулятор 12 В, 5 А*ч (АБ 1205С) срок службы 12 лет (Тип С)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214168" },
            new string [] { "АБ 1265С", "Аккумулятор 12 В, 65 А*ч (АБ 1265С) срок службы 12 лет (Тип С)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "2010943082" },
            new string [] { "АБ 1207К", "Аккумулятор 12 В, 7 А*ч (АБ 1207К) срок службы 5 лет (Тип К)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224213862" },
            new string [] { "АБ 1207М", "Аккумулятор 12 В, 7 А*ч (АБ 1207М) срок службы 15 лет (Тип М)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214741" },
            new string [] { "АБ 1207С", "Аккумулятор 12 В, 7 А*ч (АБ 1207С) срок службы 12 лет (Тип С)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1224214197" },
            new string [] { "АБ 1209К", "Аккумулятор 12 В, 9 А*ч (АБ 1209К) срок службы 5 лет (Тип К)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1395258506" },
            new string [] { "АБ 1209М", "Аккумулятор 12 В, 9 А*ч (АБ 1209М) срок службы 15 лет (Тип М)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1395259639" },
            new string [] { "АБ 1209С", "Аккумулятор 12 В, 9 А*ч (АБ 1209С) срок службы 12 лет (Тип С)", "Предназначены для применения в резервированных источниках питания (РИП), приборах приемно-контрольных, шкафах оборудования пожарной автоматики, приборах систем контроля доступа, систем видеонаблюдения и другом оборудовании систем безопасности, прекращение функционирования которых недопустимо при отключении основного электропитания.", "", "Belnovio", "1395259301" },
            new string [] { "АК-2", "АК-2 Аккумуляторный контейнер", "Аккумуляторные контейнеры предназначены для размещения в них аккумуляторных батарей и последующего их подключения к источникам бесперебойного питания UPS.\nАккумуляторные батареи серии «Belnovio» рекомендованы к размещению в аккумуляторных контейнерах (АК).", "АЦДР.301421.002", "Belnovio", "1917315525" },
            new string [] { "АК-4", "АК-4  Аккумуляторный контейнер", "Аккумуляторные контейнеры предназначены для размещения в них аккумуляторных батарей и последующего их подключения к источникам бесперебойного питания UPS.\nАккумуляторные батареи серии «Belnovio» рекомендованы к размещению в аккумуляторных контейнерах (АК).", "АЦДР.301421.004", "Belnovio", "1917337948" },
            new string [] { "АК-8", "АК-8 Аккумуляторный контейнер", "Аккумуляторные контейнеры предназначены для размещения в них аккумуляторных батарей и последующего их подключения к источникам бесперебойного питания UPS.\nАккумуляторные батареи серии «Belnovio» рекомендованы к размещению в аккумуляторных контейнерах (АК).", "АЦДР.301421.008", "Belnovio", "1917340577" },
            new string [] { "АРМ ПЦО Эгида-3 100", "АРМ ПЦО «Эгида-3» (100) - Автоматизированное рабочее место для централизованной пультовой охраны. Прием сообщений по телефонным, GSM,"+"\u00A0"+" радио каналам связи и интернету. (Лицензия на подключение до 100 приборов \"Орион\" при условии их ", "Предназначен для обеспечения автоматизированного мониторинга и управления объектами охраны рабочего места дежурного пунктов централизованной охраны.", "Р.АЦДР.00101", "Belnovio", "804173222" },
            new string [] { "АРМ ПЦО Эгида-3 1000", "АРМ ПЦО «Эгида-3» (1000) - Автоматизированное рабочее место для централизованной пультовой охраны. Прием сообщений по телефонным, GSM,"+"\u00A0"+" радио каналам связи и интернету. (Лицензия на подключение до 1000 приборов \"Орион\" при условии ", "Предназначен для обеспечения автоматизированного мониторинга и управления объектами охраны рабочего места дежурного пунктов централизованной охраны.", "Р.АЦДР.00101", "Belnovio", "804173341" },
            new string [] { "АРМ ПЦО Эгида-3 2000", "АРМ ПЦО «Эгида-3» (2000) - Автоматизированное рабочее место для централизованной пультовой охраны. Прием сообщений по телефонным, GSM,"+"\u00A0"+" радио каналам связи и интернету. (Лицензия на подключение до 2000 приборов \"Орион\" при условии ", "Предназначен для обеспечения автоматизированного мониторинга и управления объектами охраны рабочего места дежурного пунктов централизованной охраны.", "Р.АЦДР.00101", "Belnovio", "804174155" },
            new string [] { "АРМ ПЦО Эгида-3 500", "АРМ ПЦО «Эгида-3» (500) - Автоматизированное рабочее место для централизованной пультовой охраны. Прием сообщений по телефонным, GSM,"+"\u00A0"+" радио каналам связи и интернету. (Лицензия на подключение до 500 приборов \"Орион\" при условии их ", "Предназначен для обеспечения автоматизированного мониторинга и управления объектами охраны рабочего места дежурного пунктов централизованной охраны.", "Р.АЦДР.00101", "Belnovio", "804173299" },
            new string [] { "АРМ Ресурс исп.110", "АРМ Ресурс исп.110 - Программный модуль с ключем защиты. Функции: получение, хранение, отображение информации с 110 счетчиков воды, электроэнергии, газа и т.п. Возможность наращивания количества счетчиков", "Программный модуль с ключем защиты. Функции: получение, хранение, отображение информации с 110 счетчиков воды, электроэнергии, газа и т.п.", "АЦДР.424145.003", "Belnovio", "2235874049" },
            new string [] { "АРМ Ресурс плюс 100", "АРМ Ресурс плюс 100 - Программный модуль. Обеспечивает увеличение количества счетчиков в АРМ Ресурс на 100 единиц", "Предназначен для обеспечения увеличения количества счетчиков в АРМ \"Ресурс\" на 100 единиц", "АЦДР.424145.003", "Belnovio", "739919102" },
            new string [] { "АРМ Ресурс плюс 1000", "АРМ Ресурс плюс 1000 - Программный модуль. Обеспечивает увеличение количества счетчиков в АРМ Ресурс на 1000 единиц", "Предназначен для обеспечения увеличения количества счетчиков в АРМ \"Ресурс\" на 1000 единиц", "АЦДР.424145.003", "Belnovio", "739919192" },
            new string [] { "АРМ С3000-100", "АРМ С3000-100 - Кроссплатформенное ПО и ключ защиты. Прием сообщений от приборов ИСО \"Орион\" при помощи Web-интерфейса и через мессенжер Telegram. До 100 элементов, до 100 сотрудников", "Информационная система «АРМ С3000» предназначена для организации сетевых рабочих мест мониторинга и управления ИСО «Орион» при помощи Web-интерфейса и рассылки уведомлений пользователям через мессенджер Telegram.", "", "Belnovio", "2016175614" },
            new string [] { "АРМ С3000-200", "АРМ С3000-200 - Кроссплатформенное ПО и ключ защиты. Прием сообщений от приборов ИСО \"Орион\" при помощи Web-интерфейса и через мессенжер Telegram. До 200 элементов, до 100 сотрудников", "Информационная система «АРМ С3000» предназначена для организации сетевых рабочих мест мониторинга и управления ИСО «Орион» при помощи Web-интерфейса и рассылки уведомлений пользователям через мессенджер Telegram.", "", "Belnovio", "2016175684" },
            new string [] { "АРМ С3000-50", "АРМ С3000-50 - Кроссплатформенное ПО и ключ защиты. Прием сообщений от приборов ИСО \"Орион\" при помощи Web-интерфейса и через мессенжер Telegram. До 50 элементов, до 100 сотрудников", "Информационная система «АРМ С3000» предназначена для организации сетевых рабочих мест мониторинга и управления ИСО «Орион» при помощи Web-интерфейса и рассылки уведомлений пользователям через мессенджер Telegram.", "", "Belnovio", "2016175426" },
            new string [] { "ВУОС-31", "ВУОС-31 Выносное устройство оптической сигнализации для ДИП-31", "Предназначен для дополнительного извещения посредством светового сигнала о режиме работы пожарного извещателя дымового оптико-электронного порогового ИП 212-31 \"ДИП-31\" и аналогичных извещателей.", "АЦДР.425543.005", "Belnovio", "1083970212" },
            new string [] { "ГО Орион Про", "\"ГО Орион Про\" - ПО Генератор отчетов Орион Про", "Предназначен для формирования и выдаче отчетов по различным категориям событий системы, таким как охранно-пожарные события, события доступа, вспомогательные отчеты о конфигурации системы; формирования отчетов о полномочиях сотрудников, о конфигурации СКУД (для каждой точки доступа формируется список сотрудников, которые могут проходить через нее), о сотрудниках системы (какой фирме и подразделению принадлежат, статус сотрудника и т.д.); возможность настройки фильтров по времени, категориям событий, элементам системы безопасности; и т.д.", "", "Belnovio", "99879937" },
            new string [] { "ДИП-Тест", "ДИП-Тест Лазерный тестер дымовых датчиков", "Тестер лазерный «ДИП-Тест» предназначен для дистанционной проверки работоспособности пожарных извещателей. Упрощённый контроль функционирования извещателя можно осуществить, направив луч лазерного тестера в светодиод извещателя. После оптического воздействия извещатель перейдёт в режим тревоги.", "АЦДР.466962.001", "Belnovio", "1796814084" },
            new string [] { "Кожух защитный ИП", "Кожух защитный ИП - Кожух для защиты пожарных извещателей от механических повреждений", "Предназначен для защиты дымовых извещателей \"ДИП-34А-03\", \"ДИП-34А-04\", \"ДИП-34ПА-03\", \"ДИП-АВТ\", \"ДИП-31\" и других устройств в аналогичных корпусах при необходимости дополнительной защиты от механических повреждений.", "", "Belnovio", "1487523877" },
            new string [] { "BR-101", "Кронштейн TORDEZO BR-101", "Предназначен для настенного или потолочного крепления видеокамер.", "", "Belnovio", "856133245" },
            new string [] { "BR-102", "Кронштейн TORDEZO BR-102", "Предназначен для настенного углового крепления видеокамер.", "", "Belnovio", "856135721" },
            new string [] { "BR-103", "Кронштейн TORDEZO BR-103", "Предназначен для крепления видеокамер на столб", "", "Belnovio", "856135799" },
            new string [] { "BR-104", "Кронштейн TORDEZO BR-104", "Предназначен для потолочного крепления видеокамер", "", "Belnovio", "856136294" },
            new string [] { "BR-105", "Кронштейн TORDEZO BR-105", "Предназначен для настенного крепления купольных видеокамер", "", "Belnovio", "856136761" },
            new string [] { "BR-106", "Кронштейн TORDEZO BR-106", "Предназначен для настенного крепления купольных видеокамер", "", "Belnovio", "856137035" },
            new string [] { "BR-107", "Кронштейн TORDEZO BR-107", "Предназначен для настенного крепления купольных видеокамер", "", "Belnovio", "856137387" },
            new string [] { "BR-108", "Кронштейн TORDEZO BR-108", "Предназначен для  настенного крепления видеокамер и термокожухов", "", "Belnovio", "856137611" },
            new string [] { "BR-110", "Кронштейн TORDEZO BR-110", "Кронштейн для крепления поворотных видеокамер", "", "Belnovio", "987577170" },
            new string [] { "BR-111", "Кронштейн TORDEZO BR-111", "Кронштейн предназначен для крепления видеорегистратора в серверную стойку", "", "Belnovio", "987758861" },
            new string [] { "BR-112", "Кронштейн TORDEZO BR-112", "Кронштейн предназначен для потолочного крепления купольных видеокамер", "", "Belnovio", "2114310842" },
            new string [] { "Кронштейн 152", "Кронштейн-152 - Кронштейн для  С2000-ИПДЛ, С2000-ИПДЛ-Д. Обеспечивает дополнительный угол отклонения извещателя при юстировке до 50°", "Кронштейн для  С2000-ИПДЛ, С2000-ИПДЛ-Д. Обеспечивает дополнительный угол отклонения извещателя при юстировке до 50°", "", "Belnovio", "1704864020" },
            new string [] { "МК-2", "МК-2 монтажный комплект для ДИП-34А и С2000-ИП", "Предназначен для размещения пожарных извещателей на панелях огнестойких плит подвесного потолка типа \"Армстронг\" или аналогичных конструкциях. Наиболее приспособлен для извещателей \"ДИП-34А-03\", \"ДИП-34А-04\", \"ДИП-34ПА-03\", \"С2000-ИП-03\", \"С2000-ИП-ПА-03\" и т.д. в аналогичном корпусе."+"\n"+"Нет возможности установить штатный защитный колпачок.", "", "Belnovio", "169305001" },
            new string [] { "МК-3", "МК-3 монтажный комплект для ДИП-34А, С2000-ИП, ДИП-31", "Монтажный комплект \"МК-3\" предназначен для размещения пожарных извещателей на панелях огнестойких плит подвесного потолка типа \"Армстронг\" или аналогичных конструкциях."+"\n"+"\"МК-3\" наиболее приспособлен для пожарных извещателей производства АО НВП \"Belnovio\" \"ДИП-34А-03\", \"ДИП-34А-04, \"ДИП-34А-05\", \"ДИП-34ПА-03\", \"С2000-ИП-03\", \"С2000-ИП-ПА-03\", \"С2000-ИПГ\", \"СОнет\" и других в аналогичном корпусе, а также \"ДИП-31\".", "", "Belnovio", "1170581448" },
            new string [] { "МК-4", "МК-4  Монтажный комплект для ДИП", "Предназначен для повышения степени защиты оболочки до IP43 пожарных извещателей производства АО НВП «Belnovio»: ДИП-34А-03/04/05, ДИП-34ПА-03, ДИП-34А-03-C, С2000-ИП-03, С2000-ИП-ПА-03, С2000-ИПГ, «СОнет» и других в аналогичном корпусе.", "", "Belnovio", "2027880416" },
            new string [] { "МК-5А", "МК-5А Монтажный комплект для АБ", "Монтажный комплект аккумуляторный на DIN-рейку предназначен для крепления аккумуляторных батарей емкостью 5 Ач на DIN-рейку", "АЦДР.566111.001", "Belnovio", "1933595769" },
            new string [] { "МК-7А", "МК-7А Монтажный комплект для АБ", "Монтажный комплект аккумуляторный на DIN-рейку предназначен для крепления аккумуляторных батарей емкостью 7 Ач (МК-7А) на DIN-рейку", "АЦДР.566111.002", "Belnovio", "1933802793" },
            new string [] { "Модуль Орион 10", "\"Модуль управления ИСО Орион\" исп. 10", "Предназначен для управления 10 устройствами внешнему ПО.", "", "Belnovio", "125311679" },
            new string [] { "Модуль Орион 127", "\"Модуль управления ИСО Орион\" исп. 127", "Предназначен для управления 127 устройствами внешнему ПО.", "", "Belnovio", "125311689" },
            new string [] { "Модуль Орион 20", "\"Модуль управления ИСО Орион\" исп. 20", "Предназначен для управления 20 устройствами внешнему ПО.", "", "Belnovio", "125311683" },
            new string [] { "Модуль Орион 4", "\"Модуль управления ИСО Орион\" исп. 4", "Предназначен для управления 4 устройствами внешнему ПО.", "", "Belnovio", "125311674" },
            new string [] { "Модуль Орион 512", "\"Модуль управления ИСО Орион\" исп. 512", "Предназначен для управления 512 устройствами внешнему ПО.", "", "Belnovio", "155522577" },
            new string [] { "MO-122", "Монитор TORDEZO MO-122", "Предназначен для осуществления круглосуточного визуального отображения информации", "АЦДР.202269.001", "Belnovio", "856146800" },
            new string [] { "MO-132", "Монитор TORDEZO MO-132", "Предназначен для осуществления круглосуточного визуального отображения информации", "АЦДР.202269.002", "Belnovio", "856153686" },
            new string [] { "MO-107", "Мониторы для транспортных средств TORDEZO MO-107", "Монитор предназначен для работы в составе комплекса видеонаблюдения на транспортных средствах. ", "АЦДР.202269.003", "Belnovio", "1348123371" },
            new string [] { "BR-201", "Монтажная коробка TORDEZO BR-201", "Предназначена для защиты кабельных соединений от климатических воздействий и потолочного крепления видеокамер", "", "Belnovio", "856141084" },
            new string [] { "BR-202", "Монтажная коробка TORDEZO BR-202", "Предназначена для потолочного крепления видеокамер", "", "Belnovio", "856141342" },
            new string [] { "BR-203", "Монтажная коробка TORDEZO BR-203", "Монтажная коробка предназначена для крепления видеокамер", "", "Belnovio", "987758937" },
            new string [] { "BR-204", "Монтажная коробка TORDEZO BR-204", "Монтажная коробка предназначена для крепления видеокамер", "", "Belnovio", "987758596" },
            new string [] { "BR-205", "Монтажная коробка TORDEZO BR-205", "Монтажная коробка предназначена для защиты кабельных соединений от климатических воздействий и крепления камер наружного видеонаблюдения", "", "Belnovio", "2017917044" },
            new string [] { "BR-206", "Монтажная коробка TORDEZO BR-206", "Монтажная коробка предназначена для защиты кабельных соединений от климатических воздействий и крепления камер наружного видеонаблюдения", "", "Belnovio", "2114306105" },
            new string [] { "BR-303", "Монтажная коробка TORDEZO BR-303", "Предназначен для крепления видеокамеры к кронштейну.", "", "Belnovio", "905772670" },
            new string [] { "BR-304", "Монтажная коробка TORDEZO BR-304", "Предназначен для крепления видеокамеры к кронштейну.", "", "Belnovio", "905773989" },
            new string [] { "BR-305", "Монтажная коробка TORDEZO BR-305", "Монтажный адаптер предназначен для крепления поворотных видеокамер", "", "Belnovio", "987746348" },
            new string [] { "BR-306", "Монтажная коробка TORDEZO BR-306", "Монтажный адаптер предназначен для крепления поворотных видеокамер", "", "Belnovio", "987746348" },
            new string [] { "BR-307", "Монтажная коробка TORDEZO BR-307", "Монтажный адаптер предназначен для крепления видеокамер", "", "Belnovio", "987746722" },
            new string [] { "МППУ АСР", "МППУ АСР Модуль подключения приборов учёта адресного счётчика расхода", "Модуль подключения приборов учёта адресного счётчика расхода", "АЦДР.426429.001", "Belnovio", "1619668007" },
            new string [] { "LV-01", "Объектив TORDEZO LV-01", "6 Мп объектив для сетевых и аналоговых видеокамер", "", "Belnovio", "1348123260" },
            new string [] { "LV-02", "Объектив TORDEZO LV-02", "6 Мп объектив для сетевых и аналоговых видеокамер", "", "Belnovio", "1348123313" },
            new string [] { "OPC Сервер С2000Т до", "ОРС-сервер Систем Автоматизации до 1000 тэгов - Программное обеспечение предназначенное для интеграции Modbus устройств или контроллера С2000-Т (С2000-Т исп.01) в SCADA системы для организации рабочего места оператора до 1 тыс. тэгов", "Предназначен для функционирования как на одном рабочем месте, так и на распределенных рабочих местах, объединенных через локальную вычислительную сеть.", "", "Belnovio", "916735033" },
            new string [] { "OPC Сервер С2000Т св", "ОРС-сервер Систем Автоматизации до 1000 тэгов - Программное обеспечение предназначенное для интеграции Modbus устройств или контроллера С2000-Т (С2000-Т исп.01) в SCADA системы для организации рабочего места оператора до 1 тыс. тэгов", "Предназначен для функционирования как на одном рабочем месте, так и на распределенных рабочих местах, объединенных через локальную вычислительную сеть.", "", "Belnovio", "916735094" },
            new string [] { "Монитор Орион Про", "ПО \"Монитор Орион Про\"", "Предназначен для интерактивного отображения информации как с одного, так и с нескольких рабочих мест; отображения состояния объектов системы на планах помещений и вкладках управления; отображения событий системы; отображения местонахождения сотрудников с точностью до зоны доступа; интерактивное управление оператором зонами, разделами, группами разделов, точками доступа и другими объектами системы с планов помещений и вкладок управления; интерактивное управление оператором пожаротушением с планов помещений; запуск сценариев управления оператором; разграничение прав оператора по управлению системой; интерактивную обработку и сохранение истории тревожных событий, происходящих в системе.", "", "Belnovio", "99879426" },
            new string [] { "Орион Про10", "ПО Оперативная задача \"ОЗ Орион Про\" исп.10", "Предназначена для обеспечения работы 10 устройств (из числа \"Сигнал-20\", \"Сигнал-20П\", \"С2000-2\", \"С2000-4\", \"С2000-КДЛ\", \"С2000-СП1\", \"С2000-К\", \"С2000-КС\", \"С2000-БИ\", \"С2000-ИТ\", \"С2000-АСПТ\", \"С2000-КПБ\"). Программное обеспечение (одно ядро и один монитор) и ключ защиты. ", "", "Belnovio", "99879856" },
            new string [] { "Орион Про1024", "ПО Оперативная задача \"ОЗ Орион Про\" исп.1024", "Предназначена для обеспечения работы 1024 устройств (из числа \"Сигнал-20\", \"Сигнал-20П\", \"С2000-2\", \"С2000-4\", \"С2000-КДЛ\", \"С2000-СП1\", \"С2000-К\", \"С2000-КС\", \"С2000-БИ\", \"С2000-ИТ\", \"С2000-АСПТ\", \"С2000-КПБ\"). Программное обеспечение (одно ядро и один монитор) и ключ защиты.", "", "Belnovio", "100159564" },
            new string [] { "Орион Про127", "ПО Оперативная задача \"ОЗ Орион Про\" исп.127", "Предназначена для обеспечения работы 127 устройств (из числа \"Сигнал-20\", \"Сигнал-20П\", \"С2000-2\", \"С2000-4\", \"С2000-КДЛ\", \"С2000-СП1\", \"С2000-К\", \"С2000-КС\", \"С2000-БИ\", \"С2000-ИТ\", \"С2000-АСПТ\", \"С2000-КПБ\"). Программное обеспечение (одно ядро и один монитор) и ключ защиты. ", "", "Belnovio", "99879857" },
            new string [] { "Орион Про20", "ПО Оперативная задача \"ОЗ Орион Про\" исп.20", "Предназначена для обеспечения работы 20 устройств (из числа \"Сигнал-20\", \"Сигнал-20П\", \"С2000-2\", \"С2000-4\", \"С2000-КДЛ\", \"С2000-СП1\", \"С2000-К\", \"С2000-КС\", \"С2000-БИ\", \"С2000-ИТ\", \"С2000-АСПТ\", \"С2000-КПБ\"). Программное обеспечение (одно ядро и один монитор) и ключ защиты. ", "", "Belnovio", "99879893" },
            new string [] { "Орион Про2048", "ПО Оперативная задача \"ОЗ Орион Про\" исп.2048", "Предназначена для обеспечения работы 1024 устройств (из числа \"Сигнал-20\", \"Сигнал-20П\", \"С2000-2\", \"С2000-4\", \"С2000-КДЛ\", \"С2000-СП1\", \"С2000-К\", \"С2000-КС\", \"С2000-БИ\", \"С2000-ИТ\", \"С2000-АСПТ\", \"С2000-КПБ\"). Программное обеспечение (одно ядро и один монитор) и ключ защиты.", "", "Belnovio", "803960211" },
            new string [] { "Орион Про4",
            "ПО Оперативная задача \"ОЗ Орион Про\" исп.4", "Предназначена для обеспечения работы 4 устройств (из числа «С2000», «С2000М», «Сигнал-20», «Сигнал-20П», «С2000-2», «С2000-4», «С2000-КДЛ», «С2000-СП1», «С2000-К», «С2000-КС», «С2000-БИ», «С2000-ИТ», «С2000-АСПТ», «С2000-КПБ»). Программное обеспечение (одно ядро и один монитор) и ключ защиты.", "", "Belnovio", "99879894" },
            new string [] { "Орион Про512", "ПО Оперативная задача \"ОЗ Орион Про\" исп.512", "Предназначена для обеспечения работы 512 устройств (из числа \"Сигнал-20\", \"Сигнал-20П\", \"С2000-2\", \"С2000-4\", \"С2000-КДЛ\", \"С2000-СП1\", \"С2000-К\", \"С2000-КС\", \"С2000-БИ\", \"С2000-ИТ\", \"С2000-АСПТ\", \"С2000-КПБ\"). Программное обеспечение (одно ядро и один монитор) и ключ защиты. ", "", "Belnovio", "99879895" },
            new string [] { "ПО \"Сканер\" ABBYY", "ПО \"Сканер\" СНГ (ABBYY PassportReader) - Пакет расширения «Орион Про».", "Предназначено для автоматического распознавания личных данных из документов, таких как паспорт гражданина РФ, загранпаспорт гражданина РФ и т.д.", "", "Belnovio", "1466871621" },
            new string [] { "Центральный сервер Орион Про", "ПО Центральный сервер Орион Про", "Предназначен для передачи информации из базы данных рабочим местам системы (поставляется с ключом защиты). Центральный сервер Орион Про с ключом защиты. ", "", "Belnovio", "99879418" },
            new string [] { "Электронный сейф (Драйвер СК-24)", "\"ПО Электронный сейф (Драйвер СК-24)\" -Подключение к \"Орион Про\"  электронных сейфов компании \"ЭВС\"", "Предназначен для подключения к \"Орион Про\"  электронных сейфов компании \"ЭВС\"", "", "Belnovio", "766717530" },
            new string [] { "USB-RS232", "Преобразователь интерфейсов USB-RS232", "Предназначен для преобразования сигналов интерфейса USB в сигналы интерфейса RS-232 с гальванической изоляцией. ", "", "Belnovio", "318551977" },
            new string [] { "USB-RS485", "Преобразователь интерфейсов USB-RS485", "Предназначен для гальванической изоляции и взаимного преобразования сигналов интерфейса USB и сигналов двухпроводного магистрального интерфейса RS-485. ", "", "Belnovio", "250774852" },
            new string [] { "RC-01", "Пульт управления поворотными видеокамерами TORDEZO RC-01", "Дистанционный проводной пульт предназначен для управления движением поворотных аналоговых и сетевых видеокамер.", "", "Belnovio", "856156645" },
            new string [] { "Распознавание лиц исп.01", "Распознавание лиц исп.01 - Идентификация лиц с неограниченной базой лиц. Включает захват лиц, оценку демографии, поиск по лицу или атрибутам. Без поиска в БД. Цена за 1 видео канал. Поставляется  с ключом защиты", "Программное обеспечение \"Распознавание лиц\" предназначено для организации подсистемы распознавания лиц в АРМ \"Орион Про\". ПО работает только совместно с электронным ключом защиты HASP, подключаемым в USB-порт компьютера, в составе АРМ \"Орион Про\".", "", "Belnovio", "1826033157" },
            new string [] { "РКНФ 1-но кан", "Реле Контроля Напряжения Фаз (РКНФ) одноканальные для ШКП-4…110 (выпускаемых с 09.2012)", "Предназначено для:\n- контроля допустимого уровня напряжения;\n- контроля правильного чередования фаз и отсутствия «слипания» фаз;", "АЦДР.426469.033", "Belnovio", "483542009" },
            new string [] { "Рельсы для ИБП", "Рельсы для ИБП", "Рельсы для ИБП представляют собой раздвижное поддерживающее крепление для установки источников бесперебойного питания Tordezo UPS-1000, Tordezo UPS-3001 и другого оборудования в стойку 19\"."+"\n"+"Рельсы позволяют выдвигать закрепленный источник бесперебойного питания из стойки 19\" для технического обслуживания и задвигать обратно для обычной работы.", "АЦДР.426469.032", "Belnovio", "1917714956" },
            new string [] { "РКНФ исп.01", "РКНФ исп.01 - Реле контроля напряжения фаз ШКП-250, ШКП-30 с УПП", "Предназначено для:\n- контроля допустимого уровня напряжения;\n- контроля правильного чередования фаз и отсутствия «слипания» фаз;", "АЦДР.754465.678", "Belnovio", "804997042" },
            new string [] { "CPI-01", "Сетевая вызывная панель TORDEZO CPI-01", "Сетевая вызывная панель с антивандальной защитой предназначена для работы в составе комплекса видеонаблюдения, позволяет производить вызов оператора с трансляцией видеоизображения и двусторонней аудиосвязью", "АЦДР.202119.073", "Belnovio", "1348123182" },
            new string [] { "CPI-02", "Сетевая вызывная панель TORDEZO CPI-02", "Сетевая вызывная панель с поддержкой Wi-Fi предназначена для работы в составе комплекса видеонаблюдения, позволяет производить вызов оператора с трансляцией видеоизображения и двусторонней аудиосвязью", "АЦДР.202119.074", "Belnovio", "1348180936" },
            new string [] { "Proxy-USB-MA", "Считыватель бесконтактный настольный \"Proxy-USB-MA\"", "Предназначен для считывания кода идентификационных карточек и передачи его на персональный компьютер через USB порт.", "АЦДР.425729.007", "Belnovio", "380075240" },
            new string [] { "С2000-АПА", "С2000-АПА автономный программатор адресов устройств, подключаемых к приборам С2000-КДЛ или Сигнал-10", "Предназначен для программирования адресов устройств, входящих в адресно-аналоговую подсистему на основе \"С2000-КДЛ\" и \"С2000-КДЛ-2И\" по протоколу двухпроводной линии связи (далее ДПЛС). Также позволяет программировать адреса извещателей, подключаемых к адресно-пороговым пожарным шлейфам прибора \"Сигнал-10\".", "АЦДР.426476.001", "Belnovio", "885534904" },
            new string [] { "С2000-БОС", "С2000-БОС  Оповещатель светозвуковой адресный", "Предназначен для подачи пожарных и аварийных свето-звуковых сигналов на различных объектах внутри помещений."+"\n"+"Применяется с контроллерами С2000-КДЛ, С2000-КДЛ-2И, С2000-КДЛ-2И исп.01 и С2000-КДЛ-С.", "АЦДР.425548.004", "Belnovio", "2143154336" },
            new string [] { "С2000-КДЛ-С", "С2000-КДЛ-С - Контроллер двухпроводной линии связи", "Предназначен для подачи пожарных и аварийных свето-звуковых сигналов на различных объектах внутри помещений."+"\n"+"Применяется с контроллерами С2000-КДЛ, С2000-КДЛ-2И, С2000-КДЛ-2И исп.01 и С2000-КДЛ-С.", "АЦДР.426469.016", "Belnovio", "1520905251" },
            new string [] { "TK-Ex-5H1", "Термокожух TORDEZO TK-Ex-5H1 Исп.1", "Предназначен для применения в составе интегрированной системы охраны \"Орион\" в качестве модуля расширения в приборе приёмно-контрольном и управления \"Сириус\" для охраны объектов от пожаров путём контроля состояния адресных входов (извещателей), управления с помощью адресных выходов и контроля систем противопожарной защиты (оповещения, дымоудаления, огнезадерживания и иных исполнительных устройств).", "", "Belnovio", "1102399833" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.13", "Термокожух TORDEZO TK-Ex-5H2 Исп.13", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, без ИК-подсветки, IP66/IP68.", "", "Belnovio", "1102378631" },
            new string [] { "TK-01", "Термокожух TORDEZO TK-01", "Предназначен для защиты видеокамер от климатических воздействий в широком диапазоне температур", "АЦДР.421949.001", "Belnovio", "856142049" },
            new string [] { "TK-02", "Термокожух TORDEZO TK-02", "Предназначен для защиты видеокамер от климатических воздействий в широком диапазоне температур", "АЦДР.421949.002", "Belnovio", "987747369" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.11", "Термокожух TK-Ex-5H2 исп.11", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, встроенная ИК-подсветка, IP66/IP68.", "", "Belnovio", "1102297008" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.12", "Термокожух TK-Ex-5H2 Исп.12", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, встроенная ИК-подсветка, IP66/IP68.", "", "Belnovio", "1102374996" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.21", "Термокожух TK-Ex-5H2 Исп.21", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, встроенная ИК-подсветка, IP66/IP68.", "", "Belnovio", "1102380725" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.22", "Термокожух TK-Ex-5H2 Исп.22", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, встроенная ИК-подсветка, IP66/IP68.", "", "Belnovio", "1102384793" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.23", "Термокожух TK-Ex-5H2 Исп.24", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, встроенная ИК-подсветка, IP66/IP68.", "", "Belnovio", "1102385655" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.31", "Термокожух TK-Ex-5H2 Исп.31", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, встроенная ИК-подсветка, IP66/IP68.", "", "Belnovio", "1102386376" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.32", "Термокожух TK-Ex-5H2 Исп.32", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, встроенная ИК-подсветка, IP66/IP68.", "", "Belnovio", "1102387464" },
            new string [] { "TORDEZO TK-Ex-5H2 Исп.33", "Термокожух TK-Ex-5H2 Исп.33", "Маркировка взрывозащиты: PB Ex db I Mb, 1Ex db IIC T6 Gb, Ex tb IIIC T85 С Db, корпус из нержавеющей стали, встроенная ИК-подсветка, IP66/IP68.", "", "Belnovio", "1102387858" },
            new string [] { "Тест-ДПЛС", "Тест-ДПЛС Тестер изоляторов короткого замыкания", "Тестер изоляторов короткого замыкания", "", "Belnovio", "2140098981" },
            new string [] { "УРВ Орион Про", "\"УРВ Орион Про\" - ПО Учет рабочего времени Орион Про", "Предназначено для составления отчетов по рабочему времени сотрудников, конвертация данных в 1С.", "", "Belnovio", "99879949" }};
    }
}
