// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Interop: the COM document object), written for this project.
// A plain class: the code reaches it by reflection (InvokeMember) and late binding.
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Interop
{
    /// <summary>The COM-style face of a document.</summary>
    public class AcadDocument
    {
        private readonly Document document;

        internal AcadDocument(Document document)
        {
            this.document = document;
        }

        /// <summary>True when the drawing has no changes since it was opened or last saved.</summary>
        public bool Saved
        {
            get { return !document.IsModified; }
        }

        /// <summary>Saves the drawing to its own file.</summary>
        public void Save()
        {
            document.SaveTo(document.Name);
        }

        /// <summary>Sends the text to the command line, as SendStringToExecute does.</summary>
        public void SendCommand(string command)
        {
            document.SendStringToExecute(command, false, false, false);
        }
    }
}
