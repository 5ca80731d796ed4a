/*
 * Checks whether any point stored in the dictionary, whatever its key, lies within 0.0001 of the
 * target point.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace TelroVex
{
    public partial class RepStructShemaNew
    {
        public static bool DictionaryContainsValuePoint(Dictionary<string, Point3d> pointsDict, Point3d targetpoint)
        {
            // Point comparison uses the second argument as its distance tolerance; the first
            // applies only to vectors.
            Tolerance tolerance = new Tolerance(1, 0.0001);
            // An empty dictionary gives false.
            return pointsDict.Values.Any(point => point.IsEqualTo(targetpoint, tolerance));
        }
    }
}
