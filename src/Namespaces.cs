// Namespaces that files of the program import (a using line each) but take nothing from. Each is
// declared here so that the imports resolve; none holds a type, since none is used.

namespace TelroVex.Utils { }
namespace TelroVex.Databases { }
namespace TelroVex.DataBaseRecords { }
namespace CommClassLibrary.Models { }
namespace WindowsFormsApp4 { }
namespace TordezoPlot { }
namespace ObjectNavigator { }
namespace IdAndClass { }
namespace GroundCAD { }
namespace BaseItems { }
namespace AcMPolygonObj { }
