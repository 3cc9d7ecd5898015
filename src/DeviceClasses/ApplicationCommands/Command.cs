/*
 * Runs the byte-level request and reply exchange shared by the application commands. A subclass
 * builds its framed request once with SetCommand; a caller then starts it with ForceInitial and
 * calls Run repeatedly, and each call advances a state machine by at most one received byte. Run
 * sends the frame, skips input until a start marker, checks that the reply's command byte matches
 * the one sent, then reads a length, that many payload bytes and an 8-bit CRC over the payload,
 * and finally waits for an ACK or NAK. Callers follow progress through Completed, Error,
 * ErrorMessage and ForceService, and Run's return value gives the milliseconds until the nearer of
 * the inter-byte and whole-exchange deadlines.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Globalization;

using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.ApplicationCommands
{
    /// <summary>
    /// <Table>
    /// <TH><TD>Name</TD><TD>Purpose</TD></TH>
    /// <TR><TD>Command</TD><TD>Base class that defines a command/response that may be sent to a product</TD></TR>
    /// </Table>
    /// </summary>
    [CLSCompliant(true)]
    public abstract class Command
        :
        ICommand,
        IDisposable
    {
        #region Constants
        // Protocol defined constants;
        private const byte stx          = 0x02;
        /// <summary>
        /// The end marker is only appended to outgoing frames; Run never looks for one, and after
        /// the reply's CRC it waits for an ACK or NAK instead.
        /// </summary>
        private const byte etx          = 0x03;
        /// <summary>
        /// In GettingAckNak, ACK ends the exchange as Done and NAK ends it in Error; any other byte
        /// is skipped and waiting continues until a deadline passes.
        /// </summary>
        private const byte ack          = 0x06;
        private const byte nak          = 0x15;
        /// <summary>
        /// Counts the start marker, command code and length bytes, so SetCommand's CRC starts at
        /// the first argument byte and covers only the argument.
        /// </summary>
        private const byte commandHeaderOffset = 3;
        /// <summary>
        /// Crc8PushByte shifts right, least significant bit first, and XORs this value in whenever
        /// the bit shifted out was 1.
        /// </summary>
        private const byte packetCrc8Poly = 0x8C;
        #endregion

        #region Private members

        /// <summary>
        /// State of the ISP command
        /// </summary>
        enum State
        {
            /// <summary>
            /// Normal path: Idle until ForceInitial, then Initial, SendingCommand, WaitingForStx,
            /// CheckingCommand, GettingDlc, GettingPayload (skipped when the length is zero),
            /// GettingCrc, GettingAckNak and Done. Send or read failures, a CRC mismatch, a NAK and
            /// expired deadlines all lead to Error, and both Done and Error stay put until
            /// ForceInitial or Idle is called.
            /// </summary>
            Idle,
            Initial,
            SendingCommand,
            WaitingForStx,
            CheckingCommand,        // Checking the command code is the same as the one we sent
            GettingDlc,
            GettingPayload,
            GettingCrc,
            GettingAckNak,
            Done,
            Error
        }

        private string                      name;
        private State                       state;
        /// <summary>
        /// The complete frame built by SetCommand; message[1] is the command code that
        /// CheckingCommand compares the reply against.
        /// </summary>
        private byte[]                      message;
        /// <summary>
        /// Holds only the reply payload, not the markers, command, length or CRC; Initial clears
        /// it, so after a failed attempt it can still hold a partial payload until the next start.
        /// </summary>
        private ArrayList                   replyArg;
        /// <summary>
        /// Loaded from the reply's single length byte, so a payload is at most 255 bytes.
        /// </summary>
        private byte                        bytesLeftToRecieve;
        /// <summary>
        /// Both timestamps are set in SendingCommand, and lastByteRxTime is refreshed by every byte
        /// read; CheckForTimeout measures both deadlines from them.
        /// </summary>
        private DateTime                    exchangeStarted;
        private DateTime                    lastByteRxTime;
        private DeviceCommunications        coms;
        private HandledErrorEventArgs       errorMessage;
        /// <summary>
        /// True when the caller should run the command again without waiting; Run sets it on state
        /// changes that need another immediate pass, and clears it in Idle and while scanning for
        /// the start marker.
        /// </summary>
        private bool                        forceService;

        private TraceSwitch                 commandInternalsTrace = new TraceSwitch("Application Command Trace", "Displays trace messages for all application commands");

        /// <summary>
        /// The defaults are 250 ms between bytes and 2000 ms for the whole exchange. Subclasses can
        /// change them through the properties, and every CheckForTimeout call reads the current
        /// values.
        /// </summary>
        private int interByteTimeoutMS = 250;
        private int exchangeTimeoutMS = 2000;
        #endregion

        #region Constructors/destructors

        /// <summary>
        /// Constructor for Command.
        /// </summary>
        /// <param name="communications"></param>
        protected Command(DeviceCommunications communications)
        {
            // A new command does nothing until ForceInitial moves it to Initial.
            state = State.Idle;
            replyArg = new ArrayList();
            coms = communications;
            errorMessage = new HandledErrorEventArgs(HandledErrorEventArgs.ErrorType.None);

            // Keeps only the text after the last dot of the full type name, so
            // "QuadaBex.DeviceClasses.ApplicationCommands.SerialNumberCmd" becomes
            // "SerialNumberCmd"; this name prefixes every trace line.
            name = GetType().ToString();
            name = name.Substring(name.LastIndexOf(".") + 1);
        }

        /// <summary>
        /// Destructor for Command.
        /// </summary>
        ~Command()
        {
            // The finalizer path passes false, so only the message reference is dropped and
            // replyArg is left alone.
            Dispose(false);
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Implementation of IDispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implementation of IDispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose clears the collected reply; both paths release the framed
            // message.
            if (disposing)
            {
                GC.SuppressFinalize(this);

                if (replyArg != null)
                {
                    replyArg.Clear();
                }
            }

            message = null;
        }

        #endregion

        #region SetCommand
        /// <summary>
        /// A method to set a command with an argument.
        /// </summary>
        /// <param name="command">What command</param>
        /// <param name="argument">The argument</param>
        protected void SetCommand(
            byte        command,
            byte[]      argument)
        {
            // Every element added is a byte, which ToArray(typeof(byte)) needs in order to convert
            // the list.
            ArrayList messageOut = new ArrayList();
			if(argument == null)
			{
				throw new ArgumentNullException("argument");
			}
            messageOut.Add(stx);
            messageOut.Add(command);
            // The length is cast to a byte, so an argument of 256 bytes or more is sent with only
            // the low 8 bits of its length; 300 bytes gives 44.
            messageOut.Add((byte)argument.Length);
            messageOut.AddRange(argument);
            // At this point messageOut holds the start marker, command, length and argument, so
            // the CRC covers Count - 3 bytes from offset 3, which is just the argument. An empty
            // argument gives a CRC of 0 because no byte is pushed.
            messageOut.Add(Calculate8BitCrc((byte[])messageOut.ToArray(typeof(byte)), commandHeaderOffset, messageOut.Count - commandHeaderOffset));
            messageOut.Add(etx);

            // Frame layout is start marker, command, length, argument, CRC, end marker; with no
            // argument that is 5 bytes.
            message = (byte[])messageOut.ToArray(typeof(byte));
        }

        #endregion


        /// <summary>
        /// Run a transaction (or part of one depending on the state)
        /// </summary>
        /// <returns>If the application should call Run again, how many milliseconds until it should call it again.  -1 if not needed.</returns>
        public int Run()
        {
            // Each call consumes at most one received byte. A reply with n payload bytes therefore
            // takes at least n + 5 calls that find a byte: start marker, command, length, payload,
            // CRC and ACK.
            byte newData = 0;
            // Used only to print bytes as two hex digits in trace messages.
            NumberFormatInfo positiveHexFormat = new CultureInfo("en-US",false).NumberFormat;
            positiveHexFormat.NumberGroupSeparator = "";
            positiveHexFormat.NumberDecimalDigits = 0;

            // Some states need to look at data as it becomes available, not just every service.
            // Handle that here.
            if(state == State.WaitingForStx ||
                state == State.CheckingCommand ||
                state == State.GettingDlc ||
                state == State.GettingPayload ||
                state == State.GettingCrc ||
                state == State.GettingAckNak)
            {
                // When a receive state finds no byte, the switch is skipped and only the deadlines
                // are checked, which may move the state to Error.
                if(!CheckForNewBytes(ref newData))
                {
                    return CheckForTimeout();
                }
            }

            switch (state)
            {
                case State.Idle:
                    // Clearing the flag here stops an idle command from asking for immediate
                    // service.
                    forceService = false;
                    break;


                case State.Initial:     // Initialise the command and move to sending
                    if(commandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": Command Initialised");
                    }
                    // Clearing here keeps a restarted command from appending a new payload to
                    // bytes collected by an earlier attempt.
                    replyArg.Clear();
                    state = State.SendingCommand;
                    forceService = true;
                    break;


                case State.SendingCommand:
                    state = State.WaitingForStx;
                    // Both deadlines start counting here, before the buffers are cleared and the
                    // message is sent.
                    lastByteRxTime = DateTime.Now;
                    exchangeStarted = DateTime.Now;
                    coms.ClearBuffers();
                    
                    // A failure from ClearBuffers skips Send entirely. Either failure copies the
                    // communications error into ErrorMessage and forces another pass.
                    if (coms.Error)
                    {
                        errorMessage = coms.ErrorType;
                        forceService = true;
                        state = State.Error;
                        break;
                    }
                    if(commandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": Sending Command");
                    }
                    coms.Send(message);
                    if (coms.Error)
                    {
                        errorMessage = coms.ErrorType;
                        forceService = true;
                        state = State.Error;
                    }
                    break;


                case State.WaitingForStx:
                    if(commandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": Waiting for start of message marker.");
                        Trace.TraceInformation(name + ": Got 0x" + newData.ToString("X2", positiveHexFormat));
                    }
                    forceService = false;
                    // Every byte before the start marker is discarded, one byte per call.
                    if (newData == stx)
                    {
                        state = State.CheckingCommand;
                    }
                    break;


                case State.CheckingCommand:
                    if (commandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": Checking reply relates to this command");
                    }

                    if (newData == message[1])  // We only support one command that uses the reply
                    {                           // So it must be the one we are expecting
                        state = State.GettingDlc;
                    }
                    else
                    {
                        if (commandInternalsTrace.TraceWarning)
                        {
                            Trace.TraceWarning(name + ": Mismatched response, returning to search for a start of message marker.");
                        }
                        // After a mismatch, the next byte is again scanned for a start marker. The
                        // exchange deadline is not reset, so repeated mismatches end in a timeout.
                        state = State.WaitingForStx;
                    }
                    break;
                case State.GettingDlc:
                    if (commandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": getting reply length");
                    }
                    // For example, a length byte of 3 means three payload bytes and then the CRC,
                    // while 0 goes straight to the CRC.
                    bytesLeftToRecieve = newData;

                    if (bytesLeftToRecieve > 0)
                    {
                        state = State.GettingPayload;
                        if (commandInternalsTrace.TraceVerbose)
                        {
                            Trace.TraceInformation(name + ": Getting reply payload");
                        }
                    }
                    else
                    {
                        if (commandInternalsTrace.TraceVerbose)
                        {
                            Trace.TraceInformation(name + ": No reply payload");
                        }
                        state = State.GettingCrc;
                    }

                    break;


                case State.GettingPayload:
                    replyArg.Add(newData);

                    // This state is only entered with a count above zero, so the count reaches 0
                    // after exactly the announced number of payload bytes.
                    bytesLeftToRecieve--;
                    if (bytesLeftToRecieve <= 0)
                    {
                        state = State.GettingCrc;
                    }
                    break;


                case State.GettingCrc:
                    if (commandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": Getting CRC");
                    }
                    // Computed over the collected payload, matching SetCommand, which covers only
                    // the argument. With no payload the expected CRC is 0, and a one-byte payload
                    // of 0x01 expects 0x5E.
                    byte expectedCrc = Calculate8BitCrc((byte[])replyArg.ToArray(typeof(byte)), 0, replyArg.Count);
                    if (newData == expectedCrc)
                    {
                        state = State.GettingAckNak;
                    }
                    else
                    {
                        if (commandInternalsTrace.TraceWarning)
                        {
                            Trace.TraceWarning(name + ": CRC error, expected 0x" + expectedCrc.ToString("X2", positiveHexFormat) + " got 0x" + newData.ToString("X2", positiveHexFormat) + " - force timeout (to retry if count not too high)");
                        }

                        // A CRC mismatch is recorded with the Timeout error type, so ErrorMessage
                        // does not set it apart from an expired deadline.
                        errorMessage.Error = HandledErrorEventArgs.ErrorType.Timeout;
                        forceService = true;
                        state = State.Error;
                    }
                    break;


                case State.GettingAckNak:
                    if(commandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": Looking for ACK or NAK");
                    }
                    if (newData == ack)
                    {
                        if(commandInternalsTrace.TraceInfo)
                        {
                            Trace.TraceInformation(name + ": Successful Completion");
                        }
                        forceService = true;
                        state = State.Done;
                    }
                    else if (newData == nak)
                    {
                        if (commandInternalsTrace.TraceWarning)
                        {
                            Trace.TraceWarning(name + ": NAK - Fail, force timeout (to retry if count not too high)");
                        }
                        // NAK is the only reply that records DeviceComunicationsError.
                        errorMessage.Error = HandledErrorEventArgs.ErrorType.DeviceComunicationsError;
                        forceService = true;
                        state = State.Error;
                    }
                    break;


                case State.Done:
                    forceService = true;
                    break;
                case State.Error:
                    // Error is not among the states excluded below, so a failed command still
                    // returns a delay from CheckForTimeout.
                    forceService = true;
                    break;
            }

            // Only states that wait on the device give a delay; Idle, Initial, SendingCommand and
            // Done return -1 and rely on ForceService to be run again.
            if (state != State.Idle &&
                state != State.Initial &&
                state != State.SendingCommand &&
                state != State.Done)
            {
                return CheckForTimeout();
            }
            return -1;
        }

        #region CheckForTimeout

        /// <summary>
        /// Check if the exchange has timed out
        /// </summary>
        /// <returns>how many milliseconds until it should call it again.  -1 if not needed.</returns>
        private int CheckForTimeout()
        {
            // Both elapsed times are measured from the timestamps set in SendingCommand and
            // refreshed by CheckForNewBytes.
            TimeSpan timeSinceExchangeStart = DateTime.Now - exchangeStarted;
            TimeSpan timeSinceLastByte = DateTime.Now - lastByteRxTime;
            // Either deadline alone moves the command to Error; this path does not set
            // ForceService.
            if (timeSinceExchangeStart.TotalMilliseconds > exchangeTimeoutMS ||
                timeSinceLastByte.TotalMilliseconds > interByteTimeoutMS)
            {
                if(commandInternalsTrace.TraceWarning)
                {
                    Trace.TraceWarning(name + ": Timed out.");
                }
                errorMessage.Error = HandledErrorEventArgs.ErrorType.Timeout;
                state = State.Error;
            }
            // Returns the time left to whichever deadline comes first. With the defaults, 600 ms
            // into the exchange and 100 ms after the last byte, 1400 is greater than 150, so 150
            // is returned. Once a deadline has passed the result is zero or negative, and the cast
            // drops any fraction.
            if (exchangeTimeoutMS - timeSinceExchangeStart.TotalMilliseconds > interByteTimeoutMS - timeSinceLastByte.TotalMilliseconds)
            {
                return (int)(interByteTimeoutMS - timeSinceLastByte.TotalMilliseconds);
            }
            else
            {
                return (int)(exchangeTimeoutMS - timeSinceExchangeStart.TotalMilliseconds);
            }
        }

        #endregion

        #region CheckForNewBytes
        /// <summary>
        /// Check for new bytes from communications port
        /// </summary>
        /// <param name="newData">Next byte read</param>
        /// <returns>True of new data, false otherwise</returns>
        private bool CheckForNewBytes(
            ref byte newData)
        {
            // Reads at most one byte per call; when nothing is waiting, newData is left unchanged.
            int dataAvailable = coms.SoftwareFifoCount;
            if (dataAvailable > 0)
            {
                newData = coms.ReadNextSoftwareFifoByte();
                if (coms.Error)
                {
                    // A read error still counts as new data and refreshes lastByteRxTime, so Run's
                    // switch then runs the Error case, which forces service.
                    errorMessage = coms.ErrorType;
                    state = State.Error;
                }
                lastByteRxTime = DateTime.Now;
            }
            return dataAvailable > 0;
        }
        #endregion

        #region ForceInitial
        /// <summary>
        /// Force the command to its initial state
        /// </summary>
        public void ForceInitial()
        {
            // Works from any state, including mid-exchange. The reply buffer and timers are reset
            // only as the following Run calls pass through Initial and SendingCommand.
            state = State.Initial;
        }
        #endregion

        #region Idle
        /// <summary>
        /// Move to idle state
        /// </summary>
        public void Idle()
        {
            // Done and Error persist until this or ForceInitial is called.
            state = State.Idle;
        }
        #endregion

        #region Response
        /// <summary>
        /// Return the response data of the command
        /// </summary>
        /// <returns></returns>
        protected byte[] Response()
        {
            // Returns a copy of the payload bytes only.
            return (byte[])replyArg.ToArray(typeof(byte));
        }
        #endregion

        /// <summary>
        /// Calculates the CRC on a buffer
        /// </summary>
        /// <param name="buffer">The buffer</param>
        /// <param name="start">The offset</param>
        /// <param name="count">The length</param>
        /// <returns></returns>
        private static byte Calculate8BitCrc(
            byte[]          buffer,
            int             start,
            int             count)
         {
            // Starts from 0 and pushes count bytes beginning at buffer[start]; a count of 0
            // returns 0.
            byte crc = 0;
            for (int i = 0; i < count; i++)
            {
                crc = Crc8PushByte(crc, buffer[start + i]);
            }

            return crc;
        }

        private static byte Crc8PushByte(byte currentCrc, byte data)
        {
            // For example, pushing 0x01 onto 0 passes through 0x01, 0x8C, 0x46, 0x23, 0x9D, 0xC2,
            // 0x61 and 0xBC and ends at 0x5E.
            currentCrc ^= data;
            for (byte bitCount = 0; bitCount < 8; bitCount++)
            {
                if ((currentCrc & 0x01) == 0x01)
                {
                    currentCrc = (byte)((currentCrc >> 1) ^ packetCrc8Poly);
                }
                else
                {
                    currentCrc = (byte)(currentCrc >> 1);
                }
            }

            return currentCrc;
        }

        #region Properties
        /// <summary>
        /// Expositor for Name
        /// </summary>
        protected string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Expositor for CommandInternalsTrace
        /// </summary>
        protected TraceSwitch CommandInternalsTrace
        {
            get
            {
                return commandInternalsTrace;
            }
        }

        /// <summary>
        /// Expositor for InterByteTimeoutMS
        /// </summary>
        protected int InterByteTimeoutMS
        {
            get
            {
                return interByteTimeoutMS;
            }
            // Takes effect at the next CheckForTimeout call, even during an exchange already under
            // way.
            set
            {
                interByteTimeoutMS = value;
            }
        }

        /// <summary>
        /// Expositor for ExchangeTimeoutMS
        /// </summary>
        protected int ExchangeTimeoutMS
        {
            get
            {
                return exchangeTimeoutMS;
            }
            // Like the inter-byte limit, the new value is used from the next CheckForTimeout call,
            // measured from the exchange's original start time.
            set
            {
                exchangeTimeoutMS = value;
            }
        }
        /// <summary>
        /// Expositor for completed
        /// </summary>
        public bool Completed
        {
            get
            {
                // True only after an ACK has been received.
                return state == State.Done;
            }
        }

        /// <summary>
        /// Expositor for error
        /// </summary>
        public bool Error
        {
            get
            {
                return state == State.Error;
            }
        }

        /// <summary>
        /// Expositor for ErrorMessage
        /// </summary>
        public HandledErrorEventArgs ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }

        /// <summary>
        /// Expositor for IsBusy
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // Done and Error also count as busy; only Idle reports false.
                return state != State.Idle;
            }
        }

        /// <summary>
        /// Expositor for ForceService
        /// </summary>
        public bool ForceService
        {
            get
            {
                return forceService;
            }
        }
        #endregion
    }
}
