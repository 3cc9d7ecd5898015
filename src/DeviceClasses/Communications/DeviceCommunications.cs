using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace QuadaBex.DeviceClasses.Communications
{
  /// <summary>
  /// Class provides communications to/from a serial device.
  /// </summary>
  /// <remarks>
  /// Provides serial comms functions 
  /// </remarks>
  [CLSCompliant(true)]
  public class DeviceCommunications
  {
    // =========================================================================
    // Private Methods

    // ------------------------------------------------------------------------
    private void DeviceErrorReceived(object sender, SerialErrorReceivedEventArgs e)
    {
      // Event types not listed here are logged with empty text.
      string errText = "";
      switch (e.EventType)
      {
        case System.IO.Ports.SerialError.Frame:
          errText = "Frame Error";
          break;
        case System.IO.Ports.SerialError.Overrun:
          errText = "char buffer overrun - next char lost";
          break;
        case System.IO.Ports.SerialError.RXOver:
          errText = "rx buffer overrun";
          break;
        case System.IO.Ports.SerialError.RXParity:
          errText = "rx parity error";
          break;
        case System.IO.Ports.SerialError.TXFull:
          errText = "tx buffer overrun";
          break;
      }
      // A serial error is only logged. It does not set lastError or errorMessage, so pollers never
      // see it.
      if (commsTrace.TraceError)
        System.Diagnostics.Trace.TraceError("DeviceCommunications: Serial Error" + errText);
    }

    // =========================================================================
    // Private Members

    private bool lastError;
    private System.Diagnostics.TraceSwitch commsTrace = new System.Diagnostics.TraceSwitch("Serial Communications Trace", "Displays trace messages for all serial communications");
    private System.IO.Ports.SerialPort device;
    private HandledErrorEventArgs errorMessage;
    private Queue<byte> softwareFifo;
    private object fifoLock;
    private System.Globalization.NumberFormatInfo nfi;

    // =========================================================================
    // Public

    // =========================================================================

    /// <summary>
    /// Create a device to communicate with a target
    /// </summary>
    /// <param name="device"> Serial port device object </param>
    /// <returns> Returns nothing</returns>
    public DeviceCommunications(System.IO.Ports.SerialPort device)
    {
      // One lock guards the software FIFO across the fill, drain, count and clear paths.
      this.fifoLock = new object();

      this.errorMessage = new HandledErrorEventArgs(HandledErrorEventArgs.ErrorType.None);
      this.device = device;
      // Add error event handler.
      this.softwareFifo = new Queue<byte>();
      // ErrorReceived is raised on a worker thread, which is why the handler only writes trace
      // output.
      this.device.ErrorReceived += new SerialErrorReceivedEventHandler(DeviceErrorReceived);
      nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
      nfi.NumberGroupSeparator = "";
      nfi.NumberDecimalDigits = 0;
    }

    // =========================================================================

    /// <summary>
    /// Return tx char buffer count from device
    /// </summary>
    /// <returns> number of chars in buffer </returns>
    public int TXbufferCount()
    {
      int bytes;
      
      // Each public operation resets lastError first, so Error reports only the most recent call.
      this.lastError = false;

      if (commsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Checking bytes in RX buffer");
      try
      {
        bytes = device.BytesToWrite;
      }
      catch (InvalidOperationException ie)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        throw;  // throw the exception to be handled higher
      }
      catch (System.IO.IOException ioe)
      { // device says no - refuses to tell count - no port available
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ioe.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortAccessDenied;
        this.lastError = true;
        // -1 means the count could not be read, not that the buffer is empty.
        bytes = -1;
      }
      if (commsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Buffer holds " + bytes.ToString("N", nfi) + "bytes");
      return (bytes);
    }

    // =========================================================================

    /// <summary>
    /// Gets Next byte in buffer as a byte value (not ASCII encoded)
    /// </summary>
    /// <returns>Next byte read from the port</returns>
    public byte ReadByte()
    {
      this.lastError = false;
      byte val;

      try
      {
        // This blocks until a byte arrives or the port's ReadTimeout expires, in which case the
        // exception is rethrown.
        val = (byte)this.device.ReadByte();
        byte[] buffer = { val };
        if (commsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Read from buffer - " + Encoding.ASCII.GetString(buffer));
      }
      catch (TimeoutException te)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + te.Message.ToString());
        throw; // throw the exception to be handled higher
      }
      catch (InvalidOperationException ie)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        throw;  // throw the exception to be handled higher
      }
      return (val);
    }

    // =========================================================================

    /// <summary>
    /// Poll the serial port FIFO and put bytes into a software FIFO
    /// </summary>
    public void FlushUartBufferToFifo()
    {
      int bytes;
      byte val;
      string text = "";

      this.lastError = false;
      try
      {
        // Lock software FIFO so events don't return corrupted date.
        lock (fifoLock)
        {
          // The count is read once, so only bytes that are present now are moved; anything
          // arriving later waits for the next call.
          bytes = this.device.BytesToRead; 
          while (bytes > 0)
          {
            val = (byte)this.device.ReadByte();
            text = text + " 0x" + val.ToString("X2", nfi);
            this.softwareFifo.Enqueue(val); // enter into FIFO
            bytes--;
          }
        }
        if (commsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Read from buffer - " + text);
      }
      catch (TimeoutException te)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + te.Message.ToString());
        throw; // throw the exception to be handled higher
      }
      catch (InvalidOperationException ie)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        throw;  // throw the exception to be handled higher
      }
    }

    // =========================================================================

    /// <summary>
    /// Sends an entire transmission
    /// </summary>
    /// <param name="message"> Byte array as UTF-8 </param>
    /// <returns> Returns nothing</returns>
    public void Send(byte[] message)
    {
      if (message == null)
      {
        throw new ArgumentNullException("message");
      }

      this.lastError = false;
      if (commsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Transmitting Message - " + BitConverter.ToString(message));
      try
      {
        // Write may block until the port's WriteTimeout. A timeout is reported through Error
        // rather than thrown.
        device.Write(message, 0, message.Length);
      }
      catch (System.IO.IOException ioe)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ioe.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortAccessDenied;
        this.lastError = true;
      }
      catch (UnauthorizedAccessException uae)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + uae.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortAccessDenied;
        this.lastError = true;
      }
      catch (TimeoutException te)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + te.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.Timeout;
        this.lastError = true;
      }
      catch (ArgumentNullException ane)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ane.Message.ToString());
        throw;
      }
      catch (InvalidOperationException ie)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        throw;
      }
      catch (ArgumentOutOfRangeException aoe)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + aoe.Message.ToString());
        throw;
      }
      catch (ArgumentException ae)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ae.Message.ToString());
        throw;
      }
    }

    // =========================================================================

    /// <summary>
    /// Clear the serial port TX and RX buffers
    /// </summary>
    public void ClearBuffers()
    {
      this.lastError = false;
      if (commsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Clearing TX and RX coms buffers");
      try
      {
        lock (fifoLock)
        {
          // The software FIFO is cleared before the driver buffers. Together these drop every byte
          // received so far.
          softwareFifo.Clear();
          // Under the same lock as a fill, so a fill cannot be between counting and reading the
          // bytes discarded here.
          device.DiscardInBuffer();
          device.DiscardOutBuffer();
        }
      }
      catch (System.IO.IOException ioe)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ioe.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortAccessDenied;
        this.lastError = true;
      }
      catch (UnauthorizedAccessException uae)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + uae.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortAccessDenied;
        this.lastError = true;
      }
      catch (InvalidOperationException ie)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        throw;
      }
     }

    // =========================================================================

    /// <summary>
    /// Return the serial port RX byte count. 
    /// </summary>
    /// <returns> number of chars in buffer </returns>
    public int RXbufferCount()
    {
      int bytes;
      this.lastError = false;

      if (commsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Checking bytes in RX buffer");
      try
      {
        bytes = device.BytesToRead;
      }
      catch (InvalidOperationException ie)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        throw; // throw the exception to be handled higher
      }
      catch (System.IO.IOException ioe)
      { // device says no - refuses to tell count - no port available
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ioe.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortAccessDenied;
        this.lastError = true;
        // -1 marks a failed query.
        bytes = -1;
      }
      if (commsTrace.TraceVerbose) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Buffer holds " + bytes.ToString("N", nfi) + "bytes");
      return (bytes);
    }

    // =========================================================================

    /// <summary>
    /// Close the serial port
    /// </summary>
    public void CloseDevice()
    {
      this.lastError = false;
      if (device != null)
      {
        try
        {
          // Close errors are ignored, so callers can close again without checking whether the port
          // is open.
          device.Close();
          if (commsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Previous device closed.");
        }
        catch (InvalidOperationException ioe)
        { // IGNORE
          if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: Device disposal exception ignored. Message was \"" + ioe.Message.ToString() + "\"");
        }
        catch(UnauthorizedAccessException uae)
        {
          if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: Device disposal exception ignored. Message was \"" + uae.Message.ToString() + "\"");
        }
      }
    }

    /// <summary>
    /// Open a serial port device
    /// </summary>
    /// <param name="comPort">System COM port name as usual i.e. COM1</param>
    /// <param name="baud">Baud rate</param>
    public void OpenDevice(string comPort, int baud)
    {
      this.lastError = false;
      try
      {
        // Settings are applied before Open. If one fails, the port is closed and Open is still
        // attempted.
        device.PortName = comPort;
        device.BaudRate = baud;
        device.Parity = Parity.None;
        device.DataBits = 8;
        device.StopBits = StopBits.One;
        device.Handshake = Handshake.None;
      }
      catch (System.IO.IOException ioe)
      { // Port is suddenly not available
        // Possible reason is USB port was disconnected while this is being run.
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ioe.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortCannotBeOpened;
        this.CloseDevice();
        this.lastError = true;
      }
      try
      {
        // If Open fails with an I/O, access or argument error, lastError is set and CloseDevice is
        // called. Invalid-state and baud-range errors are rethrown instead.
        device.Open();
      }
      catch (InvalidOperationException ie)
      { // this.device.IsOpen may be true
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        throw;
      }
      catch (ArgumentOutOfRangeException aoore)
      { // Baud rate out of range for device
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + aoore.Message.ToString());
        throw;
      }
      catch (System.IO.IOException ioe)
      { // Port is suddenly not available
        // Possible reason is device doesn't support requested baud rate
        // Possible reason is USB port was disconnected while this is being run.
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ioe.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortCannotBeOpened;
        this.CloseDevice();
        this.lastError = true;
      }
      catch (ArgumentException ae)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ae.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortCannotBeOpened;
        this.CloseDevice();
        this.lastError = true;
      }
      catch (UnauthorizedAccessException uae)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + uae.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortCannotBeOpened;
        this.CloseDevice();
        this.lastError = true;
      }
      if (!lastError && commsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Port opened successfully");
    }

    /// <summary>
    /// Return byte from software FIFO. Always returns a byte (undefined if empty) 
    /// </summary>
    /// <returns>Next byte in FIFO</returns>
    public byte ReadNextSoftwareFifoByte()
    {
      byte nextByte = 0;

      this.lastError = false;
      try
      {
        lock (fifoLock)
        {
          // Dequeue on an empty queue throws. That case returns 0 with Error set, so callers must
          // check Error or SoftwareFifoCount.
          nextByte = softwareFifo.Dequeue();
        }
      }
      catch (InvalidOperationException ie)
      { // no bytes in FIFO
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.DeviceComunicationsError;
        this.lastError = true;
      }
      return (nextByte);
    }

    public bool Error
    {
      get
      {
        // This reflects only the most recent call, because each operation resets it.
        return (this.lastError);
      }
    }

    public HandledErrorEventArgs ErrorType
    {
      get
      {
        // The same object is returned and reused, and its Error value is changed in place by later
        // failures.
        return (this.errorMessage);
      }
    }

    /// <summary>
    /// Get current no. of bytes in software FIFO
    /// </summary>
    public int SoftwareFifoCount
    {
      get
      {
        int val;
        lock (fifoLock)
        { // lock FIFO to avoid race events
          val = this.softwareFifo.Count;
        }
        return (val);
      }
    }

    /// <summary>
    /// Set the baud rate
    /// </summary>
    /// <param name="newBaud">new baud rate</param>
    public void SetBaudrate(int newBaud)
    {
      this.lastError = false;
      try
      {
        // Changing the rate on an open port takes effect immediately. An I/O failure here also
        // closes the port.
        this.device.BaudRate = newBaud;
      }
      catch (InvalidOperationException ie)
      { 
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ie.Message.ToString());
        throw;
      }
      catch (ArgumentOutOfRangeException aoore)
      { // Baud rate out of range for device
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + aoore.Message.ToString());
        throw;
      }
      catch (System.IO.IOException ioe)
      { // Port is suddenly not available
        // Possible reason is device doesn't support requested baud rate
        // Possible reason is USB port was disconnected while this is being run.
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + ioe.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortCannotBeOpened;
        this.CloseDevice();
        this.lastError = true;
      }
      catch (UnauthorizedAccessException uae)
      {
        if (commsTrace.TraceError) System.Diagnostics.Trace.TraceError("DeviceCommunications: " + uae.Message.ToString());
        this.errorMessage.Error = HandledErrorEventArgs.ErrorType.PortCannotBeOpened;
        this.CloseDevice();
        this.lastError = true;
      }
      if (!lastError && commsTrace.TraceInfo) System.Diagnostics.Trace.TraceInformation("DeviceCommunications: Baudrate changed to " + newBaud.ToString("N", nfi));
    }
  }
}
