// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
    }

    /// <summary>Drawing file versions; the stand-in's file format records the one asked for.</summary>
    public enum DwgVersion
    {
        AC1800 = 27,
        AC1021 = 29,
        AC1032 = 35,
        Current = 35,
    }

    public enum FileOpenMode
    {
        OpenForReadAndAllShare = 3,
    }

    public enum DuplicateRecordCloning
    {
        Ignore = 1,
        Replace = 2,
        XrefMangleName = 3,
        MangleName = 4,
    }

    /// <summary>How IntersectWith treats the two curves: as drawn, or extended.</summary>
    public enum Intersect
    {
        OnBothOperands = 0,
        ExtendThis = 1,
        ExtendArgument = 2,
        ExtendBoth = 3,
    }

    /// <summary>Line weights in hundredths of a millimetre; negative values are the special ones.</summary>
    public enum LineWeight
    {
        LineWeight000 = 0,
        LineWeight005 = 5,
        LineWeight009 = 9,
        LineWeight013 = 13,
        LineWeight015 = 15,
        LineWeight018 = 18,
        LineWeight020 = 20,
        LineWeight025 = 25,
        LineWeight030 = 30,
        LineWeight035 = 35,
        LineWeight040 = 40,
        LineWeight050 = 50,
        LineWeight053 = 53,
        LineWeight060 = 60,
        LineWeight070 = 70,
        LineWeight080 = 80,
        LineWeight090 = 90,
        LineWeight100 = 100,
        LineWeight106 = 106,
        LineWeight120 = 120,
        LineWeight140 = 140,
        LineWeight158 = 158,
        LineWeight200 = 200,
        LineWeight211 = 211,
        ByLineWeightDefault = -3,
        ByBlock = -2,
        ByLayer = -1,
    }
}
