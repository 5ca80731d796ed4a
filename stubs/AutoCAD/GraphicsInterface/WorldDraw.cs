// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.GraphicsInterface), written for this project.
// The stand-in has no screen: drawing calls are taken and nothing is shown.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>What a jig or an object draws with: the geometry calls and the traits they use.</summary>
    public class WorldDraw
    {
        private readonly WorldGeometry geometry = new WorldGeometry();
        private readonly SubEntityTraits traits = new SubEntityTraits();

        internal WorldDraw() { }

        public WorldGeometry Geometry
        {
            get { return geometry; }
        }

        public SubEntityTraits SubEntityTraits
        {
            get { return traits; }
        }

    }

    /// <summary>The properties the next geometry is drawn with.</summary>
    public class SubEntityTraits
    {
        internal SubEntityTraits()
        {
            Color = 256;
            LineTypeScale = 1.0;
        }

        /// <summary>Colour number (256 = by layer).</summary>
        public short Color { get; set; }

        public double LineTypeScale { get; set; }

        public ObjectId LineType { get; set; }
    }

    /// <summary>The drawing calls. Each returns false: the drawing was not aborted.</summary>
    public class WorldGeometry
    {
        private readonly Stack<Matrix3d> modelTransforms = new Stack<Matrix3d>();

        internal WorldGeometry() { }

        /// <summary>Sets the transform of what is drawn next (combined with the transforms pushed before).</summary>
        public bool PushModelTransform(Matrix3d matrix)
        {
            modelTransforms.Push(modelTransforms.Count == 0 ? matrix : modelTransforms.Peek() * matrix);
            return true;
        }

        public bool PopModelTransform()
        {
            if (modelTransforms.Count == 0) return false;
            modelTransforms.Pop();
            return true;
        }

        public bool Draw(Drawable value)
        {
            return false;
        }

        public bool Polyline(Point3dCollection value, Vector3d normal, IntPtr subEntityMarker)
        {
            return false;
        }
    }

    /// <summary>A TrueType font of a text style: type face, bold, italic, character set, pitch and family.</summary>
    [Serializable]
    public struct FontDescriptor
    {
        private readonly string typeFace;
        private readonly bool bold;
        private readonly bool italic;
        private readonly int characterSet;
        private readonly int pitchAndFamily;

        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            this.typeFace = typeFace;
            this.bold = bold;
            this.italic = italic;
            this.characterSet = characterSet;
            this.pitchAndFamily = pitchAndFamily;
        }

        public string TypeFace { get { return typeFace ?? ""; } }
        public bool Bold { get { return bold; } }
        public bool Italic { get { return italic; } }
        public int CharacterSet { get { return characterSet; } }
        public int PitchAndFamily { get { return pitchAndFamily; } }
    }
}
