using System;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
  /// <summary>
  /// This Bootloader command triggers a Bootloader check of the Main application firmware.
  /// The bootloader responds with a line reporting the result of the check.
  /// </summary>
  [CLSCompliant(true)]
  public class CheckCodeBlcmd : BootloaderCommand
  {
    // Bootloader responses
    private const string OK = "OK";

    // Command Supported by Bootloader
    private const string commandMessage = "CR";
    /// <summary>
    /// An empty argument sends "CR" with no argument.
    /// </summary>
    private const string commandArgument = "";

    // =========================================================================

    /// <summary>
    /// Constructor - Check main application firmware bootloader command
    /// </summary>
    /// <param name="coms">Communications object used to exchange commands/responses</param>
    public CheckCodeBlcmd(DeviceCommunications coms)
      : base(coms)
    {
      SetCommand(commandMessage, commandArgument);
    }

    // =========================================================================

    /// <summary>
    /// Bootloader successfuly completed Main Application Firmware check
    /// </summary>
    /// <value>True if the response was "OK"</value>
    public bool Received
    {
      get
      {
        if (BootloaderCommandInternalsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation(Name + ": Got \"" + Response + "\"");
        // The comparison is ordinal and case-sensitive. Any response other than exactly "OK",
        // including an empty one, counts as failure.
        return (Response.Equals(OK));
      }
    }
  }
}
