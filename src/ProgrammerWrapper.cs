using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using QuadaBex.FileClasses;
using QuadaBex.DeviceClasses;

namespace QuadaBex
{
    /// <summary>
    /// Wraps a ProgrammerProcess that runs on a background worker, caches the latest file and
    /// device details it reports, and re-raises its events on the form's UI thread.
    /// </summary>
    [CLSCompliant(true)]
    public class ProgrammerWrapper : IDisposable
    {
        public event EventHandler<FileStatusEventArgs> FileStatusUpdateEventHandler;
        public event EventHandler<DeviceDetailsEventArgs> DeviceDetailsUpdateEventHandler;
        public event EventHandler<HandledErrorEventArgs> HandledErrorEventHandler;

        private Form gui;
        /// <summary>
        /// Static, so each new wrapper replaces the worker held here for every instance; the worker
        /// started by an earlier instance keeps running.
        /// </summary>
        private static BackgroundWorker engine;
        private ProgrammerProcess process;

        #region File Details

        private bool fileVerified;
        private string filename;
        private string firmwareVersionNumber;
        private string firmwareDescription;
        private string firmwarePartNumber;
        private string firmwareReleaseDate;
        private string[] firmwareCompatabilityList;
        #endregion

        #region Selected Device Details

        private bool deviceReady;
        private string serialNumber;
        private string comPort;
        private string currentFirmwareVersionNumber;
        private string currentFirmwarePartNumber;
        private string bootloaderVersionNumber;
        private string bootloaderPartNumber;
        private string hardwareRevision;
        private double percentageCompleted;
        private bool programming;
        private bool lastProgrammingSuccessfull;
        #endregion

        private bool threadStopped;

        /// <summary>
        /// The form must already have a window handle, because every re-raised event goes through
        /// gui.BeginInvoke.
        /// </summary>
        public ProgrammerWrapper(Form gui)
        {
            this.gui = gui;

            // Handlers are attached to the process before RunWorkerAsync, so events raised as soon
            // as Run starts are not lost.
            engine = new BackgroundWorker();
            engine.DoWork += new DoWorkEventHandler(EngineDoWork);

            process = new ProgrammerProcess(gui);
            process.HandledErrorEventHandler += new EventHandler<HandledErrorEventArgs>(ProcessHandledErrorEvent);
            process.FileStatusUpdateEventHandler += new EventHandler<FileStatusEventArgs>(ProcessFileStatusUpdateEvent);
            process.DeviceDetailsUpdateEventHandler += new EventHandler<DeviceDetailsEventArgs>(ProcessDeviceDetailsUpdateEvent);
            // Starts process.Run on a pool thread; it keeps running until Run returns, and its
            // result is then stored in ThreadStopped.
            engine.RunWorkerAsync();
            
         }

        ~ProgrammerWrapper()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Only the process is released here; the finalizer path releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Take yourself off the Finalization queue 
                // to prevent finalization code for this object
                // from executing a second time.
                GC.SuppressFinalize(this);

                if (process != null) process.Dispose();
            }
        }

        /// <summary>
        /// The process is told to start before it is pulsed, so the worker sees the request when it
        /// wakes.
        /// </summary>
        public void StartProgramming()
        {
            process.StartProgramming();
            process.PulseWorker();
        }

        /// <summary>
        /// This only asks the process to stop; ThreadStopped becomes true only after Run has
        /// returned.
        /// </summary>
        public void RequestStop()
        {
            process.StopThread();
        }

        public bool ThreadStopped
        {
            get { return threadStopped; }
        }

        public string[] FileFirmwareCompatabilityList()
        {
            return firmwareCompatabilityList;
        }

        /// <summary>
        /// Device Details Update handler
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void ProcessDeviceDetailsUpdateEvent(object sender, DeviceDetailsEventArgs e)
        {
            deviceReady = e.DeviceReady;
            serialNumber = e.SerialNumber;
            comPort = e.ComPort;
            currentFirmwareVersionNumber = e.CurrentFirmwareVersionNumber;
            currentFirmwarePartNumber = e.CurrentFirmwarePartNumber;
            bootloaderVersionNumber = e.BootloaderVersionNumber;
            bootloaderPartNumber = e.BootloaderPartNumber;
            hardwareRevision = e.HardwareRevision;
            percentageCompleted = e.CompletedPercentage;
            programming = e.Programming;
            lastProgrammingSuccessfull = e.LastProgrammingSuccessfull;
            // BeginInvoke does not wait for the UI, so the worker is not blocked. Nothing is queued
            // while no handler is subscribed.
            EventHandler<DeviceDetailsEventArgs> handler = this.DeviceDetailsUpdateEventHandler;
            if (handler != null)
            {
                gui.BeginInvoke(handler, new object[] { this, e });
            }
        }

        /// <summary>
        /// File Status Update handler
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void ProcessFileStatusUpdateEvent(object sender, FileStatusEventArgs e)
        {
            fileVerified = e.FileVerified;
            filename = e.Filename;
            firmwareVersionNumber = e.FirmwareVersionNumber;
            firmwareDescription = e.FirmwareDescription;
            firmwarePartNumber = e.FirmwarePartNumber;
            firmwareReleaseDate = e.ReleaseDate;
            // The event always holds a non-null collection (FileStatusEventArgs swaps null for an
            // empty one), so Count is safe here.
            firmwareCompatabilityList = new string[e.FirmwareCompatabilityList.Count];
            e.FirmwareCompatabilityList.CopyTo(firmwareCompatabilityList, 0);
            EventHandler<FileStatusEventArgs> handler = this.FileStatusUpdateEventHandler;
            if (handler != null)
            {
                gui.BeginInvoke(handler, new object[] { this, e });
            }
        }

        /// <summary>
        /// Background Worker thread do-work event handler
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void EngineDoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks this worker thread until the process finishes. threadStopped is written from
            // this thread and read from the UI thread.
            threadStopped = process.Run();
        }

        /// <summary>
        /// Handler for an error event generated from within the thread
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void ProcessHandledErrorEvent(object sender, HandledErrorEventArgs e)
        {
            DispatchHandledErrorNotification(e);
        }

        /// <summary>
        /// Send a HandledError event to the GUI, passing the supplied data in the event structure
        /// </summary>
        /// <param name="errorMessage">error type</param>
        private void DispatchHandledErrorNotification(HandledErrorEventArgs errorMessage)
        {
            EventHandler<HandledErrorEventArgs> handler = this.HandledErrorEventHandler;
            if (handler != null)
            {
                gui.BeginInvoke(handler, new object[] { this, errorMessage });
            }
        }

        /// <summary>
        /// Reset details about the connected device to default
        /// </summary>
        private void SetDeviceDetailsToDefault()
        {
            serialNumber = "";
            currentFirmwareVersionNumber = "";
            currentFirmwarePartNumber = "";
            hardwareRevision = "";
            bootloaderVersionNumber = "";
            bootloaderPartNumber = "";
            percentageCompleted = 0;
            deviceReady = false;
            programming = false;
            lastProgrammingSuccessfull = false;
        }

        /// <summary>
        /// Reset details about the firmware file to default
        /// </summary>
        private void SetFileDetailsToDefault()
        {
            fileVerified = false;
            firmwareVersionNumber = "";
            firmwareDescription = "";
            firmwarePartNumber = "";
            firmwareReleaseDate = "";
            // The single empty string is meant to stand for no list, so code that counts entries
            // gets 1 here, not 0.
            firmwareCompatabilityList = new string[] {""};
        }

        public bool FileVerified
        {
            get { return fileVerified; }
        }

        public string Filename
        {
            get { return filename; }
            // Clears cached file details at once, so stale results are not shown until the process
            // reports on the new file. The getter still returns the cached filename until that
            // report arrives.
            set 
            {
                SetFileDetailsToDefault();
                process.Filename = value;
            }
        }

        public string FileFirmwareVersionNumber
        {
            get { return firmwareVersionNumber; }
        }

        public string FileFirmwareDescription
        {
            get { return firmwareDescription; }
        }

        public string FileFirmwarePartNumber
        {
            get { return firmwarePartNumber; }
        }

        public string FileFirmwareReleaseDate
        {
            get { return firmwareReleaseDate; }
        }


        public bool DeviceReady  
        {
            get { return deviceReady; }
        }
        public string SerialNumber 
        {
            get 
            { 
                return serialNumber; 
            } 
        }
        public string ComPort
        {
            get { return comPort; }
            // Clears cached device details first; the new values arrive through the DeviceDetails
            // event.
            set 
            {
                SetDeviceDetailsToDefault();
                process.ComPort = value;
            }
        }
        public string CurrentFirmwareVersionNumber 
        {
            get { return currentFirmwareVersionNumber; }
        }
        public string CurrentFirmwarePartNumber 
        {
            get { return currentFirmwarePartNumber; }
        }

        /// <summary>
        /// Version number of the bootloader part of the device firmware
        /// </summary>
        public string BootloaderVersionNumber 
        {
            get { return bootloaderVersionNumber; }
        }

        /// <summary>
        /// Part number of the bootloader part of the device firmware
        /// </summary>
        public string BootloaderPartNumber 
        {
            get { return bootloaderPartNumber; }
        }

        public string HardwareRevision 
        {
            get { return hardwareRevision; }
        }

        /// <summary>
        /// Percentage of the firmware distribution that has been completed 
        /// </summary>
        public double PercentageCompleted 
        {
            get { return percentageCompleted; }
        }

        public bool Programming    
        {
            get { return programming; }
        }
        public bool LastProgrammingSuccessfull 
        {
            get { return lastProgrammingSuccessfull; }
        }
  }
}
