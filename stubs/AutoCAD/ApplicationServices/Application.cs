// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.ApplicationServices), written for this project.
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The host application under its older name: every member forwards to Core.Application.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager
        {
            get { return Core.Application.DocumentManager; }
        }

        public static object Preferences
        {
            get { return Core.Application.Preferences; }
        }

        public static event SystemVariableChangedEventHandler SystemVariableChanged
        {
            add { Core.Application.SystemVariableChanged += value; }
            remove { Core.Application.SystemVariableChanged -= value; }
        }

        public static object GetSystemVariable(string name)
        {
            return Core.Application.GetSystemVariable(name);
        }

        public static void SetSystemVariable(string name, object value)
        {
            Core.Application.SetSystemVariable(name, value);
        }

        public static void ShowModelessDialog(Form formToShow)
        {
            Core.Application.ShowModelessDialog(formToShow);
        }

        public static DialogResult ShowModalDialog(Form formToShow)
        {
            return Core.Application.ShowModalDialog(formToShow);
        }

        public static void ShowAlertDialog(string message)
        {
            Core.Application.ShowAlertDialog(message);
        }

        public static void DoEvents()
        {
            Core.Application.DoEvents();
        }

        public static void LoadPartialMenu(string partialMenuFile)
        {
            Core.Application.LoadPartialMenu(partialMenuFile);
        }

        public static void UnloadPartialMenu(string partialMenuFile)
        {
            Core.Application.UnloadPartialMenu(partialMenuFile);
        }

        public static void ReloadAllMenus()
        {
            Core.Application.ReloadAllMenus();
        }
    }
}
