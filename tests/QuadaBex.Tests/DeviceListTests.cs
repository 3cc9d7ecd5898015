using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using QuadaBex.DeviceClasses;
using Xunit;

namespace QuadaBex.Tests
{
    /// <summary>
    /// The Devices tab's list and the WMI port rules it rests on
    /// </summary>
    public class DeviceListTests
    {
        private const string otherPort = "/dev/ttyS0\tACPI\\PNP0501\\1";

        [Fact]
        public void DevicesTabListsSerialNumbersAndOtherPortsAndRescanFindsNewDevices()
        {
            // The returned path is kept so that a device can be plugged later by appending a row
            // to the same file.
            string portsFile = Ui.PlugPorts(Ui.DravilioPort("/dev/ttyUSB0", "DRV0001"), Ui.DravilioPort("/dev/ttyUSB1", "DRV0002"), otherPort);
            string firmware = Ui.FirmwareFile(300);
            Ui.OnOwnThread(delegate
            {
                MainForm wizard = Ui.OpenWizard();
                Assert.Equal(new string[] { "/dev/ttyS0", "DRV0001", "DRV0002" }, Ui.DeviceListEntries(wizard));

                Ui.ChooseFile(wizard, firmware);
                // Waits until the File tab shows image 1 before moving on to the device step.
                Ui.WaitFor(() => Ui.Get<TabPage>(wizard, "tabFile").ImageIndex == 1);
                Ui.Get<Button>(wizard, "buFileNext").PerformClick();
                // A row appended while the wizard is open: DRV0003 can only show if the rescan
                // reads the file again.
                File.AppendAllText(portsFile, Ui.DravilioPort("/dev/ttyUSB2", "DRV0003") + "\n");
                Ui.Get<Button>(wizard, "buRescanDevices").PerformClick();
                Assert.Equal(new string[] { "/dev/ttyS0", "DRV0001", "DRV0002", "DRV0003" }, Ui.DeviceListEntries(wizard));
                Ui.Close(wizard);
            });
        }

        [Fact]
        public void APortClaimedTwiceShowsTheWarningAndEndsTheProgram()
        {
            Ui.PlugPorts(Ui.DravilioPort("/dev/ttyUSB0", "DRV0001"), Ui.DravilioPort("/dev/ttyUSB0", "DRV0002"));
            Ui.OnOwnThread(delegate
            {
                // The handler is set before the wizard opens, because the duplicate-port warning
                // comes up while the wizard loads; it returns the title of the dialog it answered.
                Func<string> warning = Ui.AnswerNextDialog("OK");
                MainForm wizard = Ui.OpenWizard();
                Ui.WaitFor(() => wizard.IsDisposed || !wizard.Visible);
                Assert.Equal(Ui.Text("ErrDuplicatePortsMessageDialogTitleBar"), warning());
            });
        }

        [Fact]
        public void DeviceListKeysDravilioPortsBySerialNumberAndOtherPortsByName()
        {
            // The last is a Dravilio device whose instance ID has no underscore: it is keyed by all of it
            Ui.PlugPorts(Ui.DravilioPort("/dev/ttyUSB0", "DRV_0001"), Ui.DravilioPort("/dev/ttyUSB1", "DRV0002"), otherPort, "/dev/ttyUSB2\tUSB\\VID_0403&PID_6001\\A1_0", "/dev/ttyUSB3\tUSB\\VID_10C4&PID_81E8&MI_00\\6&2A5B1C3&0&0000");

            // 3 ports match: the two Dravilio boards, and /dev/ttyUSB3, whose 10C4/81E8 IDs match
            // despite its MI_00 part. /dev/ttyUSB2 has vendor 0403 and is left out.
            Hashtable matched = ComputerInformation.DeviceList(0x10c4, 0x81e8);
            Assert.Equal(3, matched.Count);
            Assert.Equal("/dev/ttyUSB0", matched["DRV_0001"]);
            Assert.Equal("/dev/ttyUSB1", matched["DRV0002"]);
            Assert.Equal("/dev/ttyUSB3", matched["6&2A5B1C3&0&0000"]);

            // The wizard's list: serial numbers and the ports no Dravilio device claims
            Hashtable wizard = ComputerInformation.DeviceList(0x10c4, 0x81e8, true, true);
            // 5 entries: the 3 matched keys plus /dev/ttyS0 and /dev/ttyUSB2.
            Assert.Equal(5, wizard.Count);
            Assert.Equal("/dev/ttyS0", wizard["/dev/ttyS0"]);
            Assert.Equal("/dev/ttyUSB2", wizard["/dev/ttyUSB2"]);
            Assert.False(wizard.ContainsKey("/dev/ttyUSB0"));

            // The unattended list also keys each Dravilio port by its own name
            Hashtable unattended = ComputerInformation.DeviceList(0x10c4, 0x81e8, true, false);
            // 8 entries: the wizard's 5 plus the 3 Dravilio port names.
            Assert.Equal(8, unattended.Count);
            Assert.Equal("/dev/ttyUSB0", unattended["/dev/ttyUSB0"]);
        }

        [Theory]
        [InlineData("/dev/ttyUSB0", "DRV0001", "/dev/ttyUSB0", "DRV0002")]
        [InlineData("/dev/ttyUSB0", "DRV0001", "/dev/ttyUSB1", "DRV0001")]
        public void DeviceListIsNullWhenAPortOrASerialNumberIsClaimedTwice(string firstPort, string firstSerial, string secondPort, string secondSerial)
        {
            // The first case shares one port between two serial numbers, the second one serial
            // number between two ports.
            Ui.PlugPorts(Ui.DravilioPort(firstPort, firstSerial), Ui.DravilioPort(secondPort, secondSerial), otherPort);
            Assert.Null(ComputerInformation.DeviceList(0x10c4, 0x81e8, true, true));
        }

        [Fact]
        public void DeviceListIsNullWhenADravilioPortIsAlsoReportedAsAnotherPort()
        {
            // The Dravilio board and the other row both report /dev/ttyS0.
            Ui.PlugPorts(Ui.DravilioPort("/dev/ttyS0", "DRV0001"), otherPort);
            Assert.Null(ComputerInformation.DeviceList(0x10c4, 0x81e8, false, true));
        }
    }
}
