using System;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
  /// <summary>
  /// This Bootloader command retrieves the Bootloader Release Version string that
  /// is embedded in the Bootloader code currently under execution.
  /// </summary>
  [CLSCompliant(true)]
  public class BootloaderVersionBlcmd : BootloaderCommand
  {
    // Command Supported by Bootloader
    private const string commandMessage = "BTVER";
    /// <summary>
    /// An empty argument sends "BTVER" with no argument.
    /// </summary>
    private const string commandArgument = "";

    // =========================================================================

    /// <summary>
    /// Constructor - Bootloader version command
    /// </summary>
    /// <param name="coms">Communications object used to exchange commands/responses</param>
    public BootloaderVersionBlcmd(DeviceCommunications coms)
      : base(coms)
    {
      SetCommand(commandMessage, commandArgument);
    }

    // =========================================================================

    /// <summary>
    /// Bootloader SW revision response received. Already decoded. Note that 'V' is added to the front.
    /// </summary>
    public string Received
    {
      get
      {
        if (BootloaderCommandInternalsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation(Name + ": Got \"V" + Response + "\"");
        // A 'V' is added in front of the response, so "1.2" becomes "V1.2", and an empty response
        // becomes "V".
        return ("V" + Response);
      }
    }
  }
}
