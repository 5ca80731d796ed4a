/*
 * Checks start-up and two simple commands through ProgramHost. After Start the plug-in must have
 * printed its start message and taken the project path, drawing list, equipment catalogue and
 * device symbols. The project manager and about commands must open their windows.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TelroVex.Tests
{
    // The plug-in starts from its host and opens the project that GlobalBC names.
    public class StartTests
    {
        [Fact]
        public void Initialize_OpensTheProjectNamedInGlobalBC()
        {
            ProgramHost.Start();
            Assert.Contains("Start TelroVex...", ProgramHost.Output.ToString());
            Assert.Equal(ProgramHost.ProjectPath, Globals.project_path);
            Assert.Contains("Plan1.dwg", Globals.DwgList);
            Assert.NotNull(Globals.xmlEquipment.SelectSingleNode("//equipment[@id='2100000001']"));
            Assert.Contains(Globals.UgoList, u => u.PositName == "ППК1");
        }

        [Fact]
        public void ProjectManager_AfterExpiry_ShowsOnlyTheUpdateMessage()
        {
            // After expiry the command must open only UpdateError and never the project window.
            ProgramHost.Run("tordezo-project-manager");
            Assert.NotNull(ProgramHost.Form<UpdateError>());
            Assert.Null(ProgramHost.Form<FrmProjectOpen>());
            // Closing the forms keeps this window from being found by later tests.
            ProgramHost.CloseForms();
        }

        [Fact]
        public void About_OpensTheAboutBox()
        {
            ProgramHost.Run("tordezo-about");
            Assert.NotNull(ProgramHost.Form<FrmAbout>());
            ProgramHost.CloseForms();
        }
    }
}
