using System;
using System.Globalization;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;

using QuadaBex.DeviceClasses.Communications;

namespace QuadaBex.DeviceClasses.BootloaderCommands
{
    /// <summary>
    /// 
    /// This class inplements the XMODEM protocol state machine
    ///  
    /// WHEN TRANSMITTING:
    ///     Motorola only support CRC transfers - NOT checksum.
    ///     The protocol mode of the code can however be set to 
    ///     using the checksum mode reverence implementation for testing.
    ///     
    ///     For CRC transfers, the devide will respond to the stat command
    ///     with the 'C'. Until the 'C' is received, block transmission 
    ///     should not take place.
    ///     
    ///     The View must  not Enable the Transmit control until the device
    ///     stat response has been received. - Only then will state transition
    ///     from Idle to WaitingForNCG
    /// </summary>
    
    [CLSCompliant(true)]
    public class XmodemBlcmd : ICommand, IDisposable
    {
        
        #region Instance Fields

        /// <summary>
        /// Polynomial 0x1021 is the one used by XMODEM-CRC (CRC-16/CCITT, starting value 0).
        /// </summary>
        private const ushort genpoly = 0x1021;

        private const ushort blockPayloadSize = 128;
        private const ushort blockHeaderSize = 3;
        private const ushort blockCrcSize = 2;
        private const ushort blockChecksumSize = 1;
        /// <summary>
        /// Block sizes work out to 128 + 3 + 1 = 132 bytes for checksum mode and 128 + 3 + 2 = 133
        /// bytes for CRC mode.
        /// </summary>
        private const ushort blockSizeChecksum = blockPayloadSize + blockHeaderSize + blockChecksumSize;
        private const ushort blockSizeCrc = blockPayloadSize + blockHeaderSize + blockCrcSize;
        /// <summary>
        /// The same 10 s limit applies to the first NCG and to each block ACK. Run also returns the
        /// time left from this value.
        /// </summary>
        private const int responseTimeoutMS = 10000;
        private const int retransmissionLimit = 10;

        private const byte nul = 0x00;
        private const byte soh = 0x01;
        private const byte stx = 0x02;
        private const byte eot = 0x04;
        private const byte ack = 0x06;
        private const byte nak = 0x15;
        private const byte can = 0x18;
        private const byte sub = 0x1A;          // used for 11 consecutive CAN chars
        private const byte NcgByteChecksum = nak;
        private const byte NcgByteCrc = 0x43;

        /// <summary>
        /// Eight CAN bytes are sent so a receiver that misses a few still sees the cancel.
        /// </summary>
        private byte[] abort = new byte[] {can, can, can, can, can, can, can, can};
        
        // after the last block has been transmitted, transmit the EOT message to the 
        // bootloader. This will cause the bootloaded to start executing new firmware...   
        private byte[] messageEnds = new byte[] { eot };
        
        /// <summary>
        /// Idle → Initial (ForceInitial) → WaitingForNcg → SendBlock ⇄ WaitingForAcknowledgement →
        /// Done. Failures go to Abort or Error. Done and Error stay put until ForceInitial or Idle
        /// is called.
        /// </summary>
        private State state;

        private HandledErrorEventArgs errorMessage;

        private bool forceService;

        private DeviceCommunications coms;

        private TraceSwitch xmodemTrace = new System.Diagnostics.TraceSwitch("XMODEM transfer Trace", "Displays trace messages for XMODEM transfers");

        /// <summary>
        /// crc accumulator
        /// </summary>
        private uint crc;

        /// <summary>
        /// array of pre-formatted block message to transmit to the receiver
        /// </summary>
        private object[] myBlockArray;

        /// <summary>
        /// time of last transmission of message
        /// </summary>
        private DateTime lastTxTime;

        /// <summary>
        /// Index into myBlockArray[] of block that is currently, or is about to be transmitted
        /// </summary>
        private int blockIndex;

        /// <summary>
        /// Number of times a block has been retransmitted due to a timeout or a NAK
        /// </summary>
        private int unacknowledgedRetransmissions;

        /// <summary>
        /// true when transfer is completed with success. False implies an abort or abandonment.
        /// </summary>
        private bool success;

        /// <summary>
        /// Current checksum/crc mode
        /// </summary>
        private XmodemBlcmd.Mode myMode = XmodemBlcmd.Mode.Checksum;


        /// <summary>
        /// debug payload array
        /// </summary>
        byte[] payloadDataRaw = null;
        /// <summary>
        /// NCG (Negative Character Get - i.e. Initialisation Message or NAK) received from receiver
        /// </summary>
        byte NCGByte;

        System.Globalization.NumberFormatInfo nfi;

        #endregion
        
        #region Constructors

        /// <summary>
        /// The transfer starts in checksum mode, waiting for NAK, until ProtocolMode is set.
        /// </summary>
        public XmodemBlcmd(DeviceCommunications communications)
        {
            this.state = State.Idle;
            this.coms = communications;
            this.errorMessage = new HandledErrorEventArgs(HandledErrorEventArgs.ErrorType.None);
            myMode = Mode.Checksum;
            NCGByte = NcgByteChecksum;

            nfi = new CultureInfo("en-US", false).NumberFormat;
            nfi.NumberGroupSeparator = "";
            nfi.NumberDecimalDigits = 0;
        }

        ~XmodemBlcmd()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        #endregion


        #region Methods
        
        // Code to dispose the class.
        public void Dispose()
        {
           Dispose(true);

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Take yourself off the Finalization queue 
                // to prevent finalization code for this object
                // from executing a second time.
                GC.SuppressFinalize(this);
            }
            payloadDataRaw = null;
            myBlockArray = null;
            
        }

        /// <summary>
        /// Main engine of the class. Reads received characters and performs state transitions.
        /// Must be called periodically by dingohost thread. Accepts characters from the 
        /// event driven receiver and comuications handler. 
        /// </summary>
        public int Run()
        {
            int bytes;
            byte receivedByte = 0;
            TimeSpan timeSinceLastTransmission;
            bool serviceTimeout = false;

            timeSinceLastTransmission = DateTime.Now.Subtract(lastTxTime);

            // if we're waiting for the response to a message, check the input fifo and react 
            // accordingly
            if ((state == State.WaitingForNcg) || (state == State.WaitingForAcknowledgement))
            {
                bytes = coms.SoftwareFifoCount;
                if (bytes > 0)
                {
                    // Only one byte is used per call; any others stay in the FIFO for later calls.
                    receivedByte = coms.ReadNextSoftwareFifoByte();

                    if (coms.Error)
                    {
                        errorMessage = coms.ErrorType;
                        state = State.Error;
                    }
                }
                else
                {
                    // The timeout is measured from the last send, so any byte received, even an
                    // ignored one, does not restart the timer.
                    if (timeSinceLastTransmission.TotalMilliseconds > responseTimeoutMS) serviceTimeout = true;
                    else
                    {
                        // return the amount of time left before timeout...
                        return (int)(responseTimeoutMS - timeSinceLastTransmission.TotalMilliseconds);
                    }
                }
            }

         
            switch (state)
            {
                case State.Idle:

                        forceService = false;

                        break;

                    case State.Initial:

                        forceService = true;

                        state = State.WaitingForNcg;
                        blockIndex = 0;
                        unacknowledgedRetransmissions = 0;
                        // Clears stale bytes before waiting for NCG, so old data is not taken as
                        // the start signal.
                        coms.ClearBuffers();
                        if (coms.Error)
                        {
                            errorMessage = coms.ErrorType;
                            state = State.Error;
                        }
                        
                        // The NCG timeout is measured from here.
                        lastTxTime = DateTime.Now;
                        success = false;

                        if (xmodemTrace.TraceInfo) Trace.TraceInformation("XmodemBlcmd: Initialising transfer");

                        if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: Initial -> WaitingForNCG");

                        break;

                    case State.WaitingForNcg:

                        forceService = false;

                        if (serviceTimeout)
                        {
                            if (xmodemTrace.TraceWarning) Trace.TraceWarning("XmodemBlcmd: Timed out WaitingForNCG");
                            if (xmodemTrace.TraceWarning) Trace.TraceInformation("XmodemBlcmd: WaitingForNCG -> Error");
                            errorMessage.Error = HandledErrorEventArgs.ErrorType.DeviceComunicationsError;
                            forceService = true;
                            state = State.Error;
                        }
                        else
                        {
                            // Any byte other than NCGByte is dropped, and waiting goes on.
                            if (receivedByte == NCGByte)
                            {
                                if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: NCG byte received");
                                if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: WaitingForNCG -> SendBlock");
                                forceService = true;
                                state = State.SendBlock;
                            }
                        }

                        break;

                    case State.SendBlock:

                        forceService = false;

                        if (xmodemTrace.TraceInfo) Trace.TraceInformation("XmodemBlcmd: Starting Transfer of block " + (blockIndex + 1).ToString("n", nfi) + " of " + myBlockArray.Length);

                        lastTxTime = DateTime.Now;
                        // The same block index is sent again on retry, so a NAK or timeout resends
                        // the same block.
                        coms.Send((byte[])myBlockArray[blockIndex]);
                        if (coms.Error)
                        {
                            errorMessage = coms.ErrorType;
                            state = State.Abort;
                            forceService = true;
                        }
                        else
                        {
                            if (xmodemTrace.TraceVerbose)Trace.TraceInformation("XmodemBlcmd: SendBlock -> WaitingForAcknowledgement");
                            state = State.WaitingForAcknowledgement;
                        }
                        break;

                    case State.WaitingForAcknowledgement:

                        // Timeouts and NAKs both count toward the retry limit; an ACK resets the
                        // count.
                        if (serviceTimeout)
                        {
                            if (xmodemTrace.TraceWarning) Trace.TraceWarning("XmodemBlcmd: Timeout waiting for block ACK");
                            unacknowledgedRetransmissions++;
                            forceService = true;
                            // With a limit of 10, the block is abandoned after the tenth timeout
                            // or NAK in a row.
                            if (unacknowledgedRetransmissions >= retransmissionLimit)
                            {
                                errorMessage.Error = HandledErrorEventArgs.ErrorType.DeviceComunicationsError;
                                state = State.Abort;
                            }
                            else
                            {
                                if (xmodemTrace.TraceInfo) Trace.TraceInformation("XmodemBlcmd: retransmit");
                                if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: WaitingForAcknowledgement -> SendBlock");
                                state = State.SendBlock;
                            }
                        }
                        else
                        {
                            if (receivedByte == nak)
                            {
                                unacknowledgedRetransmissions++;

                                if (xmodemTrace.TraceInfo) Trace.TraceWarning("XmodemBlcmd: NAK received - retransmit");
                                if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: WaitingForAcknowledgement -> SendBlock (NO BLOCK INCREMENT)");
                                state = State.SendBlock;
                                forceService = true;
                                // The tenth NAK in a row abandons the block, as the tenth timeout does.
                                if (unacknowledgedRetransmissions >= retransmissionLimit)
                                {
                                    errorMessage.Error = HandledErrorEventArgs.ErrorType.DeviceComunicationsError;
                                    state = State.Abort;
                                }
                            }
                            else if (receivedByte == ack)
                            {
                                unacknowledgedRetransmissions = 0;

                                if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: ACK received");

                                // The index moves on only after an ACK. The last array entry is
                                // the lone EOT, so its ACK ends the transfer.
                                blockIndex++;
                                forceService = true;

                                if (blockIndex >= myBlockArray.Length)
                                {
                                    if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: No more blocks to transmit.");
                                    if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: WaitingForAcknowledgement -> Done");
                                    state = State.Done;
                                    success = true;
                                }
                                else
                                {
                                    if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: Moving on to next block");
                                    if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: WaitingForAcknowledgement -> SendBlock");
                                    state = State.SendBlock;
                                }
                            }
                            else if (receivedByte == can)
                            {
                                unacknowledgedRetransmissions = 0;

                                if (xmodemTrace.TraceWarning) Trace.TraceWarning("XmodemBlcmd: CAN received - Transfer aborted by device");
                                if (xmodemTrace.TraceWarning) Trace.TraceWarning("XmodemBlcmd: WaitingForAcknowledgement -> DeviceCanceled");

                                state = State.DeviceCanceled;
                                forceService = true;
                            }
                            else
                            {
                                if (xmodemTrace.TraceWarning) Trace.TraceWarning("XmodemBlcmd:" + receivedByte.ToString("X2", nfi) + " received. Unexpected. Ignoring.");
                            }
                        }
                        break;

                    case State.Abort:
                        if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: Sending Abort Command (multiple times).");
                        coms.Send(abort);
                        if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: Abort -> Error");
                        state = State.Error;
                        success = false;
                       
                        break;

                    // A device cancel ends in Done with success false, so Completed is true but
                    // Success is false.
                    case State.DeviceCanceled:

                        success = false;
                        state = State.Done;

                        break;

                    case State.Done:

                        break;

                    case State.Error:

                        break;
            }

            timeSinceLastTransmission = DateTime.Now.Subtract(lastTxTime);

            // Returns the time left from the last send; if state was set to Error before reaching
            // here, that is the only result shown.
            return (int)(responseTimeoutMS - timeSinceLastTransmission.TotalMilliseconds);
        }

        /// <summary>
        /// This method Takes the supplied data block, splits it into appropriate chunks and stores their CRC's and checksums
        /// ready for transmission to the receiver
        /// </summary>
        /// <param name="data">Array of stuff to transmit</param>
        public bool Payload(byte[] data)
        {
            payloadDataRaw = data;

            bool success = true;

            // The device determines the transfer mode:
            // it will tell you which one it wants by sending 'C' or NAK by sending the checksum initiative...

            if ((data != null) && (data.Length > 0))
            {
                if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: Payload Check OK.");

                switch (myMode)
                {
                    case Mode.Checksum: MakeBlocksChecksum(data); break;
                    case Mode.Crc: MakeBlocksCrc(data); break;
                }
                
                if (xmodemTrace.TraceInfo) Trace.TraceInformation("XmodemBlcmd: Transfer Blocks created OK.");

            }
            else
            {
                if (data == null)
                {
                    success = false;
                    if (xmodemTrace.TraceError) Trace.TraceError("XmodemBlcmd: Payload Check FAIL - null buffer.");
                
                }
                else if (data.Length <= 0)
                {
                    if (xmodemTrace.TraceError) Trace.TraceError("XmodemBlcmd: Payload Check FAIL - buffer length zero.");
                    success = false;
                }
            }

            return success;

        }

        /// <summary>
        /// This method is used when debugging in bootloader trickle/xmodem mode.
        /// It allows you to manually force the state of the state machine to intitial from idle.
        /// Call it when the user presses the send! button.
        /// </summary>
        public void ForceInitial()
        {
            if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: ?? -> Initial");
            blockIndex = 0;
            state = State.Initial;
        }

        /// <summary>
        /// This method is used when debugging in bootloader trickle/xmodem mode.
        /// Call it when the transmission is completed and the state needs resetting 
        /// </summary>
        public void Idle()
        {
            if (xmodemTrace.TraceVerbose) Trace.TraceInformation("XmodemBlcmd: ?? -> Idle");
            state = State.Idle;
        }

        /// <summary>
        /// Generates a CRC value based on the add new specified byte.
        /// </summary>
        /// <param name="dataToAdd">Byte to add</param>
        /// <param name="reset">if true, reset the calculator. Must be set when first byte of a 
        /// new stream is received</param>
        /// <returns>16bit CRC value</returns>
        private ushort GenerateCrc(byte dataToAdd, bool reset)
        {
            if (reset) crc = 0;

            // Precedence is crc ^ (dataToAdd << 8): the byte is put into the high half of the
            // 16-bit register.
            crc = (uint)(crc ^ dataToAdd << 8);

            for (int i = 0; i < 8; i++)
            {
                if ((crc & 0x8000) != 0)
                {
                    crc = crc << 1 ^ genpoly;
                }
                else crc <<= 1;
            }

            return (ushort)(crc & 0xFFFF);
        }

        /// <summary>
        /// Makes blocks for crc-full transfers
        /// </summary>
        private void MakeBlocksCrc(byte[] transmitBuffer)
        {
            uint charIndex = 0;
            ushort blockByteCount;
            ushort blockCount;
            ushort crc;
            byte[] block;

            ArrayList blocks = new ArrayList();
            blocks.Clear();

            // answer to initial NAK from bootloader sent at start of transmission
            block = new byte[1];

            charIndex = 0;
            blockByteCount = 0;
            blockCount = 0;
            crc = 0;
            
            // while we've got payload to transmit, construct output blocks
            if (xmodemTrace.TraceInfo) Trace.TraceInformation("XmodemBlcmd: Making blocks for Xmodem CRC transfer");

            // The loop keeps going after the data runs out until the last block is full, padding
            // it with zeros. For example, 200 bytes give 2 blocks, the second with 56 zero bytes,
            // plus EOT.
            while ((charIndex < transmitBuffer.Length) || (blockByteCount != 0))
            {
                // create a new block in the event that the last one 
                // has been finished...
                if (blockByteCount == 0)
                {
                    // create the buffer
                    block = new byte[blockSizeCrc];

                    // increment the block counter
                    blockCount++;

                    // create the header of the block
                    block[0] = soh;
                    // Block numbers start at 1 and wrap mod 256, so block 256 goes out as 0. Byte
                    // 2 is the ones' complement of byte 1.
                    block[1] = (byte)(blockCount % 256);
                    block[2] = (byte)(255 - block[1]);
                }

                // set the block data
                if (charIndex < transmitBuffer.Length) block[blockHeaderSize + blockByteCount] = transmitBuffer[charIndex];
                else block[blockHeaderSize + blockByteCount] = 0;
                
                // Accumulate bytes. In the event of this being the start of the block, reset the calculator first.
                crc = GenerateCrc(block[blockHeaderSize + blockByteCount], blockByteCount == 0);

                // increment char count
                charIndex++;

                // increment byte count
                blockByteCount++;

                // if end of block, store crc
                if (blockByteCount >= blockPayloadSize)
                {
                    // The CRC covers only the 128 payload bytes and is stored high byte first, at
                    // offsets 131 and 132.
                    blockByteCount = 0;

                    // store crc
                    block[blockHeaderSize + blockCrcSize + blockPayloadSize - 2] = (byte)(crc / 256);
                    block[blockHeaderSize + blockCrcSize + blockPayloadSize - 1] = (byte)(crc % 256);

                    //store block
                    blocks.Add(block);
                }
            }

            // add on the end character so that the receiver knows to stop trying to transfer once the message is finished
            blocks.Add(messageEnds);

            // pass transmission block list to a local array...
            myBlockArray = (object[])blocks.ToArray(typeof(byte[]));

            if(xmodemTrace.TraceInfo) Trace.TraceInformation("XmodemBlcmd: Transfer Block Count: " + (myBlockArray.Length-1).ToString("N", nfi));
        }

        /// <summary>
        /// Same layout as MakeBlocksCrc, but the last byte is the payload sum mod 256.
        /// </summary>
        private void MakeBlocksChecksum(byte[] transmitBuffer)
        {
            uint charIndex = 0;
            ushort blockByteCount;
            ushort blockCount;
            byte checksum;
            byte[] block;

            ArrayList blocks = new ArrayList();
            blocks.Clear();

            // answer to initial NAK from bootloader sent at start of transmission
            block = new byte[1];

            charIndex = 0;
            blockByteCount = 0;
            blockCount = 0;
            checksum = 0;

            ushort tempc = 0;

            // while we've got payload to transmit, construct output blocks
            if (xmodemTrace.TraceInfo) Trace.TraceInformation("XmodemBlcmd: Making blocks for Xmodem Checksum transfer");

            while ((charIndex < transmitBuffer.Length) || (blockByteCount != 0))
            {
                // create a new block in the event that the last one 
                // has been finished...
                if (blockByteCount == 0)
                {
                    // create the buffer
                    block = new byte[blockSizeChecksum];

                    // increment the block counter
                    blockCount++;

                    // create the header of the block
                    block[0] = soh;
                    // Block numbers start at 1 and wrap mod 256; byte 2 is the ones' complement of
                    // byte 1.
                    block[1] = (byte)(blockCount % 256);
                    block[2] = (byte)(255 - block[1]);

                    checksum = 0;
                }

                // set the block data
                if (charIndex < transmitBuffer.Length) block[blockHeaderSize + blockByteCount] = transmitBuffer[charIndex];
                else block[blockHeaderSize + blockByteCount] = 0;

                // Accumulate bytes. 
                tempc = checksum;
                // Adds in 16 bits, then keeps the low byte, so the checksum is the sum mod 256.
                tempc += block[blockHeaderSize + blockByteCount];
                checksum = (byte)(tempc & 0xFF);

                // increment char count
                charIndex++;

                // increment byte count
                blockByteCount++;

                // if end of block, store checksum
                if (blockByteCount >= blockPayloadSize)
                {
                    blockByteCount = 0;

                    // store checksum
                    block[blockHeaderSize + blockChecksumSize + blockPayloadSize - 1] = checksum;

                    //store block
                    blocks.Add(block);
                }
            }

            // add on the end character so that the receiver knows to stop trying to transfer once the message is finished
            blocks.Add(messageEnds);

            // pass transmission block list to a local array...
            myBlockArray = (object[])blocks.ToArray(typeof(byte[]));

            if (xmodemTrace.TraceInfo) Trace.TraceInformation("XmodemBlcmd: Transfer Block Count: " + (myBlockArray.Length - 1).ToString("N", nfi));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the state machine has finished processing, or is still
        /// running (or has encountered an error).
        /// </summary>
        public bool Completed
        {
            // True only on Done; errors show through Error instead.
            get { return (state == State.Done); }
        }

        /// <summary>
        /// Indicates whether the state machine has processed without encountering an error and completed.
        /// </summary>
        public bool Success
        {
            get { return (success); }
        }

        /// <summary>
        /// Indicates the percentage of transfer completed
        /// </summary>
        public double Percentage
        {
            get
            {
                if (myBlockArray != null)
                {
                    // The count includes the EOT entry, so the value reaches 100 only after EOT is
                    // acknowledged. For example, with 3 data blocks + EOT, it reads 75 after the
                    // third ACK.
                    return (100 * (double)blockIndex / myBlockArray.Length);
                }
                
                return 0;
            }
        }
        
        /// <summary>
        /// Indicates whether the state machine is in an error state.
        /// </summary>
        public bool Error
        {
            get { return (this.state == State.Error); }
        }

        /// <summary>
        /// Used to retrieve the reason why the state machine is in an error state.
        /// </summary>
        public HandledErrorEventArgs ErrorMessage
        {
            get { return (this.errorMessage); }
        }

        /// <summary>
        /// Used to indicate to callers whether the state machine is busy or idle
        /// </summary>
        public bool IsBusy
        {
            get { return (this.state != State.Idle); }
        }

        /// <summary>
        /// Set true if the calling thread should service this command immediately with in response to
        /// a completed set of signals such as a received character, or a change of state
        /// </summary>
        public bool ForceService
        {
            get { return (this.forceService); }
        }

        /// <summary>
        /// Set or get the protocol mode of the transfer
        /// </summary>
        public Mode ProtocolMode
        {
            get
            {
                return myMode;
            }

            // Setting the mode also picks the start byte expected from the device ('C' for CRC,
            // NAK for checksum) and rebuilds any stored payload. With no payload yet,
            // Payload(null) just traces and returns false.
            set
            {
                myMode = value;

                // calculate the message to send the device (NCG or NAK)
                switch (myMode)
                {
                    case Mode.Checksum: NCGByte = NcgByteChecksum; break;
                    case Mode.Crc: NCGByte = NcgByteCrc; break;
                }

                // if the payload has already been set, re-send it now to cause re-formatting for the new mode...
                Payload(payloadDataRaw);
            }
        }

        #endregion
       
        #region Defintions

        public enum Mode
        {
            Checksum,
            Crc
        }

        /// <summary>
        /// Xmodem engine states
        /// </summary>
        private enum State
        {
            Idle,
            Initial,
            WaitingForNcg,
            SendBlock,
            WaitingForAcknowledgement,
            Abort,
            DeviceCanceled,
            Done,
            Error
        }
        
        #endregion
    }
}
