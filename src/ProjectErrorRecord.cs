/*
 * Holds one error found by a project check: the drawing's full path, the error type, a designation
 * and the entity handle. FrmErrorList shows these records and uses the path and handle to find the
 * entity.
 */
using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.EditorInput;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Path = System.IO.Path;

namespace TelroVex
{
  public class ProjectErrorRecord
  {
    public string DwgName;
    public string ErrorType;
    public string PositName;
    public string Handle;
  }
}
