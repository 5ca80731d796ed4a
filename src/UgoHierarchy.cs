/*
 * UgoNode wraps a UGO with a child list that starts empty; BuildHierarchy returns a new empty list
 * for any input.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace TelroVex
{
  internal class UgoNode
  {
    public UGO Ugo;
    public List<UgoNode> Children = new List<UgoNode>();
    public UgoNode(UGO ugo) { Ugo = ugo; }

  }

  internal class UgoHierarchy
  {
    

    public static List<UgoNode> BuildHierarchy(List<UGO> ugos)
    {
      var idMap = new Dictionary<string, UgoNode>();



      return new List<UgoNode>();
    }
  }
}
