/*
 * Models cable lines built from drawing segments. CABEL_BY_LINE groups the segments and UGO lists
 * of one line, CabelLine holds one segment with its two end UGOs and its length, and BuildLine
 * pairs two UGO names with a line name. CabelLine keeps the length both as a number and as a
 * rounded string. Setting Cabel_Length_Number rounds it up to hundredths; setting Count_Round
 * reapplies ResultRounding with the chosen step and then rebuilds Comment from the gap between the
 * rounded and the raw length.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace TelroVex
{
  /// <summary>
  /// Предоставляет класс для работы с линиями в чертеже
  /// </summary>
  internal class CABEL_BY_LINE
  {
    public string LineName;
    public string LineType;
    public string Layer;
    public string Path;
    public int PathLength;
    public bool IsAddress;
    /// <summary>
    /// The lists start empty rather than null, so callers can add to them at once.
    /// </summary>
    public List<UGO> UGO_list = new List<UGO>();
    public List<UGO> Short_UGO_list = new List<UGO>();
    public List<CabelLine> Segments = new List<CabelLine>();
  }

  /// <summary>
  /// Класс для работы с одним сегментом
  /// </summary>
  internal class CabelLine
  {
    /// <summary>
    /// Cabel_Length_Number is set through its property, so CabelLength is filled already rounded up
    /// to hundredths; Count_Round stays "0" and Comment stays empty until Count_Round is assigned.
    /// </summary>
    public CabelLine(string DwgID, ObjectId SegmentID, string SegmentHandle, string LineName,
     UGO UGO_1, UGO UGO_2, string LineType, string LineTypeVisual, string CabelFullName, int count_number, double Cabel_Length, string Comment, string Layer)
    {
      this.DwgID = DwgID;
      this.SegmentID = SegmentID;
      this.SegmentHandle = SegmentHandle;
      this.LineName = LineName;
      this.LineType = LineType;
      this.LineTypeVisual = LineTypeVisual;
      this.CabelFullName = CabelFullName;
      this.count_number = count_number;
      Cabel_Length_Number = Cabel_Length;
      this.Comment = Comment;
      this.Layer = Layer;
      this.UGO_1 = UGO_1;
      this.UGO_2 = UGO_2;
    }

    public string DwgID { get; private set; }
    public ObjectId SegmentID { get; private set; }
    public string SegmentHandle { get; private set; }
    public string LineName;
    public UGO UGO_1;
    public UGO UGO_2;
    public string LineType { get; private set; }
    public string LineTypeVisual { get; private set; }
    public string CabelFullName { get; private set; }
    public string PositType { get; private set; }
    public string Layer { get; private set; }

    private string count_round = "0";
    /// <summary>
    /// Setting the step recomputes CabelLength and Comment; its value picks the case in
    /// ResultRounding and decides whether Comment stays empty.
    /// </summary>
    public string Count_Round { get => count_round; set { count_round = value; CalcLength(); } }
    public string UniqueHandle;
    private int _count_number;
    public int count_number { get => _count_number; set { _count_number = value; } }
    private string count = "";
    public string Count { get => count; set { count = value; } }

    private string Cabel_Length = "";
    public string CabelLength { get => Cabel_Length; set { Cabel_Length = value; } }
    private double _Cabel_Length_Number;
    /// <summary>
    /// Rounding the quotient to 9 digits before Math.Ceiling keeps a value a hair above a whole
    /// number, such as 1230.0000000000002, from ceiling to 1231. This setter does not apply
    /// Count_Round.
    /// </summary>
    public double Cabel_Length_Number { get => _Cabel_Length_Number; set { _Cabel_Length_Number = value; CabelLength = (Math.Ceiling(Math.Round((double)value / 0.01, 9)) * 0.01).ToString(); } }
    private void CalcLength()
    {
      // A negative length blanks the string; otherwise the current Count_Round step is applied to
      // the raw number.
      if(_Cabel_Length_Number < 0) { Cabel_Length = ""; }
      else { Cabel_Length = (ResultRounding(count_round, _Cabel_Length_Number)).ToString(); }
      // The assigned value is ignored; the setter rebuilds the text from the new CabelLength.
      Comment = "";
    }

    private string _comment = "";
    public string Comment
    {
      get => _comment;
      private set
      {
        // Steps "0.01" and "0" both round to hundredths, so no note is written. Any other step
        // reports the added amount, rounded up to hundredths. For example, length 12.34 with step
        // "1" gives CabelLength "13" and "Округление: 0.66".
        if (count_round == "0.01" || count_round == "0") { _comment = ""; }
        else
        {
          double result_value = Math.Abs((LineUtils.StringToDouble(CabelLength) - _Cabel_Length_Number));
          _comment = "Округление:    " + (Math.Ceiling(Math.Round(result_value / 0.01, 9)) * 0.01).ToString();
        }
      } 
    }

    /// <summary>
    /// Segments and SearchSegments only hold the list reference assigned to them; nothing in this
    /// class fills them.
    /// </summary>
    private List<CabelLine> SegmentsLocal;
    /// <summary>
    /// Передает список Segments из предыдущей фракции
    /// </summary>
    public List<CabelLine> Segments { get => SegmentsLocal; set { SegmentsLocal = value; } }

    private List<CabelLine> SearchSegmentsLocal;
    public List<CabelLine> SearchSegments { get => SearchSegmentsLocal; set { SearchSegmentsLocal = value; } }

    /// <summary>
    /// Both names read Name directly, so UGO_1 and UGO_2 must be set before these are used.
    /// </summary>
    public string UGO1_NAME { get { return UGO_1.Name; } }

    public string UGO2_NAME { get { return UGO_2.Name; } }

    /// <summary>
    /// Maps the step string to a case and rounds the value up to a multiple of that step. Any
    /// unrecognised step, including "0", falls back to hundredths. For example, 1234 with "100"
    /// gives ceil(12.34) * 100 = 1300.
    /// </summary>
    public double ResultRounding(string method, double value)
    {
      int tag_it = 0;
      if (method == "0.01") { tag_it = 2; }
      else if (method == "0.1") { tag_it = 3; }
      else if (method == "1") { tag_it = 4; }
      else if (method == "10") { tag_it = 5; }
      else if (method == "100") { tag_it = 6; }
      else if (method == "1000") { tag_it = 7; }

      double return_value;

      switch (tag_it)
      {
        case 2:
          return_value = (Math.Ceiling(Math.Round((double)value / 0.01, 9))) * 0.01;
          break;
        case 3:
          return_value = (Math.Ceiling(Math.Round((double)value / 0.1, 9))) * 0.1;
          break;
        case 4:
          return_value = Math.Ceiling((double)value);
          break;
        case 5:
          return_value = (Math.Ceiling((double)value / 10)) * 10;
          break;
        case 6:
          return_value = (Math.Ceiling((double)value / 100)) * 100;
          break;
        case 7:
          return_value = (Math.Ceiling((double)value / 1000)) * 1000;
          break;
        default:
          return_value = (Math.Ceiling(Math.Round((double)value / 0.01, 9))) * 0.01;
          break;
      }
      return return_value;
    }
  }


  /// <summary>
  /// Plain holder pairing two UGO name strings with a line name.
  /// </summary>
  internal class BuildLine
  {
    public string Ugo1;
    public string Ugo2;
    public string LineName;
  }


}
