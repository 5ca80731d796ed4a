/*
 * Holds one line record from the drawing: its object id plus position, line type, cable, layer and
 * block names, all set together by the constructor.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace TelroVex
{
  internal class CabelLineRecord
  {
    private ObjectId _ID;
    public ObjectId ID { get { return _ID; } set { _ID = value; } }

    private string Block_Name = "";
    public string BlockName { get { return Block_Name; } set { Block_Name = value; } }

    private string Posit_Name = "";
    public string PositName { get { return Posit_Name; } set { Posit_Name = value; } }

    private string Cabel_Name = "";
    public string CabelName { get { return Cabel_Name; } set { Cabel_Name = value; } }


    private string Line_Type = "";
    public string LineType { get { return Line_Type; } set { Line_Type = value; } }

    public string Layer = "0";

    /// <summary>
    /// Every argument is stored as passed, so a null string replaces the empty-string or "0"
    /// default of its field.
    /// </summary>
    public CabelLineRecord(ObjectId id, string PositName, string LineType, string CabelName, string Layer, string BlockName)
    {
      ID = id;
      this.PositName = PositName;
      this.LineType = LineType;
      this.CabelName = CabelName;
      this.Layer = Layer;
      this.BlockName = BlockName;
    }
  }
}
