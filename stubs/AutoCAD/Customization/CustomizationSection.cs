// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Customization), written for this project.
// The stand-in has no menu files: a section keeps its macros and workspace settings in memory.
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.AutoCAD.Customization
{
    /// <summary>
    /// A menu customisation file. The main menu's section (MENUNAME.cuix) lists the partial menus
    /// loaded into it; a partial menu's section lists none.
    /// </summary>
    public class CustomizationSection
    {
        private readonly string cuiFileName;
        private readonly Dictionary<string, MenuMacro> macros = new Dictionary<string, MenuMacro>(StringComparer.OrdinalIgnoreCase);
        private readonly List<WorkspacePopup> popups = new List<WorkspacePopup>();

        public CustomizationSection(string fileName)
        {
            cuiFileName = fileName;
        }

        public string CUIFileName
        {
            get { return cuiFileName; }
        }

        /// <summary>The partial menu files of this (main) menu.</summary>
        public List<string> PartialCuiFiles
        {
            get
            {
                string menuName = Convert.ToString(ApplicationServices.Core.Application.GetSystemVariable("MENUNAME"));
                bool isMain = string.Equals(Path.GetFileNameWithoutExtension(cuiFileName.Replace('\\', '/')), menuName, StringComparison.OrdinalIgnoreCase);
                return isMain ? new List<string>(ApplicationServices.Core.Application.PartialMenus) : new List<string>();
            }
        }

        /// <summary>The macro with this element id (made on first request).</summary>
        public MenuMacro getMenuMacro(string elementId)
        {
            MenuMacro macro;
            if (!macros.TryGetValue(elementId, out macro))
            {
                macro = new MenuMacro(elementId);
                macros.Add(elementId, macro);
            }
            return macro;
        }

        /// <summary>Places a menu (popup) into a workspace at the given position.</summary>
        public void UpdateWSPop(string menuElementId, string workspaceName, string ribbonElementId, int index)
        {
            popups.RemoveAll(p => p.MenuElementId == menuElementId && p.WorkspaceName == workspaceName);
            popups.Add(new WorkspacePopup(menuElementId, workspaceName, ribbonElementId, index));
        }

        /// <summary>Marks the workspace changes as complete.</summary>
        public void UpdateWorkspaceComplete()
        {
            WorkspaceComplete = true;
        }

        /// <summary>Sets which workspace is current and whether it is the default one.</summary>
        public void UpdateWorkspaceConfig(string workspaceName, bool current, bool isDefault)
        {
            if (current) CurrentWorkspace = workspaceName;
            if (isDefault) DefaultWorkspace = workspaceName;
        }

        public bool WorkspaceComplete { get; private set; }

        public string CurrentWorkspace { get; private set; }

        public string DefaultWorkspace { get; private set; }

        /// <summary>Keeps the changes (the stand-in writes no menu file).</summary>
        public bool Save()
        {
            return true;
        }

        private sealed class WorkspacePopup
        {
            public WorkspacePopup(string menuElementId, string workspaceName, string ribbonElementId, int index)
            {
                MenuElementId = menuElementId;
                WorkspaceName = workspaceName;
                RibbonElementId = ribbonElementId;
                Index = index;
            }

            public string MenuElementId;
            public string WorkspaceName;
            public string RibbonElementId;
            public int Index;
        }
    }

    /// <summary>A menu macro: its element id and the macro itself.</summary>
    public class MenuMacro
    {
        internal MenuMacro(string elementId)
        {
            ElementID = elementId;
            macro = new Macro();
        }

        public string ElementID { get; private set; }

        public Macro macro;
    }

    /// <summary>The command a macro runs and its button images.</summary>
    public class Macro
    {
        public string Command { get; set; }
        public string SmallImage { get; set; }
        public string LargeImage { get; set; }
    }
}
