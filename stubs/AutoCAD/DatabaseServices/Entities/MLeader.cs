// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// A multileader: leaders (clusters, each with a dogleg direction) holding leader lines, each line
    /// a list of vertices from the arrow to the landing, and an MText content. The content is kept in
    /// plain fields; MText returns a fresh copy and setting it copies the given text in. The text is
    /// placed at the end of the dogleg of the first leader whenever the leader geometry changes.
    /// </summary>
    public class MLeader : Entity
    {
        private const double DefaultArrowSize = 4;
        private const double DefaultDoglegLength = 8;
        private const double DefaultLandingGap = 2;
        private const double DefaultTextHeight = 4;

        private int leaderCount;
        private List<Vector3d> doglegDirections = new List<Vector3d>();
        private List<int> lineLeader = new List<int>();      // leader of each line, by line index
        private List<Point3d> vertices = new List<Point3d>(); // all vertices, in order within each line
        private List<int> vertexLine = new List<int>();       // line of each vertex

        private ContentType contentType = ContentType.MTextContent;
        private bool enableAnnotationScale;
        private double scale = 1;
        private double arrowSize = DefaultArrowSize;
        private double doglegLength = DefaultDoglegLength;
        private double landingGap = DefaultLandingGap;
        private bool enableDogleg = true;
        private bool enableLanding = true;
        private bool enableFrameText;
        private ObjectId arrowSymbolId;
        private TextAlignmentType textAlignmentType = TextAlignmentType.LeftAlignment;
        private TextAttachmentType textAttachmentType = TextAttachmentType.AttachmentMiddle;
        private TextAttachmentType leftAttachmentType = TextAttachmentType.AttachmentMiddle;
        private TextAttachmentType rightAttachmentType = TextAttachmentType.AttachmentMiddle;
        private TextAttachmentDirection textAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;

        // The MText content.
        private bool hasText;
        private string textContents = "";
        private Point3d textLocation;
        private double textHeight = DefaultTextHeight;
        private double textWidth;
        private double textRotation;
        private ObjectId textStyleId;
        private AttachmentPoint textAttachment = AttachmentPoint.TopLeft;
        private Color textColor = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private string textLayer = "0";

        public MLeader() { }

        public ContentType ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        public bool EnableAnnotationScale
        {
            get { return enableAnnotationScale; }
            set { enableAnnotationScale = value; }
        }

        /// <summary>Overall scale of the leader; not settable while it is annotative.</summary>
        public double Scale
        {
            get { return scale; }
            set
            {
                if (enableAnnotationScale || !(value > 0))
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                scale = value;
            }
        }

        /// <summary>Puts arrow size, dogleg length, landing gap and text height back to the style's values.</summary>
        public void ResetScaleDependentProperties()
        {
            // These fixed defaults are used whatever style the leader has, whereas AutoCAD takes
            // these values from the leader's multileader style.
            arrowSize = DefaultArrowSize;
            doglegLength = DefaultDoglegLength;
            landingGap = DefaultLandingGap;
            textHeight = DefaultTextHeight;
            PlaceText();
        }

        public double ArrowSize
        {
            get { return arrowSize; }
            set { arrowSize = value; }
        }

        public ObjectId ArrowSymbolId
        {
            get { return arrowSymbolId; }
            set { arrowSymbolId = value; }
        }

        public double DoglegLength
        {
            get { return doglegLength; }
            set { doglegLength = value; PlaceText(); }
        }

        public double LandingGap
        {
            get { return landingGap; }
            set { landingGap = value; PlaceText(); }
        }

        public bool EnableDogleg
        {
            get { return enableDogleg; }
            set { enableDogleg = value; PlaceText(); }
        }

        public bool EnableLanding
        {
            get { return enableLanding; }
            set { enableLanding = value; }
        }

        public bool EnableFrameText
        {
            get { return enableFrameText; }
            // The flag is only stored: no frame is added to the segments or the extents, whereas
            // AutoCAD draws a frame around the text when it is on.
            set { enableFrameText = value; }
        }

        public double TextHeight
        {
            get { return textHeight; }
            set { textHeight = value; }
        }

        /// <summary>The text style of the content.</summary>
        public ObjectId TextStyleId
        {
            get { return textStyleId; }
            set { textStyleId = value; }
        }

        public TextAlignmentType TextAlignmentType
        {
            get { return textAlignmentType; }
            set { textAlignmentType = value; }
        }

        public TextAttachmentType TextAttachmentType
        {
            get { return textAttachmentType; }
            set { textAttachmentType = value; leftAttachmentType = value; rightAttachmentType = value; }
        }

        public void SetTextAttachmentType(TextAttachmentType type, LeaderDirectionType leaderDirection)
        {
            if (leaderDirection == LeaderDirectionType.LeftLeader) leftAttachmentType = type;
            else if (leaderDirection == LeaderDirectionType.RightLeader) rightAttachmentType = type;
            else textAttachmentType = type;
        }

        public TextAttachmentDirection TextAttachmentDirection
        {
            get { return textAttachmentDirection; }
            set { textAttachmentDirection = value; }
        }

        /// <summary>A copy of the text content (null when the leader has none).</summary>
        public MText MText
        {
            get
            {
                if (!hasText) return null;
                var mt = new MText();
                mt.Contents = textContents;
                mt.Location = textLocation;
                mt.TextHeight = textHeight;
                mt.Width = textWidth;
                mt.Rotation = textRotation;
                mt.TextStyleId = textStyleId;
                mt.Attachment = textAttachment;
                mt.Color = textColor;
                mt.Layer = textLayer;
                return mt;
            }
            set
            {
                if (value == null) { hasText = false; return; }
                hasText = true;
                textContents = value.Contents;
                textLocation = value.Location;
                textHeight = value.TextHeight;
                textWidth = value.Width;
                textRotation = value.Rotation;
                textStyleId = value.TextStyleId;
                textAttachment = value.Attachment;
                textColor = value.Color;
                textLayer = value.Layer;
                PlaceText();
            }
        }

        // ---- leaders, lines and vertices ----

        /// <summary>Adds a leader (cluster) and returns its index.</summary>
        public int AddLeader()
        {
            doglegDirections.Add(new Vector3d(1, 0, 0));
            return leaderCount++;
        }

        /// <summary>Adds a leader line to the given leader and returns the line's index.</summary>
        public int AddLeaderLine(int leaderIndex)
        {
            if (leaderIndex < 0 || leaderIndex >= leaderCount)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            lineLeader.Add(leaderIndex);
            return lineLeader.Count - 1;
        }

        /// <summary>Adds a leader line starting (at its arrow) at the point, in the first leader (made when there is none).</summary>
        public int AddLeaderLine(Point3d point)
        {
            if (leaderCount == 0) AddLeader();
            int line = AddLeaderLine(0);
            vertices.Add(point);
            vertexLine.Add(line);
            PlaceText();
            return line;
        }

        private void CheckLine(int leaderLineIndex)
        {
            if (leaderLineIndex < 0 || leaderLineIndex >= lineLeader.Count)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
        }

        private int FirstVertexIndex(int line)
        {
            for (int i = 0; i < vertexLine.Count; i++) if (vertexLine[i] == line) return i;
            return -1;
        }

        private int LastVertexIndex(int line)
        {
            for (int i = vertexLine.Count - 1; i >= 0; i--) if (vertexLine[i] == line) return i;
            return -1;
        }

        public void AddFirstVertex(int leaderLineIndex, Point3d point)
        {
            CheckLine(leaderLineIndex);
            int i = FirstVertexIndex(leaderLineIndex);
            if (i < 0) i = vertices.Count;
            vertices.Insert(i, point);
            vertexLine.Insert(i, leaderLineIndex);
            PlaceText();
        }

        public void AddLastVertex(int leaderLineIndex, Point3d point)
        {
            CheckLine(leaderLineIndex);
            int i = LastVertexIndex(leaderLineIndex);
            i = i < 0 ? vertices.Count : i + 1;
            vertices.Insert(i, point);
            vertexLine.Insert(i, leaderLineIndex);
            PlaceText();
        }

        public void RemoveLastVertex(int leaderLineIndex)
        {
            CheckLine(leaderLineIndex);
            int i = LastVertexIndex(leaderLineIndex);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            vertices.RemoveAt(i);
            vertexLine.RemoveAt(i);
            PlaceText();
        }

        public void SetFirstVertex(int leaderLineIndex, Point3d point)
        {
            CheckLine(leaderLineIndex);
            int i = FirstVertexIndex(leaderLineIndex);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            vertices[i] = point;
            PlaceText();
        }

        public void SetLastVertex(int leaderLineIndex, Point3d point)
        {
            CheckLine(leaderLineIndex);
            int i = LastVertexIndex(leaderLineIndex);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            vertices[i] = point;
            PlaceText();
        }

        public Point3d GetFirstVertex(int leaderLineIndex)
        {
            CheckLine(leaderLineIndex);
            int i = FirstVertexIndex(leaderLineIndex);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            return vertices[i];
        }

        public Point3d GetLastVertex(int leaderLineIndex)
        {
            CheckLine(leaderLineIndex);
            int i = LastVertexIndex(leaderLineIndex);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            return vertices[i];
        }

        /// <summary>Sets the dogleg direction of a leader.</summary>
        public void SetDogleg(int leaderIndex, Vector3d vector)
        {
            if (leaderIndex < 0 || leaderIndex >= leaderCount)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidIndex);
            doglegDirections[leaderIndex] = vector.Length > 0 ? vector.GetNormal() : vector;
            PlaceText();
        }

        /// <summary>The point where the first leader's dogleg ends and its text starts (null when there is no line yet).</summary>
        private Point3d? ConnectionPoint(out Vector3d direction)
        {
            direction = new Vector3d(1, 0, 0);
            if (lineLeader.Count == 0) return null;
            int line = 0;
            int last = LastVertexIndex(line);
            if (last < 0) return null;
            direction = doglegDirections[lineLeader[line]];
            Point3d p = vertices[last];
            if (enableDogleg) p = p + direction * doglegLength;
            return p;
        }

        /// <summary>Moves the text to the end of the dogleg (to the last vertex when there is no dogleg).</summary>
        private void PlaceText()
        {
            if (!hasText) return;
            Vector3d dir;
            Point3d? c = ConnectionPoint(out dir);
            if (c == null) return;
            // The text goes to the dogleg end itself; landing gap, attachment settings and text
            // width are not applied, unlike AutoCAD, which keeps the content a landing gap away
            // from the landing and places it by its attachment.
            textLocation = c.Value;
        }

        private IEnumerable<List<Point3d>> Lines()
        {
            for (int line = 0; line < lineLeader.Count; line++)
            {
                var pts = new List<Point3d>();
                for (int i = 0; i < vertices.Count; i++) if (vertexLine[i] == line) pts.Add(vertices[i]);
                if (pts.Count > 0 && enableDogleg)
                    pts.Add(pts[pts.Count - 1] + doglegDirections[lineLeader[line]] * doglegLength);
                yield return pts;
            }
        }

        internal override void CollectSegments(List<Seg> segments)
        {
            // Only the leader lines and their doglegs become segments; no arrowhead is added,
            // whatever ArrowSize and ArrowSymbolId hold, whereas AutoCAD draws an arrowhead at the
            // arrow end of each leader line.
            foreach (List<Point3d> pts in Lines())
                for (int i = 0; i + 1 < pts.Count; i++) segments.Add(Seg.Line(pts[i], pts[i + 1], i, i + 1));
        }

        internal override Extents3d? ComputeExtents()
        {
            var pts = new List<Point3d>();
            foreach (List<Point3d> line in Lines()) pts.AddRange(line);
            Extents3d? box = SegMath.Box(pts);
            if (hasText) box = SegMath.Union(box, MText.ComputeExtents());
            return box;
        }

        public override void TransformBy(Matrix3d transform)
        {
            double s = SegMath.ScaleOf(transform);
            for (int i = 0; i < vertices.Count; i++) vertices[i] = vertices[i].TransformBy(transform);
            for (int i = 0; i < doglegDirections.Count; i++)
            {
                Vector3d d = doglegDirections[i].TransformBy(transform);
                doglegDirections[i] = d.Length > 0 ? d.GetNormal() : d;
            }
            textLocation = textLocation.TransformBy(transform);
            textRotation = SegMath.TransformAngle(textRotation, transform);
            textHeight *= s;
            textWidth *= s;
            arrowSize *= s;
            doglegLength *= s;
            landingGap *= s;
        }
    }

    public enum ContentType
    {
        NoneContent = 0,
        BlockContent = 1,
        MTextContent = 2,
        ToleranceContent = 3,
    }

    public enum TextAlignmentType
    {
        LeftAlignment = 0,
        CenterAlignment = 1,
        RightAlignment = 2,
    }

    public enum TextAttachmentType
    {
        AttachmentTopOfTop = 0,
        AttachmentMiddleOfTop = 1,
        AttachmentMiddle = 2,
        AttachmentMiddleOfBottom = 3,
        AttachmentBottomOfBottom = 4,
        AttachmentBottomLine = 5,
        AttachmentBottomOfTopLine = 6,
        AttachmentBottomOfTop = 7,
        AttachmentAllLine = 8,
        AttachmentCenter = 9,
        AttachmentLinedCenter = 10,
    }

    public enum TextAttachmentDirection
    {
        AttachmentHorizontal = 0,
        AttachmentVertical = 1,
    }

    public enum LeaderDirectionType
    {
        UnknownLeader = 0,
        LeftLeader = 1,
        RightLeader = 2,
        TopLeader = 3,
        BottomLeader = 4,
    }
}
