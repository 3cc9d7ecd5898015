using System;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
  /// <summary>
  /// This Bootloader command retrieves the Hardware Revision string that
  /// corresponds to the Dravilio control board currently connected to the PC
  /// via a COM port.
  /// </summary>
  [CLSCompliant(true)]
  public class HardwareRevisionBlcmd : BootloaderCommand
  {
    // Command Supported by Bootloader
    private const string commandMessage = "HWVER";
    /// <summary>
    /// An empty argument sends the command with no argument.
    /// </summary>
    private const string commandArgument = "";

    // =========================================================================

    /// <summary>
    /// Constructor - Hardware revision bootloader command
    /// </summary>
    /// <param name="coms">Communications object used to exchange commands/responses</param>
    public HardwareRevisionBlcmd(DeviceCommunications coms)
      : base(coms)
    {
      SetCommand(commandMessage, commandArgument);
    }

    // =========================================================================

    /// <summary>
    /// Bootloader Hardware Revision response received. Already decoded.
    /// </summary>
    public string Received
    {
      get
      {
        // This reads Response again on every access and traces it each time.
        if (BootloaderCommandInternalsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation(Name + ": Got \"" + Response + "\"");
        return (Response);
      }
    }
  }
}
