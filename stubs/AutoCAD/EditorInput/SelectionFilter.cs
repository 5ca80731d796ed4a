// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.EditorInput), written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// A selection filter: DXF group codes with values, all of which an entity must match.
    /// Codes read here: 0 type name, 2 block name, 8 layer, 62 colour number and 10 the
    /// insertion/start point; strings are wildcard patterns (* ? # @ . [..] ~ and comma lists).
    /// Group -4 gives the relational test of the next group ("=", "!=", "<", ">", "*", and per
    /// coordinate for points, e.g. ">,>,*") and the groupings &lt;AND AND&gt; &lt;OR OR&gt;
    /// &lt;XOR XOR&gt; &lt;NOT NOT&gt;.
    /// </summary>
    public class SelectionFilter
    {
        /// <summary>
        /// Unlike AutoCAD's SelectionFilter, which passes these values to the host's selection
        /// through GetFilter, this stub has no GetFilter and tests entities itself through the
        /// internal Matches and IsValid.
        /// </summary>
        private readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value)
        {
            values = value ?? new TypedValue[0];
        }

        /// <summary>True when the groupings of the filter are balanced and known.</summary>
        internal bool IsValid
        {
            get
            {
                int pos = 0;
                try
                {
                    ParseList(ref pos, null);
                    return pos == values.Length;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        internal bool Matches(Entity entity)
        {
            int pos = 0;
            return ParseList(ref pos, entity);
        }

        // Evaluates items up to a closing operator (or the end) and ANDs them.
        // With entity == null it only checks the structure.
        private bool ParseList(ref int pos, Entity entity)
        {
            bool result = true;
            while (pos < values.Length)
            {
                if (IsGroupEnd(values[pos])) break;
                bool item = ParseItem(ref pos, entity);
                result = result && item;
            }
            return result;
        }

        private bool ParseItem(ref int pos, Entity entity)
        {
            TypedValue tv = values[pos];
            if (!IsOperator(tv))
            {
                pos++;
                return entity == null || Test(entity, tv, null);
            }
            string op = Op(tv);
            if (op.StartsWith("<") && Groupings.Contains(op.Substring(1)))
            {
                string kind = op.Substring(1);
                pos++;
                List<bool> items = new List<bool>();
                while (pos < values.Length && !IsGroupEnd(values[pos]))
                    items.Add(ParseItem(ref pos, entity));
                if (pos >= values.Length || Op(values[pos]) != kind + ">") throw new FormatException("unbalanced " + op);
                pos++;
                if (entity == null) return true;
                switch (kind)
                {
                    case "AND": return items.TrueForAll(b => b);
                    case "OR": return items.Exists(b => b);
                    case "XOR":
                        if (items.Count != 2) throw new FormatException("XOR takes two items");
                        return items[0] != items[1];
                    case "NOT":
                        if (items.Count != 1) throw new FormatException("NOT takes one item");
                        return !items[0];
                    default: throw new FormatException("unknown grouping " + op);
                }
            }
            // A relational test applies to the next group.
            pos++;
            if (pos >= values.Length || IsOperator(values[pos])) throw new FormatException("relational operator without a value");
            TypedValue target = values[pos];
            pos++;
            return entity == null || Test(entity, target, op);
        }

        private static bool IsOperator(TypedValue tv)
        {
            return tv.TypeCode == -4;
        }

        // Only these are groupings; a relational test such as "<,<,*" or ">" also begins or ends
        // with an angle bracket.
        private static readonly List<string> Groupings = new List<string> { "AND", "OR", "XOR", "NOT" };

        private static bool IsGroupEnd(TypedValue tv)
        {
            return IsOperator(tv) && Op(tv).EndsWith(">") && Groupings.Contains(Op(tv).Substring(0, Op(tv).Length - 1));
        }

        private static string Op(TypedValue tv)
        {
            return Convert.ToString(tv.Value, CultureInfo.InvariantCulture).Trim().ToUpperInvariant();
        }

        private static bool Test(Entity entity, TypedValue tv, string op)
        {
            object actual = ValueOf(entity, tv.TypeCode);
            if (actual == null) return false;
            if (actual is string)
            {
                bool match = WildcardMatch((string)actual, Convert.ToString(tv.Value, CultureInfo.InvariantCulture));
                if (op == null || op == "=") return match;
                if (op == "!=" || op == "/=" || op == "<>") return !match;
                if (op == "*") return true;
                throw new FormatException("operator " + op + " on a string");
            }
            if (actual is Point3d)
            {
                Point3d a = (Point3d)actual;
                Point3d b = ToPoint(tv.Value);
                string[] ops = (op ?? "=").Split(',');
                double[] av = { a.X, a.Y, a.Z };
                double[] bv = { b.X, b.Y, b.Z };
                for (int i = 0; i < 3; i++)
                {
                    string o = ops.Length == 1 ? ops[0] : (i < ops.Length ? ops[i] : "*");
                    if (!Compare(av[i], bv[i], o.Trim())) return false;
                }
                return true;
            }
            double x = Convert.ToDouble(actual, CultureInfo.InvariantCulture);
            double y = Convert.ToDouble(tv.Value, CultureInfo.InvariantCulture);
            return Compare(x, y, op ?? "=");
        }

        private static Point3d ToPoint(object value)
        {
            if (value is Point3d) return (Point3d)value;
            if (value is Point2d) { Point2d p = (Point2d)value; return new Point3d(p.X, p.Y, 0); }
            double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return new Point3d(d, 0, 0);
        }

        private static bool Compare(double a, double b, string op)
        {
            switch (op)
            {
                case "*": return true;
                case "=": return Math.Abs(a - b) <= 1e-10;
                case "!=": case "/=": case "<>": return Math.Abs(a - b) > 1e-10;
                case "<": return a < b;
                case "<=": return a <= b;
                case ">": return a > b;
                case ">=": return a >= b;
                case "&": return ((long)a & (long)b) != 0;
                case "&=": return ((long)a & (long)b) == (long)b;
                default: throw new FormatException("unknown operator " + op);
            }
        }

        /// <summary>The entity's value of a DXF group, or null when it has none.</summary>
        private static object ValueOf(Entity entity, short code)
        {
            switch (code)
            {
                case 0: return RXClass.GetClass(entity.GetType()).DxfName;
                case 8: return entity.Layer;
                case 62: return (double)entity.ColorIndex;
                case 2:
                    BlockReference br = entity as BlockReference;
                    return br == null ? null : br.Name;
                case 10:
                    if (entity is BlockReference) return ((BlockReference)entity).Position;
                    if (entity is Line) return ((Line)entity).StartPoint;
                    if (entity is DBText) return ((DBText)entity).Position;
                    if (entity is MText) return ((MText)entity).Location;
                    // Other entities, circles among them, give null here, so a group 10 test never
                    // matches them, whereas AutoCAD reads group 10 from any entity that has it,
                    // such as a circle's center.
                    return null;
                default:
                    // Any group code other than 0, 2, 8, 10 and 62 gives null, so a test on it
                    // fails for every entity in this stub, unlike AutoCAD, which filters on the
                    // entity's other DXF groups too.
                    return null;
            }
        }

        /// <summary>Wildcard match as the host does it: comma separated patterns, ~ negates.</summary>
        internal static bool WildcardMatch(string text, string pattern)
        {
            if (pattern == null) return false;
            foreach (string alternative in SplitAlternatives(pattern))
            {
                string p = alternative;
                bool negate = p.StartsWith("~");
                if (negate) p = p.Substring(1);
                bool m = MatchAt(text ?? "", 0, p, 0);
                if (m != negate) return true;
            }
            return false;
        }

        private static IEnumerable<string> SplitAlternatives(string pattern)
        {
            StringBuilder sb = new StringBuilder();
            bool inClass = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '`' && i + 1 < pattern.Length) { sb.Append(c).Append(pattern[++i]); continue; }
                if (c == '[') inClass = true;
                else if (c == ']') inClass = false;
                if (c == ',' && !inClass) { yield return sb.ToString(); sb.Length = 0; continue; }
                sb.Append(c);
            }
            yield return sb.ToString();
        }

        private static bool MatchAt(string s, int si, string p, int pi)
        {
            while (pi < p.Length)
            {
                char c = p[pi];
                if (c == '*')
                {
                    for (int k = si; k <= s.Length; k++)
                        if (MatchAt(s, k, p, pi + 1)) return true;
                    return false;
                }
                if (si >= s.Length) return false;
                char ch = s[si];
                switch (c)
                {
                    case '?': break;
                    case '#': if (!char.IsDigit(ch)) return false; break;
                    case '@': if (!char.IsLetter(ch)) return false; break;
                    case '.': if (char.IsLetterOrDigit(ch)) return false; break;
                    case '[':
                        int end = p.IndexOf(']', pi + 1);
                        if (end < 0) return false;
                        string set = p.Substring(pi + 1, end - pi - 1);
                        bool neg = set.StartsWith("~");
                        if (neg) set = set.Substring(1);
                        bool found = false;
                        for (int k = 0; k < set.Length; k++)
                        {
                            if (k + 2 < set.Length && set[k + 1] == '-')
                            {
                                if (char.ToUpperInvariant(ch) >= char.ToUpperInvariant(set[k]) && char.ToUpperInvariant(ch) <= char.ToUpperInvariant(set[k + 2])) found = true;
                                k += 2;
                            }
                            else if (char.ToUpperInvariant(set[k]) == char.ToUpperInvariant(ch)) found = true;
                        }
                        if (found == neg) return false;
                        pi = end;
                        break;
                    case '`':
                        pi++;
                        if (pi >= p.Length || char.ToUpperInvariant(p[pi]) != char.ToUpperInvariant(ch)) return false;
                        break;
                    default:
                        if (char.ToUpperInvariant(c) != char.ToUpperInvariant(ch)) return false;
                        break;
                }
                si++;
                pi++;
            }
            return si == s.Length;
        }
    }
}
