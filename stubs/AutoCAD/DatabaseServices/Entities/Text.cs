// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Sizes of text without fonts: every character is taken as 0.6 of the height wide (times the
    /// width factor), lines are 5/3 of the height apart. Used for extents and alignment.
    /// </summary>
    internal static class TextMetrics
    {
        public const double CharWidth = 0.6;
        public const double LineSpacing = 5.0 / 3.0;

        public static double Width(string text, double height, double widthFactor)
        {
            return (text ?? "").Length * height * CharWidth * (widthFactor > 0 ? widthFactor : 1);
        }

        /// <summary>Fractions of width (0 left .. 1 right) and of height (0 base .. 1 top) of an attachment point.</summary>
        public static void Offsets(AttachmentPoint a, out double fx, out double fy)
        {
            switch (a)
            {
                case AttachmentPoint.TopLeft: fx = 0; fy = 1; break;
                case AttachmentPoint.TopCenter: fx = 0.5; fy = 1; break;
                case AttachmentPoint.TopRight: fx = 1; fy = 1; break;
                case AttachmentPoint.MiddleLeft: fx = 0; fy = 0.5; break;
                case AttachmentPoint.MiddleCenter: fx = 0.5; fy = 0.5; break;
                case AttachmentPoint.MiddleRight: fx = 1; fy = 0.5; break;
                case AttachmentPoint.BottomLeft: fx = 0; fy = 0; break;
                case AttachmentPoint.BottomCenter: fx = 0.5; fy = 0; break;
                case AttachmentPoint.BottomRight: fx = 1; fy = 0; break;
                case AttachmentPoint.BaseCenter: fx = 0.5; fy = 0; break;
                case AttachmentPoint.BaseRight: fx = 1; fy = 0; break;
                default: fx = 0; fy = 0; break;
            }
        }

        /// <summary>The four corners of a text box of size w x h whose attachment point a is at p, turned by rotation.</summary>
        public static List<Point3d> Box(Point3d p, AttachmentPoint a, double w, double h, double rotation)
        {
            double fx, fy;
            Offsets(a, out fx, out fy);
            double c = Math.Cos(rotation), s = Math.Sin(rotation);
            var list = new List<Point3d>();
            double[] xs = { -fx * w, (1 - fx) * w };
            double[] ys = { -fy * h, (1 - fy) * h };
            foreach (double x in xs)
                foreach (double y in ys)
                    list.Add(new Point3d(p.X + x * c - y * s, p.Y + x * s + y * c, p.Z));
            return list;
        }
    }

    /// <summary>
    /// Single-line text. Position is the base-left point, AlignmentPoint the point of the
    /// justification; for any justification but base-left the alignment point rules and Position
    /// follows from it and the text's size.
    /// </summary>
    public class DBText : Entity
    {
        private Point3d position;
        private Point3d alignmentPoint;
        private double height = 2.5;
        private double rotation;
        private double widthFactor = 1.0;
        private double oblique;
        private string textString = "";
        private ObjectId textStyleId;
        private AttachmentPoint justify = AttachmentPoint.BaseLeft;

        public DBText() { }

        public Point3d Position
        {
            // Unlike AutoCAD, where Position keeps its stored value until AdjustAlignment runs,
            // this getter works out the base-left point from AlignmentPoint and the current size
            // on every read for any justification but base-left.
            get { return IsDefaultAlignment ? position : AlignedPosition(); }
            set
            {
                if (!IsDefaultAlignment) alignmentPoint = alignmentPoint + (value - AlignedPosition());
                position = value;
            }
        }

        public Point3d AlignmentPoint
        {
            get { return alignmentPoint; }
            set { alignmentPoint = value; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public double WidthFactor
        {
            get { return widthFactor; }
            set { widthFactor = value; }
        }

        public double Oblique
        {
            get { return oblique; }
            set { oblique = value; }
        }

        public string TextString
        {
            get { return textString; }
            set { textString = value ?? ""; }
        }

        public ObjectId TextStyleId
        {
            get { return textStyleId; }
            set { textStyleId = value; }
        }

        public AttachmentPoint Justify
        {
            get { return justify; }
            set { justify = value; }
        }

        private bool IsDefaultAlignment { get { return justify == AttachmentPoint.BaseLeft; } }

        /// <summary>The base-left point that puts the justification point of the text at AlignmentPoint.</summary>
        private Point3d AlignedPosition()
        {
            double w = TextMetrics.Width(textString, height, widthFactor);
            double fx, fy;
            TextMetrics.Offsets(justify, out fx, out fy);
            double c = Math.Cos(rotation), s = Math.Sin(rotation);
            double dx = -fx * w, dy = -fy * height;
            return new Point3d(alignmentPoint.X + dx * c - dy * s, alignmentPoint.Y + dx * s + dy * c, alignmentPoint.Z);
        }

        /// <summary>Places the text by its justification (Position from AlignmentPoint and the text's size).</summary>
        public void AdjustAlignment(Database alignmentDatabase)
        {
            if (IsDefaultAlignment) return;
            position = AlignedPosition();
        }

        public override void SetDatabaseDefaults(Database db)
        {
            base.SetDatabaseDefaults(db);
            if (db == null) return;
            textStyleId = db.Textstyle;
            if (db.Textsize > 0) height = db.Textsize;
        }

        internal override Extents3d? ComputeExtents()
        {
            double w = TextMetrics.Width(textString, height, widthFactor);
            return SegMath.Box(TextMetrics.Box(Position, AttachmentPoint.BottomLeft, w, height, rotation));
        }

        public override void TransformBy(Matrix3d transform)
        {
            double scale = SegMath.ScaleOf(transform);
            rotation = SegMath.TransformAngle(rotation, transform);
            position = position.TransformBy(transform);
            alignmentPoint = alignmentPoint.TransformBy(transform);
            height *= scale;
        }

        /// <summary>Copies the text properties (not the entity's identity) from another text.</summary>
        internal void CopyTextFrom(DBText other)
        {
            position = other.position;
            alignmentPoint = other.alignmentPoint;
            height = other.height;
            rotation = other.rotation;
            widthFactor = other.widthFactor;
            oblique = other.oblique;
            textString = other.textString;
            textStyleId = other.textStyleId;
            justify = other.justify;
            Layer = other.Layer;
            Color = other.Color;
            Linetype = other.Linetype;
            LineWeight = other.LineWeight;
        }
    }

    /// <summary>An attribute of a block definition: its tag and default text.</summary>
    public class AttributeDefinition : DBText
    {
        private string tag = "";
        private bool constant;

        public AttributeDefinition() { }

        public string Tag
        {
            get { return tag; }
            set { tag = (value ?? "").ToUpperInvariant(); }
        }

        public bool Constant
        {
            get { return constant; }
            set { constant = value; }
        }
    }

    /// <summary>An attribute of a block reference, owned by the reference.</summary>
    public class AttributeReference : DBText
    {
        private string tag = "";
        private bool lockPositionInBlock;
        private bool isMTextAttribute;

        public AttributeReference() { }

        public string Tag
        {
            get { return tag; }
            set { tag = (value ?? "").ToUpperInvariant(); }
        }

        public bool LockPositionInBlock
        {
            get { return lockPositionInBlock; }
            set { lockPositionInBlock = value; }
        }

        public bool IsMTextAttribute
        {
            get { return isMTextAttribute; }
            set { isMTextAttribute = value; }
        }

        /// <summary>Takes the definition's tag, text and properties, placed by the block reference's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            if (attributeDefinition == null) throw new ArgumentNullException("attributeDefinition");
            CopyTextFrom(attributeDefinition);
            tag = attributeDefinition.Tag;
            TransformBy(blockTransform);
        }
    }

    /// <summary>Multiline text: Contents holds the text with its format codes, Text the plain text.</summary>
    public class MText : Entity
    {
        private string contents = "";
        private Point3d location;
        private double textHeight = 2.5;
        private double width;
        private double height;
        private double rotation;
        private double lineSpacingFactor = 1.0;
        private ObjectId textStyleId;
        private AttachmentPoint attachment = AttachmentPoint.TopLeft;

        public MText() { }

        public string Contents
        {
            get { return contents; }
            set { contents = value ?? ""; }
        }

        /// <summary>The contents without format codes (\P is a line break).</summary>
        internal string Text { get { return PlainText(contents); } }

        public Point3d Location
        {
            get { return location; }
            set { location = value; }
        }

        public double TextHeight
        {
            get { return textHeight; }
            set { textHeight = value; }
        }

        /// <summary>Width of the text frame (0: no wrapping).</summary>
        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public double LineSpacingFactor
        {
            get { return lineSpacingFactor; }
            set { lineSpacingFactor = value; }
        }

        public ObjectId TextStyleId
        {
            get { return textStyleId; }
            set { textStyleId = value; }
        }

        public AttachmentPoint Attachment
        {
            get { return attachment; }
            set { attachment = value; }
        }

        private string[] Lines { get { return Text.Split('\n'); } }

        /// <summary>
        /// Unlike AutoCAD, lines here break only at \P and \X codes, so Width never wraps text.
        /// ActualWidth and ActualHeight are private here, while AutoCAD exposes both as public
        /// read-only properties.
        /// </summary>
        private double ActualWidth
        {
            get
            {
                double w = 0;
                foreach (string line in Lines) w = Math.Max(w, TextMetrics.Width(line, textHeight, 1));
                return w;
            }
        }

        private double ActualHeight
        {
            get
            {
                int n = Lines.Length;
                return textHeight + (n - 1) * textHeight * TextMetrics.LineSpacing * lineSpacingFactor;
            }
        }

        public override void SetDatabaseDefaults(Database db)
        {
            base.SetDatabaseDefaults(db);
            if (db == null) return;
            textStyleId = db.Textstyle;
            if (db.Textsize > 0) textHeight = db.Textsize;
        }

        internal override Extents3d? ComputeExtents()
        {
            return SegMath.Box(TextMetrics.Box(location, attachment, ActualWidth, ActualHeight, rotation));
        }

        public override void TransformBy(Matrix3d transform)
        {
            double scale = SegMath.ScaleOf(transform);
            rotation = SegMath.TransformAngle(rotation, transform);
            location = location.TransformBy(transform);
            textHeight *= scale;
            width *= scale;
            height *= scale;
        }

        /// <summary>Drops the format codes: \P and \X are line breaks, \~ a space, \\ \{ \} the characters, other codes up to their ';'.</summary>
        internal static string PlainText(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '{' || c == '}') continue;
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                char code = s[++i];
                switch (code)
                {
                    case 'P': case 'X': sb.Append('\n'); break;
                    case '~': sb.Append(' '); break;
                    case '\\': case '{': case '}': sb.Append(code); break;
                    case 'L': case 'l': case 'O': case 'o': case 'K': case 'k': break;
                    case 'S':
                        {
                            int end = s.IndexOf(';', i);
                            string stack = end < 0 ? s.Substring(i + 1) : s.Substring(i + 1, end - i - 1);
                            sb.Append(stack.Replace('^', '/').Replace('#', '/'));
                            i = end < 0 ? s.Length : end;
                            break;
                        }
                    default:
                        {
                            int end = s.IndexOf(';', i);
                            i = end < 0 ? s.Length : end;
                            break;
                        }
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>Where text is attached to its insertion point.</summary>
    public enum AttachmentPoint
    {
        BaseLeft = 0,
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
        BaseCenter = 11,
        BaseRight = 12,
    }
}
