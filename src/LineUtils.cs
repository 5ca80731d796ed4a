/*
 * Works on the shared Globals.LineList of cable records. It finds, renames and removes records by
 * name or by drawing handle, and picks the lowest free number for a line type's acronym. It also
 * splits and builds names made of a leading path, an acronym, an optional main UGO number with a
 * dot, and a line number. Each list method searches or mutates that one global list. The
 * conversion helpers return 0 instead of throwing, and doubles are formatted with one decimal and
 * a dot.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TelroVex
{
    class LineUtils
    {
        /// <summary>
        /// Returns only the number, not the full name. It tries acronym+1, acronym+2 and so on, and
        /// takes the first i whose name is absent from Globals.LineList and, when LineNames is
        /// given, from that list too. For example, with acronym "K" and K1 and K2 taken, the result
        /// is "3".
        /// </summary>
        public static string GetUniqueLineNumber(string LineType, List<string> LineNames = null)
		{            
            int Result = 1;
                              
            string CurAcronym = XmlUtils.GetAcronymByLineType(LineType);

            const int Max = int.MaxValue;

            for (int i = 1; i <= Max; i++)
            {
                string NewLsName = CurAcronym + i.ToString();

                if (FindLineByName(NewLsName) < 0)
				{
					if (LineNames == null)
					{
						Result = i;
						return Result.ToString();
					}
					else
					{
                        if (LineNames.IndexOf(NewLsName) < 0)
                        {
                            Result = i;
                            return Result.ToString();
                        }
                    }
				}
            }

            Result = unchecked(Max + 1);

            return Result.ToString();
        }

        /// <summary>
        /// Linear, case-sensitive search that returns the index of the first match, or -1 when
        /// nothing matches or the list is empty.
        /// </summary>
        public static int FindLineByName(string LineName)
		{
            int Result = -1;

			if (Globals.LineList.Count > 0)
			{
                for (int i = 0; i <= Globals.LineList.Count - 1; i++)
				{
                    if (Globals.LineList[i].lsName == LineName)
					{
                        Result = i;
                        break;
                    }
				}				
			}

            return Result;
        }

        /// <summary>
        /// Renames only the first record matching both handle and old name, so the same name on
        /// another handle is left alone.
        /// </summary>
        public static void ChangeLineName(string Handle, string OldLsName, string NewLsName)
        {
			foreach (CabelRecord Item in Globals.LineList)
			{
                if (Item.Handle == Handle && Item.lsName == OldLsName)
				{
                    Item.lsName = NewLsName;

					break;
                }
			}
		}

        public static void DeleteLineByName(string LineName)
        {
            if (LineName == "")
			{
                return;
            }

            // Scans from the end so that a removal does not shift indices still to be visited;
            // every record with that name is removed.
            for (int i = Globals.LineList.Count - 1; i >= 0; i--)
            {
                if (Globals.LineList[i].lsName == LineName)
                {
                    Globals.LineList.Remove(Globals.LineList[i]);
                }
            }
        }

        public static void DeleteLineByID(ObjectId id)
        {
            if (id == ObjectId.Null)
			{
                return;
            }

            for (int i = Globals.LineList.Count - 1; i >= 0; i--)
            {
                // Records keep the handle as the decimal text of its numeric value, so the id is
                // converted the same way. Only the last matching record is removed.
                if (Globals.LineList[i].Handle == id.Handle.Value.ToString())
                {
                    Globals.LineList.Remove(Globals.LineList[i]);

                    return;
                }
            }
        }

        /// <summary>
        /// Takes the run of digits at the end of the name: "K7" gives "7", while "K" or "" gives
        /// DefaultNumber.
        /// </summary>
        public static string GetLineNumberFromName(string lsName, string DefaultNumber = "1")
		{
            string Result = "";

			if (lsName != "")
			{
                // Digits are collected right to left until the first non-digit, hence the reversal
                // afterwards.
                for (int i = lsName.Length - 1; i >= 0; i--)
                {
                    if (Char.IsDigit(lsName[i]) == false)
                    {
                        break;
                    }
                    else
                    {
                        Result = Result + lsName[i].ToString();
                    }
                }

                if (Result.Length > 0)
                {
                    Result = ClassUtils.Reverse(Result);
                }
            }

			if (Result == "")
			{
                Result = DefaultNumber;
            }
                       
            return Result;
        }

        /// <summary>
        /// Splits a name into a leading path of digits and dots, an acronym, and a numeric tail.
        /// Tracing "1.2K3.4": Numeric is "1.2" and the rest is "K3.4"; the tail is "3.4" and the
        /// acronym "K"; UGO_number is "3", Line_number "4" and Path "1.2.3". For "K5" only Acronym
        /// "K" and Line_number "5" are set.
        /// </summary>
        public static StructLineName DecodeLineName(string LineName)
		{
            StructLineName Result = new StructLineName();
			            
            string Letters = "";

            string Numeric = "";

            string Acronym = "";

            Result.LineName = LineName;

            Result.Path = "";

            Result.Acronym = "";

            Result.UGO_number = "";

            Result.Line_number = "";

			if (LineName.Length > 0)
			{
                for (int i = 0; i < LineName.Length; i++)
                {
                    if (Char.IsDigit(LineName[i]) || LineName[i].ToString() == ".")
                    {
                        Numeric = Numeric + LineName[i].ToString();                        
                    }
                    else
                    {
                        // At the first character that is neither digit nor dot, everything up to
                        // the end goes into Acronym, trailing digits included.
                        for (int k = i; k < LineName.Length; k++)
                        {
                            Acronym = Acronym + LineName[k].ToString();
                        }                        

                        break;
                    }
                }

                if (Acronym.Length > 0)
                {
                    // The negated class keeps only digits, commas, carets and dots, so Letters
                    // holds the numeric tail, which is then cut out of Acronym.
                    Letters = Regex.Replace(Acronym, "[^0-9,^.]", "");
                }

                if ((LineName.Length > 0) && (Letters.Length > 0))
                {
                    Result.Acronym = Acronym.Replace(Letters, "");
                }
                else
                {
                    Result.Acronym = Acronym;
                }                

                if (Letters.IndexOf(".") >= 0)
                {
                    string[] words = Letters.Split('.');

                    // With more than one dot only the first two pieces are used, and "3." gives an
                    // empty line number.
                    if (words.Count() >= 2)
                    {                        
                        Result.UGO_number = words[0];

                        Result.Line_number = words[1];
                    }
                }
                else
                {
                    Result.UGO_number = "";

                    Result.Line_number = Letters;
                }

                if (Result.UGO_number.Length > 0)
                {
                    if (Numeric == "")
                    {
                        Result.Path = Result.UGO_number;
                    }
                    else
                    {
                        Result.Path = Numeric + "." + Result.UGO_number;
                    }                    
                }
                else
                {
                    Result.Path = Numeric;
                }
            }

            return Result;
        }

        /// <summary>
        /// True when the numeric tail has a dot: "K3.4" gives true and "K4" gives false.
        /// </summary>
        public static bool IsLineFromMain(string line_name)
        {
            StructLineName Result = DecodeLineName(line_name);

            return Result.UGO_number != "";
        }

        /// <summary>
        /// Path is prepended with no separator, so ("1.2", "3", "K", "4") gives "1.2K3.4".
        /// </summary>
        public static string GetLineName(string Path, string MainUGO_number, string Acronym, string LineNumber)
        {
            string Result;

            if (MainUGO_number == "")
			{
                Result = Acronym + LineNumber;
            }
			else
			{
                Result = Acronym + MainUGO_number + "." + LineNumber;
            }

            if (Path != "")
            {
                Result = Path + Result;
            }

            return Result;
        }

        public static string GetLineTypeByName(string LineName)
		{
            string Result = "";

            CabelRecord V = Globals.LineList.Find(Item => Item.lsName == LineName);

			if (V != null)
			{
                Result = V.type;
            }

            return Result;
        }

        /// <summary>
        /// Returns 0 for null, for text made up wholly of the listed letters and symbols, or for
        /// anything Convert.ToInt32 rejects. The int result is widened to double.
        /// </summary>
        public static double StringToInt(string V)
        {
            int Result = 0;

            if (V == null)
            {
                return Result;
            }

            // The pattern is anchored at both ends, so it clears the string only when every
            // character is in the class; "12a" stays as it is and then fails to parse.
            V = Regex.Replace(V, @"^[A-Za-zА-Яа-я-=+_\/|!@#$%^&*()';:<>,.]+$", "");

            if (V != "" && V != null)
            {
                V = V.Replace(',', '.');

                try
                {
                    Result = Convert.ToInt32(V);
                }
                catch
                {
                    try
                    {
                        Result = Convert.ToInt32(V);
                    }
                    catch
                    {                        
                    }
                }
            }

            return Result;            
        }

        public static double StringToDouble(string V)
        {
            double Result = 0;

            if (V == null)
            {
                return Result;
            }

            V = Regex.Replace(V, @"^[A-Za-zА-Яа-я-=+_\/|!@#$%^&*()';:<>]+$", "");

            if (V != "" && V != null)
            {
                V = V.Replace(',', '.');

                // The dot form is tried first and, if the current culture rejects it, the comma
                // form, so "3,5" reads as 3.5 with either decimal separator; anything else gives
                // 0.
                try
                {
                    Result = Convert.ToDouble(V);
                }
                catch
                {
                    V = V.Replace('.', ',');

                    try
                    {
                        Result = Convert.ToDouble(V);
                    }
                    catch
                    {                        
                    }
                }
            }

            return Result;            
        }

        /// <summary>
        /// The F1 fixed-point format gives one decimal, and the dot is forced whatever the culture:
        /// 2.36 becomes "2.4".
        /// </summary>
        public static string DoubleToString(double Value)
        {
            string Format = string.Format("{0}{1}", "F", 1);

            return Value.ToString(Format).Replace(',', '.');
        }
    }
}
