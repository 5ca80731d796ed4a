/*
 * Holds one report record for a block in the drawing: its object id, block name, block id string,
 * position name, UGO name, document code and drawing id, all set by the constructor.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace TelroVex
{
  public class UgoReport
  {
    private ObjectId _ID;
    public ObjectId ID { get { return _ID; } set { _ID = value; } }

    private string Block_Name = "";
    public string BlockName { get { return Block_Name; } set { Block_Name = value; } }

    private string Block_ID = "";
    public string BlockID { get { return Block_ID; } set { Block_ID = value; } }

    private string Posit_Name = "";
    public string PositName { get { return Posit_Name; } set { Posit_Name = value; } }

    private string UGO_Name = "";
    public string UGOName { get { return UGO_Name; } set { UGO_Name = value; } }

    private string _doc_code = "";
    public string doc_code { get { return _doc_code; } set { _doc_code = value; } }

    private string _DwgID = "";
    public string DwgID { get => _DwgID; set => _DwgID = value; }

    /// <summary>
    /// Parameter order differs from property order: PositName comes before BlockId, so callers must
    /// pass them in that order. Every value is stored as passed, so a null replaces the
    /// empty-string default of its field.
    /// </summary>
    public UgoReport(ObjectId id, string BlockName, string PositName, string BlockId, string UGOName, string doc_code, string DwgID)
    {
      ID = id;
      this.BlockName = BlockName;
      BlockID = BlockId;
      this.PositName = PositName;
      this.UGOName = UGOName;
      this.doc_code = doc_code;
      this.DwgID = DwgID;
    }
  }
}
