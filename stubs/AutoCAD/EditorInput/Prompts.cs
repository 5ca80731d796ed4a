// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.EditorInput), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
    }

    /// <summary>One keyword of a prompt: the name the code sees and the name the user types.</summary>
    public class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName)
        {
            GlobalName = globalName;
            LocalName = localName;
            DisplayName = displayName;
        }

        public string GlobalName { get; private set; }
        public string LocalName { get; private set; }
        public string DisplayName { get; private set; }
    }

    public class KeywordCollection : IEnumerable
    {
        private readonly List<Keyword> keywords = new List<Keyword>();

        public void Add(string globalName)
        {
            Add(globalName, globalName, globalName);
        }

        public void Add(string globalName, string localName)
        {
            Add(globalName, localName, localName);
        }

        public void Add(string globalName, string localName, string displayName)
        {
            keywords.Add(new Keyword(globalName, localName, displayName));
        }

        internal void Clear()
        {
            keywords.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return keywords.GetEnumerator();
        }

        /// <summary>
        /// The keyword a typed line names: its local or global name (or "_" + global name), or
        /// else the one keyword whose local name starts with the text; null when none fits.
        /// </summary>
        internal Keyword Match(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            string t = text.Trim();
            if (t.Length == 0) t = text;
            foreach (Keyword k in keywords)
            {
                if (string.Equals(k.LocalName, t, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(k.GlobalName, t, StringComparison.OrdinalIgnoreCase)
                    || string.Equals("_" + k.GlobalName, t, StringComparison.OrdinalIgnoreCase))
                    return k;
            }
            Keyword found = null;
            foreach (Keyword k in keywords)
            {
                if (k.LocalName == null) continue;
                if (k.LocalName.StartsWith(t, StringComparison.OrdinalIgnoreCase))
                {
                    if (found != null) return null;
                    found = k;
                }
            }
            return found;
        }
    }

    /// <summary>What every prompt has: its message and its keywords.</summary>
    public abstract class PromptOptions
    {
        private readonly KeywordCollection keywords = new KeywordCollection();

        protected PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public KeywordCollection Keywords
        {
            get { return keywords; }
        }

        /// <summary>
        /// Sets the message and the keywords at once: globalKeywords are the global names, space
        /// separated, in the order the [a/b] part of the message lists their local names.
        /// </summary>
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            keywords.Clear();
            string[] globals = (globalKeywords ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] locals = globals;
            int open = messageAndKeywords.IndexOf('[');
            int close = open < 0 ? -1 : messageAndKeywords.IndexOf(']', open);
            if (close > open)
            {
                string[] l = messageAndKeywords.Substring(open + 1, close - open - 1).Split('/');
                if (l.Length == globals.Length) locals = l;
            }
            for (int i = 0; i < globals.Length; i++) keywords.Add(globals[i], locals[i].Trim(), locals[i].Trim());
            Message = messageAndKeywords;
        }

        /// <summary>The text shown on the command line for this prompt.</summary>
        internal string PromptText()
        {
            return Message ?? "";
        }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message)
        {
            AllowNone = false;
        }

        public PromptPointOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords)
        {
            SetMessageAndKeywords(messageAndKeywords, globalKeywords);
        }

        public bool AllowNone { get; set; }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }

        public bool AllowSpaces { get; set; }
    }

    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }

        public bool AllowNone { get; set; }

        /// <summary>The value shown as the default (Enter takes it only where the prompt allows None).</summary>
        public int DefaultValue { get; set; }
    }

    public class PromptSelectionOptions : IDisposable
    {
        private readonly KeywordCollection keywords = new KeywordCollection();

        public PromptSelectionOptions() { }

        public string MessageForAdding { get; set; }
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }

        public KeywordCollection Keywords
        {
            get { return keywords; }
        }

        /// <summary>The options hold nothing to release.</summary>
        public void Dispose() { }
    }

    /// <summary>The answer to a prompt: how it ended and, for a keyword or text, what was given.</summary>
    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult ?? "";
        }

        public PromptStatus Status { get; private set; }

        public string StringResult { get; private set; }

        public override string ToString()
        {
            return "(" + Status + "," + StringResult + ")";
        }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string stringResult, Point3d value) : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; private set; }
    }

    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, string stringResult, int value) : base(status, stringResult)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string stringResult, double value) : base(status, stringResult)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; private set; }

        /// <summary>The selected objects, or null when the status is not OK.</summary>
        public SelectionSet Value { get; private set; }
    }
}
