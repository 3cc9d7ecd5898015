using System;
using System.Diagnostics;

using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
    /// <summary>
    /// <Table>
    /// <TH><TD>Name</TD><TD>Purpose</TD></TH>
    /// <TR><TD>EraseFlashBlcmd</TD><TD>Bootloader command to erase the application flash memory area</TD></TR>
    /// </Table>
    /// </summary>
    [CLSCompliant(true)]
    public class EraseFlashBlcmd
        :
        BootloaderCommand
    {
        #region Constants
        private const string OK = "OK";
        private const string     commandMessage = "ER";
        /// <summary>
        /// Empty argument: the frame sent is "*ER:#" followed by a carriage return.
        /// </summary>
        private const string commandArgument = "";
        #endregion

        #region Constructors/destructors
        /// <summary>
        /// Constructor for EraseFlashBlcmd.
        /// </summary>
        /// <param name="coms">The Serial port to use</param>
        public EraseFlashBlcmd(DeviceCommunications coms)
            :
            base(coms)
        {
            SetCommand(commandMessage, commandArgument);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Expositor for Received
        /// </summary>
        public bool Received
        {
            get
            {
                if (BootloaderCommandInternalsTrace.TraceInfo)
                {
                    Trace.TraceInformation(Name + ": Got \"" + Response + "\"");
                }
                // Only an exact "OK" counts as success; case and any extra characters matter.
                return Response.Equals(OK);
            }
        }
        #endregion
    }
}
