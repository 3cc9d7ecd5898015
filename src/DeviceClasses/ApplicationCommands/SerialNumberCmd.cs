using System;
using System.Diagnostics;
using System.Text;

using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.ApplicationCommands
{
    /// <summary>
    /// <Table>
    /// <TH><TD>Name</TD><TD>Purpose</TD></TH>
    /// <TR><TD>SerialNumberCmd</TD><TD>Applicaton command to get the serial number from a device</TD></TR>
    /// </Table>
    /// </summary>
    [CLSCompliant(true)]
    public class SerialNumberCmd
        :
        Command
    {
        #region Constants
        private const byte commandMessage = 0x0B;
        #endregion

        #region Private members
        /// <summary>
        /// Empty argument: the request frame holds no payload and its CRC byte is 0.
        /// </summary>
        private byte[] argumentBuffer = new byte[0];
        #endregion

        #region Constructors/destructors
        /// <summary>
        /// Constructor for SerialNumberCmd.
        /// </summary>
        /// <param name="coms">The communicaitons port to use</param>
        public SerialNumberCmd(DeviceCommunications coms)
            :
            base(coms)
        {
            SetCommand(commandMessage, argumentBuffer);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Expositor for Received
        /// </summary>
        public string Received
        {
            get
            {
                if (CommandInternalsTrace.TraceInfo)
                {
                    // The bytes are decoded as ASCII; any byte above 0x7F becomes '?'.
                    Trace.TraceInformation(Name + ": Received = " + Encoding.ASCII.GetString(Response()));
                }
                return Encoding.ASCII.GetString(Response());
            }
        }
        #endregion
    }
}
