/*
 * Tests the wizard's start-up, its choice of firmware file and the order in which its tabs may be
 * entered. Most tests open the form directly on their own thread through Ui.OpenWizard. The
 * start-up test instead calls Program.Main by reflection and inspects the window from a timer,
 * because Main does not return while the window stays open. The last test drives FileProcessingStm
 * by itself to check the size limit without a window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuadaBex.FileClasses;
using Xunit;

namespace QuadaBex.Tests
{
    /// <summary>
    /// Start, file choice and the tab rules of the wizard
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void StartOpensTheWizardAndLogsTheSession()
        {
            Ui.PlugPorts();
            string folder = Ui.TempFolder();
            string workingDirectory = Environment.CurrentDirectory;
            string title = null;
            int tabs = 0;
            int images = 0;
            string fileTabHeader = null;
            int exitCode = -1;
            Ui.OnOwnThread(delegate
            {
                // This Timer is the Windows Forms one, so its Tick runs inside the message loop
                // that Main starts on this thread.
                Timer look = new Timer();
                look.Interval = 100;
                look.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // Only a window of this thread: one that a failed test left open is not the one Main opened
                        if (form is MainForm && form.Visible && !form.InvokeRequired)
                        {
                            look.Stop();
                            title = form.Text;
                            tabs = Ui.Get<TabControl>(form, "tabProcess").TabCount;
                            images = Ui.Get<ImageList>(form, "ProgressImages").Images.Count;
                            fileTabHeader = Ui.Get<Label>(form, "lblFileTabHeader").Text;
                            // Closing the window ends Main's message loop, so the Invoke call
                            // below returns with Main's exit code.
                            form.Close();
                            return;
                        }
                    }
                };
                look.Start();
                // Main writes eventlog.csv in the working directory, so the directory points at
                // the test's folder until Main returns.
                Environment.CurrentDirectory = folder;
                try
                {
                    exitCode = (int)typeof(MainForm).Assembly.GetType("QuadaBex.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
                }
                finally
                {
                    Environment.CurrentDirectory = workingDirectory;
                    // Trace.Listeners is shared across the process, so a listener named logfile
                    // left in place would keep writing into this test's folder during later tests.
                    Trace.Listeners.Remove("logfile");
                }
            });

            Assert.Equal(0, exitCode);
            // The title is QuadaBex followed directly by the assembly's informational version,
            // with no space between.
            Assert.Equal("QuadaBex" + typeof(MainForm).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion, title);
            Assert.Equal(5, tabs);
            Assert.Equal(10, images);
            Assert.Equal("File", fileTabHeader);
            string log = File.ReadAllText(Path.Combine(folder, "eventlog.csv"));
            Assert.Contains("QuadaBex Version ", log);
            // Both patterns require the value to run up to a closing quote, so an empty processor
            // name or a RAM figure with units or text fails.
            Assert.Matches("Processor: [^\"]+\"", log);
            Assert.Matches("RAM: [0-9]+\"", log);
        }

        [Fact]
        public void ChoosingAFileMarksTheFileTabAndTheEngineVerifiesIt()
        {
            Ui.PlugPorts();
            string firmware = Ui.FirmwareFile(300);
            Ui.OnOwnThread(delegate
            {
                MainForm wizard = Ui.OpenWizard();
                Ui.ChooseFile(wizard, firmware);
                ProgrammerWrapper engine = Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine");
                Ui.WaitFor(() => engine.FileVerified);
                Assert.Equal(firmware, engine.Filename);
                // Image 1 on the File tab marks a file that was accepted.
                Assert.Equal(1, Ui.Get<TabPage>(wizard, "tabFile").ImageIndex);
                Ui.Close(wizard);
            });
        }

        [Theory]
        [InlineData("missing", "ErrFileNotFound")]
        [InlineData("too large", "ErrFileTooLarge")]
        [InlineData("unreadable", "ErrFileAccess")]
        public void AFileTheEngineCannotUseShowsItsMessageAndTheFailImage(string kind, string message)
        {
            Ui.PlugPorts();
            // 1 MiB plus one byte is one byte over the limit that the last test loads, so this
            // size triggers the too-large case; the other two cases replace the file.
            string path = Ui.FirmwareFile(1024 * 1024 + 1);
            if (kind == "missing")
            {
                File.Delete(path);
            }
            else if (kind == "unreadable")
            {
                // A folder cannot be opened as a file, even by root
                path = Path.GetDirectoryName(path);
            }
            Ui.OnOwnThread(delegate
            {
                MainForm wizard = Ui.OpenWizard();
                // What the File tab's dialog hands on once a file is chosen
                Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine").Filename = path;
                Ui.WaitFor(() => Ui.Status(wizard) == Ui.Text(message));
                // Image 2 is the failure mark, as opposed to 1 for an accepted file.
                Assert.Equal(2, Ui.Get<TabPage>(wizard, "tabFile").ImageIndex);
                Assert.False(Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine").FileVerified);
                Ui.Close(wizard);
            });
        }

        [Fact]
        public void TabsAndNextButtonsRefuseAStepUntilTheOneBeforeIsDone()
        {
            // The list gets a DRV0001 entry whose port path has no device behind it.
            Ui.PlugPorts(Ui.DravilioPort("/tmp/quadabex-no-such-port", "DRV0001"));
            string firmware = Ui.FirmwareFile(300);
            Ui.OnOwnThread(delegate
            {
                MainForm wizard = Ui.OpenWizard();
                TabControl tabs = Ui.Get<TabControl>(wizard, "tabProcess");
                TabPage tabFile = Ui.Get<TabPage>(wizard, "tabFile");
                TabPage tabDevice = Ui.Get<TabPage>(wizard, "tabDevice");

                tabs.SelectedTab = tabDevice;
                Assert.Same(tabFile, tabs.SelectedTab);
                Assert.Equal(Ui.Text("ErrFirmwareFileMustBeSelected"), Ui.Status(wizard));
                tabs.SelectedTab = Ui.Get<TabPage>(wizard, "tabFinish");
                Assert.Same(tabFile, tabs.SelectedTab);
                // Skipping ahead to Finish gives its own message, but the wizard still falls back
                // to the File tab.
                Assert.Equal(Ui.Text("ErrNotYetProgrammed"), Ui.Status(wizard));
                tabs.SelectedTab = Ui.Get<TabPage>(wizard, "tabInformation");
                Assert.Same(tabFile, tabs.SelectedTab);
                Assert.Equal(Ui.Text("ErrFirmwareFileMustBeSelected"), Ui.Status(wizard));
                Ui.Get<Button>(wizard, "buFileNext").PerformClick();
                Assert.Same(tabFile, tabs.SelectedTab);

                Ui.ChooseFile(wizard, firmware);
                // Next is clicked only after the File tab shows its accepted image, since an
                // earlier click would be refused.
                Ui.WaitFor(() => Ui.Get<TabPage>(wizard, "tabFile").ImageIndex == 1);
                Ui.Get<Button>(wizard, "buFileNext").PerformClick();
                Assert.Same(tabDevice, tabs.SelectedTab);
                tabs.SelectedTab = Ui.Get<TabPage>(wizard, "tabInformation");
                Assert.Same(tabDevice, tabs.SelectedTab);
                Assert.Equal(Ui.Text("ErrDeviceMustBeSelected"), Ui.Status(wizard));
                Ui.Get<Button>(wizard, "buDeviceNext").PerformClick();
                Assert.Same(tabDevice, tabs.SelectedTab);

                // Moving back to an earlier step is never refused.
                tabs.SelectedTab = tabFile;
                Assert.Same(tabFile, tabs.SelectedTab);
                Ui.Close(wizard);
            });
        }

        [Fact]
        public void AFileOfExactlyTheOneMegabyteLimitIsLoaded()
        {
            FileProcessingStm file = new FileProcessingStm();
            file.Filename = Ui.FirmwareFile(1024 * 1024);
            file.ForceInitial();
            // Ten steps limit the loop, so a state machine that never completes or reports an
            // error fails the assertion instead of hanging the test.
            for (int step = 0; step < 10 && !file.Completed && !file.Error; step++)
            {
                file.Run();
            }
            Assert.True(file.Completed);
            // A file of exactly 1 MiB is loaded whole, with no byte cut off.
            Assert.Equal(1024 * 1024, file.Firmware().Length);
            file.Dispose();
        }
    }
}
