/*
 * Represents one specification row whose quantity is kept in step with a reserve percentage and a
 * rounding step. Setting count_number, Reserve or Count_Round each calls CalcCount. CalcCount adds
 * the reserve, rounds up through ResultRounding and writes the Count string, then rebuilds Comment
 * to describe the reserve and the rounding added. GUID, ParentGUID, IsFolder and Children let rows
 * form a tree.
 */
using System;
using System.Collections.Generic;

namespace TelroVex
{
  internal class SpecificationLine
  { 
    private double _count_number;

    /// <summary>
    /// IsFloat is set before count_number, so the first CalcCount already picks whole-number or
    /// decimal output. Reserve is assigned later, which recomputes Count with the reserve included.
    /// The Comment argument is ignored, because its setter rebuilds the text.
    /// </summary>
    public SpecificationLine(string name, string Tag, string doc_code, string Brand, string units, double count_number, string Pound, string Comment, string Reserve, string ColumnTag, string ColumnGUID, string ColumnParentGUID, string Acronim, bool IsFolder, bool IsFloat)
    {
      EquipmentName = name;
      this.Tag = Tag;
      this.doc_code = doc_code;
      this.Brand = Brand;
      Units = units;
      this.IsFloat = IsFloat;
      this.count_number = count_number;
      this.Pound = Pound; 
      this.Comment = Comment;
      this.Reserve = Reserve;
      this.ColumnTag = ColumnTag;
      GUID = ColumnGUID;
      ParentGUID = ColumnParentGUID;
      Acronym = Acronim;
      this.IsFolder = IsFolder;
      this.IsFloat = IsFloat;
      Children = new List<SpecificationLine>();
    }

    public string EquipmentName { get; private set; }
    public string Tag { get; private set; }
    public string doc_code { get; private set; }
    public string Brand { get; private set; }
    public string Units { get; private set; }
    public string Acronym { get; set; }

    private string count_round = "0";
    public string Count_Round { get => count_round; set { count_round = value; CalcCount(); } }
    private string count = "";

    /// <summary>
    /// A changed string first reparses count_number, which recalculates count. The raw text then
    /// overwrites it, but reassigning Reserve runs CalcCount again. For example, "10.5" on a
    /// whole-number row with step "0" ends as "11".
    /// </summary>
    public string Count
    {
      get => count;
      set
      {
        if (value != count)
        {
          count_number = LineUtils.StringToDouble(value);

        }
        count = value;
        Reserve = Reserve;
      } 
    }

    public double count_number
    {
      get => _count_number;
      set
      {
        _count_number = value;
        CalcCount();
      }
    }

    public string Pound { get; private set; }
    private string _comment = "";
    public string Comment
    {
      get => _comment;
      // The assigned value is ignored. reserv is the reserve share of the raw quantity and round
      // is what rounding added on top. For example, quantity 10, reserve 15 and step "1" give
      // reserv 1.5, Count 12 and round 0.5, so the third branch reports reserve 2 and the
      // rounding.
      private set
      {
        double reserve = LineUtils.StringToDouble(_reserve);
        double reserv = (_count_number * reserve) / 100;
        double round = LineUtils.StringToDouble(count) - _count_number - reserv;

        // A negative reserve share, or a Count below raw plus reserve, leaves the comment empty.
        if (reserv >= 0 && round >= 0)
        {
          // With step "0" or "default", only a non-zero reserve is reported, rounded up to a whole
          // number.
          if (count_round == "0" || count_round == "default")
          {
            if (reserve != 0)
            {
              _comment = "Резерв составил    " + Math.Ceiling(reserv);
            }
            else { _comment = ""; }
          }
          else if (reserve == 0 && count_round != "0" && count_round != "default")
          {
            _comment = "Округление:    " + (Math.Ceiling(Math.Round(round / 0.01, 9)) * 0.01);
          }
          else if (reserve != 0 && count_round != "0" && count_round != "default")
          {
            _comment = "Резерв составил    " + (Math.Ceiling(reserv)) + "    ||    " + ("Округление:    " + LineUtils.DoubleToString(round));
          }
          else { _comment = ""; }
        }
        else { _comment = ""; }
      }

    }

    private string _reserve = "";
    public string Reserve
    {
      get => _reserve;
      set
      {
        int reserve;
        // Only integer text is kept; a negative number becomes "0", and so does non-integer text
        // such as "12.5" or "". Either way the quantity is recalculated.
        if (int.TryParse(value, out reserve))
        {
          if (int.Parse(value) < 0)
          {
            _reserve = "0";
          }
          else
          {
            _reserve = value;
          }
          CalcCount();
        }
        else { _reserve = "0"; CalcCount(); return; }
      }
    }


    private void CalcCount()
    {
      if (_count_number < 0) { count = ""; }
      else
      {
        double reserve = LineUtils.StringToDouble(_reserve);
        // For example, count_number 20 with reserve "10" gives 22 before rounding.
        double value = _count_number + ((_count_number * reserve) / 100);

        if (IsFloat)
        {
          count = ResultRounding(count_round, value).ToString();
        }
        else
        {
          // A whole-number row keeps the rounded value only if its text parses as an int.
          // Otherwise it is rounded up with step "1", so 10.5 becomes 11.
          double prikol = ResultRounding(count_round, value);
          int count_int;
          if (int.TryParse(prikol.ToString(), out count_int))
          {
            count_int = int.Parse((ResultRounding(count_round, value)).ToString());
            count = count_int.ToString();
          }
          else
          {
            count_int = int.Parse((ResultRounding("1", value)).ToString());
            count = count_int.ToString();
          }
        }
      }
      // Assigning Comment makes its setter rebuild the note from the new Count.
      Comment = "";
    }

    public string ColumnTag { get; private set; }

    private string _guid = "";
    public string GUID { get => _guid; set { _guid = value; } }
    private string _parent_guid = "";
    public string ParentGUID { get => _parent_guid; set { _parent_guid = value; } }
    public bool IsFolder { get; private set; }
    public bool IsFloat { get; private set; }

    /// <summary>
    /// Starts empty in the constructor; nothing in this class adds to it.
    /// </summary>
    public List<SpecificationLine> Children { get; private set; }

    /// <summary>
    /// Same scheme as CabelLine.ResultRounding but with an extra 0.001 step, which is also the
    /// fallback for "0" or any unknown step. For example, 2.0004 gives ceil(2000.4) * 0.001 =
    /// 2.001.
    /// </summary>
    public double ResultRounding(string method, double value)
    {
      int tag_it = 0;
      if (method == "0.001") { tag_it = 1; }
      else if (method == "0.01") { tag_it = 2; }
      else if (method == "0.1") { tag_it = 3; }
      else if (method == "1") { tag_it = 4; }
      else if (method == "10") { tag_it = 5; }
      else if (method == "100") { tag_it = 6; }
      else if (method == "1000") { tag_it = 7; }

      double return_value;

      switch (tag_it)
      {
        case 1:
          return_value = (Math.Ceiling(Math.Round((double)value / 0.001, 9))) * 0.001;
          break;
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
          return_value = (Math.Ceiling(Math.Round((double)value / 0.001, 9))) * 0.001;
          break;
      }
      return return_value;
    }
  }
}
