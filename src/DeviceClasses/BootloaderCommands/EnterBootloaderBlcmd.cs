using System;
using System.Collections;

using System.Text;
using QuadaBex;
using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
  // This Bootloader command enters the Bootloader program into the "application
  // programming" mode, prior to application programming. While in the Applicaton
  // progamming mode the main application is inactive, and can only be returned
  // to running by a reboot.

  // The PROG command has two forms of return response. Normally PROG will
  // return ZBOOT> within 500ms. ForceInitial(true) makes the command wait
  // for the "zBoot:" string which the Bootloader sends on power up. Once
  // "zBoot:" has been received PROG is sent and the reply is ZBOOT>, as in
  // the normal response.

  [CLSCompliant(true)]
  public class EnterBootloaderBlcmd : ICommand
  {
    private const byte startOfMessageMarker = (byte)'*';
    private const byte delimiter = (byte)':';
    private const byte endOfMessageMarker = (byte)'#';
    private const byte carridgeReturn = 0x0D;
    private const byte lineFeed = 0x0A;

    // BootString detection
    private const byte promptEnd = (byte)'>';
    private const byte bootStringEnd = (byte)':';
    private const string prompt = "ZBOOT>";
    private const string bootString = "zBoot:";

    // Command
    private const string command = "PROG";

    // Timing
    private const int interbyteTimeoutMS = 100;
    private const int exchangeTimeoutMS = 500;
    private const int bootupTimeoutMS = 5000;

    // Used for tracing
    private string name;

    private State state;

    private byte[] message;
    private ArrayList replyArg;

    private DateTime exchangeStarted;
    private DateTime lastByteRxTime;

    private DeviceCommunications coms;
    private HandledErrorEventArgs errorMessage;
    private bool forceService;
    private string readback;
    private bool waitForBootString;
    private System.Globalization.NumberFormatInfo nfi;

    // Create a switch for application tracing
    private System.Diagnostics.TraceSwitch bootloaderCommandInternalsTrace = new System.Diagnostics.TraceSwitch("Bootloader Command Trace", "Displays trace messages for all Bootloader commands");

    // Constructor

    /// <summary>
    /// Constructor - Enter bootloader command
    /// </summary>
    /// <param name="communications">Communications object used to exchange commands/responses</param>
    public EnterBootloaderBlcmd(DeviceCommunications communications)
    {
      nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
      nfi.NumberGroupSeparator = "";
      nfi.NumberDecimalDigits = 0;
      
      // A new instance starts Idle, so IsBusy is false and Run does nothing until ForceInitial is
      // called.
      this.state = State.Idle;
      this.replyArg = new ArrayList();
      this.coms = communications;  // object to handle communications for this command

      errorMessage = new HandledErrorEventArgs(HandledErrorEventArgs.ErrorType.None);

      ArrayList messageAL = new ArrayList();
      // The command text is re-encoded to ASCII, so each character becomes one byte on the wire;
      // "PROG" plus CR LF gives a six-byte message.
      messageAL.AddRange(Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(command)));
      messageAL.Add(carridgeReturn);
      messageAL.Add(lineFeed);
      // The frame is built once here and sent unchanged on every retry.
      message = ((byte[])messageAL.ToArray(typeof(byte)));    // Make cast once only

      name = this.GetType().ToString();
      name = name.Substring(name.LastIndexOf(".") + 1);
    }

    ~EnterBootloaderBlcmd()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        GC.SuppressFinalize(this);
      }
      replyArg = null;
      message = null;
    }


    // =========================================================================

    /// <summary>
    /// Run command state engine. Should be called repetitively from main loop.
    /// </summary>
    /// <returns>Suggested ms to before next entry</returns>
    public int Run()
    {
      byte newData = 0;

      // While reading a reply, the state machine advances only when a byte is taken from the
      // software FIFO; otherwise only the timeouts are checked.
      if (this.state == State.GettingPrompt || this.state == State.WaitingForBootString)
      { // check for new byte and put into buffer, ensure state machine is serviced only when there is new byte
        if (!CheckForNewBytes(out newData))
        { // No new byte,
          return (CheckForTimeout());
        }
      }
      switch (this.state)
      {
        case State.Idle:
          forceService = false;
          break;

        case State.Initial:
          if (bootloaderCommandInternalsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation(this.name + ": Command Initialised");
          if (this.waitForBootString)
          {
            // The flag is cleared once it is used, so a later ForceInitial() without an argument
            // sends PROG straight away.
            this.waitForBootString = false;
            state = State.WaitingForBootString;
            // The 5000 ms boot timeout is measured from this point, not from the first byte
            // received.
            this.exchangeStarted = DateTime.Now;
            if (bootloaderCommandInternalsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation(this.name + ": Looking for BootString");
          }
          else
          { // Don't wait for BootString. just send PROG command
            state = State.SendingCommand;
          }
          forceService = true;
          readback = "";
          // The reply buffer keeps growing until a ':' arrives, then the whole buffer is searched
          // for "zBoot:". Bytes that come before the boot string are kept but do no harm.
          this.replyArg.Clear();  // clear reply buffer
          break;

        case State.WaitingForBootString:
          forceService = false;
          this.replyArg.Add(newData);
          // Only a ':' byte triggers a search, so a boot string that is split across polls is
          // still found once its last byte arrives.
          if (newData == bootStringEnd)
          {
            readback = Encoding.ASCII.GetString((byte[])this.replyArg.ToArray(typeof(byte)));   // Make cast once only
            forceService = true;
            if (readback.LastIndexOf(bootString) > -1)
            { // found "zBoot:"
              if (bootloaderCommandInternalsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation(this.name + ": Got Bootstring");
              state = State.SendingCommand;
            }
          }
          break;

        case State.SendingCommand:
          // Every attempt, including a retry, clears both the reply buffer and the port buffers.
          // Stale bytes from an earlier attempt therefore cannot complete this one.
          this.replyArg.Clear();  // clear reply buffer
          state = State.GettingPrompt;
          // Both timers restart on each attempt. A retry therefore gets a fresh 500 ms exchange
          // window and a fresh 100 ms inter-byte window.
          exchangeStarted = DateTime.Now;
          lastByteRxTime = DateTime.Now;
          coms.ClearBuffers();
          if (coms.Error)
          {
            errorMessage = coms.ErrorType;
            forceService = true;
            state = State.Error;
            break;
          } 
          if (bootloaderCommandInternalsTrace.TraceVerbose) 
            System.Diagnostics.Trace.TraceInformation(this.name + ": Sending Command");
          coms.Send(message);
          if (coms.Error)
          {
            errorMessage = coms.ErrorType;
            forceService = true;
            state = State.Error;
          } 
          break;

        case State.GettingPrompt:
          forceService = false;
          if (bootloaderCommandInternalsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation(this.name + ": Looking for prompt");
          this.replyArg.Add(newData);
          // A '>' that does not end "ZBOOT>" causes a resend. Retries have no count limit; they
          // stop only on success or on a timeout.
          if (newData == promptEnd)
          {
            readback = Encoding.ASCII.GetString((byte[])this.replyArg.ToArray(typeof(byte))); // Make cast once only 
            forceService = true;
            if (readback.LastIndexOf(prompt) > -1)
            { // found prompt
              if (bootloaderCommandInternalsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation(this.name + ": Successfull Completion");
              state = State.Done;
            }
            else
            { // retry the command - go back to sending command
              state = State.SendingCommand;
              if (bootloaderCommandInternalsTrace.TraceWarning) System.Diagnostics.Trace.TraceWarning(this.name + ": retrying - last attempt got \"" + Encoding.ASCII.GetString((byte[])this.replyArg.ToArray(typeof(byte))) + "\"");
            }
          }
          break;

        case State.Done:
          forceService = true;
          break;

        case State.Error:
          this.forceService = true;
          break;
      }
      // When waiting for a reply, the return value is the time left before the nearest deadline.
      // In other states it is -1.
      if (this.state == State.GettingPrompt || this.state == State.WaitingForBootString)
      {
        return (CheckForTimeout());
      }
      return (-1);

    }

    // =========================================================================

    /// <summary>
    /// Check for command timeout
    /// </summary>
    /// <returns>Suggested time to next visit</returns>
    private int CheckForTimeout()
    {
      TimeSpan span = DateTime.Now - this.exchangeStarted;
      TimeSpan sinceLastByte = DateTime.Now - lastByteRxTime;

      if (this.state == State.WaitingForBootString)
      { // waiting for BootString (from boot)
        if (span.TotalMilliseconds > bootupTimeoutMS)
        {
          if (bootloaderCommandInternalsTrace.TraceWarning) System.Diagnostics.Trace.TraceWarning(this.name + ": Timed out waiting for BootString at " + span.TotalMilliseconds.ToString("N", nfi) + "ms");
          this.errorMessage.Error = HandledErrorEventArgs.ErrorType.Timeout;
          this.state = State.Error;
        }
        // The value returned is the time left, for example 5000 - 1200 = 3800 ms. It becomes
        // negative once the deadline has passed.
        return ((int)(bootupTimeoutMS - span.TotalMilliseconds));
      }
      else
      { // normal PROG command
        // Either limit ends the exchange. If the device is silent for 100 ms, the command fails
        // even when the 500 ms overall window is still open.
        if ((span.TotalMilliseconds > exchangeTimeoutMS) || (sinceLastByte.TotalMilliseconds > interbyteTimeoutMS))
        {
          if (bootloaderCommandInternalsTrace.TraceWarning)
          {
            System.Diagnostics.Trace.TraceWarning(this.name + ": Timed out.");
            System.Diagnostics.Trace.TraceWarning(this.name + ": Last attempt got \"" + Encoding.ASCII.GetString((byte[])this.replyArg.ToArray(typeof(byte))) + "\"");
          }
          this.errorMessage.Error = HandledErrorEventArgs.ErrorType.EssentialTimeout;
          this.state = State.Error;
        }
        // The smaller of the two remaining times is returned. For example, 300 ms into the
        // exchange and 40 ms after the last byte, the exchange has 200 ms left and the inter-byte
        // window 60 ms, so 60 is returned.
        if ((exchangeTimeoutMS - span.TotalMilliseconds) > (interbyteTimeoutMS - sinceLastByte.TotalMilliseconds))
          return ((int)(interbyteTimeoutMS - sinceLastByte.TotalMilliseconds));
        else
          return ((int)(exchangeTimeoutMS - span.TotalMilliseconds));
      }
    }

    // =========================================================================

    /// <summary>
    /// Check to see if there is new data in the software FIFO
    /// </summary>
    /// <param name="newData"></param>
    /// <returns></returns>
    private bool CheckForNewBytes(out byte newData)
    {
      // Only one byte is taken per call, so Run must be polled at least as often as bytes arrive.
      int bytes = coms.SoftwareFifoCount;
      newData = 0;

      if (bytes > 0)
      {
        newData = coms.ReadNextSoftwareFifoByte();
        if (coms.Error)
        { // problem reading
          // coms interface has failed, warn and exit
          errorMessage = coms.ErrorType;
          state = State.Error;
        }
        // The inter-byte timer is reset even when the read failed.
        lastByteRxTime = DateTime.Now;
      }
      return (bytes > 0);
    }

    // =========================================================================

    /// <summary>
    /// Force this command to execute from initial state. Will force export of command message.
    /// </summary>
    /// <param name="waitForBootString"></param>
    public void ForceInitial(bool waitForBootString)
    {
      // The flag is read only when Run next handles the Initial state.
      this.waitForBootString = waitForBootString;
      ForceInitial();
    }

    // =========================================================================
    
    /// <summary>
    /// Force this command to INITIAL state - which starts command execution
    /// </summary>
    public void ForceInitial()
    {
      this.state = State.Initial;
    }

    // =========================================================================

    /// <summary>
    /// Force this command to Idle
    /// </summary>
    public void Idle()
    {
      this.state = State.Idle;
    }

    // =========================================================================

    /// <summary>
    /// Command completed and result available
    /// </summary>
    public bool Completed
    {
      get
      {
        return (this.state == State.Done);
      }
    }

    // =========================================================================

    /// <summary>
    /// Command in an error state. Call Idle to clear.
    /// </summary>
    public bool Error
    {
      get
      {
        return (this.state == State.Error);
      }
    }

    // =========================================================================

    /// <summary>
    /// Last error
    /// </summary>
    public HandledErrorEventArgs ErrorMessage
    {
      get
      {
        return (this.errorMessage);
      }
    }

    // =========================================================================

    /// <summary>
    /// Command busy and cannot accept new command
    /// </summary>
    public bool IsBusy
    {
      get
      {
        // Done and Error also count as busy. Idle() must be called before the command can be
        // treated as free.
        return (!(this.state == State.Idle));
      }
    }

    // =========================================================================

    /// <summary>
    /// Run will through handled exceptions when called if and only if this is true.
    /// Call after ForceInitial.
    /// </summary>
    public bool ForceService
    {
      get
      {
        return (this.forceService);
      }
    }

    // =========================================================================

    private enum State : int
    {
      Idle = 0,
      Initial = 1,
      WaitingForBootString = 2,
      SendingCommand = 3,
      GettingPrompt = 4,
      Done = 5,
      Error = 6
    }

  }
}
