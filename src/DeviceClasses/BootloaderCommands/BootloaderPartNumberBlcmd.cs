using System;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;
using System.Diagnostics;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
  /// <summary>
  /// Get the bootloader part number string from bootloader.
  /// </summary>
  [CLSCompliant(true)]
  public class BootloaderPartNumberBlcmd : BootloaderCommand
  {
    // Command Supported by Bootloader
    private const string commandMessage = "PNUM";
    /// <summary>
    /// An empty argument sends "PNUM" with no argument.
    /// </summary>
    private const string commandArgument = "";

    // =========================================================================

    /// <summary>
    /// Constructor - Bootloader part number command
    /// </summary>
    /// <param name="coms">Communications object used to exchange commands/responses</param>
    public BootloaderPartNumberBlcmd(DeviceCommunications coms)
      : base(coms)
    {
      SetCommand(commandMessage, commandArgument);
    }

    // =========================================================================

    /// <summary>
    /// Bootloader part number received. Already decoded.
    /// </summary>
    public string Received
    {
      get
      {
        // The bootloader response is returned as is, with no parsing.
        if (BootloaderCommandInternalsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation(Name + ": Got \"" + Response + "\"");
        return(Response);
      }
    }
  }
}
