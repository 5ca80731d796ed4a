// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Colors), written for this project.

namespace Autodesk.AutoCAD.Colors
{
    public enum TransparencyMethod
    {
        ByLayer,
        ByBlock,
        ByAlpha,
        ErrorValue,
    }

    /// <summary>Transparency of a layer or entity: by layer, by block or an alpha (0 clear .. 255 solid).</summary>
    public struct Transparency
    {
        private readonly TransparencyMethod method;
        private readonly byte alpha;

        public Transparency(byte alpha)
        {
            method = TransparencyMethod.ByAlpha;
            this.alpha = alpha;
        }

        public Transparency(TransparencyMethod method)
        {
            this.method = method;
            alpha = 255;
        }

        public TransparencyMethod TransparencyMethod { get { return method; } }
        public byte Alpha { get { return alpha; } }
        public bool IsByAlpha { get { return method == TransparencyMethod.ByAlpha; } }
        public bool IsByLayer { get { return method == TransparencyMethod.ByLayer; } }
        public bool IsByBlock { get { return method == TransparencyMethod.ByBlock; } }
        public bool IsClear { get { return method == TransparencyMethod.ByAlpha && alpha == 0; } }
        public bool IsSolid { get { return method == TransparencyMethod.ByAlpha && alpha == 255; } }

        public override string ToString()
        {
            return method == TransparencyMethod.ByAlpha ? alpha.ToString() : method.ToString();
        }
    }
}
