// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.BoundaryRepresentation), written for this project.
// src/ only names this namespace in using directives; this enum gives the namespace a member.

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    /// <summary>Kinds of boundary-representation topology.</summary>
    public enum BrepEntityType
    {
        Brep,
        Complex,
        Shell,
        Face,
        Loop,
        Edge,
        Vertex,
    }
}
