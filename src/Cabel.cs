/*
 * Holds plain data for one drawn line segment: its two end points, object id, handle and text
 * attributes. Cabel extends a segment with UGO references at its start and end and a cable length.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
  public class Cabel : Segment
  {
    public UGO startUgo;
    public UGO endUgo;
    public double Cabel_Length;
  }

  public class Segment
  {
    public Point3d startPoint;
    public Point3d endPoint;
    public ObjectId SegmentID;
    public string Cabel_ID;
    public Handle SegmentHandle;
    public string DwgID;
    public double Length;
    public string LineName;
    public string LineType;
    public string Layer;
    public string Port;
    public string CabelFullName;
    public string LineTypeVisual;
    public string Doc_code;
    public string Brand;
    public string ContainerHandle;

    /// <summary>
    /// Swaps only the two points; startUgo, endUgo and every other field keep their values.
    /// </summary>
    public void SwapEnds()
    {
      Point3d temp = startPoint;
      startPoint = endPoint;
      endPoint = temp;
    }
  }
}
