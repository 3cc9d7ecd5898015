using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using QuadaBex.FileClasses;
using QuadaBex.DeviceClasses;
using System.Diagnostics;


namespace QuadaBex
{
    /// <summary>
    /// Program object to programmer the firmware device
    /// </summary>
    [CLSCompliant(true)]
    public class ProgrammerProcess : IDisposable
    {
        private const double updateStepSize = 0.1;

        //event notification methods and data members
        public event EventHandler<FileStatusEventArgs> FileStatusUpdateEventHandler;
        public event EventHandler<DeviceDetailsEventArgs> DeviceDetailsUpdateEventHandler;
        public event EventHandler<HandledErrorEventArgs> HandledErrorEventHandler;

        private TraceSwitch programmerWorkerthreadTrace = new TraceSwitch("Programmer Workerthread Trace", "Displays general trace messages for the programmer worker thread");
        private Form gui;
        private int updateIncrement;

        //thread lock objects
        private object filelock;
        private object devicelock;
        private object startProgramLock;

        private object locker;
        private object threadRunLock;
        private object devicePollLock;

        private volatile string unsafeFilename;
        private volatile bool unsafeFilenameChange;

        private volatile string unsafeComPortString;
        private volatile bool unsafeComPortStringChange;

        private volatile bool unsafeThreadRun;

        private FileProcessingStm fileProcessing;
        private DeviceProcessingStm deviceProcessing;
        private System.Threading.Timer devicePollTimer;

        /// <summary>
        /// Create a new prorgrammer process
        /// </summary>
        /// <param name="gui">The form that hosts the device</param>
        public ProgrammerProcess(Form gui)
        {
            //inistantiate worker thread
            this.gui = gui;

            //inistantiate lock objects
            locker = new object();
            filelock = new object();
            devicelock = new object();
            startProgramLock = new object();
            threadRunLock  = new object();
            devicePollLock = new object();

            //instantiate state machines
            fileProcessing = new FileProcessingStm();
            deviceProcessing = new DeviceProcessingStm();

            //windows event handler
            deviceProcessing.Device.DataReceived += new SerialDataReceivedEventHandler(DeviceDataReceived);
            //Mono never raises DataReceived, so the open port is also polled for waiting bytes
            devicePollTimer = new System.Threading.Timer(PollDevice, null, 5, 5);

            //non-critical data
            unsafeFilename = "";
            unsafeComPortString = "";
            updateIncrement = 100;

            //set thread looping state
            unsafeThreadRun = true;

            //trace statement
            if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: Worker thread created"); }
        }          

        /// <summary>
        /// Finalizer: safety check if nobody remembered to Dispose
        /// </summary>
        ~ProgrammerProcess()
        {
            //defer to dispose function
            Dispose(false);
        }

        #region IDisposable Members

        /// <summary>
        /// IDisposable implementation: call the dispose 
        /// </summary>
        public void Dispose()
        {
            //public so deferto private dispose function
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected dispose for overriding
        /// </summary>
        /// <param name="disposing">true if disposing and not being finalised</param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed state machines are disposed only on an explicit Dispose; during finalisation
            // they may already have been collected.
            if (disposing)
            {
                //surpress the finaliser
                GC.SuppressFinalize(this);

                // Stop the port polling before the port goes: a running poll holds the lock, so it
                // ends first, and a later tick finds no timer and touches nothing
                lock (devicePollLock)
                {
                    if (devicePollTimer != null)
                    { devicePollTimer.Dispose(); }
                    devicePollTimer = null;
                }

                // Dispose of the state machines
                if (fileProcessing != null) 
                { fileProcessing.Dispose(); }
                if (deviceProcessing != null) 
                { deviceProcessing.Dispose(); }
            }

            //trace exit
            if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: Disposing"); }
        }
        #endregion

        /// <summary>
        /// Function is used to dispatch worker thread notifications
        /// to the GUI. This function performs the notifications
        /// with the appropriate thread marshalling.
        /// </summary>
        /// <param name="errorMessage"></param>
        public void DispatchHandledErrorNotification(HandledErrorEventArgs errorMessage)
        {
            if (programmerWorkerthreadTrace.TraceVerbose) { Trace.TraceInformation("ProgrammerProcess: Error event launched"); }
            //Dispatch notifications to the GUI
            gui.BeginInvoke(HandledErrorEventHandler, new object[] { this, errorMessage });
        }

        /// <summary>
        /// Dispatch the file status update notification to the gui
        /// </summary>
        public void DispatchFileStatusUpdateNotification()
        {
            if (programmerWorkerthreadTrace.TraceVerbose) { Trace.TraceInformation("ProgrammerProcess: File information update event launched"); }

            FileStatusEventArgs args = new FileStatusEventArgs(
                fileProcessing.FileVerified,
                fileProcessing.Filename,
                fileProcessing.FileFirmwareVersionNumber,
                fileProcessing.FileFirmwareDescription,
                fileProcessing.FileFirmwarePartNumber,
                fileProcessing.FileFirmwareReleaseDate,
                fileProcessing.FileFirmwareCompatabilityList());
            // The arguments are built on the worker thread from the current file details before
            // being queued to the window.
            gui.BeginInvoke(FileStatusUpdateEventHandler, new object[] { this, args });
        }

        /// <summary>
        /// Dispatch the device update notification to the gui
        /// </summary>
        public void DispatchDeviceDetailsNotification()
        {
            if (programmerWorkerthreadTrace.TraceVerbose) { Trace.TraceInformation("ProgrammerProcess: Device information update event launched"); }
           DeviceDetailsEventArgs args = new DeviceDetailsEventArgs
                (
                   deviceProcessing.DeviceReady,
                   deviceProcessing.SerialNumber,
                   deviceProcessing.ComPort,
                   deviceProcessing.CurrentFirmwareVersion,
                   deviceProcessing.CurrentFirmwarePartNumber,
                   deviceProcessing.BootloaderVersion,
                   deviceProcessing.BootloaderPartNumber,
                   deviceProcessing.HardwareRevision,
                   deviceProcessing.CompletedPercentage,
                   deviceProcessing.Programming,
                   deviceProcessing.LastProgrammingSuccessfull
                );

            gui.BeginInvoke(DeviceDetailsUpdateEventHandler, new object[] { this, args });
        }

        /// <summary>
        /// Worker thread main function
        /// </summary>
        public bool Run()
        {
            while (ThreadRun)
            {
                // The wait is bounded to 1 to 1000 ms; a zero, negative or larger device timeout
                // falls back to 1000 ms so the loop still wakes to service device detection.
                int time = deviceProcessing.Timeout;
                if (time <= 0) { time = 1000; } //default
                if (time > 1000) { time = 1000;} //max value
                //The so-called "Monitor-Wait Pattern" as cited by Joe Duffy in
                //"Concurrency programming on Windows, January 2008"
                lock ( locker )
                {
                    // Re-check the condition after each wake, since a pulse can arrive with
                    // nothing to do; a timed-out wait breaks out so the state machines still run
                    // once per period, and a stop request ends the wait at once (the flag is read
                    // without threadRunLock, which StopThread holds while it pulses).
                    while (!AnyTasksToPerform() && unsafeThreadRun)
                    {
                        //timeout at 1s at most = essential timeout for device detect process to work
                        if (!Monitor.Wait(locker, time)) { break; }
                    }
                }

                //Read shared data    
                //Perform Filename change
                if (FilenameChanged)
                {
                    if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: New filename received - sending to FileProcessingStm"); }
                    //Pass filename on to file processing state machine
                    //Request to process new file
                    fileProcessing.Filename = Filename;
                    // Restarting from Initial clears the previous file's details before the new
                    // file is opened.
                    fileProcessing.ForceInitial();

                    DispatchFileStatusUpdateNotification();
                }

                // Runs one state step per pass; Initial, Open, SizeCheck, Load and Verify each
                // take a pass, so a file needs several wakes to reach Done.
                fileProcessing.Run();

                //Monitor file status
                if (fileProcessing.Completed)
                {
                    if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: File Processing completed"); }
                    //the file state has finished processing - pass on the data
                    fileProcessing.Idle();
                    //Write firmware image to device processing state machine
                    deviceProcessing.Firmware(fileProcessing.Firmware());
                    DispatchFileStatusUpdateNotification();
                }

                // Checked after Completed and reset to Idle so each error is reported only once.
                if (fileProcessing.Error)
                {
                    if (programmerWorkerthreadTrace.TraceError) { Trace.TraceError("ProgrammerProcess: File Processing Error"); }
                    //some error has occured! Shutdown and report error
                    fileProcessing.Idle();
                    DispatchHandledErrorNotification(fileProcessing.ErrorMessage);
                }

                //perform comport change
                if(ComPortChanged)
                {
                    if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: New Comport setting received - sending to deviceProcessingStm"); }
                    deviceProcessing.ComPort = ComPort;
                    deviceProcessing.ForceInitial();
                    DispatchDeviceDetailsNotification();
                }

                //Perform device checking processing
                deviceProcessing.Run();

                //Monitor device status

                //device has done initial checks and is ready to program
                if (deviceProcessing.DeviceReady && !deviceProcessing.Programming && deviceProcessing.IsBusy && !deviceProcessing.Error)
                {
                    if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: Ready to program"); }
                    deviceProcessing.Idle();
                    //therefore must update gui so it can allow programming
                    DispatchDeviceDetailsNotification();
                }

                //programming update increment
                if (deviceProcessing.Programming)
                {
                    //check for wraparound
                    if (deviceProcessing.CompletedPercentage < (updateIncrement * updateStepSize))
                    {
                        updateIncrement = 0;
                        DispatchDeviceDetailsNotification();
                    }

                    //if more than update step size has been received
                    if (deviceProcessing.CompletedPercentage > (updateIncrement * updateStepSize))
                    {
                        DispatchDeviceDetailsNotification();
                        updateIncrement++;
                    }
                }

                //completed some form of process (idle, firmware upgrade, checking etc)
                if (deviceProcessing.Completed)
                {
                    if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: Device processing complete"); }

                    deviceProcessing.Idle();
                    DispatchDeviceDetailsNotification();
                }

                //a processing error occured with the device - report to gui
                if (deviceProcessing.Error)
                {
                    if (programmerWorkerthreadTrace.TraceError) { Trace.TraceError("ProgrammerProcess: Device processing error"); }

                    deviceProcessing.Idle();
                    // The details go first, so the window no longer sees programming running when
                    // the error reaches it (an unattended run exits on the error)
                    DispatchDeviceDetailsNotification();
                    DispatchHandledErrorNotification(deviceProcessing.ErrorMessage);
                }
            }//end while

            if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: Worker thread stopped"); }
            return true;
        }//end method

        #region Public Thread access methods
        /// <summary>
        /// Start device programming through the device STM
        /// </summary>
        public void StartProgramming()
        {
            //Safety check so only one programming sequence can be started at a time
            lock (startProgramLock)
            {
                if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: device programming started"); }
                //safety to make sure that device service routine runs
                deviceProcessing.ForceService = true;
                deviceProcessing.StartProgramming();
                this.PulseWorker();
            }
        }


        /// <summary>
        /// Pulse the worker thread
        /// </summary>
        public void PulseWorker()
        {
            lock (locker)
            {
                if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: Worker thread pulsed"); }
                // Pulse must be called while holding locker, matching the Wait in Run.
                Monitor.Pulse(locker);
            }
        }

        /// <summary>
        /// Stop the worker thread from looping and exit the thread loop.
        /// </summary>
        public void StopThread()
        {
            lock (threadRunLock)
            {
                if (programmerWorkerthreadTrace.TraceInfo) { Trace.TraceInformation("ProgrammerProcess: Request Worker thread stop."); }
                // Pulsing after clearing the flag wakes a waiting worker so it sees the stop at
                // once rather than after its timeout.
                unsafeThreadRun = false;
                this.PulseWorker();
            } //..unlock
        }
        #endregion

        /// <summary>
        /// Dependant on module state's bitwise determine
        /// whether the programming process is busy or not
        /// </summary>
        /// <returns>true if any stm is busy</returns>
        private bool AnyTasksToPerform()
        {
            // The worker sleeps only while this is false; it is true while a file is being
            // processed, a service is forced, or the open port has received bytes still queued for
            // a busy device machine.
            bool busy = false;
            //True if any of the state machines are busy with anything other than Idle
            if (fileProcessing.IsBusy) { busy = true; }
            else if (deviceProcessing.ForceService) { busy = true; }
            else if (deviceProcessing.Device.IsOpen && deviceProcessing.IsBusy && deviceProcessing.Coms.SoftwareFifoCount > 0) { busy = true; }
            return busy;
        }

        /// <summary>
        /// Data received event handler - anonymous MSDN
        /// </summary>
        /// <param name="sender">port through the event arose</param>
        /// <param name="e">event arguements</param>
        private void DeviceDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            //flush rx buffer to a software fifo
            deviceProcessing.Coms.FlushUartBufferToFifo();

            //process software fifo?
            if (deviceProcessing.Coms.Error)
            {
                // Marshalled to the window through BeginInvoke, so it does not block this serial
                // event thread.
                DispatchHandledErrorNotification(deviceProcessing.Coms.ErrorType);
                deviceProcessing.Idle();
            }

            //pulse worker thread
            this.PulseWorker();
        }

        /// <summary>
        /// Port poll timer handler: hands the bytes waiting on the open port to
        /// DeviceDataReceived, as Windows' DataReceived event does
        /// </summary>
        /// <param name="state">unused</param>
        private void PollDevice(object state)
        {
            try
            {
                lock (devicePollLock)
                {
                    if (devicePollTimer != null && deviceProcessing.Device.IsOpen && deviceProcessing.Device.BytesToRead > 0)
                    {
                        DeviceDataReceived(deviceProcessing.Device, null);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // The worker closed the port after the check
            }
        }

        #region Thread resource access methods
        /// <summary>
        /// Property - access the filename safely
        /// </summary>
        public string Filename
        {
            get 
            {
                string filename;
                lock (filelock)
                {
                    filename = unsafeFilename;
                } //..unlock
                return filename;
            }
            set 
            {
                lock (filelock)
                {
                    // The change flag is set with the value under the same lock, so the worker
                    // never sees the flag without the matching filename.
                    unsafeFilename = value;
                    unsafeFilenameChange = true;
                    fileProcessing.ForceInitial();
                    PulseWorker();
                } //..unlock
            }
        }

        /// <summary>
        /// Property - Access the Comport String safely
        /// </summary>
        public string ComPort
        {
            get
            {
                string comPortString;
                lock (devicelock)
                {
                    comPortString = unsafeComPortString;
                } //..unlock
                return comPortString;
            }
            set
            {
                lock (devicelock)
                {
                    // ForceService is set with the port so the worker wakes and reinitialises the
                    // device even if nothing else is busy.
                    unsafeComPortString = value;
                    unsafeComPortStringChange = true;
                    deviceProcessing.ForceInitial();
                    deviceProcessing.ForceService = true;
                    PulseWorker();
                } //..unlock
            }
        }

        /// <summary>
        /// Find out whether the programmer should continue to loop, or quit
        /// </summary>
        private bool ThreadRun
        {
            get
            {
                bool threadRun;
                lock (threadRunLock)
                {
                    threadRun = unsafeThreadRun;
                } //..unlock
                return threadRun;
            }
        }

        /// <summary>
        /// Property - check and clear if comport has changed
        /// </summary>
        private bool ComPortChanged
        {
            get
            {
                bool changed;
                lock(devicelock)
                {
                    changed = unsafeComPortStringChange;
                    unsafeComPortStringChange = false;
                } //..unlock
                return changed;
            }
        }

        /// <summary>
        /// Property - check and clear if filename has been changed
        /// </summary>
        private bool FilenameChanged
        {
            get
            {
                bool changed;
                lock (filelock)
                {
                    changed = unsafeFilenameChange;
                    unsafeFilenameChange = false;
                } //..unlock
                return changed;
            }
        }
        #endregion
    }
}
