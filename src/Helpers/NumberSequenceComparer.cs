/*
 * Orders integer sequences element by element: the first differing element decides, and if one
 * sequence is a prefix of the other, the shorter sorts first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelroVex.Helpers
{
    public class NumberSequenceComparer : IComparer<IEnumerable<int>>
    {
        public int Compare(IEnumerable<int> x, IEnumerable<int> y)
        {
            // A null sequence counts as empty, so null and an empty sequence compare equal.
            var xList = x?.ToList() ?? new List<int>();
            var yList = y?.ToList() ?? new List<int>();

            int minLength = Math.Min(xList.Count, yList.Count);
            for (int i = 0; i < minLength; i++)
            {
                if (xList[i] != yList[i])
                    return xList[i].CompareTo(yList[i]);
            }

            return xList.Count.CompareTo(yList.Count);
        }
    }
}
