using System;
using System.IO;
using QuadaBex;
using System.Diagnostics;

namespace QuadaBex.FileClasses
{
    /// <summary>
    /// Define a file processing state machine object
    /// </summary>
    [CLSCompliant(true)]
    public class FileProcessingStm : IDisposable
    {
        /// <summary>
        /// File size limit is 1MB - arbitrary? but looking at MMI release sizes this
        /// size seems reasonable
        /// </summary>
        private const long FILESIZE_LIMIT = (1024 * 1024);

        //internal state
        private ProcessingState state;

        //File size and state
        private FileStream file;

        //File data
        private string filename;
        private byte[] fileDataArray;

        //Error details
        private HandledErrorEventArgs errorMessage;

        //file details
        private bool fileVerified;
        private string firmwareVersionNumber;
        private string firmwareDescription;
        private string firmwarePartNumber;
        private string firmwareReleaseDate;
        private string[] firmwareCompatabilityList;

        /// <summary>
        /// Format for outputing number groups
        /// </summary>
        private System.Globalization.NumberFormatInfo nfi;

        private TraceSwitch fileProcessingTrace = new TraceSwitch("File State Machine Trace", "Displays general trace messages for file processing");


        /// <summary>
        /// Create new file processing state machine
        /// </summary>
        public FileProcessingStm()
        {
            state = ProcessingState.Idle;
            errorMessage = new HandledErrorEventArgs(HandledErrorEventArgs.ErrorType.None);

            // Number format with no group separator and no decimals, so sizes in the trace read as
            // plain byte counts, such as 1048577.
            nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
            nfi.NumberGroupSeparator = "";
            nfi.NumberDecimalDigits = 0;
        }

        
        /// <summary>
        /// Finalizer: safety check if nobody remembered to Dispose
        /// </summary>
        ~FileProcessingStm()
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
            //var. set dependant of param
            if (disposing)
            {
                //surpress the finaliser
                GC.SuppressFinalize(this);

                // The stream is disposed only when disposing; the arrays below are cleared in both
                // paths.
                if (file != null)
                {
                    file.Dispose();
                }
            }

            //null array
            fileDataArray = null;
            firmwareCompatabilityList = null;

            if (fileProcessingTrace.TraceInfo) { Trace.TraceInformation("FileProcessingStm: Disposing"); }
        }
        #endregion

        /// <summary>
        /// Runs the state machine
        /// </summary>
        public void Run()
        {
            switch (state)
            {
                case ProcessingState.Idle:
                    //Perform no operations, but don't call any error as this is what is expected of an idle thread
                    break;

                // Each step sets the next state before doing its work, so a failing step can
                // overwrite it with Error and stop the chain.
                case ProcessingState.Initial:
                    //No error yet
                    errorMessage.Error = HandledErrorEventArgs.ErrorType.None;
                    //reset any data from previous loads
                    SetFileDetailsToDefault();
                    state = ProcessingState.Open;
                    break;

                case ProcessingState.Open:
                    state = ProcessingState.SizeCheck;
                    // On a handled open failure file is null and state is Error, so SizeCheck
                    // never runs on a null stream.
                    OpenFile();
                    break;

                case ProcessingState.SizeCheck:
                    // A file larger than 1 MB (1,048,576 bytes) turns the next state into Error,
                    // so it is never loaded.
                    state = ProcessingState.Load;
                    CheckFileSize();
                    break;

                case ProcessingState.Load:
                    state = ProcessingState.Verify;
                    //resolve errors while transpacking
                    LoadFileToArray();
                    break;

                case ProcessingState.Verify:
                    //Verified always true for now
                    fileVerified = true;
                    state = ProcessingState.Done;
                    break;

                case ProcessingState.Done:
                    //Perform no operations, wait for idle() funtion to be called.
                    break;
                    
                case ProcessingState.Error:
                     //Perform no operations, the firmware module reports the error to the GUI.
                        break;
            }
        }

        /// <summary>
        /// Function Starts processing from initial, rather than current state. Should only be
        /// called in the Done or error state to reset the state machine.
        /// </summary>
        public void ForceInitial()
        {
            // May be called from the window thread through the Filename setter while the worker
            // runs this machine.
            state = ProcessingState.Initial;
        }

        /// <summary>
        /// Return state machine to its idle state (used on recieving data from state machine?)
        /// </summary>
        public void Idle()
        {
            // Done and Error are held until Idle is called, which is how the worker avoids
            // reporting them twice.
            state = ProcessingState.Idle;
        }

        /// <summary>
        /// Get the firmware array
        /// </summary>
        /// <returns>the firmware array, NULL if no firmware loaded</returns>
        public byte[] Firmware()
        {
            // Returns the same array the machine holds, not a copy; it stays null until a load
            // completes.
            return fileDataArray;
        }
        
        /// <summary>
        /// Get the file firmware compatabilty list
        /// </summary>
        /// <returns>string array of compatabilties</returns>
        public string[] FileFirmwareCompatabilityList()
        {
            return firmwareCompatabilityList;
        }

        /// <summary>
        /// Returns if the state machine has been verified
        /// </summary>
        public bool Completed
        {
            // True only in Done, the state after Verify.
            get { return (state == ProcessingState.Done); }
        }

        /// <summary>
        /// Returns if the state machine has reached an error
        /// </summary>
        public bool Error
        {
            get { return (state == ProcessingState.Error); }
        }

        /// <summary>
        /// Returns the last error message
        /// </summary>
        public HandledErrorEventArgs ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }

        /// <summary>
        /// Returns if the state machine is busy or not
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // Any state but Idle, including Done and Error, counts as busy and keeps the
                // worker awake.
                return (state != ProcessingState.Idle);
            }
        }

        /// <summary>
        /// Get or set the verified file to be used in the state machine
        /// </summary>
        public string Filename
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
            }
        }

        /// <summary>
        /// Returns whether verified a file
        /// </summary>
        public bool FileVerified
        {
            get
            {
                return fileVerified;
            }
        }

        /// <summary>
        /// Returns the file firmware version number as a string
        /// </summary>
        public string FileFirmwareVersionNumber
        {
            get
            {
                return firmwareVersionNumber;
            }
        }

        /// <summary>
        /// Returns the file firmware description string
        /// </summary>
        public string FileFirmwareDescription
        {
            get
            {
                return firmwareDescription;
            }
        }

        /// <summary>
        /// Returns the file firmware part number as a string
        /// </summary>
        public string FileFirmwarePartNumber
        {
            get
            {
                return firmwarePartNumber;
            }
        }

        /// <summary>
        /// Returns the file firmware release date as a string
        /// </summary>
        public string FileFirmwareReleaseDate
        {
            get
            {
                return firmwareReleaseDate;
            }
        }

        //private stuff
        private void OpenFile()
        {
            try
            {
                file = new FileStream(filename, FileMode.Open, FileAccess.Read);
            }
            catch (UnauthorizedAccessException x)
            {
                if (fileProcessingTrace.TraceError) { Trace.TraceError("FileProcessingStm: " + x.Message.ToString()); }
                errorMessage.Error = HandledErrorEventArgs.ErrorType.FileErrorUnauthorisedAccess;
                state = ProcessingState.Error;
                file = null;
            }
            catch (PathTooLongException x)
            {
                if (fileProcessingTrace.TraceError) { Trace.TraceError("FileProcessingStm: " + x.Message.ToString()); }
                errorMessage.Error = HandledErrorEventArgs.ErrorType.FilePathTooLong;
                state = ProcessingState.Error;
                file = null;
            }
            catch (FileNotFoundException x)
            {
                if (fileProcessingTrace.TraceError) { Trace.TraceError("FileProcessingStm: " + x.Message.ToString()); }
                errorMessage.Error = HandledErrorEventArgs.ErrorType.FileNotFound;
                state = ProcessingState.Error;
                file = null;
            }
            catch
            {
                //unknown exception type - handle?
                throw;
            }
            
            if (file != null && fileProcessingTrace.TraceInfo) { Trace.TraceInformation("FileProcessingStm: File Opened Successfully"); }
        }


        private void CheckFileSize()
        {
            try
            {
                // Reading Length can raise IOException, handled below as a file IO error.
                if (file.Length > FILESIZE_LIMIT)
                {
                    if (fileProcessingTrace.TraceError) { Trace.TraceError("FileProcessingStm: File size too large (File " + filename + " is " + file.Length.ToString("N", nfi) + "Bytes. Limit is " + FILESIZE_LIMIT.ToString("N", nfi) + "Bytes)."); }
                    errorMessage.Error = HandledErrorEventArgs.ErrorType.FileTooLarge;
                    state = ProcessingState.Error;
                    Close();
                }
                else
                {
                    if (fileProcessingTrace.TraceInfo) { Trace.TraceInformation("FileProcessingStm: File Size OK"); }
                }
            }
            catch (IOException x)
            {
                if (fileProcessingTrace.TraceError) { Trace.TraceError("FileProcessingStm: " + x.Message.ToString()); }
                errorMessage.Error = HandledErrorEventArgs.ErrorType.FileIOexception;
                state = ProcessingState.Error;
                Close();
            }
            catch
            {
                // Unknown execption type - handle?
                throw;
            }
        }

        private void LoadFileToArray()
        {
            BinaryReader binFile = new BinaryReader(file);
            try
            {
                //load the file into the storage array
                fileDataArray = binFile.ReadBytes((int)file.Length);
            }
            catch (IOException x)
            {
                if (fileProcessingTrace.TraceError) { Trace.TraceError("FileProcessingStm: " + x.Message.ToString()); }
                // Unlike the other handlers this replaces the error object rather than setting its
                // Error field.
                errorMessage = new HandledErrorEventArgs(HandledErrorEventArgs.ErrorType.FileIOexception);
                state = ProcessingState.Error;
            }
            catch
            {
                //unknown exception, handle?
                throw;
            }

            if (fileProcessingTrace.TraceInfo)
            {
                Trace.TraceInformation("FileProcessingStm: File transcribed into memory OK.");
                Trace.TraceInformation("FileProcessingStm: Filestream closed and disposed.");
            }

            //close binary reader & filestream
            binFile.Close();
            // Close releases the stream and clears file, so a later Dispose skips it.
            Close();
        }

        private void SetFileDetailsToDefault()
        {
            fileVerified = false;
            firmwareVersionNumber = "";
            firmwareDescription = "";
            firmwarePartNumber = "";
            firmwareReleaseDate = "";
            // The list holds one empty entry rather than being empty, so the window receives a
            // non-empty array.
            firmwareCompatabilityList = new string[] { "" };
        }

        private void Close()
        {
            file.Close();
            file = null;
        }


        private enum ProcessingState
        {
            Idle    = 0,
            Initial = 1,
            Open    = 2,
            SizeCheck  = 3,
            Load    = 4,
            Verify  = 5,
            Done    = 6,
            Error   = 7,
        };
    }
}
