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
    }
}
