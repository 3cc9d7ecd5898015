using System;
using System.Text;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;
using System.Diagnostics;

namespace QuadaBex.DeviceClasses.ApplicationCommands
{
  /// <summary>
  /// Serial command that returns the Dravilio SW part number as ASCII.
  /// </summary>
  [CLSCompliant(true)]
  public class FirmwarePartNumberCmd : Command
  {

    private const byte commandMessage = 0x0E;
    /// <summary>
    /// An empty argument array means the request carries only the command byte.
    /// </summary>
    private byte[] argumentBuffer = new byte [0];

    // =====================================================================================

    /// <summary>
    /// Command object to request firmware part number from the connected device
    /// </summary>
    /// <param name="coms">Communications object used to exchange commands/responses</param>
    public FirmwarePartNumberCmd(DeviceCommunications coms) : base(coms)
    {
      SetCommand(commandMessage, argumentBuffer);
    }

    // =====================================================================================

    /// <summary>
    /// Software part number in ASCII
    /// </summary>
    public string Received
    {
      get
      {
        // The response bytes are decoded as ASCII. Any byte above 0x7F becomes '?'.
        if (CommandInternalsTrace.TraceInfo) Trace.TraceInformation(Name + ": Received = " + System.Text.ASCIIEncoding.ASCII.GetString(Response()));
        return(System.Text.ASCIIEncoding.ASCII.GetString(Response()));
      }
    }
  }
}
