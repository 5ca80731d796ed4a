/*
 * Static helpers that convert ceiling-height indexes "0" to "4" to their metre-range labels and
 * back, read and write named entries in a ClassValueList list, reverse strings and count
 * dot-separated path parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelroVex
{
	internal static class ClassUtils
	{
		/// <summary>
		/// Any index outside "0" to "4", including "", returns "".
		/// </summary>
		public static string GetCeilingHeight(string Index)
		{
			string result = "";
			if (Index != "")
			{
				if (Index == "0")
				{
					result = "до 3,5 метров";
				}
				else if (Index == "1")
				{
					result = "от 3,5 до 6 метров";
				}
				else if (Index == "2")
				{
					result = "от 6 до 10 метров";
				}
				else if (Index == "3")
				{
					result = "от 10 до 12 метров";
				}
				else if (Index == "4")
				{
					result = "выше 12 метров";
				}
			}
			return result;
		}

		/// <summary>
		/// Empty or unknown labels return 0, the same as the first range, so they cannot be told
		/// apart from it.
		/// </summary>
		public static int GetCeilingHeightIndex(string Index)
		{
			int result = 0;
			if (Index != "")
			{
				if (Index == "до 3,5 метров")
				{
					result = 0;
				}
				else if (Index == "от 3,5 до 6 метров")
				{
					result = 1;
				}
				else if (Index == "от 6 до 10 метров")
				{
					result = 2;
				}
				else if (Index == "от 10 до 12 метров")
				{
					result = 3;
				}
				else if (Index == "выше 12 метров")
				{
					result = 4;
				}
			}
			return result;
		}

		public static string GetValueByName(List<ClassValueList> Values, string ValueName)
		{
			var val = "";
			// Find returns the first match only; a missing name yields "".
			var Param = Values.Find(Item => Item.ValueName == ValueName);
			if (Param != null)
			{
				val = Param.Value;
			}
			return val;
		}

		/// <summary>
		/// Changes only the first matching item and adds no entry when nothing matches.
		/// </summary>
		public static void SetValueByName(ref List<ClassValueList> ValueList, string aValueName, string aValue)
		{
			foreach (ClassValueList Item in ValueList)
			{
				if (Item.ValueName == aValueName)
				{
					Item.Value = aValue;
					break;
				}
			}
		}

		public static string Reverse(string s)
		{
			char[] charArray = s.ToCharArray();
			Array.Reverse(charArray);
			return new string(charArray);
		}

		/// <summary>
		/// Проверка пути
		/// </summary>
		/// <param name="Path">Путь</param>
		/// <returns>Кол-во частей пути</returns>
		public static int GetPathLength(string Path)
		{
			int Value = 0;
			if (Path == null)
				return Value;
			if (Path.Length > 0)
			{
				// Empty parts count too: "a..b" gives 3.
				Value = Path.Split('.').Count();
			}
			return Value;
		}
	}
}
