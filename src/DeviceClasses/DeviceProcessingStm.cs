/*
 * Drives a serial-attached device through identification and firmware reflashing as a polled state
 * machine that takes one step per call to Run. Each step hands one command object to Process,
 * which runs it, keeps its polling delay and service flag, and then advances stateControl,
 * retries, skips, or routes the failure through HandleError toward ErrorSet. Identification first
 * tries to enter the bootloader; when that times out it falls back to application-mode queries,
 * and both paths end in ReadyToProgram. Callers use ForceInitial, poll Run until DeviceReady, pass
 * the image with Firmware, call StartProgramming, poll until Completed or Error, then call Idle.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Diagnostics;
using QuadaBex.DeviceClasses.ApplicationCommands;
using QuadaBex.DeviceClasses.BootloaderCommands;
using QuadaBex.DeviceClasses.Communications;

#pragma warning disable 1591

namespace QuadaBex.DeviceClasses
{
    /// <summary>
    /// Summary description for DeviceProcessingStm.
    /// </summary>
	[CLSCompliant(true)]
    public class DeviceProcessingStm : IDisposable
    {
		/// <summary>
		/// Every trace call in this class is guarded by one of this switch's level checks, so the
		/// configured switch level decides what gets written.
		/// </summary>
		private TraceSwitch deviceProcessingTrace = new TraceSwitch("Device Processing State Machine Trace", "Displays trace messages for the device processing state machine.");

        /// <summary>
        /// Steps of the state machine. Initial through InitialCheckForBootloader open the port and
        /// probe the device. The Query states form the application-mode identification path and the
        /// BootLoaderQuery states form the bootloader path; both end at ReadyToProgram.
        /// StartProgramming through BootLoaderReboot perform the reflash and end at Done. ErrorSet
        /// is a one-pass state that clears flags before settling in Error.
        /// </summary>
        private enum ProcessingState
        {
            Idle = 0,
            Initial,
            Open,
            InitialCheckForBootloader,
            QueryHardwareRevision,
            QuerySerialNumber,
            QueryBootloaderZpn,
            QueryBootloaderVersion,
            QueryAppVersion,
            QueryAppZpn,
            BootLoaderQueryHardwareRevision,
            BootLoaderQuerySerialNumber,
            BootLoaderQueryBootloaderZpn,
            BootLoaderQueryBootloaderVersion,
            ReadyToProgram,
            StartProgramming,
            SecondCheckForBootloader,
            ResetDevice,
            EnterBootloader,
            BootLoaderEnableFlashErase,
            BootLoaderEraseFlash,
            BootLoaderDownloadFirmware,
            BootLoaderTransferFirmware,
            BootLoaderCheckFirmware,
            BootLoaderReboot,
            Done,
            ErrorSet,
            Error
        }

        /// <summary>
        /// Outcome of HandleError for a failed command: Retry restarts the same command, NoRetry
        /// leaves the state as HandleError set it, and Skip moves on to the next state without the
        /// command's data.
        /// </summary>
        private enum RetryState
        {
            NoRetry,
            Retry,
            Skip
        }

        /// <summary>
        /// Last error seen, taken from the port layer or from a command; exposed through
        /// ErrorMessage, and Run inspects it to tell an EssentialTimeout apart from other failures.
        /// </summary>
        private HandledErrorEventArgs errorMessage;
        private SerialPort device;
        /// <summary>
        /// One port wrapper shared by every command object, so all commands talk over the single
        /// SerialPort held in device.
        /// </summary>
        private DeviceCommunications coms;
        /// <summary>
        /// Current step; written by Run, Process, HandleError and the public ForceInitial, Idle and
        /// StartProgramming methods.
        /// </summary>
        private ProcessingState stateControl;

        private BootloaderPartNumberCmd bootloaderPartNumberCmd;
        private BootloaderVersionCmd bootloaderVersionCmd;

        private FirmwarePartNumberCmd firmwarePartNumberCmd;
        private FirmwareVersionCmd firmwareVersionCmd;

        private SerialNumberCmd serialNumberCmd;
        private HardwareRevisionCmd hardwareRevisionCmd;

        private ResetCmd resetCmd;

        /// <summary>
        /// These commands are used once the device has been reached through its bootloader, while
        /// the ones above serve the application-mode path and the reset.
        /// </summary>
        private EnterBootloaderBlcmd enterBootloaderBlcmd;
        private HardwareRevisionBlcmd hardwareRevisionBlcmd;
        private SerialNumberBlcmd serialNumberBlcmd;
        private BootloaderPartNumberBlcmd bootloaderPartNumberBlcmd;
        private BootloaderVersionBlcmd bootloaderVersionBlcmd;

        private EnableFlashEraseBlcmd enableFlashEraseBlcmd;
        private EraseFlashBlcmd eraseFlashBlcmd;
        private DownloadBlcmd downloadBlcmd;
        private XmodemBlcmd xmodemBlcmd;
        private CheckCodeBlcmd checkCodeBlcmd;
        private RebootBlcmd rebootBlcmd;

        /// <summary>
        /// Image handed to the xmodem command when the StartProgramming state runs; set only
        /// through Firmware.
        /// </summary>
        private byte[] firmware;

        /// <summary>
        /// Set on reaching ReadyToProgram and cleared in Initial, in ErrorSet and after a
        /// successful reboot; StartProgramming does nothing while it is false.
        /// </summary>
        private bool deviceReady;
        private bool programmingInProcesss;
        private bool lastProgrammingSuccessfull;
        /// <summary>
        /// Tells the caller that Run should be called again promptly; Process copies it from the
        /// command and forces it true whenever a command completes or fails.
        /// </summary>
        private bool forceService;

        /// <summary>
        /// The two rates hold the same value, so the SetBaudrate calls between the application and
        /// bootloader phases leave the port speed unchanged unless one of them is edited.
        /// </summary>
        private const int applicationBaud = 115200;
        private const int bootloaderBaud = 115200;
        /// <summary>
        /// With a limit of 3, the first and second failures of a command retry and the third gives
        /// up, either into ErrorSet or into a Skip depending on the error type.
        /// </summary>
        private const int retryLimit = 3;

        /// <summary>
        /// Values the detail fields are reset to in Initial; a field stays at its default when its
        /// query is skipped.
        /// </summary>
        private const string defaultSerialNumber = "";
        private const string defaultCurrentFirmwareVersionNumber = "";
        private const string defaultCurrentFirmwarePartnumber = "";
        private const string defaultHardwareRevision = "";
        private const string defaultBootloaderVersionNumber = "";
        private const string defaultBootloaderPartnumber = "";

        private string serialNumber;
        private string comPort;
        private string currentFirmwareVersionNumber;
        private string currentFirmwarePartNumber;
        private string bootloaderVersionNumber;
        private string bootloaderPartNumber;
        private string hardwareRevision;
        /// <summary>
        /// Polling delay returned by the last command's Run, exposed through Timeout.
        /// </summary>
        private double timeout;
        /// <summary>
        /// Consecutive failures of the current command; Process resets it to zero on completion, on
        /// a skip and on a NoRetry outcome.
        /// </summary>
        private int errorCount;
        private NumberFormatInfo nfi;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceProcessingStm()
        {
            errorMessage = new HandledErrorEventArgs();

            // The port is created closed and is opened later by coms in the Open state; the
            // receive buffer is set to 4096 bytes.
            device = new SerialPort();
            device.ReadBufferSize = 4096;
    
            // Starts Idle, so Run does nothing until ForceInitial moves the machine to Initial.
            stateControl = ProcessingState.Idle;

            coms = new DeviceCommunications(device);

            // Number format for trace output: en-US with no group separator and no decimals, so
            // 115200 formatted with "N" reads 115200 instead of 115,200.00.
            nfi = new CultureInfo("en-US", false).NumberFormat;
            nfi.NumberGroupSeparator = "";
            nfi.NumberDecimalDigits = 0;

            // Each command is built on the same coms instance, so they all share one port and its
            // state.
            serialNumberCmd = new SerialNumberCmd(coms);
            hardwareRevisionCmd = new HardwareRevisionCmd(coms);
            bootloaderPartNumberCmd = new BootloaderPartNumberCmd(coms);
            bootloaderVersionCmd = new BootloaderVersionCmd(coms);
            firmwarePartNumberCmd = new FirmwarePartNumberCmd(coms);
            firmwareVersionCmd = new FirmwareVersionCmd(coms);
            resetCmd = new ResetCmd(coms);

            enterBootloaderBlcmd = new EnterBootloaderBlcmd(coms);
            hardwareRevisionBlcmd = new HardwareRevisionBlcmd(coms);
            serialNumberBlcmd = new SerialNumberBlcmd(coms);
            bootloaderPartNumberBlcmd = new BootloaderPartNumberBlcmd(coms);
            bootloaderVersionBlcmd = new BootloaderVersionBlcmd(coms);
            enableFlashEraseBlcmd = new EnableFlashEraseBlcmd(coms);
            eraseFlashBlcmd = new EraseFlashBlcmd(coms);
            downloadBlcmd = new DownloadBlcmd(coms);
            xmodemBlcmd = new XmodemBlcmd(coms);
            checkCodeBlcmd = new CheckCodeBlcmd(coms);
            rebootBlcmd = new RebootBlcmd(coms);
        }

        /// <summary>
        /// Finaliser
        /// </summary>
        ~DeviceProcessingStm()
        {
            // Runs only when Dispose was never called. Passing false skips the managed members,
            // which may already have been finalised, and only drops the firmware reference.
            Dispose(false);
        }

        /// <summary>
        /// Dispose of the object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

			// Take this object off the finialisation queue because it has already been disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Inner Dispose of the object
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed members are released only on the explicit Dispose path. Each one is
            // null-checked and then nulled, so a second Dispose call skips it.
            if (disposing)
            {
                GC.SuppressFinalize(this);

                if (device != null)
                {
                    // An InvalidOperationException from disposing the port is traced and otherwise
                    // ignored, so the command objects below still get disposed.
                    try
                    {
                        device.Dispose();
                    }
                    catch (InvalidOperationException ioe)
                    {
						if (deviceProcessingTrace.TraceError)
						{
							Trace.TraceError("DeviceProcessingStm: Dispose Error ignored, message - " + ioe.Message);
						}
                    }
                    device = null;
                }

                if (serialNumberCmd != null)
                {
                    serialNumberCmd.Dispose();
                    serialNumberCmd = null;
                }

                if (hardwareRevisionCmd != null)
                {
                    hardwareRevisionCmd.Dispose();
                    hardwareRevisionCmd = null;
                }

                if (bootloaderPartNumberCmd != null)
                {
                    bootloaderPartNumberCmd.Dispose();
                    bootloaderPartNumberCmd = null;
                }

                if (bootloaderVersionCmd != null)
                {
                    bootloaderVersionCmd.Dispose();
                    bootloaderVersionCmd = null;
                }

                if (firmwarePartNumberCmd != null)
                {
                    firmwarePartNumberCmd.Dispose();
                    firmwarePartNumberCmd = null;
                }

                if (firmwareVersionCmd != null)
                {
                    firmwareVersionCmd.Dispose();
                    firmwareVersionCmd = null;
                }

                if (resetCmd != null)
                {
                    resetCmd.Dispose();
                    resetCmd = null;
                }

                if (enterBootloaderBlcmd != null)
                {
                    enterBootloaderBlcmd.Dispose();
                    enterBootloaderBlcmd = null;
                }

                if (hardwareRevisionBlcmd != null)
                {
                    hardwareRevisionBlcmd.Dispose();
                    hardwareRevisionBlcmd = null;
                }

                if (serialNumberBlcmd != null)
                {
                    serialNumberBlcmd.Dispose();
                    serialNumberBlcmd = null;
                }

                if (bootloaderPartNumberBlcmd != null)
                {
                    bootloaderPartNumberBlcmd.Dispose();
                    bootloaderPartNumberBlcmd = null;
                }
                if (bootloaderVersionBlcmd != null)
                {
                    bootloaderVersionBlcmd.Dispose();
                    bootloaderVersionBlcmd = null;
                }

                if (enableFlashEraseBlcmd != null)
                {
                    enableFlashEraseBlcmd.Dispose();
                    enableFlashEraseBlcmd = null;
                }

                if (eraseFlashBlcmd != null)
                {
                    eraseFlashBlcmd.Dispose();
                    eraseFlashBlcmd = null;
                }

                if (downloadBlcmd != null)
                {
                    downloadBlcmd.Dispose();
                    downloadBlcmd = null;
                }

                if (xmodemBlcmd != null)
                {
                    xmodemBlcmd.Dispose();
                    xmodemBlcmd = null;
                }

                if (checkCodeBlcmd != null)
                {
                    checkCodeBlcmd.Dispose();
                    checkCodeBlcmd = null;
                }

                if (rebootBlcmd != null)
                {
                    rebootBlcmd.Dispose();
                    rebootBlcmd = null;
                }
            }

            // Runs on both the Dispose and the finaliser path and drops the reference to the
            // image.
            firmware = null;

			if (deviceProcessingTrace.TraceInfo)
			{
				Trace.TraceInformation("DeviceProcessingStm:  Disposing");
			}
        }

        /// <summary>
        /// Run the state machine service layer.
        /// </summary>
        public void Run()
        {
            // Performs exactly one step per call. Most cases change stateControl so that the next
            // call continues. For queries, Process returns true only on completion, which is when
            // the reply is copied into its field.
            switch (stateControl)
            {
                case ProcessingState.Idle:
                    forceService = false;
                    break;

                // Clears the flags and device details, closes any open port and re-arms every
                // command before Open runs; forceService true asks the caller for an immediate
                // next call.
                case ProcessingState.Initial:
                    forceService = true;
                    stateControl = ProcessingState.Open;
                    deviceReady = false;
                    programmingInProcesss = false;

                    SetDeviceDetailsToDefault();

                    coms.CloseDevice();

                    comPort = ComPort;

                    InitAllCommands();
                    break;

                case ProcessingState.Open:
                    // The state is advanced before opening so that an open failure can override it
                    // with ErrorSet. The trace then reports the port's rate, for example 115200.
                    stateControl = ProcessingState.InitialCheckForBootloader;

                    coms.OpenDevice(comPort, applicationBaud);

                    if (coms.Error)
                    {
                        errorMessage = coms.ErrorType;
                        stateControl = ProcessingState.ErrorSet;
                    }

					if (deviceProcessingTrace.TraceInfo)
					{
						Trace.TraceInformation("DeviceProcessingStm: Baud set to " + device.BaudRate.ToString("N", nfi));
					}
                    break;

                // Probes for a device that is already in its bootloader; if it answers, the
                // bootloader queries follow. An EssentialTimeout reaches ErrorSet only on the
                // third attempt (errorCount 1 and 2 retry, 3 gives up). That case is taken to mean
                // the device is running its application, so the error is cleared and the
                // application query path starts instead. Any other error stays in ErrorSet.
                case ProcessingState.InitialCheckForBootloader:
                    Process(enterBootloaderBlcmd, ProcessingState.BootLoaderQueryHardwareRevision);

                    if (stateControl == ProcessingState.ErrorSet)
                    {
                        if (errorMessage.Error == HandledErrorEventArgs.ErrorType.EssentialTimeout)
                        {
                            errorMessage.Error = HandledErrorEventArgs.ErrorType.None;

                            stateControl = ProcessingState.QueryHardwareRevision;

                            // The port is set to the application rate before the application
                            // queries; a failure here still ends in ErrorSet.
                            coms.SetBaudrate(applicationBaud);

                            if (coms.Error)
                            {
                                errorMessage = coms.ErrorType;
                                stateControl = ProcessingState.ErrorSet;
                            }
                        }
                    }
                    break;

                // A query that is skipped after three Timeout or None errors still moves to the
                // next state, but its field keeps the default set in Initial because Process
                // returned false.
                case ProcessingState.QueryHardwareRevision:
                    if (Process(hardwareRevisionCmd, ProcessingState.QuerySerialNumber))
                    {
                        hardwareRevision = hardwareRevisionCmd.Received;
                    }
                    break;

                case ProcessingState.QuerySerialNumber:
                    if (Process(serialNumberCmd, ProcessingState.QueryBootloaderZpn))
                    {
                        serialNumber = serialNumberCmd.Received;
                    }
                    break;

                case ProcessingState.QueryBootloaderZpn:
                    if (Process(bootloaderPartNumberCmd, ProcessingState.QueryBootloaderVersion))
                    {
                        bootloaderPartNumber = bootloaderPartNumberCmd.Received;
                    }
                    break;

                case ProcessingState.QueryBootloaderVersion:
                    if (Process(bootloaderVersionCmd, ProcessingState.QueryAppVersion))
                    {
                        bootloaderVersionNumber = bootloaderVersionCmd.Received;
                    }
                    break;

                case ProcessingState.QueryAppVersion:
                    if (Process(firmwareVersionCmd, ProcessingState.QueryAppZpn))
                    {
                        currentFirmwareVersionNumber = firmwareVersionCmd.Received;
                    }
                    break;

                case ProcessingState.QueryAppZpn:
                    if (Process(firmwarePartNumberCmd, ProcessingState.ReadyToProgram))
                    {
                        currentFirmwarePartNumber = firmwarePartNumberCmd.Received;
                    }
                    break;

                // Bootloader-mode counterparts of the queries above. This path has no firmware
                // version or part number query, so those two fields keep their defaults.
                case ProcessingState.BootLoaderQueryHardwareRevision:
                    if (Process(hardwareRevisionBlcmd, ProcessingState.BootLoaderQuerySerialNumber))
                    {
                        hardwareRevision = hardwareRevisionBlcmd.Received;
                    }
                    break;

                case ProcessingState.BootLoaderQuerySerialNumber:
                    if (Process(serialNumberBlcmd, ProcessingState.BootLoaderQueryBootloaderZpn))
                    {
                        serialNumber = serialNumberBlcmd.Received;
                    }
                    break;

                case ProcessingState.BootLoaderQueryBootloaderZpn:
                    if (Process(bootloaderPartNumberBlcmd, ProcessingState.BootLoaderQueryBootloaderVersion))
                    {
                        bootloaderPartNumber = bootloaderPartNumberBlcmd.Received;
                    }
                    break;

                case ProcessingState.BootLoaderQueryBootloaderVersion:
                    if (Process(bootloaderVersionBlcmd, ProcessingState.ReadyToProgram))
                    {
                        bootloaderVersionNumber = bootloaderVersionBlcmd.Received;
                    }
                    break;

                case ProcessingState.ReadyToProgram:
                    // Stays here, with deviceReady true, on each call until StartProgramming moves
                    // the machine on.
                    deviceReady = true;
                    break;

                case ProcessingState.StartProgramming:
					// Switches to the bootloader rate, loads the image into the xmodem command in
					// checksum mode, and marks programming as begun with no success yet. A baud
					// error sets ErrorSet, but the rest of this step still runs.
					if (deviceProcessingTrace.TraceInfo)
					{
						Trace.TraceInformation("DeviceProcessingStm: Starting programming process");
					}

                    stateControl = ProcessingState.SecondCheckForBootloader;

                    coms.SetBaudrate(bootloaderBaud);

                    if (coms.Error)
                    {
                        errorMessage = coms.ErrorType;
                        stateControl = ProcessingState.ErrorSet;
                    }

                    xmodemBlcmd.Payload(firmware);
                    xmodemBlcmd.ProtocolMode = XmodemBlcmd.Mode.Checksum;
                    programmingInProcesss = true;
                    lastProgrammingSuccessfull = false;

                    // Re-arms every command so that none resumes from a step reached during
                    // identification.
                    InitAllCommands();		// Ensure any old state from the previous communications is erased
                    break;

                // Uses the same probe as InitialCheckForBootloader. If the device answers, it is
                // already in the bootloader and flash erase starts directly. If EssentialTimeout
                // exhausts its retries, the device is treated as running its application and is
                // sent a reset first.
                case ProcessingState.SecondCheckForBootloader:
                    Process(enterBootloaderBlcmd, ProcessingState.BootLoaderEnableFlashErase);

                    if (stateControl == ProcessingState.ErrorSet)
                    {
                        if (errorMessage.Error == HandledErrorEventArgs.ErrorType.EssentialTimeout)
                        {
                            errorMessage.Error = HandledErrorEventArgs.ErrorType.None;

                            stateControl = ProcessingState.ResetDevice;		// Don't need to check hardware, serial number, part number or version

                            coms.SetBaudrate(applicationBaud);				// Ensures we stay attuned to debug messages because they are all the same baud.
                            if (coms.Error)
                            {
                                errorMessage = coms.ErrorType;
                                stateControl = ProcessingState.ErrorSet;
                            }
                        }
                    }
                    break;

                case ProcessingState.ResetDevice:
                    // Process moves to EnterBootloader on completion or on a skip. The move is
                    // kept only when the reset command reports no error; the port is then set to
                    // the application rate and the enter-bootloader command is re-armed so the
                    // next state sends it from its start.
                    Process(resetCmd, ProcessingState.EnterBootloader);
                    if (stateControl == ProcessingState.EnterBootloader)
                    {
                        if (resetCmd.ErrorMessage.Error != HandledErrorEventArgs.ErrorType.None)
                        {
                            errorMessage = resetCmd.ErrorMessage;
                            stateControl = ProcessingState.ErrorSet;
                        }
                        else
                        {
                            coms.SetBaudrate(applicationBaud);		// Ensures we stay attuned to debug messages because they are all the same baud.
                            if (coms.Error)
                            {
                                errorMessage = coms.ErrorType;
                                stateControl = ProcessingState.ErrorSet;
                            }

                            enterBootloaderBlcmd.ForceInitial(true);
                        }
                    }
                    break;

                case ProcessingState.EnterBootloader:
                    // Sends the enter-bootloader command again after the reset; its errors go
                    // through HandleError like any other command.
                    Process(enterBootloaderBlcmd, ProcessingState.BootLoaderEnableFlashErase);
                    break;

                case ProcessingState.BootLoaderEnableFlashErase:
                    // A completed enable request whose Received is false is re-armed and the state
                    // is restored, so the step repeats; nothing counts these repeats.
                    if (Process(enableFlashEraseBlcmd, ProcessingState.BootLoaderEraseFlash))
                    {
						if (enableFlashEraseBlcmd.Received == false)
						{
							if (deviceProcessingTrace.TraceInfo)
							{
								Trace.TraceInformation("DeviceProcessingStm: Failed to enable flash erase, retrying.");
							}

							enableFlashEraseBlcmd.ForceInitial();
							stateControl = ProcessingState.BootLoaderEnableFlashErase;
						}
                    }
                    break;

                case ProcessingState.BootLoaderEraseFlash:
                    // A failed erase goes back to re-enabling erase, and both commands are
                    // re-armed so the pair is sent again in order.
                    if (Process(eraseFlashBlcmd, ProcessingState.BootLoaderDownloadFirmware))
                    {
                        if (eraseFlashBlcmd.Received == false)
                        {
                            // Problem erasing 
                            enableFlashEraseBlcmd.ForceInitial();
                            eraseFlashBlcmd.ForceInitial();
                            stateControl = ProcessingState.BootLoaderEnableFlashErase;
                        }
                    }
                    break;

                case ProcessingState.BootLoaderDownloadFirmware:
                    Process(downloadBlcmd, ProcessingState.BootLoaderTransferFirmware);
                    break;

                case ProcessingState.BootLoaderTransferFirmware:
                    // A completed transfer whose Success is false restarts from enabling flash
                    // erase. InitAllCommands re-arms every command, including erase, download and
                    // transfer, before the repeat.
                    if (Process(xmodemBlcmd, ProcessingState.BootLoaderCheckFirmware))
                    {
                        if (xmodemBlcmd.Success == false)
                        {
							if (deviceProcessingTrace.TraceWarning)
							{
								Trace.TraceWarning("DeviceProcessingStm: Programming failed, attempt to recover situation by re-programming");
							}
                            // Problem downloading 
                            stateControl = ProcessingState.BootLoaderEnableFlashErase;
                            InitAllCommands();
                        }
                    }
                    break;

                case ProcessingState.BootLoaderCheckFirmware:
                    // A failed code check also restarts from enabling flash erase, but without
                    // calling InitAllCommands.
                    if (Process(checkCodeBlcmd, ProcessingState.BootLoaderReboot))
                    {
                        if (checkCodeBlcmd.Received == false)
                        {
							if (deviceProcessingTrace.TraceWarning)
							{
								Trace.TraceWarning("DeviceProcessingStm: Programming failed, attempt to recover situation by re-programming");
							}
                            // Problem with code downloaded to device
                            stateControl = ProcessingState.BootLoaderEnableFlashErase;
                        }
                    }
                    break;

                case ProcessingState.BootLoaderReboot:
                    // Process has already set Done on completion. A positive Recieved records
                    // success, clears programming and readiness, and closes the port, so the
                    // device must be identified again from Initial. Otherwise the state is put
                    // back so the reboot is retried.
                    if (Process(rebootBlcmd, ProcessingState.Done))
                    {
                        if (rebootBlcmd.Recieved)
                        {
                            programmingInProcesss = false;
                            lastProgrammingSuccessfull = true;
                            deviceReady = false;

                            coms.CloseDevice();

                        }
                        else
                        {
                            stateControl = ProcessingState.BootLoaderReboot;	// Retry
                        }
                    }
                    break;

                case ProcessingState.ErrorSet:
                    // Reached from HandleError or from a port failure. This step clears readiness
                    // and programming once, then settles in Error until Idle or ForceInitial is
                    // called.
                    stateControl = ProcessingState.Error;

                    // As after a reboot, the device has to be queried again before programming
                    deviceReady = false;
                    programmingInProcesss = false;
					if (deviceProcessingTrace.TraceError)
					{
						Trace.TraceError("DeviceProcessingStm: ERROR STATE");
					}
                    break;

                case ProcessingState.Done:
                    // Do nothing, calling method is responsible for calling Idle() to end process!
                    break;

                case ProcessingState.Error:
                    // Do nothing, calling method is responsible for calling Idle() to end process!
                    break;
            }
        }

        /// <summary>
        /// Force the statemachine to the initial state
        /// </summary>
        public void ForceInitial()
        {
            // Restarts from the beginning on the next Run from any state, including partway
            // through programming.
            stateControl = ProcessingState.Initial;
        }

        /// <summary>
        /// Idle the statemachine
        /// </summary>
        public void Idle()
        {
            // Required after Done or Error; Run then only clears forceService on each call.
            stateControl = ProcessingState.Idle;
        }

        /// <summary>
        /// Start firmware programming
        /// </summary>
        public void StartProgramming()
        {
            // Ignored unless identification has reached ReadyToProgram; forceService asks the
            // caller for a prompt Run.
            if (deviceReady == true)
            {
                stateControl = ProcessingState.StartProgramming;
                forceService = true;
            }
        }

        /// <summary>
        /// Pass the firmware image
        /// </summary>
        /// <param name="firmwareArray">Firmware image</param>
        public void Firmware(byte[] firmwareArray)
        {
            if (firmwareArray == null)
            {
                throw new ArgumentNullException("firmwareArray");
            }

            // Only the reference is stored. The image is handed to the xmodem command when the
            // StartProgramming state runs, so this must be called before that.
            firmware = firmwareArray;
        }

        /// <summary>
        /// Manage the communications by checking the passed in ICommand class
        /// </summary>
        /// <param name="currentCommand"></param>
        /// <param name="nextState"></param>
        private Boolean Process(ICommand currentCommand, ProcessingState nextState)
        {
            // Returns true only when the command completed on this pass, which tells the caller to
            // read the command's Received value.
            Boolean haveNewData = false;

            if (currentCommand == null)
            {
                throw new ArgumentNullException("currentCommand",
                                                "ICommand argument not set to a valid instance of a class implementing the ICommand interface.");
            }

            // The command's Run returns the polling delay, which is kept for the Timeout property.
            timeout = currentCommand.Run();

            forceService = currentCommand.ForceService;

            // On completion the command is idled, errorCount is cleared and the machine advances
            // to nextState.
            if (currentCommand.Completed == true)
            {
                forceService = true;

                haveNewData = true;
                currentCommand.Idle();
                errorCount = 0;
                stateControl = nextState;
            }
            else if (currentCommand.Error)
            {
                // On error, the command's error becomes the machine's error and HandleError
                // decides what happens next. Retry restarts the command and keeps errorCount.
                // NoRetry resets errorCount and leaves the state as HandleError left it. Skip
                // idles the command and advances without data.
                forceService = true;
                errorMessage = currentCommand.ErrorMessage;
                RetryState retryReply = HandleError(errorMessage);

                switch (retryReply)
                {
                    case RetryState.Retry:
                        currentCommand.ForceInitial();
                        break;

                    case RetryState.NoRetry:
                        errorCount = 0;
                        break;

                    case RetryState.Skip:
                        currentCommand.Idle();
                        errorCount = 0;
                        stateControl = nextState;
                        break;
                }
            }

            return haveNewData;
        }

        /// <summary>
        /// Check the passed error code and retry count and decide how to handle the error
        /// </summary>
        /// <param name="e">HandledErrorEventArgs class containing error information</param>
        private RetryState HandleError(HandledErrorEventArgs e)
        {
            // Starts as NoRetry, so an error type with no case below leaves stateControl
            // unchanged.
            RetryState reply = RetryState.NoRetry;

            switch (e.Error)
            {
                // Communication errors retry up to the limit, then end in ErrorSet.
                case HandledErrorEventArgs.ErrorType.DeviceComunicationsError:
                    ++errorCount;
                    if (errorCount < retryLimit)
                    {
                        reply = RetryState.Retry;
                    }
                    else
                    {
                        reply = RetryState.NoRetry;
                        stateControl = ProcessingState.ErrorSet;
                        forceService = true;
                    }
                    break;

                // Port access and open failures give up at once, without counting.
                case HandledErrorEventArgs.ErrorType.PortAccessDenied:
                    reply = RetryState.NoRetry;
                    stateControl = ProcessingState.ErrorSet;
                    forceService = true;
                    break;

                case HandledErrorEventArgs.ErrorType.PortCannotBeOpened:
                    reply = RetryState.NoRetry;
                    stateControl = ProcessingState.ErrorSet;
                    forceService = true;
                    break;

                // EssentialTimeout retries with the stored error cleared to None. On the third
                // failure it ends in ErrorSet with the error still EssentialTimeout, which the two
                // bootloader-probe states read as the device not being in its bootloader.
                case HandledErrorEventArgs.ErrorType.EssentialTimeout:
                    ++errorCount;
                    if (errorCount < retryLimit)
                    {
                        reply = RetryState.Retry;
                        errorMessage.Error = HandledErrorEventArgs.ErrorType.None;
                    }
                    else
                    {
                        reply = RetryState.NoRetry;
                        stateControl = ProcessingState.ErrorSet;
                        forceService = true;
                    }
                    break;

                // Timeout retries the same way, but after three failures it returns Skip, so the
                // step is passed over rather than failing the run. Example: errorCount goes 1
                // (Retry), 2 (Retry), 3 (Skip), and Process then resets it to 0.
                case HandledErrorEventArgs.ErrorType.Timeout:
                    ++errorCount;
                    if (errorCount < retryLimit)
                    {
                        reply = RetryState.Retry;
                        errorMessage.Error = HandledErrorEventArgs.ErrorType.None;
                    }
                    else
                    {
                        reply = RetryState.Skip;
                    }
                    break;

                case HandledErrorEventArgs.ErrorType.None:
                    // An error flag with no error type set is handled like Timeout: two retries,
                    // then a skip.
                    ++errorCount;
                    if (errorCount < retryLimit)
                    {
                        reply = RetryState.Retry;
                        errorMessage.Error = HandledErrorEventArgs.ErrorType.None;
                    }
                    else
                    {
                        reply = RetryState.Skip;
                    }
                    break;
            }

            return reply;
        }

        /// <summary>
        /// Init all 
        /// </summary>
        private void InitAllCommands()
        {
            // Re-arms every command object so that each starts from its first step the next time
            // Process runs it.
            serialNumberCmd.ForceInitial();
            hardwareRevisionCmd.ForceInitial();
            bootloaderPartNumberCmd.ForceInitial();
            bootloaderVersionCmd.ForceInitial();
            firmwarePartNumberCmd.ForceInitial();
            firmwareVersionCmd.ForceInitial();
            resetCmd.ForceInitial();

            enterBootloaderBlcmd.ForceInitial();
            hardwareRevisionBlcmd.ForceInitial();
            serialNumberBlcmd.ForceInitial();
            bootloaderPartNumberBlcmd.ForceInitial();
            bootloaderVersionBlcmd.ForceInitial();
            enableFlashEraseBlcmd.ForceInitial();
            eraseFlashBlcmd.ForceInitial();
            downloadBlcmd.ForceInitial();
            xmodemBlcmd.ForceInitial();
            checkCodeBlcmd.ForceInitial();
            rebootBlcmd.ForceInitial();
        }

        /// <summary>
        /// Set device internal details to default so they are not unexpectantly readable.
        /// </summary>
        private void SetDeviceDetailsToDefault() 
        {
            // Puts every detail field back to its default and re-arms all commands, so
            // identification from an earlier device is not reported for the next one.
            serialNumber = defaultSerialNumber;
            currentFirmwareVersionNumber = defaultCurrentFirmwareVersionNumber;
            currentFirmwarePartNumber = defaultCurrentFirmwarePartnumber;
            hardwareRevision = defaultHardwareRevision;
            bootloaderVersionNumber = defaultBootloaderVersionNumber;
            bootloaderPartNumber = defaultBootloaderPartnumber;

            InitAllCommands();
        }

        #region Public Properties

        /// <summary>
        /// Flag set to indicate the device is ready for firmware programming
        /// </summary>
        public bool DeviceReady
        {
            get
            {
                return deviceReady;
            }
        }

        /// <summary>
        /// The attahced devices serial number
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
        }

        /// <summary>
        /// The attached devices active firmware version number
        /// </summary>
        public string CurrentFirmwareVersion
        {
            get
            {
                return currentFirmwareVersionNumber;
            }
        }

        /// <summary>
        /// The attached devices active firmware part number
        /// </summary>
        public string CurrentFirmwarePartNumber
        {
            get
            {
                return currentFirmwarePartNumber;
            }
        }

        /// <summary>
        /// The bootloader version number
        /// </summary>
        public string BootloaderVersion
        {
            get
            {
                return bootloaderVersionNumber;
            }
        }

        /// <summary>
        /// The bootloader part number
        /// </summary>
        public string BootloaderPartNumber
        {
            get
            {
                return bootloaderPartNumber;
            }
        }

        /// <summary>
        /// The attached devices hardware revision
        /// </summary>
        public string HardwareRevision
        {
            get
            {
                return hardwareRevision;
            }
        }

        /// <summary>
        /// COM port to use to connect to the device
        /// </summary>
        public string ComPort
        {
            get
            {
                return comPort;
            }
            set
            {
                comPort = value;
            }
        }

        /// <summary>
        /// SerialPort instance
        /// </summary>
        public SerialPort Device
        {
            get
            {
                // The same port instance that coms drives, so settings changed here affect every
                // command.
                return device;
            }
        }

        /// <summary>
        /// Has the processing completed
        /// </summary>
        public bool Completed
        {
            get
            {
                // True only in Done, which persists until Idle or ForceInitial is called.
                if (stateControl == ProcessingState.Done)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Has the device processing given us an error
        /// </summary>
        public bool Error
        {
            get
            {
                // True only in Error, which ErrorSet enters after one pass; the cause is in
                // ErrorMessage.
                if (stateControl == ProcessingState.Error)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Get the device processing error
        /// </summary>
        public HandledErrorEventArgs ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }

        /// <summary>
        /// Is the device processing idle
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // Every state other than Idle counts as busy, including Done and Error, so the
                // caller must call Idle to clear it.
                return (stateControl == ProcessingState.Idle) ? false : true;
            }
        }

        /// <summary>
        /// Force the device processing service
        /// </summary>
        public bool ForceService
        {
            get
            {
                return forceService;
            }
            // Lets the caller clear the flag after servicing; Run and Process set it again as
            // needed.
            set
            {
                forceService = value;
            }
        }

        /// <summary>
        /// Device polling timeout
        /// </summary>
        public int Timeout
        {
            get
            {
                // The stored delay is a double and is truncated toward zero, for example 250.9
                // gives 250.
                return (int)timeout;
            }
        }

        /// <summary>
        /// Has firmware programming been attemted?
        /// </summary>
        public bool Programming
        {
            get
            {
                // True from the StartProgramming step until a successful reboot, an error, or a
                // restart through Initial.
                return programmingInProcesss;
            }
        }

        /// <summary>
        /// The percentage completion of programming
        /// </summary>
        public double CompletedPercentage
        {
            get
            {
                // Read straight from the xmodem command, so it reflects the transfer currently
                // loaded there.
                return xmodemBlcmd.Percentage;
            }
        }

        /// <summary>
        /// Get the state of the last programming attempt
        /// </summary>
        public bool LastProgrammingSuccessfull
        {
            get
            {
                // Cleared when programming starts and set only after a successful reboot; Initial
                // does not change it, so it still describes the last attempt.
                return lastProgrammingSuccessfull;
            }
        }

        /// <summary>
        /// Gets the DeviceCommunications class
        /// </summary>
        public DeviceCommunications Coms
        {
            get
            {
                return coms;
            }
        }

        #endregion
    }
}
