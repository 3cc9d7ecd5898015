using System;
using System.Collections;
using System.IO;
using System.Media;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Management;
using QuadaBex.Properties;
using QuadaBex.FileClasses;
using QuadaBex.DeviceClasses;

namespace QuadaBex
{
    /// <summary>
    /// This is the main file for the application
    /// </summary>
    [CLSCompliant(true)]
    public partial class MainForm : Form
    {
        #region Members and constants
        // Constants for specifying different error states
        private const int success = 0;
        /// <summary>
        /// These values become the process exit code. returnValue starts at 0, which is success.
        /// </summary>
        private const int argumentError = 1;
        private const int serialNumberError = 2;
        private const int fileError = 3;
        private const int programmingError = 4;

        // commandline versions of settings
        private bool startedWithCommandLineArguments;
        private string commandlineFilename;
        private string commandlineSerialNumber;

        /// <summary>
        /// criticalStop skips the close confirmation, so an unhandled exception can shut the
        /// application down without prompting.
        /// </summary>
        private bool criticalStop;              // Set when there is an unhandled exception
        private Hashtable deviceInformation;    // Currently detected device information
        /// <summary>
        /// This field is read through ReturnValue after the form closes.
        /// </summary>
        private int returnValue;                // Return value if the application is exiting
        private bool fileSelected;              // Flag to indicate the user has selected a valid file
        private bool deviceSelected;            // Flag to indicate the user has selected a valid deivce
        /// <summary>
        /// The flag is set when the programming tab is clicked. ConfirmProgram then runs on the
        /// tab change that reverts it, instead of the tab being shown directly.
        /// </summary>
        private bool requestToProgram;          // Flag to indicate program request after select on program tab
        private bool completed;                 // Set when the programming process has finished
        /// <summary>
        /// This is the last tab accepted by the validation logic, and it is the target of every
        /// revert.
        /// </summary>
        private TabPage lastTabPage;            // Hold the last tabpage that was displayed
        private ProgrammerWrapper programmingEngine; // File/device programming engine

        // Localisation resources
        private ResourceManager resourceManager = new ResourceManager("QuadaBex.LocalisationResources.Localization", Assembly.GetExecutingAssembly());
        private CultureInfo englishCulture = new CultureInfo("en-NZ");
        #endregion

        #region Constructors
        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="commandlineStart">True if started with command-line arguments</param>
        /// <param name="cmdFilename">Filename path passed as argument, if present</param>
        /// <param name="cmdSerialNumber">Serial-Number passed as argument, if present</param>
        public MainForm(bool commandlineStart, string cmdFilename, string cmdSerialNumber)
        {
            // Copy any parameters to the class members
            if (commandlineStart)
            {
                // In command-line mode the arguments are kept as given. Null values are rejected
                // later in MainLoad with argumentError.
                startedWithCommandLineArguments = true;
                commandlineFilename = cmdFilename;
                commandlineSerialNumber = cmdSerialNumber;
            }
            else
            {
                // In GUI mode empty strings are stored instead of null, so the command-line null
                // check never fires.
                startedWithCommandLineArguments = false;
                commandlineFilename = "";
                commandlineSerialNumber = "";
            }                      
            // The designer controls are created here. Their text is filled in later by
            // InitFormItems during Load.
            InitializeComponent();
        }
        #endregion

        #region Form initialisation
        /// <summary>
        /// Sets the localised text of the form items
        /// </summary>
        private void InitFormItems()
        {
            // The title bar shows the localized title followed by the application version.
            this.Text = resourceManager.GetString("MainTitleBar", CultureInfo.CurrentUICulture) + Application.ProductVersion;
            lblFileTabHeader.Text = resourceManager.GetString("FileTabHeader", CultureInfo.CurrentUICulture);
            lblRequestFirmwareFile.Text = resourceManager.GetString("RequestFirmwareFile", CultureInfo.CurrentUICulture);
            lblDeviceTabHeader.Text = resourceManager.GetString("DeviceTabHeader", CultureInfo.CurrentUICulture);
            lblDeviceInstructions1.Text = resourceManager.GetString("DeviceInstructions1", CultureInfo.CurrentUICulture);
            lblDeviceInstructions2.Text = resourceManager.GetString("DeviceInstructions2", CultureInfo.CurrentUICulture);
            lblDeviceInstructions3.Text = resourceManager.GetString("DeviceInstructions3", CultureInfo.CurrentUICulture);
            lblDeviceInstructions4.Text = resourceManager.GetString("DeviceInstructions4", CultureInfo.CurrentUICulture);
            lblDeviceInstructions5.Text = resourceManager.GetString("DeviceInstructions5", CultureInfo.CurrentUICulture);
            lblDeviceInstructions6.Text = resourceManager.GetString("DeviceInstructions6", CultureInfo.CurrentUICulture);
            lblDeviceInstructions7.Text = resourceManager.GetString("DeviceInstructions7", CultureInfo.CurrentUICulture);
            lblInfomationTabHeader.Text = resourceManager.GetString("InfomationTabHeader", CultureInfo.CurrentUICulture);
            lblProgrammingTabHeader.Text = resourceManager.GetString("ProgrammingTabHeader", CultureInfo.CurrentUICulture);
            lblFinishedTabHeader.Text = resourceManager.GetString("FinishedTabHeader", CultureInfo.CurrentUICulture);
            openFileDialog.Title = resourceManager.GetString("OpenFileDialogTitleBar", CultureInfo.CurrentUICulture);
        }
        #endregion

        #region Form Event Handlers
        /// <summary>
        /// Selects the correct culture, and initializes the other members
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainLoad(object sender, EventArgs e)
        {
            // Select the correct culture
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            // Initialize the text prperties of all the form items
            this.InitFormItems();

            // Reset some thing to defaults
            completed = false;
            // The finish and programming flags start cleared so that only the file tab is
            // reachable.
            requestToProgram = false;
            // The file tab is the first accepted tab, and every revert falls back to it until
            // another tab is accepted.
            lastTabPage = tabFile;

            // Ensure that the supporting members are cleared
            fileSelected = false;
            deviceSelected = false;

            // Reset the message text
            this.ClearMessage();
            
            // Create the programming engine
            programmingEngine = new ProgrammerWrapper(this);
            // Handlers are attached before anything can make the engine raise events, including
            // the filename set for command-line mode below.
            programmingEngine.HandledErrorEventHandler += new EventHandler<HandledErrorEventArgs>(ProgrammingEngineHandledErrorEvent);
            programmingEngine.FileStatusUpdateEventHandler += new EventHandler<FileStatusEventArgs>(ProgrammingEngineFileStatusUpdateEvent);
            programmingEngine.DeviceDetailsUpdateEventHandler += new EventHandler<DeviceDetailsEventArgs>(ProgrammingEngineDeviceDetailsUpdateEvent);

            // Make the device list
            this.CreateDeviceList();

            // Check to see if it was started with valid command-line arguments
            if (startedWithCommandLineArguments)
            {
                // Check for valid arguments
                if ((commandlineFilename == null) || (commandlineSerialNumber == null))
                {
                    MessageBox.Show(
                        resourceManager.GetString("ArgumentErrorMessage1", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ArgumentErrorMessage2", CultureInfo.CurrentUICulture),
                        resourceManager.GetString("ArgumentErrorMessageTitle", CultureInfo.CurrentUICulture),
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    // argumentError (1) becomes the process exit code through ReturnValue.
                    returnValue = argumentError;
                    // The return is needed because Application.Exit does not stop this method.
                    // Without it, the missing filename would still be passed to the engine.
                    Application.Exit();
                    return;
                }
                // Pass the file to the programming engine
                programmingEngine.Filename = commandlineFilename;
            }
        }
        /// <summary>
        /// Handles request to close
        /// </summary>
        /// <param name="sender">The application window</param>
        /// <param name="e">Arguments</param>
        private void MainFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If critical stop or Programming then allow the application to close without asking
            if (!criticalStop && programmingEngine.Programming)
            {
                // The default button is No (Button2), so pressing Enter keeps the window open
                // while a device is being programmed.
                if (MessageBox.Show(
                        resourceManager.GetString("ConfirmCloseWarningMessage1", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ConfirmCloseWarningMessage2", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ConfirmCloseWarningMessage3", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ConfirmCloseWarningMessage4", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ConfirmCloseWarningMessage5", CultureInfo.CurrentUICulture) + Environment.NewLine,
                        resourceManager.GetString("ConfirmCloseWarningDialogTitleBar", CultureInfo.CurrentUICulture),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.No)
                {
                    // Cancel the close
                    e.Cancel = true;
                }
            }
            // e.Cancel may have been set by the confirmation above. The engine is stopped only
            // when the close really goes ahead.
            if (!e.Cancel)
            {
                // Close the programming thread and dispose of the objects
                programmingEngine.RequestStop();
                // Dispose must not run until the engine reports that its thread has stopped. This
                // loop blocks the UI thread until then.
                while (!programmingEngine.ThreadStopped) 
                { 
                    // Wait
                }
                // The engine is disposed here because nothing else in the form disposes it.
                programmingEngine.Dispose();
            }
        }
        #endregion

        #region Programming Engine Event handlers
        /// <summary>
        /// Handles the error events that may occur in the programming engine
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgrammingEngineHandledErrorEvent(object sender, HandledErrorEventArgs e)
        {
            // File errors clear fileSelected and map to fileError (3). Port and communication
            // errors clear deviceSelected and map to programmingError (4). Any other error type
            // only triggers the command-line exit below.
            switch (e.Error)
            {
                // File Errors
                case HandledErrorEventArgs.ErrorType.FileErrorUnauthorisedAccess:
                    this.SetErrorMessage(resourceManager.GetString("ErrFileAccess", CultureInfo.CurrentUICulture));
                    fileSelected = false;
                    // Image index 2 in ProgressImages is the stop icon, which is also used as the
                    // status-bar error image.
                    tabFile.ImageIndex = 2; // Fail Icon
                    returnValue = fileError;
                    break;
                case HandledErrorEventArgs.ErrorType.FilePathTooLong:
                    this.SetErrorMessage(resourceManager.GetString("ErrFilePathTooLong", CultureInfo.CurrentUICulture));
                    fileSelected = false;
                    tabFile.ImageIndex = 2; // Fail Icon
                    returnValue = fileError;
                    break;
                case HandledErrorEventArgs.ErrorType.FileNotFound:
                    this.SetErrorMessage(resourceManager.GetString("ErrFileNotFound", CultureInfo.CurrentUICulture));
                    fileSelected = false;
                    tabFile.ImageIndex = 2; // Fail Icon
                    returnValue = fileError;
                    break;
                // The file is too large
                case HandledErrorEventArgs.ErrorType.FileTooLarge:
                    this.SetErrorMessage(resourceManager.GetString("ErrFileTooLarge", CultureInfo.CurrentUICulture));
                    fileSelected = false;
                    tabFile.ImageIndex = 2; // Fail Icon
                    returnValue = fileError;
                    break;
                // An unknown file error
                case HandledErrorEventArgs.ErrorType.FileIOexception:
                    this.SetErrorMessage(resourceManager.GetString("ErrAccessingFile", CultureInfo.CurrentUICulture));
                    fileSelected = false;
                    tabFile.ImageIndex = 2; // Fail Icon
                    returnValue = fileError;
                    break;
                // Device Errors
                case HandledErrorEventArgs.ErrorType.PortCannotBeOpened:
                    this.SetErrorMessage(resourceManager.GetString("ErrDeviceBusy", CultureInfo.CurrentUICulture));
                    deviceSelected = false;
                    tabDevice.ImageIndex = 2; // Fail Icon
                    returnValue = programmingError;
                    break;
                case HandledErrorEventArgs.ErrorType.PortAccessDenied:
                    this.SetErrorMessage(resourceManager.GetString("ErrDeviceAccess", CultureInfo.CurrentUICulture));
                    deviceSelected = false;
                    tabDevice.ImageIndex = 2; // Fail Icon
                    returnValue = programmingError;
                    break;
                // An unknown device comms error
                case HandledErrorEventArgs.ErrorType.DeviceComunicationsError:
                    this.SetErrorMessage(resourceManager.GetString("ErrDeviceComs", CultureInfo.CurrentUICulture));
                    deviceSelected = false;
                    tabDevice.ImageIndex = 2; // Fail Icon
                    returnValue = programmingError;
                    break;
                // Essential and ordinary timeouts report the same communications message as other
                // device errors.
                case HandledErrorEventArgs.ErrorType.EssentialTimeout:
                    this.SetErrorMessage(resourceManager.GetString("ErrDeviceComs", CultureInfo.CurrentUICulture));
                    deviceSelected = false;
                    tabDevice.ImageIndex = 2; // Fail Icon
                    returnValue = programmingError;
                    break;
                case HandledErrorEventArgs.ErrorType.Timeout:
                    this.SetErrorMessage(resourceManager.GetString("ErrDeviceComs", CultureInfo.CurrentUICulture));
                    deviceSelected = false;
                    tabDevice.ImageIndex = 2; // Fail Icon
                    returnValue = programmingError;
                    break;
            }
            // In command-line mode any handled error ends the application. returnValue has already
            // been set by the matching case, and it becomes the exit code.
            if (startedWithCommandLineArguments)
            {
                Application.Exit();
            }
        }
        #endregion

        #region Status messages
        /// <summary>
        /// Shows an error message in the status bar
        /// </summary>
        /// <param name="message">Message text</param>
        private void SetErrorMessage(string message)
        {
            // Errors always use image 2 and play a beep, unlike plain messages.
            this.SetMessage(message, ProgressImages.Images[2]);
            SystemSounds.Beep.Play();
        }
        /// <summary>
        /// Clears the status bar message
        /// </summary>
        private void ClearMessage()
        {
            // The status label is reset to text-only, so no stale error icon stays next to the
            // blank text.
            toolStripStatusMessage.Text = resourceManager.GetString("BlankString", CultureInfo.CurrentUICulture);
            toolStripStatusMessage.DisplayStyle = ToolStripItemDisplayStyle.Text;
        }
        /// <summary>
        /// Shows a message with an image in the status bar
        /// </summary>
        /// <param name="message">Message text</param>
        /// <param name="image">Image shown beside the text</param>
        private void SetMessage(string message, Image image)
        {
            toolStripStatusMessage.Text = message;
            // ImageAndText is set each time because ClearMessage switches the label back to Text
            // only.
            toolStripStatusMessage.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStripStatusMessage.Image = image;
        }
        #endregion

        #region UI Event handlers
        #region Tab Logic
        /// <summary>
        /// Handles the selected tab changing.
        /// </summary>
        /// <param name="sender">Tab sheet</param>
        /// <param name="e">argumemnts</param>
        private void TabProcessSelectedIndexChanged(object sender, EventArgs e)
        {
            // If the programming trigger is set, start the programming
            if (requestToProgram && tabProcess.SelectedTab != tabProgramming)
            {
                // clear the trigger
                requestToProgram = false;
                // Start the programming process
                ConfirmProgram();
            }
            // Handles the cases where the index has changed.
            // Ensures that the previous selection was valid, reverting tab selection if it was not.
            if (tabProcess.SelectedTab != lastTabPage)
            {
                // Check to see if the programming is currently running, 
                // don't allow anything else to be started
                if (programmingEngine.Programming)
                {
                    // User tried to load file or select device while programming
                    SystemSounds.Exclamation.Play();
                    // All the changes are not allowed
                    this.RevertToPrevious();
                    // No tab change is accepted while programming is running. The tab is forced
                    // back to the last accepted tab.
                    return;
                }
                // Tab 0
                else if (tabProcess.SelectedTab == tabFile)
                {
                    // The employee is always allowed to select the first tab
                    this.ForceSwitchTab(tabFile);
                    // The file tab is always reachable when programming is not running.
                    this.ClearMessage();
                }
                // Tab 1
                else if ((tabProcess.SelectedTab == tabDevice) && fileSelected)
                {
                    // Allow the switch to tab 1 if the employee has selected a file
                    this.ForceSwitchTab(tabDevice);
                    this.ClearMessage();
                }
                // Tab 2
                else if ((tabProcess.SelectedTab == tabInformation) && deviceSelected)
                {
                    // Allow the switch to tab 2 if the user has selected a device
                    this.ForceSwitchTab(tabInformation);
                    this.ClearMessage();
                }
                // Tab 3
                else if (tabProcess.SelectedTab == tabProgramming)
                {
                    // Revert the tab, set a flag for later
                    this.ClearMessage();
                    // The flag is set before the revert, so the nested selection change raised by
                    // the revert sees it and calls ConfirmProgram.
                    requestToProgram = true;
                    this.RevertToPrevious();
                }
                // Tab 4
                else if ((tabProcess.SelectedTab == tabFinish) && completed)
                {
                    // Allow the switch to tab 4 if the user has done, and the verify button was pressed sucessfuly
                    this.ForceSwitchTab(tabFinish);
                    this.ClearMessage();
                }
                // Otherwise revert back to the last tab
                else
                {
                    // Send an appropriate message back to the user
                    if (tabProcess.SelectedTab == tabDevice)
                    {
                        this.SetErrorMessage(resourceManager.GetString("ErrFirmwareFileMustBeSelected", CultureInfo.CurrentUICulture));
                    }
                    else if ( tabProcess.SelectedTab == tabInformation )
                    {
                        // The file is checked before the device, so the first missing step is the
                        // one reported.
                        if ( !fileSelected )
                        {
                            this.SetErrorMessage(resourceManager.GetString("ErrFirmwareFileMustBeSelected", CultureInfo.CurrentUICulture));
                        }
                        else if ( !deviceSelected )
                        {
                            this.SetErrorMessage(resourceManager.GetString("ErrDeviceMustBeSelected", CultureInfo.CurrentUICulture));
                        }
                    }
                    else if (tabProcess.SelectedTab == tabFinish)
                    {
                        this.SetErrorMessage(resourceManager.GetString("ErrNotYetProgrammed", CultureInfo.CurrentUICulture));
                    }
                    // Any tab whose preconditions are not met falls through to here and is
                    // reverted after an explanatory message.
                    this.RevertToPrevious();
                }
            }
        }
        /// <summary>
        /// Force the tab to be switched
        /// </summary>
        /// <param name="tab">Tab sheet</param>
        private void ForceSwitchTab(TabPage tab)
        {
            // lastTabPage is updated before SelectedTab. Setting SelectedTab raises
            // SelectedIndexChanged again, and the handler then sees the new tab equal to
            // lastTabPage and does nothing.
            lastTabPage = tab;
            tabProcess.SelectedTab = tab;
        }
        /// <summary>
        /// Reverts the last tab
        /// </summary>
        private void RevertToPrevious()
        {
            // Setting SelectedTab re-enters TabProcessSelectedIndexChanged. That nested call sees
            // the selected tab equal to lastTabPage and returns without effect.
            tabProcess.SelectedTab = lastTabPage;
        }
        #endregion

        #region File Programming
        /// <summary>
        /// Displays the file select dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonFileOpenClick(object sender, EventArgs e)
        {
            if (DialogResult.OK == this.openFileDialog.ShowDialog())
            {
                // Only the text after the last backslash is displayed. For example,
                // C:\fw\a.bin.crc is shown as a.bin.crc. The engine still receives the full path.
                tbFilename.Text=this.openFileDialog.FileName.Substring(this.openFileDialog.FileName.LastIndexOf("\\") + 1);
                fileSelected = true;
                // Choosing a new file resets completion, so an earlier result no longer unlocks
                // the finish tab.
                completed = false;
                tabFile.ImageIndex = 1; // Success
                // Image 5 is the "next" icon and marks the device tab as the next step.
                tabDevice.ImageIndex = 5; // Next Icon

                // Pass the path to the programming engine
                programmingEngine.Filename = this.openFileDialog.FileName;
                
                // The summary is refreshed because the engine values it shows may have changed
                // with the new file.
                this.UpdateSummary();                
            }
        }
        #endregion

        #region Next button logic
        /// <summary>
        /// Handles next button on the file tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonFileNextClick(object sender, EventArgs e)
        {
            // The Next button applies the same file precondition as a direct tab click.
            if (fileSelected)
            {
                this.ForceSwitchTab(tabDevice);
            }
            else
            {
                SetErrorMessage(resourceManager.GetString("ErrFirmwareFileMustBeSelected", CultureInfo.CurrentUICulture));
            }
        }
        /// <summary>
        /// Hadles the device form next button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonDeviceNextClick(object sender, EventArgs e)
        {
            // Both a file and a device are required before the information tab is shown.
            if (fileSelected && deviceSelected)
            {
                this.ForceSwitchTab(tabInformation);
            }
            else
            {
                SetErrorMessage(resourceManager.GetString("ErrDeviceMustBeSelected", CultureInfo.CurrentUICulture));
            }
        }
        #endregion

        #region Device Detection logic
        /// <summary>
        /// Rescanning clears the device selection, because the old combo entry may no longer exist.
        /// </summary>
        private void ButtonRescanDevicesClick(object sender, EventArgs e)
        {
            // Make sure the deivce is not selected
            deviceSelected = false;
            // Re-do the device list
            this.CreateDeviceList();
        }
        #endregion

        #region Program the device
        /// <summary>
        /// Checks if the device is ready to be programmed with the selected file,
        /// Performs verification
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonProgramClick(object sender, EventArgs e)
        {
            // Start the programming process
            this.ConfirmProgram();            
        }
       
        #endregion 
        #endregion
        
        #region Device List
        /// <summary>
        /// Obtains the device list from the lower level classes and puts it in the correct format for UI usage
        /// </summary>
        private void CreateDeviceList()
        {
            // Clear the current device list
            comboBoxDeviceList.Items.Clear();
            // Get the device list from the down-level classes
            deviceInformation = ComputerInformation.DeviceList(0x10c4, 0x81e8, true, !startedWithCommandLineArguments);
            
            // Check too see if there are more than one device with same GUID
            if (deviceInformation == null)
            {
                // A null device list means more than one device shares the same identifier. The
                // application exits instead of guessing which device to use.
                MessageBox.Show(
                    resourceManager.GetString("ErrDuplicatePortsMessage1", CultureInfo.CurrentUICulture) + Environment.NewLine +
                    resourceManager.GetString("ErrDuplicatePortsMessage2", CultureInfo.CurrentUICulture) + Environment.NewLine +
                    resourceManager.GetString("ErrDuplicatePortsMessage3", CultureInfo.CurrentUICulture) + Environment.NewLine +
                    resourceManager.GetString("ErrDuplicatePortsMessage4", CultureInfo.CurrentUICulture) + Environment.NewLine +
                    resourceManager.GetString("ErrDuplicatePortsMessage5", CultureInfo.CurrentUICulture),
                    resourceManager.GetString("ErrDuplicatePortsMessageDialogTitleBar", CultureInfo.CurrentUICulture),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                // All done, exit the application.
                Application.Exit();
                // Returning here skips filling the combo box, because the exit request does not
                // stop this method.
                return;
            }

            // Put the device list in the UI
            foreach (string key in deviceInformation.Keys)
            {
                // Keys are shown to the user. deviceInformation maps each key to the COM port
                // string that the engine needs.
                comboBoxDeviceList.Items.Add(key);
            }
        }
        /// <summary>
        /// Handles when the device list changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxDeviceListSelectedIndexChanged(object sender, EventArgs e)
        {
            // Update the relevent portions of the application
            deviceSelected = true;
            // Choosing another device invalidates any earlier finish result, so the finish tab is
            // locked again.
            completed = false;
            tabDevice.ImageIndex = 1; // Success
            this.ClearMessage();

            // Pass the detected COM port to the programming engine
            programmingEngine.ComPort = (string)deviceInformation[comboBoxDeviceList.Text];
            
            this.UpdateSummary();
        }
        #endregion
        
        #region Programming Engine event handlers
        /// <summary>
        /// Handles the file status event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgrammingEngineFileStatusUpdateEvent(object sender, FileStatusEventArgs e)
        {
            // Events that arrive before the file is verified are ignored.
            if (e.FileVerified)
            {
                // Reload the summary page
                this.UpdateSummary();
                // If verified send the user to the information page
                if (startedWithCommandLineArguments)
                {
                    // The information tab is forced without the fileSelected and deviceSelected
                    // checks that the tab handler applies.
                    this.ForceSwitchTab(tabInformation);

                    // When the file is verified set the correct device
                    if ( deviceInformation[commandlineSerialNumber] != null )
                    {
                        // In command-line mode the device is chosen by the serial-number argument,
                        // once the file is verified. If that serial number is missing from the
                        // detected list, the run exits with serialNumberError (2).
                        programmingEngine.ComPort = (string)deviceInformation[commandlineSerialNumber];
                    }
                    // If the serial number is not detected, exit with an error
                    else
                    {
                        returnValue = serialNumberError;
                        Application.Exit();
                    }
                }
            }
        }
        /// <summary>
        /// Handles device detail update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgrammingEngineDeviceDetailsUpdateEvent(object sender, DeviceDetailsEventArgs e)
        {
            // A fixed en-US format keeps the percentage's decimal separator a dot whatever the
            // user's culture is. The format is built fresh on every event, so setting
            // NumberDecimalDigits changes no shared culture.
            NumberFormatInfo myNumberFormat = (new CultureInfo("en-US", false)).NumberFormat;
            myNumberFormat.NumberDecimalDigits = 1;

            // Handles the transition between device ready and not 
            if (programmingEngine.DeviceReady && !programmingEngine.Programming)
            {
                this.UpdateSummary();
                // If device is ready and requires programming, commence programming
                if (startedWithCommandLineArguments)
                {
                    // Unattended mode starts programming without the confirmation dialog as soon
                    // as the device reports ready.
                    programmingEngine.StartProgramming();
                }
            }

            if ( e.Programming )
            {
                // Update the tab to the programming statisics tab
                if ( lastTabPage != tabProgramming )
                {
                    // During programming the UI is pulled to the programming tab, including when
                    // the run was started from the command line.
                    this.ForceSwitchTab(tabProgramming );
                }

                // Update the progress bar and information
                // Ensures values are within range
                int value = (int)(e.CompletedPercentage * 100.0);
                // PercentageCompleted is not trusted to stay within 0 to 100. Setting
                // ProgressBar.Value outside Minimum..Maximum throws, so the value is clamped
                // first.
                if ( value > pbProgress.Maximum)
                {
                    value = pbProgress.Maximum;
                }
                if ( value < pbProgress.Minimum )
                {
                    value = pbProgress.Minimum;
                }
                pbProgress.Value = value;
                // The bar value is divided back by 100 and shown with one decimal digit in US
                // number format. For example, 4567 is shown as "45.7%".
                lblPercentage.Text = (value / 100.0).ToString("N", myNumberFormat) + "%";

                // Exactly 0 is shown as preparing and exactly 10000 (100%) as verifying. Every
                // value between them is shown as running.
                if ( value == 0 )
                {
                    lblProgrammingStatus.Text = resourceManager.GetString("UpgradePreparing", CultureInfo.CurrentUICulture);
                }
                else if ( value == 10000 )
                {
                    lblProgrammingStatus.Text = resourceManager.GetString("UpgradeVerifying", CultureInfo.CurrentUICulture);
                }
                else
                {
                    lblProgrammingStatus.Text = resourceManager.GetString("UpgradeRunning", CultureInfo.CurrentUICulture);
                }
            }
            // Completion is detected as a transition: the engine has stopped programming while the
            // programming tab is still the last accepted tab. Switching to the finish tab changes
            // lastTabPage, so this block runs once per programming run.
            if ( !e.Programming && lastTabPage == tabProgramming )
            {
                // completed must be set before the switch so that the finish tab is accepted by
                // the tab-change handler.
                completed = true;
                this.ForceSwitchTab( tabFinish );
                // Ensure the device is no longer selected
                deviceSelected = false;
                // Image 0 resets the device tab icon. The device is deselected because a freshly
                // programmed device has to be picked again from the refreshed list.
                tabDevice.ImageIndex = 0; 
                // Update the device list since the device selected to update drops out
                CreateDeviceList();
                // Update the finish information
                if ( e.LastProgrammingSuccessfull )
                {
                    // In command-line mode the exit code follows the programming outcome: success
                    // (0) or programmingError (4).
                    finishImage.Image = ImageResources.Good;
                    lblFinalSay.Text = resourceManager.GetString("Success", CultureInfo.CurrentUICulture);
                    if ( startedWithCommandLineArguments )
                    {
                        returnValue = success;
                        Application.Exit();
                    }
                }
                else
                {
                    finishImage.Image = ImageResources.Error;
                    lblFinalSay.Text = resourceManager.GetString("Failure", CultureInfo.CurrentUICulture);
                    if ( startedWithCommandLineArguments )
                    {
                        returnValue = programmingError;
                        Application.Exit();
                    }
                }
            }
        }
        #endregion


        #region Logic Functions
        #region Summary Functions
        /// <summary>
        /// Update the summary UI items
        /// </summary>
        private void UpdateSummary()
        {
            lbSummary.Items.Clear();
            lbSummary.Items.Add(resourceManager.GetString("InfoText1", CultureInfo.CurrentUICulture));
            // The tabs line up the values in the list box after labels of different lengths.
            lbSummary.Items.Add(resourceManager.GetString("InfoText2", CultureInfo.CurrentUICulture) + "\t\t" + programmingEngine.HardwareRevision);
            lbSummary.Items.Add(resourceManager.GetString("InfoText3", CultureInfo.CurrentUICulture) + "\t" + programmingEngine.SerialNumber);
            lbSummary.Items.Add(resourceManager.GetString("BlankString", CultureInfo.CurrentUICulture));
            lbSummary.Items.Add(resourceManager.GetString("InfoText4", CultureInfo.CurrentUICulture));
            lbSummary.Items.Add(resourceManager.GetString("InfoText5", CultureInfo.CurrentUICulture) + "\t" + programmingEngine.BootloaderPartNumber);
            lbSummary.Items.Add(resourceManager.GetString("InfoText6", CultureInfo.CurrentUICulture) + "\t\t" + programmingEngine.BootloaderVersionNumber);
            lbSummary.Items.Add(resourceManager.GetString("BlankString", CultureInfo.CurrentUICulture));
            lbSummary.Items.Add(resourceManager.GetString("InfoText7", CultureInfo.CurrentUICulture));
            lbSummary.Items.Add(resourceManager.GetString("InfoText8", CultureInfo.CurrentUICulture) + "\t" + programmingEngine.CurrentFirmwarePartNumber);
            lbSummary.Items.Add(resourceManager.GetString("InfoText9", CultureInfo.CurrentUICulture) + "\t\t" + programmingEngine.CurrentFirmwareVersionNumber);
            lbSummary.Items.Add(resourceManager.GetString("BlankString", CultureInfo.CurrentUICulture));
            this.UpdateStatusText();
        }
        /// <summary>
        /// Updates the status text
        /// </summary>
        private void UpdateStatusText()
        {
            // When neither the device is ready nor the file is verified, the status label keeps
            // its previous text.
            if (programmingEngine.DeviceReady && programmingEngine.FileVerified)
            {
                lblStatus.Text = resourceManager.GetString("StatusReady", CultureInfo.CurrentUICulture);
            }
            else if (programmingEngine.DeviceReady)
            {
                lblStatus.Text = resourceManager.GetString("StatusWaitingForFirmware", CultureInfo.CurrentUICulture);
            }
            else if (programmingEngine.FileVerified)
            {
                lblStatus.Text = resourceManager.GetString("StatusWaitingForDevice", CultureInfo.CurrentUICulture);
            }
        }

        #endregion

        #region Programming Logic
        /// <summary>
        /// Starts the programming engine if ready
        /// </summary>
        private void ConfirmProgram()
        {
            // Check if ready for programming
            if (CheckProgrammingReadyness())
            {
                // The default button is No, so an accidental Enter press does not start
                // reflashing.
                if (MessageBox.Show(
                        resourceManager.GetString("ConfirmProgramMessage1", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ConfirmProgramMessage2", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ConfirmProgramMessage3", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ConfirmProgramMessage4", CultureInfo.CurrentUICulture) + Environment.NewLine +
                        resourceManager.GetString("ConfirmProgramMessage5", CultureInfo.CurrentUICulture) + Environment.NewLine,
                        resourceManager.GetString("ConfirmProgramDialogTitleBar", CultureInfo.CurrentUICulture),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly)  == DialogResult.Yes)
                {
                    // Move to the Programming tab
                    this.ForceSwitchTab(tabProgramming);
                    // Start the programming
                    programmingEngine.StartProgramming();
                }
            }
            else
            {
                // Provide feedback if not ready for programming
                if (!fileSelected)
                {
                    SetErrorMessage(resourceManager.GetString("ErrFirmwareFileMustBeSelected", CultureInfo.CurrentUICulture));
                }
                else if (!deviceSelected)
                {
                    SetErrorMessage(resourceManager.GetString("ErrDeviceMustBeSelected", CultureInfo.CurrentUICulture));
                }
                else if (!CheckProgrammingReadyness())
                {
                    // The file and device are both selected, but the engine has not yet verified
                    // the file or readied the device. The status bar shows a wait message without
                    // a beep.
                    SetMessage(resourceManager.GetString("PleaseWaitVerifying", CultureInfo.CurrentUICulture), ProgressImages.Images[9] );
                }
            }
        }
       /// <summary>
       /// The value that should be returned upon exit
       /// </summary>
        public int ReturnValue
        {
            // This is read once the form has closed and is used as the process exit code.
            get { return returnValue; }
        }

        /// <summary>
        /// Checks if the programming process is ready:
        /// -An input file has been selected
        /// -A device has been selected
        /// -The input file has been verified
        /// -A valid device to load the firmware into has been detected
        /// </summary>
        /// <returns>bool</returns>
        private bool CheckProgrammingReadyness()
        {
            // The readiness check needs both the engine's state and the user's selections. Engine
            // readiness alone does not prove that the user chose this file and device.
            return programmingEngine.FileVerified && programmingEngine.DeviceReady && fileSelected && deviceSelected;
        }
        #endregion

        #region Exceptions
        /// <summary>
        /// Handles all unhandled exceptions to the application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Write the error to the trace log
            Trace.TraceError(
                "UNHANDLED EXCEPTION" + Environment.NewLine +
                "Error Message: " + e.Exception.Message + Environment.NewLine +
                "Source: " + e.Exception.StackTrace);

            // Ensure that the application will stop operation due to the critical error stop flag
            criticalStop = true;
            // Setting criticalStop first lets the close proceed without the confirmation prompt,
            // even if programming is still running.
            Application.Exit();
        }
        #endregion




        #endregion


    }
}
