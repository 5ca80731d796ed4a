/*
 * Holds plain data for one UGO object in the drawing: its identity, position, posit number and
 * type, height and break-length strings, line details, first/last and children flags, and the
 * handles of related objects stored as strings.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{

  public class UGO
  {
    public string Name;
    public ObjectId ID;
    public string Handle;
    public string Path;
    public int PathLength;
    public Point3d Position;
    public int PositNumber;
    public string Acronym;
    public string PositType;
    public string master_types;
    public string mounting_height;
    public string cabling_height;
    public string break_length;
    public string LineType;
    public string LineName;
    
    public bool IsFirst;
    public bool IsLast;
    public bool HasChildren;

    public string ParentHandle;
    public string RiserHandle;
    public string UnitHandle;
    public string BoxHandle;
    public string BreakHandle;
  }
}
