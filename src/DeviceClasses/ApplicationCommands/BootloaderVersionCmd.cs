using System;
using System.Globalization;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.ApplicationCommands
{
    [CLSCompliant(true)]
    public class BootloaderVersionCmd : Command
    {
        #region Instance Fields

        const byte commandMessage = 0x09;
        private byte[] argumentBuffer = new byte[0];

        #endregion

        #region Constructors

        public BootloaderVersionCmd(DeviceCommunications coms)
            : base(coms)
        {
            this.SetCommand(commandMessage, argumentBuffer);
        }
                
        #endregion

        #region Properties

        public string Received
        {
            get
            {
                // With an en-US format, no group separator and zero decimals, "N" prints a plain
                // integer, such as 1234 rather than 1,234.00, whatever the machine's culture.
                NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
                nfi.NumberGroupSeparator = "";
                nfi.NumberDecimalDigits = 0;

                int d0;
                int d1;
                int d2;
                int d3;

                byte[] resp = Response();

                // Each field is a 16-bit value stored low byte first; bytes 0x03 then 0x01 give 3
                // + 1*256 = 259. A reply shorter than 8 bytes throws IndexOutOfRangeException.
                d0 = (resp[1] * 256) + resp[0];
                d1 = (resp[3] * 256) + resp[2];
                d2 = (resp[5] * 256) + resp[4];
                d3 = (resp[7] * 256) + resp[6];

                if (CommandInternalsTrace.TraceInfo) Trace.TraceInformation(this.Name + ": Received V" + d0.ToString("N", nfi) + "." + d1.ToString("N", nfi) + "." + d2.ToString("N", nfi) + "." + d3.ToString("N", nfi));

                return "V" + d0.ToString("N", nfi) + "." + d1.ToString("N", nfi) + "." + d2.ToString("N", nfi) + "." + d3.ToString("N", nfi);
            }
        }

        #endregion

    }
}
