using Autodesk.AutoCAD.DatabaseServices;

namespace TelroVex
{
    /// <summary>
    /// Static helpers over Globals.BoxList, the box counterpart of UtilsContainer: numbering and
    /// removal by handle.
    /// </summary>
    class UtilsBox
    {
        /// <summary>
        /// Returns the lowest positive number not yet used by a box with this acronym, as a
        /// string. With boxes numbered 1, 2 and 4 it returns "3"; with none it returns "1".
        /// </summary>
        public static string GetUniqueBoxNumber(string Acronym)// уникальный номер позиции
        {
            int PositionNumber = 1;
            while (FindBox(Acronym, PositionNumber) >= 0)// если бокс с таким номером есть
            {
                PositionNumber++;
            }
            return PositionNumber.ToString();
        }

        /// <summary>
        /// Returns the index of the first box with this acronym and number, or -1. An empty
        /// PositNumber counts as 0.
        /// </summary>
        public static int FindBox(string Acronym, int PositionNumber)
        {
            for (int i = 0; i <= Globals.BoxList.Count - 1; i++)
            {
                if (Acronym == Globals.BoxList[i].Acronym)
                {
                    int number = 0;
                    if (Globals.BoxList[i].PositNumber != "")
                        int.TryParse(Globals.BoxList[i].PositNumber, out number);
                    if (PositionNumber == number)
                    {
                        return i;
                    }
                }
            }
            // если не нашли то вернем -1
            return -1;
        }

        /// <summary>
        /// Removes the first box whose stored handle equals the decimal form of the object's
        /// handle.
        /// </summary>
        public static void DeleteBoxByID(ObjectId id)
        {
            for (int i = 0; i <= Globals.BoxList.Count - 1; i++)
            {
                if (Globals.BoxList[i].Handle == id.Handle.Value.ToString())
                {
                    Globals.BoxList.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
