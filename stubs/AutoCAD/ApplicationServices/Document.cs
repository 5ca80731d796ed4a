// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.ApplicationServices), written for this project.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public delegate void DocumentBeginCloseEventHandler(object sender, DocumentBeginCloseEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; private set; }
    }

    public class DocumentBeginCloseEventArgs : EventArgs
    {
        internal bool Vetoed { get; private set; }

        /// <summary>Keeps the drawing open.</summary>
        public void Veto()
        {
            Vetoed = true;
        }
    }

    /// <summary>An open drawing: its file name, its database and its editor.</summary>
    public sealed class Document : Runtime.DisposableWrapper
    {
        private readonly DocumentCollection owner;
        private readonly Database database;
        private readonly Editor editor;
        private readonly bool readOnly;
        private AcadDocument acadDocument;
        private string name;
        private int lockCount;
        private bool modified;

        internal Document(DocumentCollection owner, Database database, string name, bool readOnly)
        {
            this.owner = owner;
            this.database = database;
            this.name = name;
            this.readOnly = readOnly;
            editor = new Editor(this);
            CommandInProgress = "";
            database.ObjectAppended += (s, e) => modified = true;
            database.ObjectModified += (s, e) => modified = true;
            database.ObjectErased += (s, e) => modified = true;
            database.SavedToFile += (s, e) => modified = false;
        }

        /// <summary>The drawing's file name as it was opened (DrawingN.dwg for a new drawing).</summary>
        public string Name
        {
            get { return name; }
        }

        public Database Database
        {
            get { return database; }
        }

        public Editor Editor
        {
            get { return editor; }
        }

        public DatabaseServices.TransactionManager TransactionManager
        {
            get { return database.TransactionManager; }
        }

        public bool IsReadOnly
        {
            get { return readOnly; }
        }

        public bool IsActive
        {
            get { return owner.MdiActiveDocument == this; }
        }

        /// <summary>Raised when a command of this drawing has run to its end.</summary>
        public event CommandEventHandler CommandEnded;

        /// <summary>Raised when a command of this drawing stopped with an error.</summary>
        public event CommandEventHandler CommandCancelled;

        /// <summary>Raised before the drawing closes; a handler may veto the close.</summary>
        public event DocumentBeginCloseEventHandler BeginDocumentClose;

        internal void RaiseCommandEnded(string globalName, bool cancelled)
        {
            CommandEventHandler handler = cancelled ? CommandCancelled : CommandEnded;
            if (handler != null) handler(this, new CommandEventArgs(globalName));
        }

        /// <summary>Raises BeginDocumentClose; false when a handler vetoed the close.</summary>
        internal bool RaiseBeginDocumentClose()
        {
            DocumentBeginCloseEventHandler handler = BeginDocumentClose;
            if (handler == null) return true;
            DocumentBeginCloseEventArgs args = new DocumentBeginCloseEventArgs();
            handler(this, args);
            return !args.Vetoed;
        }

        /// <summary>The global name of the command running in this drawing, or "" when none is.</summary>
        public string CommandInProgress { get; internal set; }

        /// <summary>True while at least one DocumentLock of this drawing is not disposed.</summary>
        internal bool IsLocked
        {
            get { return lockCount > 0; }
        }

        /// <summary>True when the database changed since the drawing was opened or last saved.</summary>
        internal bool IsModified
        {
            get { return modified; }
        }

        /// <summary>Locks the drawing for writing until the lock is disposed.</summary>
        public DocumentLock LockDocument()
        {
            lockCount++;
            return new DocumentLock(this);
        }

        internal void Unlock()
        {
            if (lockCount > 0) lockCount--;
        }

        /// <summary>
        /// Queues the text as input for the host, one input line per line break; Esc (char 27)
        /// or Ctrl+C (char 3) becomes the line "esc". It runs when the current command has ended
        /// (at once if a prompt is waiting). The host takes the first word of a line as the
        /// command and the other words as its first answers, as a space ends an input on the
        /// command line.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (activate) owner.Activate(this);
            if (echoCommand) CommandLine.Write(command.TrimEnd() + "\n");
            System.Text.StringBuilder current = new System.Text.StringBuilder();
            foreach (char c in command)
            {
                if (c == (char)27 || c == (char)3 || c == '\n' || c == '\r')
                {
                    string line = current.ToString().Trim();
                    if (line.Length > 0) CommandLine.Send(line);
                    current.Length = 0;
                    if (c == (char)27 || c == (char)3) CommandLine.Send("esc");
                }
                else current.Append(c);
            }
            string last = current.ToString().Trim();
            if (last.Length > 0) CommandLine.Send(last);
        }

        internal AcadDocument AcadDocument
        {
            get
            {
                if (acadDocument == null) acadDocument = new AcadDocument(this);
                return acadDocument;
            }
        }

        internal void Close()
        {
            owner.Close(this);
        }

        /// <summary>Saves the database to the file and the drawing takes that name.</summary>
        internal void SaveTo(string fileName)
        {
            database.SaveAs(fileName, DwgVersion.Current);
            name = fileName;
            modified = false;
        }
    }

    /// <summary>A lock on a drawing, released when disposed.</summary>
    public sealed class DocumentLock : Runtime.DisposableWrapper
    {
        private Document document;

        internal DocumentLock(Document document)
        {
            this.document = document;
        }

        protected override void Dispose(bool disposing)
        {
            if (document != null) document.Unlock();
            document = null;
        }
    }

    /// <summary>Methods of Document that the API keeps in a separate class.</summary>
    public static class DocumentExtension
    {
        /// <summary>The COM-style document object (used through reflection and late binding).</summary>
        public static object GetAcadDocument(this Document doc)
        {
            return doc.AcadDocument;
        }

        /// <summary>Saves the drawing to the file and closes it.</summary>
        public static void CloseAndSave(this Document doc, string fileName)
        {
            doc.SaveTo(fileName);
            doc.Close();
        }

        /// <summary>Closes the drawing without saving it.</summary>
        public static void CloseAndDiscard(this Document doc)
        {
            doc.Close();
        }
    }
}
