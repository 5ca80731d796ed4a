// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.ApplicationServices), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    public class DocumentDestroyedEventArgs : EventArgs
    {
        internal DocumentDestroyedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>The name of the closed drawing (Document.Name).</summary>
        public string FileName { get; private set; }
    }

    /// <summary>The open drawings of the host, one of them active, and the events of their life.</summary>
    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;
        private int newDrawingCount;

        internal DocumentCollection() { }

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentDestroyedEventHandler DocumentDestroyed;

        public int Count
        {
            get { return documents.Count; }
        }

        /// <summary>The active drawing (null when none is open); setting it activates that drawing.</summary>
        public Document MdiActiveDocument
        {
            get { return active; }
            set { Activate(value); }
        }

        /// <summary>The drawing commands act on: in this host always the active one.</summary>
        public Document CurrentDocument
        {
            get { return active; }
        }

        /// <summary>Enumerates a snapshot, so a drawing may be closed while the loop runs.</summary>
        public IEnumerator GetEnumerator()
        {
            return documents.ToArray().GetEnumerator();
        }

        /// <summary>The open drawing whose database this is, or null.</summary>
        public Document GetDocument(Database db)
        {
            foreach (Document doc in documents)
                if (doc.Database == db) return doc;
            return null;
        }

        public Document Open(string fileName)
        {
            return Open(fileName, false, null);
        }

        public Document Open(string fileName, bool forReadOnly)
        {
            return Open(fileName, forReadOnly, null);
        }

        /// <summary>
        /// Reads the drawing file into a new document and makes it active; a drawing already open
        /// is only activated.
        /// </summary>
        public Document Open(string fileName, bool forReadOnly, string password)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");
            foreach (Document open in documents)
            {
                if (SamePath(open.Name, fileName))
                {
                    Activate(open);
                    return open;
                }
            }
            if (!File.Exists(fileName)) throw new Runtime.Exception(Runtime.ErrorStatus.FileNotFound, "File not found: " + fileName);
            Database db = new Database(false, true);
            db.ReadDwgFile(fileName, FileShare.ReadWrite, true, password ?? "");
            bool readOnly = forReadOnly || (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0;
            Document doc = new Document(this, db, fileName, readOnly);
            AddDocument(doc);
            return doc;
        }

        /// <summary>
        /// A new drawing, from the template file when there is one, named DrawingN.dwg until it is
        /// saved; it becomes active.
        /// </summary>
        public Document Add(string templateFileName)
        {
            Database db;
            if (!string.IsNullOrEmpty(templateFileName) && File.Exists(templateFileName))
            {
                db = new Database(false, true);
                db.ReadDwgFile(templateFileName, FileShare.Read, true, "");
            }
            else
            {
                db = new Database(true, true);
            }
            newDrawingCount++;
            Document doc = new Document(this, db, "Drawing" + newDrawingCount + ".dwg", false);
            AddDocument(doc);
            return doc;
        }

        private void AddDocument(Document doc)
        {
            documents.Add(doc);
            DocumentCollectionEventHandler created = DocumentCreated;
            if (created != null) created(this, new DocumentCollectionEventArgs(doc));
            Activate(doc);
        }

        internal void Activate(Document doc)
        {
            if (doc == null || doc == active || !documents.Contains(doc)) return;
            active = doc;
            HostApplicationServices.WorkingDatabase = doc.Database;
            DocumentCollectionEventHandler activated = DocumentActivated;
            if (activated != null) activated(this, new DocumentCollectionEventArgs(doc));
        }

        /// <summary>Closes a drawing: the events before, the next drawing becomes active, the event after.</summary>
        internal void Close(Document doc)
        {
            if (!documents.Contains(doc) || !doc.RaiseBeginDocumentClose()) return;
            DocumentCollectionEventHandler toBeDestroyed = DocumentToBeDestroyed;
            if (toBeDestroyed != null) toBeDestroyed(this, new DocumentCollectionEventArgs(doc));
            documents.Remove(doc);
            string name = doc.Name;
            if (active == doc)
            {
                active = null;
                if (HostApplicationServices.WorkingDatabase == doc.Database)
                    HostApplicationServices.WorkingDatabase = null;
            }
            doc.Database.Dispose();
            // The next drawing is active by the time DocumentDestroyed is raised: its handlers work in it.
            if (active == null && documents.Count > 0) Activate(documents[documents.Count - 1]);
            DocumentDestroyedEventHandler destroyed = DocumentDestroyed;
            if (destroyed != null) destroyed(this, new DocumentDestroyedEventArgs(name));
        }

        private static bool SamePath(string a, string b)
        {
            try
            {
                return string.Equals(Path.GetFullPath(a.Replace('\\', '/')), Path.GetFullPath(b.Replace('\\', '/')), StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return string.Equals(a, b, StringComparison.Ordinal);
            }
        }
    }
}
