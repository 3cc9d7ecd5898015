using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QuadaBex.DeviceClasses;
using QuadaBex.DeviceClasses.ApplicationCommands;
using QuadaBex.DeviceClasses.BootloaderCommands;
using QuadaBex.DeviceClasses.Communications;
using Xunit;

namespace QuadaBex.Tests
{
    /// <summary>
    /// Selecting a device: the engine opens its port and identifies the board behind it
    /// </summary>
    public class DeviceTests
    {
        [Fact]
        public void SelectingABoardInApplicationModeListsItsDetailsOnTheInformationTab()
        {
            string portsFile = Ui.PlugPorts();
            string firmware = Ui.FirmwareFile(300);
            using (Devices.PlugBoard(portsFile, "DRV0101", "--hardware REV-C --bootloader-part BPN-7 --bootloader-version 1.2.3.4 --firmware-part FPN-9 --firmware-version 5.6.7.258"))
            {
                Ui.OnOwnThread(delegate
                {
                    MainForm wizard = Ui.OpenWizard();
                    ProgrammerWrapper engine = Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine");
                    Ui.ChooseFile(wizard, firmware);
                    Ui.WaitFor(() => engine.FileVerified);
                    Ui.Get<Button>(wizard, "buFileNext").PerformClick();
                    // Choosing the serial number in the list is what makes the engine open the
                    // port and query the board.
                    Ui.Get<ComboBox>(wizard, "comboBoxDeviceList").SelectedItem = "DRV0101";
                    Ui.WaitFor(() => engine.DeviceReady);
                    Ui.Get<Button>(wizard, "buDeviceNext").PerformClick();

                    Assert.Same(Ui.Get<TabPage>(wizard, "tabInformation"), Ui.Get<TabControl>(wizard, "tabProcess").SelectedTab);
                    StringBuilder summary = new StringBuilder();
                    // Lines are joined with '\n', so each Contains below matches a whole value,
                    // after its label's tabs and up to the end of its line.
                    foreach (object line in Ui.Get<ListBox>(wizard, "lbSummary").Items)
                    {
                        summary.Append(line).Append('\n');
                    }
                    Assert.Contains("\t\tREV-C\n", summary.ToString());
                    Assert.Contains("\tDRV0101\n", summary.ToString());
                    Assert.Contains("\tBPN-7\n", summary.ToString());
                    // Versions arrive as eight bytes and are shown as dotted parts after a V.
                    Assert.Contains("\t\tV1.2.3.4\n", summary.ToString());
                    Assert.Contains("\tFPN-9\n", summary.ToString());
                    Assert.Contains("\t\tV5.6.7.258\n", summary.ToString());
                    Assert.Equal(Ui.Text("StatusReady"), Ui.Get<Label>(wizard, "lblStatus").Text);
                    Ui.Close(wizard);
                });
            }
        }

        [Fact]
        public void ABoardInBootloaderModeIsIdentifiedByItsBootloader()
        {
            string portsFile = Ui.PlugPorts();
            using (Devices board = Devices.PlugBoard(portsFile, "DRV0102", "--bootloader --hardware REV-B --bootloader-part BPN-8 --bootloader-version 2.0.1.3"))
            {
                Ui.WithEngine(delegate(ProgrammerWrapper engine)
                {
                    engine.ComPort = board.Port;
                    Ui.WaitFor(() => engine.DeviceReady);
                    Assert.Equal("REV-B", engine.HardwareRevision);
                    Assert.Equal("DRV0102", engine.SerialNumber);
                    Assert.Equal("BPN-8", engine.BootloaderPartNumber);
                    Assert.Equal("V2.0.1.3", engine.BootloaderVersionNumber);
                    // A board met in bootloader mode leaves the firmware part number and version
                    // empty.
                    Assert.Equal("", engine.CurrentFirmwarePartNumber);
                    Assert.Equal("", engine.CurrentFirmwareVersionNumber);
                });
            }
        }

        [Fact]
        public void APortThatCannotBeOpenedShowsDeviceBusyAndTheFailImage()
        {
            // The port path names a file that this test never creates, so opening it fails.
            Ui.PlugPorts(Ui.DravilioPort(Path.Combine(Ui.TempFolder(), "ttyGone"), "DRV0103"));
            string firmware = Ui.FirmwareFile(300);
            Ui.OnOwnThread(delegate
            {
                MainForm wizard = Ui.OpenWizard();
                Ui.ChooseFile(wizard, firmware);
                Ui.WaitFor(() => Ui.Get<TabPage>(wizard, "tabFile").ImageIndex == 1);
                Ui.Get<Button>(wizard, "buFileNext").PerformClick();
                Ui.Get<ComboBox>(wizard, "comboBoxDeviceList").SelectedItem = "DRV0103";
                Ui.WaitFor(() => Ui.Status(wizard) == Ui.Text("ErrDeviceBusy"));
                // Image 2 on the Device tab is the fail image.
                Assert.Equal(2, Ui.Get<TabPage>(wizard, "tabDevice").ImageIndex);
                Assert.False(Ui.Get<ProgrammerWrapper>(wizard, "programmingEngine").DeviceReady);
                Ui.Close(wizard);
            });
        }

        [Fact]
        public void APortWhereNothingAnswersSkipsEveryQueryAfterThreeTimeouts()
        {
            // Collects the errors the engine reports; none are expected, because silence is
            // skipped rather than reported.
            List<HandledErrorEventArgs.ErrorType> errors = new List<HandledErrorEventArgs.ErrorType>();
            using (Devices silent = Devices.Silent(Path.Combine(Ui.TempFolder(), "ttySilent")))
            {
                Ui.WithEngine(delegate(ProgrammerWrapper engine)
                {
                    engine.ComPort = silent.Port;
                    // DeviceReady still comes true: after three timeouts the remaining queries are
                    // skipped and their fields stay empty.
                    Ui.WaitFor(() => engine.DeviceReady);
                    Assert.Equal("", engine.HardwareRevision);
                    Assert.Equal("", engine.SerialNumber);
                    Assert.Equal("", engine.CurrentFirmwareVersionNumber);
                }, errors);
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void ABoardThatRefusesEveryRequestIsAskedThreeTimesThenReportedAsACommunicationsError()
        {
            List<HandledErrorEventArgs.ErrorType> errors = new List<HandledErrorEventArgs.ErrorType>();
            // Counted on the refuser thread and read only after the port has closed.
            int hardwareRequests = 0;
            using (Devices peer = Devices.Peer(Path.Combine(Ui.TempFolder(), "ttyRefusing")))
            {
                // The peer stays silent to the bootloader probe and answers each request with NAK
                Thread refuser = new Thread(delegate()
                {
                    try
                    {
                        while (true)
                        {
                            // Every request here has an empty payload, so exactly 4 bytes follow
                            // STX: the command, length 0, CRC 0 and ETX.
                            if (peer.ReadFromProgram(1)[0] == 0x02)
                            {
                                byte[] request = peer.ReadFromProgram(4);
                                hardwareRequests += (request[0] == 0x0C) ? 1 : 0;
                                // An empty reply whose last byte is NAK (0x15) in place of ACK
                                // (0x06), which refuses the request.
                                peer.SendToProgram(0x02, request[0], 0x00, 0x00, 0x15);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The port closed
                    }
                });
                refuser.IsBackground = true;
                refuser.Start();
                Ui.WithEngine(delegate(ProgrammerWrapper engine)
                {
                    engine.ComPort = peer.Port;
                    Ui.WaitFor(() => errors.Count > 0);
                    Assert.False(engine.DeviceReady);
                }, errors);
            }
            // The hardware revision is asked three times in all, and then one
            // DeviceComunicationsError ends the attempt.
            Assert.Equal(3, hardwareRequests);
            Assert.Equal(HandledErrorEventArgs.ErrorType.DeviceComunicationsError, Assert.Single(errors));
        }

        [Fact]
        public void ApplicationRequestsAreFramedWithACrcAndRepliesAreCheckedByIt()
        {
            using (Devices peer = Devices.Peer(Path.Combine(Ui.TempFolder(), "ttyPeer")))
            {
                DeviceCommunications coms = Open(peer.Port);
                ResetCmd reset = new ResetCmd(coms);
                Send(reset);
                // STX, command 0x1F, length 7, the ASCII of ZReBoot, the CRC-8 0xF2 of that
                // payload, then ETX.
                Assert.Equal(new byte[] { 0x02, 0x1F, 0x07, 0x5A, 0x52, 0x65, 0x42, 0x6F, 0x6F, 0x74, 0xF2, 0x03 }, peer.ReadFromProgram(12));

                HardwareRevisionCmd hardware = new HardwareRevisionCmd(coms);
                Send(hardware);
                // CRC-8 of an empty payload is 0, so the request is STX, 0x0C, 0, 0, ETX.
                Assert.Equal(new byte[] { 0x02, 0x0C, 0x00, 0x00, 0x03 }, peer.ReadFromProgram(5));
                // A reply of "REV" with its correct CRC 0x56, ended by ACK.
                peer.SendToProgram(0x02, 0x0C, 0x03, (byte)'R', (byte)'E', (byte)'V', 0x56, 0x06);
                Finish(coms, hardware);
                Assert.True(hardware.Completed);
                Assert.Equal("REV", hardware.Received);
                // A completed exchange stays completed when it is run again after its time limits
                Thread.Sleep(300);
                hardware.Run();
                Assert.True(hardware.Completed);

                Send(hardware);
                peer.ReadFromProgram(5);
                // The same reply with CRC 0x57 in place of 0x56: the reply is not accepted, and
                // the exchange ends as a Timeout.
                peer.SendToProgram(0x02, 0x0C, 0x03, (byte)'R', (byte)'E', (byte)'V', 0x57, 0x06);
                Finish(coms, hardware);
                Assert.True(hardware.Error);
                Assert.Equal(HandledErrorEventArgs.ErrorType.Timeout, hardware.ErrorMessage.Error);
                coms.CloseDevice();
            }
        }

        [Fact]
        public void BootloaderCommandsSkipTheirEchoAndRepliesToOtherCommands()
        {
            using (Devices peer = Devices.Peer(Path.Combine(Ui.TempFolder(), "ttyPeer")))
            {
                DeviceCommunications coms = Open(peer.Port);
                HardwareRevisionBlcmd hardware = new HardwareRevisionBlcmd(coms);
                Send(hardware);
                // A bootloader request is *NAME:ARG# with an empty argument, ended by CR.
                Assert.Equal("*HWVER:#\r", Encoding.ASCII.GetString(peer.ReadFromProgram(9)));
                // The echo of the request, then an answer to SNUM, and only then the HWVER answer,
                // so the command has to pass over the first two.
                peer.SendToProgram(Encoding.ASCII.GetBytes("*HWVER:#\r*SNUM:DRV0001#\r\n*HWVER:REV-D#\r\n"));
                Finish(coms, hardware);
                Assert.True(hardware.Completed);
                Assert.Equal("REV-D", hardware.Received);

                // A command that wants no reply is done once sent, the second time too
                DownloadBlcmd download = new DownloadBlcmd(coms);
                Send(download);
                // Completed straight after sending, with nothing read from the peer.
                Assert.True(download.Completed);
                Send(download);
                Assert.True(download.Completed);
                coms.CloseDevice();
            }
        }

        [Fact]
        public void XmodemStartsOnTheNakOfAChecksumTransferAndGivesUpAfterTenNaksOfABlock()
        {
            int blocks = 0;
            using (Devices peer = Devices.Peer(Path.Combine(Ui.TempFolder(), "ttyPeer")))
            {
                DeviceCommunications coms = Open(peer.Port);
                // No protocol mode is set: the transfer is in checksum mode, 132-byte blocks
                XmodemBlcmd xmodem = new XmodemBlcmd(coms);
                // 100 bytes fit in a single 128-byte block.
                xmodem.Payload(new byte[100]);
                Send(xmodem);
                Thread refuser = new Thread(delegate()
                {
                    try
                    {
                        // The receiver's NAK is what starts a checksum-mode transfer.
                        peer.SendToProgram(0x15);
                        while (true)
                        {
                            // Each block is SOH, block number, its complement, 128 data bytes and
                            // an 8-bit checksum, 132 bytes in all; each one is counted and
                            // answered with NAK.
                            blocks += (peer.ReadFromProgram(132)[0] == 0x01) ? 1 : 0;
                            peer.SendToProgram(0x15);
                        }
                    }
                    catch (Exception)
                    {
                        // The port closed
                    }
                });
                refuser.IsBackground = true;
                refuser.Start();
                Finish(coms, xmodem);
                Assert.True(xmodem.Error);
                Assert.Equal(HandledErrorEventArgs.ErrorType.DeviceComunicationsError, xmodem.ErrorMessage.Error);
                coms.CloseDevice();
            }
            // The single block was sent ten times, each NAKed, before the transfer failed.
            Assert.Equal(10, blocks);
        }

        /// <summary>
        /// The program's serial port on a device, as DeviceProcessingStm opens it
        /// </summary>
        private static DeviceCommunications Open(string port)
        {
            DeviceCommunications coms = new DeviceCommunications(new SerialPort());
            coms.OpenDevice(port, 115200);
            // Checked at once, so a port that fails to open stops the test here.
            Assert.False(coms.Error);
            return coms;
        }

        /// <summary>
        /// Runs a command until it has sent its request
        /// </summary>
        private static void Send(ICommand command)
        {
            // Lets the same command object be sent again, as hardware and download are above.
            command.ForceInitial();
            command.Run();
            command.Run();
        }

        /// <summary>
        /// Runs a command, with the received bytes handed on as the engine does, until it ends
        /// </summary>
        private static void Finish(DeviceCommunications coms, ICommand command)
        {
            // Ten seconds bound a command that never ends, so the asserts that follow fail rather
            // than hang.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!command.Completed && !command.Error && DateTime.Now < end)
            {
                // Moves bytes waiting on the port into the FIFO that the command reads from.
                coms.FlushUartBufferToFifo();
                command.Run();
                // The 1 ms pause keeps the loop from spinning while the peer thread writes.
                Thread.Sleep(1);
            }
        }
    }
}
