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
            workspaceComplete = true;
        }

        /// <summary>Sets which workspace is current and whether it is the default one.</summary>
        public void UpdateWorkspaceConfig(string workspaceName, bool current, bool isDefault)
        {
            if (current) currentWorkspace = workspaceName;
            if (isDefault) defaultWorkspace = workspaceName;
        }

        private bool workspaceComplete;
        private string currentWorkspace;
        private string defaultWorkspace;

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

    /// <summary>A menu macro, found by its element id.</summary>
    public class MenuMacro
    {
        internal MenuMacro(string elementId)
        {
            this.elementId = elementId;
            macro = new Macro();
        }

        private readonly string elementId;

        public Macro macro;
    }

    /// <summary>A macro's button images.</summary>
    public class Macro
    {
        public string SmallImage { get; set; }
        public string LargeImage { get; set; }
    }
}
