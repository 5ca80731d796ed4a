// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices), written for this project.

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>DXF group codes.</summary>
    public enum DxfCode
    {
        /// <summary>
        /// Only a part of AutoCAD's DxfCode members is declared in this stub, so many group codes
        /// have no named member here.
        /// </summary>
        Invalid = -9999,
        Operator = -4,
        Start = 0,
        Text = 1,
        XRefPath = 1,
        AttributeTag = 2,
        ShapeName = 2,
        BlockName = 2,
        SymbolTableName = 2,
        AttributePrompt = 3,
        Handle = 5,
        LinetypeName = 6,
        TextStyleName = 7,
        LayerName = 8,
        XCoordinate = 10,
        YCoordinate = 20,
        ZCoordinate = 30,
        Real = 40,
        TxtSize = 40,
        Angle = 50,
        Color = 62,
        Int16 = 70,
        Int32 = 90,
        ControlString = 102,
        SoftPointerId = 330,
        HardPointerId = 340,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005,
        ExtendedDataXCoordinate = 1010,
        ExtendedDataReal = 1040,
        ExtendedDataDist = 1041,
        ExtendedDataScale = 1042,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071,
    }
}
