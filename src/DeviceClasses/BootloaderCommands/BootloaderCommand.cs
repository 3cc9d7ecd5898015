using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Text;

using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
    /// <summary>
    /// <Table>
    /// <TH><TD>Name</TD><TD>Purpose</TD></TH>
    /// <TR><TD>BootloaderCommand</TD><TD>Base class that defines a command/response that may be sent to a bootloader</TD></TR>
    /// </Table>
    /// </summary>
    [CLSCompliant(true)]
    public abstract class BootloaderCommand
        :
        ICommand,
        IDisposable
    {
        #region Constants
        /// <summary>
        /// ASCII framing: '*' starts a message, ':' separates command from argument, '#' ends it,
        /// and a carriage return follows.
        /// </summary>
        private const byte        startOfMessageMarker = 42;
        private const byte        delimiter = 58;
        private const byte        endOfMessageMarker = 35;
        private const byte        carridgeReturn = 13;

        private const byte        lineFeed = 10;

        /// <summary>
        /// The same 4000 ms limit applies to each gap between bytes and to the whole exchange; the
        /// exchange limit is measured from the send, so a long reply cannot outlast it.
        /// </summary>
        private const int         interbyteTimeout = 4000;
        private const int         exchangeTimeout = 4000;
        #endregion

        #region Private members

        /// <summary>
        /// State of the bootload command
        /// </summary>
        enum State
        {
            Idle,
            Initial,
            SendingCommand,
            WaitingForAsterix,
            CheckingCommand,        // Collecting the command code and comparing it to the command we sent
            GettingPayload,
            Done,
            Error
        }

        private string                          name;
        private State                           state;
        private byte[]                          message;
        private ArrayList                       replyArg;
        private DateTime                        exchangeStarted;
        private DateTime                        lastByteRxTime;
        private DeviceCommunications            coms;
        private HandledErrorEventArgs           errorMessage;
        private bool                            forceService;
        private string                          commandString;
        private string                          commandReadback;
        private bool                            replyExpected;
        /// <summary>
        /// Starts false at construction; set true on each send, so the first framed reply is taken
        /// to be the echo of the command sent.
        /// </summary>
        private bool                            echo;

        private TraceSwitch bootloaderCommandInternalsTrace = new TraceSwitch("Bootloader Command Trace", "Displays trace messages for all Bootloader commands");

        #endregion

        #region Constructors/destructors

        /// <summary>
        /// Constructor for BootloaderCommand.
        /// </summary>
        /// <param name="communications"></param>  
        protected BootloaderCommand(DeviceCommunications communications)
        {
            state = State.Idle;
            replyArg = new ArrayList();
            coms = communications;
            errorMessage = new HandledErrorEventArgs(HandledErrorEventArgs.ErrorType.None);

            name = GetType().ToString();
            name = name.Substring(name.LastIndexOf(".") + 1);
        }

        /// <summary>
        /// Destructor for BootloaderCommand.
        /// </summary>
        ~BootloaderCommand()
        {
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
            string      command,
            string      argument)
        {
            SetCommand(command, argument, true);
        }

        /// <summary>
        /// A method to set a command with an argument.
        /// </summary>
        /// <param name="command">What command</param>
        /// <param name="argument">The argument</param>
        /// <param name="getResponse">Whether to expect a response</param>
        protected void SetCommand(
            string      command,
            string      argument,
            bool        getResponse)
        {
            ArrayList messageOut = new ArrayList();
            commandString = command;
            replyExpected = getResponse;

            messageOut.Add(startOfMessageMarker);
            // Characters outside ASCII become '?', so a command containing them will never match
            // the readback.
            messageOut.AddRange(Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(command)));
            messageOut.Add(delimiter);
            messageOut.AddRange(Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(argument)));
            messageOut.Add(endOfMessageMarker);
            messageOut.Add(carridgeReturn);

            message = (byte[])messageOut.ToArray(typeof(byte));
        }
        #endregion

        /// <summary>
        /// Run a transaction (or part of one depending on the state)
        /// </summary>
        /// <returns>If the application should call Run again, how many milliseconds until it should call it again.  -1 if not needed.</returns>
        public int Run()
        {
            int         bytesReceived;
            byte        newData = 0;
            // Taken before the byte read; the timeout branch below uses these values, not fresh
            // ones.
            TimeSpan    timeSinceExchangeStart = DateTime.Now - exchangeStarted;
            TimeSpan    timeSinceLastByte = DateTime.Now - lastByteRxTime;

            // Some states need to look at data as it becomes available, not just every service.
            // Handle that here.
            if(state == State.WaitingForAsterix ||
                state == State.CheckingCommand ||
                state == State.GettingPayload)
            {
                bytesReceived = coms.SoftwareFifoCount;
                if (bytesReceived > 0)
                {
                    newData = coms.ReadNextSoftwareFifoByte();
                    if (coms.Error)
                    {
                        errorMessage = coms.ErrorType;
                        state = State.Error;
                    }
                    lastByteRxTime = DateTime.Now;
                }
                else
                {
                    // The timeout check here runs only when no byte is waiting, so a steady stream
                    // of unrelated bytes is stopped only by the exchange check at the end of Run.
                    if (timeSinceExchangeStart.TotalMilliseconds > exchangeTimeout ||
                        timeSinceLastByte.TotalMilliseconds > interbyteTimeout)
                    {
                        errorMessage.Error = HandledErrorEventArgs.ErrorType.Timeout;
                        state = State.Error;
                    }
                    if (exchangeTimeout - timeSinceExchangeStart.TotalMilliseconds > interbyteTimeout - timeSinceLastByte.TotalMilliseconds)
                    {
                        return (int)(interbyteTimeout - timeSinceLastByte.TotalMilliseconds);
                    }
                    else
                    {
                        return (int)(exchangeTimeout - timeSinceExchangeStart.TotalMilliseconds);
                    }
                }
            }

            switch (state)
            {
                case State.Idle:
                    forceService = false;
                    break;


                case State.Initial:     // Initialise the command and move to sending
                    if(bootloaderCommandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": Command Initialised");
                    }
                    state = State.SendingCommand;
                    forceService = true;
                    replyArg.Clear();
                    commandReadback = "";
                    break;


                case State.SendingCommand:
                    if(bootloaderCommandInternalsTrace.TraceVerbose)
                    {
                        Trace.TraceInformation(name + ": Sending Command");
                    }
                    // A command that wants no reply goes straight to Done on every run; its echo
                    // is dropped by the next command's buffer clear.
                    if (replyExpected)          // The reply comes after an echo of the command sent
                    {
                        if(bootloaderCommandInternalsTrace.TraceVerbose)
                        {
                            Trace.TraceInformation(name + ": Waiting for start of message marker");
                        }
                        state = State.WaitingForAsterix;
                    }
                    else
                    {
                        state = State.Done;
                    }
                    // Set after the check above; the first complete frame is then taken as the
                    // echo and thrown away.
                    echo = true;        // The first data back is just an echo, this causes the command to wait for the *
                    exchangeStarted = DateTime.Now;
                    lastByteRxTime = DateTime.Now;
                    // Bytes left over from a previous exchange, such as a trailing carriage
                    // return, are dropped here before sending.
                    coms.ClearBuffers();
                    if (coms.Error)
                    {
                        errorMessage = coms.ErrorType;
                        state = State.Error;
                        forceService = true;
                        break;
                    }
                    coms.Send(message);
                    if (coms.Error)
                    {
                        errorMessage = coms.ErrorType;
                        state = State.Error;
                        forceService = true;
                    }
                    break;


                case State.WaitingForAsterix:
                    forceService = false;
                    if (newData == startOfMessageMarker)
                    {
                        if (bootloaderCommandInternalsTrace.TraceVerbose)
                        {
                            Trace.TraceInformation(name + ": Got start of message marker, now checking reply relates to this command");
                        }
                        state = State.CheckingCommand;
                    }
                    break;


                case State.CheckingCommand:
                    if (newData == delimiter)
                    {
                        // Bytes up to the ':' are the command name; they are compared as text with
                        // what was sent.
                        commandReadback = Encoding.ASCII.GetString((byte[])replyArg.ToArray(typeof(byte)));
                        replyArg.Clear();
                        if (commandString.Equals(commandReadback))      // If the response relates to the command we sent
                        {
                            if (bootloaderCommandInternalsTrace.TraceVerbose)
                            {
                                Trace.TraceInformation(name + ": Got command ack, now getting payload.");
                            }
                            state = State.GettingPayload;
                        }
                        else
                        {   
                            if(bootloaderCommandInternalsTrace.TraceWarning)
                            {
                                Trace.TraceWarning(name + ": Got unexpected command ack: " + commandReadback);
                                Trace.TraceWarning(name + ": Going back to look for next *.");
                            }
                            // A frame for another command is skipped. Its payload bytes are then
                            // scanned for the next '*'.
                            state = State.WaitingForAsterix;
                        }
                    }
                    else
                    {
                        // No limit applies here; bytes build up until a ':' arrives or the
                        // exchange times out.
                        replyArg.Add(newData);
                    }
                    break;


                // Get all characters until the end of message marker
                case State.GettingPayload:
                    if(newData == endOfMessageMarker)
                    {
                        if(echo)
                        {
                            if(bootloaderCommandInternalsTrace.TraceVerbose)
                            {
                                Trace.TraceInformation(name + ": Echo ok, now checking real response");
                            }
                            // The echo has been checked; its payload is dropped and the real reply
                            // must start again with '*'.
                            state = State.WaitingForAsterix;
                            replyArg.Clear();
                            echo = false;
                        }
                        else
                        {
                            if (bootloaderCommandInternalsTrace.TraceInfo)
                            {
                                Trace.TraceInformation(name + ": Successful Completion");
                            }
                            // The reply is kept in the buffer for Response to read.
                            state = State.Done;
                            // Don't want to consume the Cr - it will get consumed in the
                            // done state if found, otherwise it may be carried forward to
                            // the next command
                            forceService = false;
                        }
                    }
                    else
                    {
                        replyArg.Add(newData);
                    }
                    break;


                case State.Done:
                    forceService = true;
                    break;

                case State.Error:
                    forceService = true;
                    break;
            }

            timeSinceExchangeStart = DateTime.Now - exchangeStarted;
            timeSinceLastByte = DateTime.Now - lastByteRxTime;
            if (state != State.Idle &&
                state != State.Initial &&
                state != State.SendingCommand &&
                state != State.Done)
            {
                // Only the exchange limit is checked here; the interbyte limit is checked near the
                // top of Run, and only when no byte is waiting.
                if (timeSinceExchangeStart.TotalMilliseconds > exchangeTimeout)
                {
                    if (bootloaderCommandInternalsTrace.TraceWarning)
                    {
                        Trace.TraceWarning(name + ": Timed out.");
                    }
                    errorMessage.Error = HandledErrorEventArgs.ErrorType.Timeout;
                    state = State.Error;
                }
                // Returns whichever deadline comes first, as in Run's earlier timeout branch; the
                // value can be zero or negative once a limit has passed.
                if (exchangeTimeout - timeSinceExchangeStart.TotalMilliseconds > interbyteTimeout - timeSinceLastByte.TotalMilliseconds)
                {
                    return (int)(interbyteTimeout - timeSinceLastByte.TotalMilliseconds);
                }
                else
                {
                    return (int)(exchangeTimeout - timeSinceExchangeStart.TotalMilliseconds);
                }
            }
            return -1;
        }

        #region ForceInitial

        /// <summary>
        /// Force the command to its initial state
        /// </summary>
        public void ForceInitial()
        {
            state = State.Initial;
        }
        #endregion

        #region Idle
        /// <summary>
        /// Move to idle state
        /// </summary>
        public void Idle()
        {
            state = State.Idle;
        }
        #endregion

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
        /// Expositor for bootloaderCommandInternalsTrace
        /// </summary>
        protected TraceSwitch BootloaderCommandInternalsTrace
        {
            get
            {
                return bootloaderCommandInternalsTrace;
            }
        }

        /// <summary>
        /// Expositor for Response
        /// </summary>
        protected string Response
        {
            get
            {
                // Holds only the payload of the last complete frame; the command name and the echo
                // have already been cleared.
                return Encoding.ASCII.GetString((byte[])replyArg.ToArray(typeof(byte)));
            }
        }

        /// <summary>
        /// Expositor for completed
        /// </summary>
        public bool Completed
        {
            get
            {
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
