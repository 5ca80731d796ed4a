// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.ApplicationServices), written for this project.
// CommandLine is the stand-in's own part (the real API has no such class): the one queue of typed
// lines that the host fills from standard input and a test fills with its own lines, and the
// output that Editor.WriteMessage writes to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// The command line: typed lines wait here until a command name or a prompt takes them.
    /// A prompt with no line left answers Cancel, unless the host keeps the input open, when it
    /// waits for the next line and keeps the WinForms messages flowing meanwhile.
    /// </summary>
    public static class CommandLine
    {
        private static readonly LinkedList<string> lines = new LinkedList<string>();
        private static readonly Queue<string> sent = new Queue<string>();
        private static TextWriter output;
        private static volatile bool inputOpen;

        /// <summary>Where the editor's messages and prompts go (Console.Out unless set).</summary>
        public static TextWriter Output
        {
            get { return output ?? Console.Out; }
            set { output = value; }
        }

        /// <summary>
        /// True while more lines can come (the host's standard input is open): a prompt then waits
        /// for a line instead of answering Cancel.
        /// </summary>
        public static bool InputOpen
        {
            get { return inputOpen; }
            set { inputOpen = value; }
        }

        /// <summary>True while a prompt is waiting for a line.</summary>
        public static bool PromptWaiting { get; private set; }

        /// <summary>Puts a line at the end of the queue.</summary>
        public static void Add(string line)
        {
            lock (lines) lines.AddLast(line ?? "");
        }

        /// <summary>Drops every waiting line (typed or sent).</summary>
        public static void Clear()
        {
            lock (lines)
            {
                lines.Clear();
                sent.Clear();
            }
        }

        /// <summary>
        /// Takes the next line between commands (the host takes command names this way): the
        /// lines sent by code (SendStringToExecute) come before the typed ones.
        /// </summary>
        public static bool TryTake(out string line)
        {
            lock (lines)
            {
                if (sent.Count > 0) { line = sent.Dequeue(); return true; }
                return TakeTyped(out line);
            }
        }

        private static bool TakeTyped(out string line)
        {
            lock (lines)
            {
                if (lines.Count == 0) { line = null; return false; }
                line = lines.First.Value;
                lines.RemoveFirst();
                return true;
            }
        }

        /// <summary>
        /// A line sent by code: while a prompt waits (the code runs from a dialog or an event) the
        /// prompt takes it next; otherwise it runs when the current command has ended.
        /// </summary>
        internal static void Send(string line)
        {
            lock (lines)
            {
                if (PromptWaiting) lines.AddFirst(line);
                else sent.Enqueue(line);
            }
        }

        /// <summary>
        /// The answer to a prompt: the next line, or null when there is none and none can come
        /// (the prompt then answers Cancel).
        /// </summary>
        internal static string ReadAnswer()
        {
            string line;
            if (TakeTyped(out line)) return line;
            if (!inputOpen) return null;
            bool outer = PromptWaiting;
            PromptWaiting = true;
            try
            {
                while (true)
                {
                    if (TakeTyped(out line)) return line;
                    if (!inputOpen) return null;
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(15);
                }
            }
            finally
            {
                PromptWaiting = outer;
            }
        }

        /// <summary>
        /// The host's commands: gives the body of the command with this global name (upper case,
        /// without "_" or "."), or null for a name the host does not know.
        /// </summary>
        public static Func<string, Action> CommandResolver { get; set; }

        /// <summary>
        /// Runs a command in a document as the host does: CommandInProgress names it while it
        /// runs, then the document raises CommandEnded, or CommandCancelled if the command threw.
        /// </summary>
        public static void Run(Document document, string globalName, Action body)
        {
            string name = globalName.ToUpperInvariant();
            string previous = document == null ? null : document.CommandInProgress;
            if (document != null) document.CommandInProgress = name;
            bool failed = true;
            try
            {
                body();
                failed = false;
            }
            finally
            {
                if (document != null)
                {
                    document.CommandInProgress = previous ?? "";
                    document.RaiseCommandEnded(name, failed);
                }
            }
        }

        /// <summary>Runs a host command from code, its answers first in the queue; false when it is unknown.</summary>
        internal static bool RunCommand(string name, IList<string> answers)
        {
            Func<string, Action> resolver = CommandResolver;
            Action body = resolver == null ? null : resolver(name);
            if (body == null) return false;
            AddFirst(answers);
            Run(Core.Application.DocumentManager.MdiActiveDocument, name, body);
            return true;
        }

        /// <summary>Puts lines at the front of the queue, before the lines already waiting.</summary>
        public static void AddFirst(IList<string> firstLines)
        {
            lock (lines)
            {
                for (int i = firstLines.Count - 1; i >= 0; i--) lines.AddFirst(firstLines[i] ?? "");
            }
        }

        /// <summary>Writes text to the output as it is (the editor adds no line breaks of its own).</summary>
        internal static void Write(string text)
        {
            TextWriter w = Output;
            lock (w)
            {
                w.Write(text);
                w.Flush();
            }
        }
    }
}
