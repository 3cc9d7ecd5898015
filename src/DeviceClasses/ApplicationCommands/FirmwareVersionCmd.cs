/*
 * Queries a device for its firmware version. The constructor registers command code 10 with an
 * empty argument buffer through the base Command. Received then decodes the bytes from Response()
 * into a "V" string of four dotted decimal fields.
 */
namespace QuadaBex.DeviceClasses.ApplicationCommands {

    using System;
    using System.Globalization;
    using System.Diagnostics;
    using QuadaBex.DeviceClasses.Communications;

    /// <summary>
    /// Class to interrogate the version details of the current firmware on a Dravilio II device.
    /// </summary>
    [CLSCompliant(true)]
    public class FirmwareVersionCmd : Command {

        private const byte commandMessage      = 10;
        private byte[]     argumentBuffer      = new byte[0];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="coms">Communications handle on which to operate.</param>
        public FirmwareVersionCmd(DeviceCommunications coms) 
        : base(coms) {
            SetCommand(commandMessage, argumentBuffer);
        }

        public string Received {
            get {
                // A fresh en-US format with no group separator and zero decimals makes "N" print
                // plain digits, whatever the machine culture: 1234 becomes "1234" rather than
                // "1,234.00".
                NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
                numberFormat.NumberGroupSeparator = "";
                numberFormat.NumberDecimalDigits  = 0;

                int revisionNumber;
                int buildNumber;
                int release;
                int revision;
                byte[] rsp = Response();
                // Each field is two bytes with the low byte first, so rsp[0]=0x05 and rsp[1]=0x01
                // give 0x0105 = 261. The response must hold at least eight bytes.
                revisionNumber = (rsp[1] * 0x0100) + rsp[0];
                buildNumber    = (rsp[3] * 0x0100) + rsp[2];
                release        = (rsp[5] * 0x0100) + rsp[4];
                revision       = (rsp[7] * 0x0100) + rsp[6];
                if(CommandInternalsTrace.TraceInfo) { Trace.TraceInformation(Name + ": Received V" + revisionNumber.ToString("N", numberFormat) + "." + 
                    buildNumber.ToString("N", numberFormat) + "." + release.ToString("N", numberFormat) + "." + 
                    revision.ToString("N", numberFormat)                   );
                }
                return "V" + revisionNumber.ToString("N", numberFormat) + "." +
                       buildNumber.ToString("N", numberFormat)   + "." + 
                       release.ToString("N", numberFormat)       + "." + 
                       revision.ToString("N", numberFormat);
            }
        }
    }
}
