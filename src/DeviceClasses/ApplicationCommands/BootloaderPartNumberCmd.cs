/*
 * Sends a command byte with no argument bytes through the base Command class, and returns the
 * device's reply decoded as ASCII text, one character per byte.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.ApplicationCommands
{
    [CLSCompliant(true)]
    public class BootloaderPartNumberCmd : Command
    {
        #region Instance Fields

        const byte commandMessage = 0x0D;
        private byte[] argumentBuffer = new byte[0];

        #endregion

        #region Constructors

        public BootloaderPartNumberCmd(DeviceCommunications coms)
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
                // Response() is read twice, once for the trace and once for the result; under
                // Encoding.ASCII any byte above 0x7F decodes as '?'.
                if (CommandInternalsTrace.TraceInfo) Trace.TraceInformation(this.Name + ": Received = " + Encoding.ASCII.GetString(this.Response()));

                return Encoding.ASCII.GetString(this.Response());
            }
        }
        #endregion
    }
}
