using System;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
  /// <summary>
  /// This Bootloader command immediately reboots Dravilio into it's previously loaded
  /// main application firmware.
  /// </summary>
  [CLSCompliant(true)]
  public class RebootBlcmd : BootloaderCommand
  {
    // Bootloader responses
    private const string OK = "OK";

    // Command Supported by Bootloader
    private const string commandMessage = "RB";
    /// <summary>
    /// An empty argument sends "RB" with no argument.
    /// </summary>
    private const string commandArgument = "";

    // =========================================================================

    /// <summary>
    /// Constructor - Reboot bootloader command
    /// </summary>
    /// <param name="coms">Communications object used to exchange commands/responses</param>
    public RebootBlcmd(DeviceCommunications coms)
      : base(coms)
    {
      SetCommand(commandMessage, commandArgument);
    }

    // =========================================================================

    /// <summary>
    /// Bootloader successfuly received reboot command
    /// </summary>
    public bool Recieved
    {
      get
      {
        if (BootloaderCommandInternalsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation(Name + ": Got \"" + Response + "\"");
        // True only when the response is exactly "OK". This confirms the command was received; the
        // reboot itself is not checked.
        return (Response.Equals(OK));
      }
    }
  }
}
