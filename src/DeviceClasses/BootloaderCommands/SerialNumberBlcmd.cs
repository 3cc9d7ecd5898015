using System;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
  /// <summary>
  /// This Bootloader command retrieves the Serial Number string for the Dravilio connected to this PC
  /// via a COM port.
  /// </summary>
  [CLSCompliant(true)]
  public class SerialNumberBlcmd : BootloaderCommand
  {
    // Command Supported by Bootloader
    private const string commandMessage = "SNUM";
    /// <summary>
    /// An empty argument sends "SNUM" with no argument.
    /// </summary>
    private const string commandArgument = "";

    // =========================================================================

    /// <summary>
    /// Constructor - Serial number bootloader command
    /// </summary>
    /// <param name="coms">Communications object used to exchange commands/responses</param>
    public SerialNumberBlcmd(DeviceCommunications coms)
      : base(coms)
    {
      SetCommand(commandMessage, commandArgument);
    }

    // =========================================================================

    /// <summary>
    /// Bootloader SerialNumber response received. Already decoded.
    /// </summary>
    public string Received
    {
      get
      {
        // The serial number is returned exactly as the bootloader sent it.
        if (BootloaderCommandInternalsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation(Name + ": Got \"" + Response + "\"");
        return (Response);
      }
    }
  }
}
