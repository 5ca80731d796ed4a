// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.ApplicationServices.Core), written for this project.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>
    /// The running host: its documents, its system variables and its dialogs.
    /// Autodesk.AutoCAD.ApplicationServices.Application forwards every member here.
    /// </summary>
    public static class Application
    {
        private static readonly DocumentCollection documentManager = new DocumentCollection();
        private static readonly AcadPreferences preferences = new AcadPreferences();

        // System variables the code reads, with the host's default values and types
        // (a set value is converted to the type of the default).
        private static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "CMDECHO", (short)1 },
            { "COLORTHEME", (short)0 },
            { "DIMBLK", "" },
            { "DYNMODE", (short)3 },
            { "INSUNITS", (short)4 },
            { "LUNITS", (short)2 },
            { "LUPREC", (short)4 },
            { "MEASUREMENT", (short)1 },
            { "MENUNAME", "acad" },
            { "OSMODE", (short)4133 },
            { "PICKBOX", (short)3 },
            { "SELECTIONCYCLING", (short)2 },
            { "UNDOCTL", (short)21 },
            { "WIPEOUTFRAME", (short)1 },
        };

        public static DocumentCollection DocumentManager
        {
            get { return documentManager; }
        }

        /// <summary>The options object the code reads by late binding (Display colours).</summary>
        public static object Preferences
        {
            get { return preferences; }
        }

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        /// <summary>
        /// The value of a system variable, or null for a name the host does not know. DBMOD tells
        /// whether the active drawing changed since it was last saved (1) or not (0).
        /// </summary>
        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "DBMOD", StringComparison.OrdinalIgnoreCase))
            {
                Document doc = documentManager.MdiActiveDocument;
                return (short)(doc != null && doc.IsModified ? 1 : 0);
            }
            lock (systemVariables)
            {
                object value;
                return systemVariables.TryGetValue(name, out value) ? value : null;
            }
        }

        /// <summary>Sets a system variable and raises SystemVariableChanged when its value changes.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            if (name == null) throw new ArgumentNullException("name");
            bool changed;
            lock (systemVariables)
            {
                object old;
                if (systemVariables.TryGetValue(name, out old) && old != null && value != null && old.GetType() != value.GetType())
                {
                    try { value = Convert.ChangeType(value, old.GetType(), System.Globalization.CultureInfo.InvariantCulture); }
                    catch (Exception) { throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Invalid value for " + name); }
                }
                changed = old == null || !old.Equals(value);
                systemVariables[name] = value;
            }
            if (changed)
            {
                SystemVariableChangedEventHandler handler = SystemVariableChanged;
                if (handler != null) handler(null, new SystemVariableChangedEventArgs(name.ToUpperInvariant(), true));
            }
        }

        /// <summary>Shows a form as a modeless dialog of the host: it stays up while commands run.</summary>
        public static void ShowModelessDialog(Form formToShow)
        {
            formToShow.Show();
        }

        /// <summary>Shows a form as a modal dialog and returns how it was closed.</summary>
        public static DialogResult ShowModalDialog(Form formToShow)
        {
            return formToShow.ShowDialog();
        }

        /// <summary>Shows a message box with the text (and writes the text to the command line too).</summary>
        public static void ShowAlertDialog(string message)
        {
            CommandLine.Write("\n" + message + "\n");
            MessageBox.Show(message);
        }

        /// <summary>Lets the WinForms messages waiting in the queue be handled.</summary>
        public static void DoEvents()
        {
            System.Windows.Forms.Application.DoEvents();
        }

        private static readonly List<string> partialMenus = new List<string>();

        /// <summary>The partial menu files loaded into the main menu, in load order.</summary>
        internal static List<string> PartialMenus
        {
            get { return partialMenus; }
        }

        /// <summary>Adds a partial menu file to the main menu (once).</summary>
        public static void LoadPartialMenu(string partialMenuFile)
        {
            if (!partialMenus.Exists(m => string.Equals(m, partialMenuFile, StringComparison.OrdinalIgnoreCase)))
                partialMenus.Add(partialMenuFile);
        }

        /// <summary>Removes a partial menu file from the main menu.</summary>
        public static void UnloadPartialMenu(string partialMenuFile)
        {
            partialMenus.RemoveAll(m => string.Equals(m, partialMenuFile, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Reloads the menus: the stand-in has no menus to show, so this only says it did.</summary>
        public static void ReloadAllMenus()
        {
            CommandLine.Write("\nMenus reloaded.\n");
        }
    }
}
