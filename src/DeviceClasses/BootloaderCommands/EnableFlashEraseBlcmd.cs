namespace QuadaBex.DeviceClasses.BootloaderCommands {

    using System;
    using System.Diagnostics;
    using QuadaBex.DeviceClasses.Communications;

    /// <summary>
    /// Class to enable flash erasing on a Dravilio II bootloader.
    /// </summary>
    [CLSCompliant(true)]
    public class EnableFlashEraseBlcmd : BootloaderCommand {

        /// <summary>
        /// The bootloader acknowledges with exactly "OK"; the comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        private const string OK                  = @"OK";
        private const string commandMessage      = @"EN";
        /// <summary>
        /// EN takes no argument, so an empty argument is sent.
        /// </summary>
        private const string commandArgument     = @"";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="coms">Communications handle on which to operate.</param>
        public EnableFlashEraseBlcmd(DeviceCommunications coms) 
        : base(coms) {
            SetCommand(commandMessage, commandArgument);
        }

        public bool Received {
            get {
                if(BootloaderCommandInternalsTrace.TraceInfo) { Trace.TraceInformation(Name + ": Got \"" + Response + "\"");
                }
                // Any other reply, including extra whitespace, counts as failure.
                return Response.Equals(OK);
            }
        }
    }
}
