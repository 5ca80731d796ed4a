// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.
// Raster images are placed and kept with their image file's name and size; nothing is drawn.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// An image placed in the drawing: Orientation gives its lower-left corner and its width and height
    /// vectors; an optional clip boundary (in the image's plane) cuts it.
    /// </summary>
    public class RasterImage : Entity
    {
        private static bool reactorsEnabled;

        private ObjectId imageDefId;
        private bool showImage = true;
        private Point3d origin;
        private Vector3d uVector = new Vector3d(1, 0, 0);
        private Vector3d vVector = new Vector3d(0, 1, 0);
        private ClipBoundaryType clipBoundaryType = ClipBoundaryType.Invalid;
        private List<Point2d> clipBoundary = new List<Point2d>();

        public RasterImage() { }

        /// <summary>Whether images keep their definitions informed (set once per session).</summary>
        public static void EnableReactors(bool enable) { reactorsEnabled = enable; }

        public ObjectId ImageDefId
        {
            get { return imageDefId; }
            set { imageDefId = value; }
        }

        /// <summary>Links the image to its definition.</summary>
        public void AssociateRasterDef(RasterImageDef imageDef)
        {
            if (imageDef == null) throw new ArgumentNullException("imageDef");
            imageDefId = imageDef.ObjectId;
        }

        public bool ShowImage
        {
            get { return showImage; }
            set { showImage = value; }
        }

        public CoordinateSystem3d Orientation
        {
            get { return new CoordinateSystem3d(origin, uVector, vVector); }
            set
            {
                origin = value.Origin;
                uVector = value.Xaxis;
                vVector = value.Yaxis;
            }
        }

        public void SetClipBoundary(ClipBoundaryType type, Point2dCollection value)
        {
            if (value == null) throw new ArgumentNullException("value");
            clipBoundaryType = type;
            clipBoundary = new List<Point2d>();
            foreach (Point2d p in value) clipBoundary.Add(p);
        }

        internal override void CollectSegments(List<Seg> segments)
        {
            List<Point3d> outline = Outline();
            for (int i = 0; i < outline.Count; i++)
                segments.Add(Seg.Line(outline[i], outline[(i + 1) % outline.Count], 0, 1));
        }

        /// <summary>The clip boundary (in units of the orientation's axes) when there is one, else the image's corners.</summary>
        private List<Point3d> Outline()
        {
            var list = new List<Point3d>();
            if (clipBoundaryType != ClipBoundaryType.Invalid && clipBoundary.Count > 0)
            {
                foreach (Point2d p in clipBoundary) list.Add(origin + uVector * p.X + vVector * p.Y);
                return list;
            }
            list.Add(origin);
            list.Add(origin + uVector);
            list.Add(origin + uVector + vVector);
            list.Add(origin + vVector);
            return list;
        }

        internal override Extents3d? ComputeExtents()
        {
            return SegMath.Box(Outline());
        }

        public override void TransformBy(Matrix3d transform)
        {
            origin = origin.TransformBy(transform);
            uVector = uVector.TransformBy(transform);
            vVector = vVector.TransformBy(transform);
        }
    }

    /// <summary>A masking area: an image with no picture, only its clip boundary.</summary>
    public class Wipeout : RasterImage
    {
        public Wipeout() { }
    }

    /// <summary>The definition of an image: its file; Load reads the file's pixel size.</summary>
    public class RasterImageDef : DBObject
    {
        private string sourceFileName = "";
        private bool isLoaded;
        private int widthPixels;
        private int heightPixels;

        public RasterImageDef() { }

        public string SourceFileName
        {
            get { return sourceFileName; }
            set { sourceFileName = value ?? ""; isLoaded = false; }
        }

        public void Load()
        {
            string path = sourceFileName;
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.FileNotFound);
            try
            {
                // Through File.OpenRead: Image.FromFile hands the program's backslash path to
                // libgdiplus untouched.
                using (var stream = System.IO.File.OpenRead(path))
                using (var image = System.Drawing.Image.FromStream(stream))
                {
                    widthPixels = image.Width;
                    heightPixels = image.Height;
                }
            }
            catch (Exception e) when (!(e is Autodesk.AutoCAD.Runtime.Exception))
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput, e.Message);
            }
            isLoaded = true;
        }

        private const string DictionaryName = "ACAD_IMAGE_DICT";

        /// <summary>The image dictionary of the named-objects dictionary, null when there is none.</summary>
        public static ObjectId GetImageDictionary(Database database)
        {
            DBDictionary nod = EntityDatabase.Get(database.NamedObjectsDictionaryId) as DBDictionary;
            if (nod == null || !nod.Contains(DictionaryName)) return ObjectId.Null;
            return nod.GetAt(DictionaryName);
        }

        /// <summary>Makes the image dictionary (when missing) and returns its id.</summary>
        public static ObjectId CreateImageDictionary(Database database)
        {
            ObjectId id = GetImageDictionary(database);
            if (!id.IsNull) return id;
            DBDictionary nod = EntityDatabase.Get(database.NamedObjectsDictionaryId) as DBDictionary;
            if (nod == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoDatabase);
            nod.UpgradeOpen();
            return nod.SetAt(DictionaryName, new DBDictionary());
        }
    }

    /// <summary>Drawing-wide image settings (kept in the named-objects dictionary under ACAD_IMAGE_VARS).</summary>
    public class RasterVariables : DBObject
    {
        private FrameSetting imageFrame = FrameSetting.ImageFrameAbove;

        public RasterVariables() { }

        public FrameSetting ImageFrame
        {
            get { return imageFrame; }
            set { imageFrame = value; }
        }
    }

    public enum ClipBoundaryType
    {
        Invalid = 0,
        Rect = 1,
        Poly = 2,
    }

    public enum FrameSetting
    {
        ImageFrameOff = 0,
        ImageFrameAbove = 1,
        ImageFrameBelow = 2,
    }
}
