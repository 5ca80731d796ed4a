/*
 * Numbers units and derives the line names attached to them from the shared lists
 * Globals.UnitList, Globals.LineList and Globals.ContainerList. Numbering picks the smallest
 * positive number not yet used by a unit with the same acronym. Line names come from two sources:
 * lines with an endpoint exactly at the unit's position, and lines with an endpoint on the border
 * of the container the unit owns, built as a polyline through UtilsGraphic. UpdateUnitLines writes
 * both sets into the unit's XmlContent and fields and raises IsChanged, while GetUnitLines and
 * GetContainerLines return one set each and change nothing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace TelroVex
{
    /// <summary>
    /// One unit as kept in Globals.UnitList; its Handle also links it to the container whose
    /// OwnerHandle is the same string.
    /// </summary>
    public class UnitRecord
    {
        // описание Configuration.cpp
        public string DwgID;
        public string EquipmentID;
        /// <summary>
        /// Decimal text of the drawing handle value, as matched by DeleteUnitByID.
        /// </summary>
        public string Handle;
        public string ParentHandle;
        public ObjectId ID;
        public string PositName;
        public string Acronym;
        /// <summary>
        /// Numeric text or empty; FindUnit reads empty as 0 and parses anything else with
        /// int.Parse, which throws on non-numeric text.
        /// </summary>
        public string PositNumber;
        /// <summary>
        /// Semicolon-separated; UpdateUnitLines sets it to the combined list of position and
        /// container lines.
        /// </summary>
        public string LineNames;
        /// <summary>
        /// A line touches the unit only when one of its endpoints equals this point exactly.
        /// </summary>
        public Point3d Position;
        public string Type;// крейт, блок и т.д
        public string Path;// json путь к изображению
        public bool IsChanged = false;

        // taking from TAG_CopmositInfo xml atttributes
        public string IsFixed; // means isn't movable UI between file
        /// <summary>
        /// Well-formed XML whose root element receives the line-name attributes.
        /// </summary>
        public string XmlContent;

        // конструктор
        public UnitRecord(string aDwgID,
                            string aEquipmentID,
                            string aHandle,
                            string aParentHandle,
                            ObjectId aID,
                            string aPositionName,
                            string aAcronym,
                            string aUnitNumber,
                            string аLineNames,
                            Point3d aPosition,
                            string aIsFixed,
                            string aType,
                            string aPath,
                            string aXmlContent)
        {
            DwgID = aDwgID;
            EquipmentID = aEquipmentID;
            Handle = aHandle;
            ParentHandle = aParentHandle;
            ID = aID;
            PositName = aPositionName;
            Acronym = aAcronym;
            PositNumber = aUnitNumber;
            LineNames = аLineNames;
            Position = aPosition;
            IsFixed = aIsFixed;
            Type = aType;
            Path = aPath;
            XmlContent = aXmlContent;
        }
    }

    class UnitUtils
    {
        /// <summary>
        /// GetMaxUnitNumber yields int.MaxValue, so the loop runs until FindUnit reports the first
        /// unused number. Example: units with this acronym numbered 1, 2 and 4 give "3", and with
        /// no such units the first pass returns "1". Each candidate rescans the whole unit list.
        /// </summary>
        public static string GetUniqueUnitNumber(string Acronym)// уникальный номер позиции
        {
            int PositionNumber = 1;

            int LastPositionNumber = GetMaxUnitNumber(Acronym);

            if (LastPositionNumber >= 1)// если оборудование с номерами есть
            {
                for (int i = 1; i <= LastPositionNumber; i++)
                {
                    if (FindUnit(Acronym, i) < 0)// если Ugo нет с таким номером
                    {
                        PositionNumber = i;
                        return PositionNumber.ToString();
                    }
                }
                // если не нашли свободного номера
                PositionNumber = LastPositionNumber + 1;
            }
            // если не нашли уникальный номер или оборудования с номером нет 
            return PositionNumber.ToString();
        }

        public static int GetMaxUnitNumber(string Acronym)// определяем по условию максимально возможный номер юнита
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Returns the index of the first unit with this acronym whose number equals
        /// PositionNumber, or -1; an empty PositNumber counts as 0, so it never matches a positive
        /// candidate.
        /// </summary>
        public static int FindUnit(string Acronym, int PositionNumber)
        {
            // если нашли то вернем индекс элемента
            int number;
            int ind = -1;
            for (int i = 0; i <= Globals.UnitList.Count - 1; i++)
            {
                if (Acronym == Globals.UnitList[i].Acronym)
                {
                    number = 0;
                    if (Globals.UnitList[i].PositNumber != "")
                        number = int.Parse(Globals.UnitList[i].PositNumber);
                    if (PositionNumber == number)
                    {
                        ind = i;
                        return ind;
                    }

                }
            }
            // если не нашли то вернем -1
            return ind;
        }

        /// <summary>
        /// Removes the first matching record found while searching from the end, where a match has
        /// a Handle equal to the decimal text of id's handle value; a null id or no match changes
        /// nothing.
        /// </summary>
        public static void DeleteUnitByID(ObjectId id)
        {
            if (id == ObjectId.Null)
                return;

            for (int i = Globals.UnitList.Count - 1; i >= 0; i--)
            {
                if (Globals.UnitList[i].Handle == id.Handle.Value.ToString())
                {
                    Globals.UnitList.Remove(Globals.UnitList[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Every unit whose PositName equals the argument, in list order, or an empty list when
        /// none match.
        /// </summary>
        public static List<UnitRecord> GetUnitByName(string PositionName)// уникальное имя позиции
        {
            List<UnitRecord> Units = new List<UnitRecord>();
            foreach (var un in Globals.UnitList)
            {
                if (un.PositName == PositionName)
                {
                    Units.Add(un);
                }
            }
            return Units;
        }
        /// <summary>
        /// Does nothing when no unit has UnitHandle. The result is false on every path.
        /// </summary>
        public static bool UpdateUnitLines(string UnitHandle)
        {
            bool res = false;
            UnitRecord Unit = Globals.UnitList.Find(Item => Item.Handle == UnitHandle);

            if (Unit != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Unit.XmlContent);
                XmlNode node = doc.DocumentElement;
                // line_names first receives lines at the unit's position and later grows with
                // container lines; l_names receives only container lines.
                List<string> line_names = new List<string>();
                List<string> l_names = new List<string>();
                #region Формируем перечень подходящих линий line_names

                foreach (var line in Globals.LineList)
                {
                    if (line.StartPoint == Unit.Position || line.EndPoint == Unit.Position)
                    {
                        if (line_names.IndexOf(line.lsName) < 0 && line.lsName != "")
                        {
                            line_names.Add(line.lsName);
                        }
                    }
                }
                // Joined before any container lines are added, so it stays the position-only list
                // and goes to line_names_in.
                string LineNames = "";
                foreach (string s in line_names)
                {
                    if (LineNames == "")
                        LineNames = s;
                    else
                    {
                        LineNames = LineNames + ";" + s;
                    }
                }
                #endregion
                #region Формируем перечень подходящих линий line_names_in line_names_out

                ContainerRecord container = Globals.ContainerList.Find(Item => Item.OwnerHandle == Unit.Handle);
                if (container != null)
                {
                    // Both endpoints are read with .Value, so every line in LineList must have
                    // them set here, or an InvalidOperationException results.
                    Polyline pl = UtilsGraphic.CreatePolylineByContainer(container);
                    foreach (var line in Globals.LineList)
                    {
                        if (UtilsGraphic.IsPointOnPolyline(pl, line.StartPoint.Value)||
                            UtilsGraphic.IsPointOnPolyline(pl, line.EndPoint.Value))
                        {
                            if (line_names.IndexOf(line.lsName) < 0 && line.lsName != "")
                            {
                                line_names.Add(line.lsName);
                            }
                            if (l_names.IndexOf(line.lsName) < 0 && line.lsName != "")
                            {
                                l_names.Add(line.lsName);
                            }
                        }

                    }
                }
                // Position lines followed by container lines not already present. Example:
                // position line "L1" and container lines "L1" and "L2" give "L1;L2" here, "L1" for
                // line_names_in and "L1;L2" for line_names_out.
                string LinesIn = "";
                foreach (string s in line_names)
                {
                    if (LinesIn == "")
                        LinesIn = s;
                    else
                    {
                        LinesIn = LinesIn + ";" + s;
                    }
                }
                string LinesOut = "";
                foreach (string s in l_names)
                {
                    if (LinesOut == "")
                        LinesOut = s;
                    else
                    {
                        LinesOut = LinesOut + ";" + s;
                    }
                }
                #endregion

                // The combined list goes to line_names, the position lines to line_names_in and
                // the container lines to line_names_out; only the combined list is copied into
                // LineNames.
                XmlUtils.SetAttributValue(node, "line_names", LinesIn);
                XmlUtils.SetAttributValue(node, "line_names_in", LineNames);
                XmlUtils.SetAttributValue(node, "line_names_out", LinesOut);

                Unit.LineNames = LinesIn;
                Unit.XmlContent = node.OuterXml;
                Unit.IsChanged = true;

            }
            return res;
        }
        /// <summary>
        /// Returns the position-only list, built as in UpdateUnitLines, without changing the unit;
        /// it is empty when the handle is unknown or no named line touches the unit. XmlContent is
        /// still parsed, so malformed XML throws.
        /// </summary>
        public static string GetUnitLines(string UnitHandle)
        {
            string LineNames = "";
            UnitRecord Unit = Globals.UnitList.Find(Item => Item.Handle == UnitHandle);

            if (Unit != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Unit.XmlContent);
                XmlNode node = doc.DocumentElement;
                List<string> line_names = new List<string>();

                #region Формируем перечень подходящих линий line_names

                foreach (var line in Globals.LineList)
                {
                    if (line.StartPoint == Unit.Position || line.EndPoint == Unit.Position)
                    {
                        if (line_names.IndexOf(line.lsName) < 0 && line.lsName != "")
                        {
                            line_names.Add(line.lsName);
                        }
                    }
                }
                
                foreach (string s in line_names)
                {
                    if (LineNames == "")
                        LineNames = s;
                    else
                    {
                        LineNames = LineNames + ";" + s;
                    }
                }
                #endregion
            }
            return LineNames;
        }

        /// <summary>
        /// Returns the names of lines with either endpoint on the border polyline of the container
        /// owned by the unit, joined with ';'; empty when the unit or its container is missing.
        /// </summary>
        public static string GetContainerLines(string UnitHandle)
        {
            string LineNames = "";
            UnitRecord Unit = Globals.UnitList.Find(Item => Item.Handle == UnitHandle);

            if (Unit != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Unit.XmlContent);
                XmlNode node = doc.DocumentElement;
                List<string> line_names = new List<string>();
                
                #region Формируем перечень подходящих линий line_names_in line_names_out

                ContainerRecord container = Globals.ContainerList.Find(Item => Item.OwnerHandle == Unit.Handle);
                if (container != null)
                {
                    Polyline pl = UtilsGraphic.CreatePolylineByContainer(container);
                    foreach (var line in Globals.LineList)
                    {
                        if (UtilsGraphic.IsPointOnPolyline(pl, line.StartPoint.Value)||
                            UtilsGraphic.IsPointOnPolyline(pl, line.EndPoint.Value))
                        {
                            if (line_names.IndexOf(line.lsName) < 0 && line.lsName != "")
                            {
                                line_names.Add(line.lsName);
                            }
                        }

                    }
                }
                foreach (string s in line_names)
                {
                    if (LineNames == "")
                        LineNames = s;
                    else
                    {
                        LineNames = LineNames + ";" + s;
                    }
                }
                
                #endregion

            }
            return LineNames;
        }
    }
}
