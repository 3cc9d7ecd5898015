using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace QuadaBex.Tests
{
    /// <summary>
    /// Programming a board, from the wizard and unattended from the command line
    /// </summary>
    public class ProgrammingTests
    {
        [Fact]
        public void TheWizardProgramsTheBoardAndShowsSuccess()
        {
            string portsFile = Ui.PlugPorts();
            // A whole number of XMODEM blocks; the unattended test sends one that is not
            string firmware = Ui.FirmwareFile(64 * 1024);
            using (Devices board = Devices.PlugBoard(portsFile, "DRV0201"))
            {
                Ui.OnOwnThread(delegate
                {
                    MainForm wizard = ReadyToProgram(firmware, "DRV0201");
                    ProgrammerWrapper engine = Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine");
                    // A set keeps each distinct status text once, so texts that repeat or arrive
                    // in a different order do not change the result.
                    HashSet<string> statusTexts = new HashSet<string>();
                    Label status = Ui.Get<Label>(wizard, "lblProgrammingStatus");
                    status.TextChanged += delegate { statusTexts.Add(status.Text); };

                    Ui.AnswerNextDialog("Yes");
                    Ui.Get<Button>(wizard, "buProgram").PerformClick();
                    // Programming 64 KiB can take far longer than the default 20 s wait, so the
                    // limit here is 60 s.
                    Ui.WaitFor(() => Ui.Get<TabControl>(wizard, "tabProcess").SelectedTab == Ui.Get<TabPage>(wizard, "tabFinish"), 60000);

                    Assert.True(engine.LastProgrammingSuccessfull);
                    Assert.Equal(Ui.Text("Success"), Ui.Get<Label>(wizard, "lblFinalSay").Text);
                    // The status label must have shown exactly these three texts during the run,
                    // and nothing else.
                    Assert.Equal(new HashSet<string> { Ui.Text("UpgradePreparing"), Ui.Text("UpgradeRunning"), Ui.Text("UpgradeVerifying") }, statusTexts);
                    Assert.Equal(0, Ui.Get<TabPage>(wizard, "tabDevice").ImageIndex);
                    Assert.Contains("DRV0201", Ui.DeviceListEntries(wizard));
                    Ui.Close(wizard);
                });
                // The board's flash must match the firmware byte for byte, with no padding,
                // because the size is a whole number of blocks.
                Assert.Equal(File.ReadAllBytes(firmware), File.ReadAllBytes(board.Flash));
            }
        }

        [Fact]
        public void ProgramIsRefusedUntilAFileAndABoardAreChosenAndNoStartsNothing()
        {
            string portsFile = Ui.PlugPorts();
            string firmware = Ui.FirmwareFile(1000);
            using (Devices board = Devices.PlugBoard(portsFile, "DRV0202"))
            {
                Ui.OnOwnThread(delegate
                {
                    MainForm wizard = Ui.OpenWizard();
                    TabControl tabs = Ui.Get<TabControl>(wizard, "tabProcess");
                    // The Program tab asks for programming as soon as it is clicked
                    tabs.SelectedTab = Ui.Get<TabPage>(wizard, "tabProgramming");
                    Assert.Equal(Ui.Text("ErrFirmwareFileMustBeSelected"), Ui.Status(wizard));
                    Ui.ChooseFile(wizard, firmware);
                    Ui.Get<Button>(wizard, "buFileNext").PerformClick();
                    tabs.SelectedTab = Ui.Get<TabPage>(wizard, "tabProgramming");
                    Assert.Equal(Ui.Text("ErrDeviceMustBeSelected"), Ui.Status(wizard));
                    // A refused switch to Programming lands on the Device tab, the first step not
                    // yet done.
                    Assert.Same(Ui.Get<TabPage>(wizard, "tabDevice"), tabs.SelectedTab);
                    Ui.Close(wizard);

                    wizard = ReadyToProgram(firmware, "DRV0202");
                    // The answer is armed before the tab switch, because the switch opens the
                    // modal confirmation and blocks until it is answered.
                    Func<string> confirmation = Ui.AnswerNextDialog("No");
                    Ui.Get<TabControl>(wizard, "tabProcess").SelectedTab = Ui.Get<TabPage>(wizard, "tabProgramming");
                    Assert.Equal(Ui.Text("ConfirmProgramDialogTitleBar"), confirmation());
                    // A one-second pause that never fails: it pumps messages so that a worker
                    // started by mistake would have time to show up as Programming.
                    Ui.WaitFor(() => false, 1000, false);
                    Assert.False(Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine").Programming);
                    // After No, the wizard stays on the Information tab where ReadyToProgram left
                    // it.
                    Assert.Same(Ui.Get<TabPage>(wizard, "tabInformation"), Ui.Get<TabControl>(wizard, "tabProcess").SelectedTab);
                    Ui.Close(wizard);
                });
                Assert.Equal(0, new FileInfo(board.Flash).Length);
            }
        }

        [Fact]
        public void ClosingWhileProgrammingAsksFirstAndYesStopsTheWorker()
        {
            string portsFile = Ui.PlugPorts();
            // 512 KiB keeps programming running long enough to close the window partway through.
            string firmware = Ui.FirmwareFile(512 * 1024);
            using (Devices.PlugBoard(portsFile, "DRV0203"))
            {
                Ui.OnOwnThread(delegate
                {
                    MainForm wizard = ReadyToProgram(firmware, "DRV0203");
                    ProgrammerWrapper engine = Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine");
                    Ui.AnswerNextDialog("Yes");
                    Ui.Get<Button>(wizard, "buProgram").PerformClick();
                    Ui.WaitFor(() => engine.PercentageCompleted > 1);

                    // Answering No to the close warning must leave programming running: progress
                    // has to climb more than one further point after the refusal.
                    Func<string> warning = Ui.AnswerNextDialog("No");
                    wizard.Close();
                    Assert.Equal(Ui.Text("ConfirmCloseWarningDialogTitleBar"), warning());
                    double percentage = engine.PercentageCompleted;
                    Ui.WaitFor(() => engine.PercentageCompleted > percentage + 1);
                    Assert.True(wizard.Visible);

                    Ui.AnswerNextDialog("Yes");
                    wizard.Close();
                    // Close returns only after the Yes answer, by which time the form is disposed
                    // and the worker thread has stopped; the Programming flag stays set.
                    Assert.True(wizard.IsDisposed);
                    Assert.True(engine.ThreadStopped);
                    Assert.True(engine.Programming);
                });
            }
        }

        [Fact]
        public void UnattendedProgrammingProgramsTheBoardAndExitsZero()
        {
            string portsFile = Ui.PlugPorts();
            // Not a whole number of XMODEM blocks: the last block is padded with zeros
            string firmware = Ui.FirmwareFile(1000);
            using (Devices board = Devices.PlugBoard(portsFile, "DRV0204", "--bootloader"))
            {
                string log;
                Assert.Equal(0, RunUnattended(firmware, "DRV0204", out log));
                // 1000 bytes copied into a zeroed 1024-byte array gives the expected flash: the
                // data followed by 24 zero bytes.
                byte[] expected = new byte[1024];
                File.ReadAllBytes(firmware).CopyTo(expected, 0);
                Assert.Equal(expected, File.ReadAllBytes(board.Flash));
                // 1024 bytes in 8 blocks means 128 bytes per block: 7 full blocks plus one block
                // holding the last 104 bytes and 24 bytes of padding.
                Assert.Contains("XmodemBlcmd: Transfer Block Count: 8", log);
            }
        }

        [Theory]
        [InlineData("serial number not found", 2)]
        [InlineData("file missing", 3)]
        [InlineData("board does not answer", 4)]
        public void UnattendedProgrammingExitsWithTheCodeOfWhatWentWrong(string fault, int exitCode)
        {
            string portsFile = Ui.PlugPorts();
            string firmware = Ui.FirmwareFile(1000);
            string port = Path.Combine(Ui.TempFolder(), "ttySilent");
            // The ports file lists DRV0205 on a port whose other end never answers.
            File.AppendAllText(portsFile, Ui.DravilioPort(port, "DRV0205") + "\n");
            using (Devices.Silent(port))
            {
                string log;
                // Each fault changes one input: an unknown serial number, a firmware path with
                // .missing appended, or the correct inputs aimed at the silent port.
                Assert.Equal(exitCode, RunUnattended(fault == "file missing" ? firmware + ".missing" : firmware, fault == "serial number not found" ? "DRV0299" : "DRV0205", out log));
            }
        }

        /// <summary>
        /// The wizard with the firmware chosen and the board selected and ready, on the
        /// Information tab
        /// </summary>
        private static MainForm ReadyToProgram(string firmware, string serialNumber)
        {
            MainForm wizard = Ui.OpenWizard();
            ProgrammerWrapper engine = Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine");
            Ui.ChooseFile(wizard, firmware);
            // Each step is awaited before its Next click, because Next refuses to advance until
            // the step before it is done.
            Ui.WaitFor(() => engine.FileVerified);
            Ui.Get<Button>(wizard, "buFileNext").PerformClick();
            Ui.Get<ComboBox>(wizard, "comboBoxDeviceList").SelectedItem = serialNumber;
            Ui.WaitFor(() => engine.DeviceReady);
            Ui.Get<Button>(wizard, "buDeviceNext").PerformClick();
            return wizard;
        }

        /// <summary>
        /// Runs the built program unattended in a folder of its own; log is its eventlog.csv
        /// </summary>
        private static int RunUnattended(string firmware, string serialNumber, out string log)
        {
            // A new working folder per run, so the eventlog.csv read afterwards belongs to this
            // run only.
            string folder = Ui.TempFolder();
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuadaBex.exe") + "\" /F \"" + firmware + "\" /S " + serialNumber);
            start.UseShellExecute = false;
            start.WorkingDirectory = folder;
            using (Process program = Process.Start(start))
            {
                // WaitForExit returns false when the 60 s pass, so a hung program fails the test
                // instead of stalling it.
                Assert.True(program.WaitForExit(60000), "The program did not exit");
                log = File.ReadAllText(Path.Combine(folder, "eventlog.csv"));
                return program.ExitCode;
            }
        }
    }
}
