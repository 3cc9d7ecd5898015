using System;
using System.IO.Ports;
using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
    /// <summary>
    /// Download command issued in boot module
    /// </summary>
    [CLSCompliant(true)]
    public class DownloadBlcmd : BootloaderCommand
    {
        /// <summary>
        /// The command is sent as the fixed text "DL" with an empty argument; the false flag passed
        /// to SetCommand is handled by the base class.
        /// </summary>
        private const string commandMessage = "DL";
        private const string commandArgument = "";

        /// <summary>
        /// Create a new downwload command
        /// </summary>
        /// <param name="coms">the device coms handler to use</param>
        public DownloadBlcmd(DeviceCommunications coms)
            : base(coms)
        {
            // Set once at construction, so every instance carries the same command text and
            // argument.
            SetCommand(commandMessage, commandArgument, false);
        }
    }
}
