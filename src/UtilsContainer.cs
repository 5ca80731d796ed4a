/*
 * Numbers containers and groups drawing items by the container rectangle they fall in, using
 * Globals.ContainerList, Globals.UgoList and Globals.LineList. Numbering returns the smallest
 * positive number unused by a container with the same acronym, and GetContainerName appends that
 * number to the acronym. GetEquipmentByContainer builds one EquipmentByContainer per container,
 * holding the handles of the items that lie inside its axis-aligned bounds.
 */
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelroVex
{
    class UtilsContainer
    {
        /// <summary>
        /// Same scheme as for units: because GetMaxContainerNumber yields int.MaxValue, the loop
        /// stops at the first number FindContainer does not find, so containers numbered 1 and 3
        /// give "2".
        /// </summary>
        public static string GetUniqueContainerNumber(string Acronym)// уникальный номер позиции
        {          
            int PositionNumber = 1;

            int LastPositionNumber = GetMaxContainerNumber(Acronym);
            
            if (LastPositionNumber >= 1)// если оборудование с номерами есть
            {              
                for (int i = 1; i <= LastPositionNumber; i++)
                {
                    if (FindContainer(Acronym, i) < 0)// если Ugo нет с таким номером
                    {
                        PositionNumber = i;
                        return PositionNumber.ToString();
                    }
                }
                // если не нашли свободного номера
                PositionNumber = LastPositionNumber +1;
            }
            // если не нашли уникальный номер или оборудования с номером нет 
            return PositionNumber.ToString();
        }

        public static int GetMaxContainerNumber(string Acronym)// определяем по условию максимально возможный номер юнита
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Index of the first container with this acronym and number, or -1; an empty PositNumber
        /// reads as 0, and non-numeric text makes int.Parse throw.
        /// </summary>
        public static int FindContainer(string Acronym, int PositionNumber)
        {
            // если нашли то вернем индекс элемента
            int number;
            int ind = -1;
            for (int i = 0; i <= Globals.ContainerList.Count - 1; i++)
            {
                if (Acronym == Globals.ContainerList[i].Acronym)
                {
                    number = 0;
                    if (Globals.ContainerList[i].PositNumber != "")
                        number = int.Parse(Globals.ContainerList[i].PositNumber);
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
        /// Plain concatenation, so "K" and "2" give "K2".
        /// </summary>
        public static string GetContainerName(string Acronym, string IncNumber)// уникальное имя позиции
        {
            return Acronym + IncNumber;
        }

        /// <summary>
        /// Removes the first container found while searching from the start whose Handle equals the
        /// decimal text of id's handle value, then stops.
        /// </summary>
        public static void DeleteContainerByID(ObjectId id)
        {
            for (int i = 0; i <= Globals.ContainerList.Count - 1; i++)
            {
                if (Globals.ContainerList[i].Handle == id.Handle.Value.ToString())
                {
                    Globals.ContainerList.Remove(Globals.ContainerList[i]);
                    return;
                }
            }
        }

        public static List<EquipmentByContainer> GetEquipmentByContainer()
        {
            var list_container_equipment = new List<EquipmentByContainer>();
            foreach (var container in Globals.ContainerList)
            {
                var container_equipment = new EquipmentByContainer();

                container_equipment.HashCode = container.HashCode;
                container_equipment.Handle = container.Handle;
                container_equipment.PositName = container.PositName;
                container_equipment.Type = container.Type;
                container_equipment.OwnerHandle = container.OwnerHandle;

                // LeftTop supplies the minimum X and maximum Y, and RightBottom the maximum X and
                // minimum Y; the bounds tests below are inclusive.
                var xMin = container.LeftTop.X;
                var yMax = container.LeftTop.Y;
                var yMin = container.RightBottom.Y;
                var xMax = container.RightBottom.X;

                // Theese devices may be add in container
                foreach (var ugo in Globals.UgoList)
                {
                    // An item belongs to the container's drawing when the decimal text of its
                    // DwgID hash code equals container.HashCode, so that field must hold text
                    // produced the same way. The item's position must also lie within the bounds,
                    // and each handle is listed once.
                    if (ugo.DwgID.GetHashCode().ToString() == container.HashCode
                    && ugo.Position.X >= xMin && ugo.Position.X <= xMax
                    && ugo.Position.Y >= yMin && ugo.Position.Y <= yMax
                    && container_equipment.Ugos.IndexOf(ugo.Handle) < 0)
                    {
                        container_equipment.Ugos.Add(ugo.Handle);
                    }
                }

                // Theese lines may be add in container
                foreach (var line in Globals.LineList)
                {
                    // A line counts only when both of its endpoints lie within the bounds; a line
                    // crossing the border is left out.
                    if (line.DwgID.GetHashCode().ToString() == container.HashCode
                    && line.StartPoint.Value.X >= xMin && line.StartPoint.Value.X <= xMax
                    && line.StartPoint.Value.Y >= yMin && line.StartPoint.Value.Y <= yMax
                    && line.EndPoint.Value.X >= xMin && line.EndPoint.Value.X <= xMax
                    && line.EndPoint.Value.Y >= yMin && line.EndPoint.Value.Y <= yMax
                    && container_equipment.Segments.IndexOf(line.Handle) < 0)
                    {
                        container_equipment.Segments.Add(line.Handle);
                    }
                }

                // Added even when the container holds no ugos or segments.
                list_container_equipment.Add(container_equipment);
            }

            return list_container_equipment;
        }
    }
}
