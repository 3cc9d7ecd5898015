namespace QuadaBex.LocalisationResources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Localization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Localization() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("QuadaBex.LocalisationResources.Localization", typeof(Localization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must supply at least 1 bootloader command argument.
        /// </summary>
        internal static string ArgumentErrorMessage1 {
            get {
                return ResourceManager.GetString("ArgumentErrorMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are too many bootloader command arguments.
        /// </summary>
        internal static string ArgumentErrorMessage2 {
            get {
                return ResourceManager.GetString("ArgumentErrorMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string ArgumentErrorMessageTitle {
            get {
                return ResourceManager.GetString("ArgumentErrorMessageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Programming Cancelled!.
        /// </summary>
        internal static string BlankString {
            get {
                return ResourceManager.GetString("BlankString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string ConfirmCloseWarningDialogTitleBar {
            get {
                return ResourceManager.GetString("ConfirmCloseWarningDialogTitleBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WARNING! 
        ///
        ///Firmware Upgrade is active.
        ///
        ///.
        /// </summary>
        internal static string ConfirmCloseWarningMessage1 {
            get {
                return ResourceManager.GetString("ConfirmCloseWarningMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If you quit the application now, the Dravilio Device may be left in a programming state.
        /// </summary>
        internal static string ConfirmCloseWarningMessage2 {
            get {
                return ResourceManager.GetString("ConfirmCloseWarningMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to quit?.
        /// </summary>
        internal static string ConfirmCloseWarningMessage3 {
            get {
                return ResourceManager.GetString("ConfirmCloseWarningMessage3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Note- If you choose Yes you can use the Dravilio Support Utility afterwards to bring the Dravilio Device back into normal mode..
        /// </summary>
        internal static string ConfirmCloseWarningMessage4 {
            get {
                return ResourceManager.GetString("ConfirmCloseWarningMessage4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm Programming.
        /// </summary>
        internal static string ConfirmProgramDialogTitleBar {
            get {
                return ResourceManager.GetString("ConfirmProgramDialogTitleBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To use this program, press the program key of the Dravilio that you wish to upgrade, like this:.
        /// </summary>
        internal static string ConfirmProgramMessage1 {
            get {
                return ResourceManager.GetString("ConfirmProgramMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This will place it in program mode.
        /// </summary>
        internal static string ConfirmProgramMessage2 {
            get {
                return ResourceManager.GetString("ConfirmProgramMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only proceed once the Dravilio USB indicator is stable..
        /// </summary>
        internal static string ConfirmProgramMessage3 {
            get {
                return ResourceManager.GetString("ConfirmProgramMessage3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If you wish to use the Dravilio normally, press the program key, or reset it using the support utility at the end of the procedure..
        /// </summary>
        internal static string ConfirmProgramMessage4 {
            get {
                return ResourceManager.GetString("ConfirmProgramMessage4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must have Administrator privileges for this application to function..
        /// </summary>
        internal static string ConfirmProgramMessage5 {
            get {
                return ResourceManager.GetString("ConfirmProgramMessage5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To use this program, Dravilio device(s) need to be connected to the PC through USB and all other Dravilio programs should be closed..
        /// </summary>
        internal static string DeviceInstructions1 {
            get {
                return ResourceManager.GetString("DeviceInstructions1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This page gives a list of devices with recognisable firmware support. Select one of the listed devices to see it&apos;s details in the panel below.
        ///You may also need to re-connect/scan for devices if the details are out of date.
        /// </summary>
        internal static string DeviceInstructions2 {
            get {
                return ResourceManager.GetString("DeviceInstructions2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To program your Dravilio device you may require one or more of the following files.
        ///
        ///Normal firmware program file: [DravilioIIDevice.hex]
        ///Debug firmware program file: [DravilioIIDeviceDebugTrace.hex]
        ///Bootloader program file: [DravilioIIBootloader.hex]
        ///Full program file for device without a bootloader : [DravilioIIDeviceFactoryTestAll.hex]
        ///
        ///You will need to contact your Dravilio representative to obtain the correct versions of these files..
        /// </summary>
        internal static string DeviceInstructions3 {
            get {
                return ResourceManager.GetString("DeviceInstructions3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Press &apos;Program&apos; to select the program file to load as new firmware for the selected device.
        /// </summary>
        internal static string DeviceInstructions4 {
            get {
                return ResourceManager.GetString("DeviceInstructions4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Programing can only occur while the USB indicator on the Dravilio device is still making a stable fault indication - otherwise the device needs to be reset first..
        /// </summary>
        internal static string DeviceInstructions5 {
            get {
                return ResourceManager.GetString("DeviceInstructions5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Once the program has finished with the device a reset may be required before continuing to use it normally..
        /// </summary>
        internal static string DeviceInstructions6 {
            get {
                return ResourceManager.GetString("DeviceInstructions6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If the device indicator is still making a stable fault indication, but it does not respond to this progam , you may need to enter Bootloader mode first, or attempt to use the Support Utility to reset the device from the File tab..
        /// </summary>
        internal static string DeviceInstructions7 {
            get {
                return ResourceManager.GetString("DeviceInstructions7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Devices.
        /// </summary>
        internal static string DeviceTabHeader {
            get {
                return ResourceManager.GetString("DeviceTabHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Accessing File! (Selection seems to have been lost).
        /// </summary>
        internal static string ErrAccessingFile {
            get {
                return ResourceManager.GetString("ErrAccessingFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Host does not have permission to acces the device.
        /// </summary>
        internal static string ErrDeviceAccess {
            get {
                return ResourceManager.GetString("ErrDeviceAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device is busy..
        /// </summary>
        internal static string ErrDeviceBusy {
            get {
                return ResourceManager.GetString("ErrDeviceBusy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device communication failure.
        /// </summary>
        internal static string ErrDeviceComs {
            get {
                return ResourceManager.GetString("ErrDeviceComs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must select a device from the Devices tab.
        /// </summary>
        internal static string ErrDeviceMustBeSelected {
            get {
                return ResourceManager.GetString("ErrDeviceMustBeSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning: Multiple devices are reporting the same communications port.
        /// </summary>
        internal static string ErrDuplicatePortsMessage1 {
            get {
                return ResourceManager.GetString("ErrDuplicatePortsMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This error is likely the result of running unsupported USB drivers, or duplicate USB drivers..
        /// </summary>
        internal static string ErrDuplicatePortsMessage2 {
            get {
                return ResourceManager.GetString("ErrDuplicatePortsMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your computer, and the attached devices will function normally, but this program will not find any devices..
        /// </summary>
        internal static string ErrDuplicatePortsMessage3 {
            get {
                return ResourceManager.GetString("ErrDuplicatePortsMessage3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To correct the problem, please restart your computer.
        /// </summary>
        internal static string ErrDuplicatePortsMessage4 {
            get {
                return ResourceManager.GetString("ErrDuplicatePortsMessage4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you wish to automatically restart your computer now?.
        /// </summary>
        internal static string ErrDuplicatePortsMessage5 {
            get {
                return ResourceManager.GetString("ErrDuplicatePortsMessage5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application Start Failed.
        /// </summary>
        internal static string ErrDuplicatePortsMessageDialogTitleBar {
            get {
                return ResourceManager.GetString("ErrDuplicatePortsMessageDialogTitleBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Accessing File!.
        /// </summary>
        internal static string ErrFileAccess {
            get {
                return ResourceManager.GetString("ErrFileAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file could not be located!.
        /// </summary>
        internal static string ErrFileNotFound {
            get {
                return ResourceManager.GetString("ErrFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Path!.
        /// </summary>
        internal static string ErrFilePathTooLong {
            get {
                return ResourceManager.GetString("ErrFilePathTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected file is too large - It shouldn&apos;t be oer 131Kbytes.
        /// </summary>
        internal static string ErrFileTooLarge {
            get {
                return ResourceManager.GetString("ErrFileTooLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must select a firmware upgrade file.
        /// </summary>
        internal static string ErrFirmwareFileMustBeSelected {
            get {
                return ResourceManager.GetString("ErrFirmwareFileMustBeSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware Upgrade Not Yet Run.
        /// </summary>
        internal static string ErrNotYetProgrammed {
            get {
                return ResourceManager.GetString("ErrNotYetProgrammed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to      Firmware Upgrade Failed!.
        /// </summary>
        internal static string Failure {
            get {
                return ResourceManager.GetString("Failure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File.
        /// </summary>
        internal static string FileTabHeader {
            get {
                return ResourceManager.GetString("FileTabHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Finished.
        /// </summary>
        internal static string FinishedTabHeader {
            get {
                return ResourceManager.GetString("FinishedTabHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information.
        /// </summary>
        internal static string InfomationTabHeader {
            get {
                return ResourceManager.GetString("InfomationTabHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dravilio Device Firmware Upgrade.
        /// </summary>
        internal static string InfoText1 {
            get {
                return ResourceManager.GetString("InfoText1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Dravilio family of devices have modular firmware and may receive both individual firmware modules and a comprehensive single firmware file..
        /// </summary>
        internal static string InfoText10 {
            get {
                return ResourceManager.GetString("InfoText10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The freeze brush functionality is now able to support all data output capability..
        /// </summary>
        internal static string InfoText11 {
            get {
                return ResourceManager.GetString("InfoText11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Small glitches in the video have been rectified..
        /// </summary>
        internal static string InfoText12 {
            get {
                return ResourceManager.GetString("InfoText12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Levels within the mask are now consistent during transformations..
        /// </summary>
        internal static string InfoText13 {
            get {
                return ResourceManager.GetString("InfoText13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Dravilio Device Firmware Upgrade program supports bit for bit consistency between Devices, you can switch between HD, 2K and PAL Preview..
        /// </summary>
        internal static string InfoText14 {
            get {
                return ResourceManager.GetString("InfoText14", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous versions of the firmware all require the device to be in a boot-loader mode for this utility to function..
        /// </summary>
        internal static string InfoText15 {
            get {
                return ResourceManager.GetString("InfoText15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Levels within the mask are now consistent during transformations.Version 1.0.0.2.
        /// </summary>
        internal static string InfoText16 {
            get {
                return ResourceManager.GetString("InfoText16", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product support and management software may be available from Dravilio regarding management of those devices..
        /// </summary>
        internal static string InfoText2 {
            get {
                return ResourceManager.GetString("InfoText2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version 1.0.0.6.
        /// </summary>
        internal static string InfoText3 {
            get {
                return ResourceManager.GetString("InfoText3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Supports Dravilio Devices with modular firmware..
        /// </summary>
        internal static string InfoText4 {
            get {
                return ResourceManager.GetString("InfoText4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended device support.
        /// </summary>
        internal static string InfoText5 {
            get {
                return ResourceManager.GetString("InfoText5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must use the Firmware Upgrade function to &quot;bootstrap&quot; the firmware on your Dravilio Device in order for any future firmware upgrades to function with the Dravilio Device Firmware Upgrade program..
        /// </summary>
        internal static string InfoText6 {
            get {
                return ResourceManager.GetString("InfoText6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous versions of the firmware all require the device to be in a bootloader mode for this utility to function.
        /// </summary>
        internal static string InfoText7 {
            get {
                return ResourceManager.GetString("InfoText7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Features.
        /// </summary>
        internal static string InfoText8 {
            get {
                return ResourceManager.GetString("InfoText8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The new firmware adds support for new functionality, but also supports several bug fixes, mostly related to video glitch behaviour..
        ///
        ///This version of the firmware series supports RPF file firmware updates. These contain the latest Dravilio firmware module components.
        ///
        ///.
        /// </summary>
        internal static string InfoText9 {
            get {
                return ResourceManager.GetString("InfoText9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QuadaBex.
        /// </summary>
        internal static string MainTitleBar {
            get {
                return ResourceManager.GetString("MainTitleBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Your Firmware File.
        /// </summary>
        internal static string OpenFileDialogTitleBar {
            get {
                return ResourceManager.GetString("OpenFileDialogTitleBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please Wait...Verifying.
        /// </summary>
        internal static string PleaseWaitVerifying {
            get {
                return ResourceManager.GetString("PleaseWaitVerifying", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Program.
        /// </summary>
        internal static string ProgrammingTabHeader {
            get {
                return ResourceManager.GetString("ProgrammingTabHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select your new firmware file.
        /// </summary>
        internal static string RequestFirmwareFile {
            get {
                return ResourceManager.GetString("RequestFirmwareFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ready.
        /// </summary>
        internal static string StatusReady {
            get {
                return ResourceManager.GetString("StatusReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waiting for device.
        /// </summary>
        internal static string StatusWaitingForDevice {
            get {
                return ResourceManager.GetString("StatusWaitingForDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waiting for firmware.
        /// </summary>
        internal static string StatusWaitingForFirmware {
            get {
                return ResourceManager.GetString("StatusWaitingForFirmware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Firmware Upgrade Success!.
        /// </summary>
        internal static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The upgrade procedure is preparing the device...    .
        /// </summary>
        internal static string UpgradePreparing {
            get {
                return ResourceManager.GetString("UpgradePreparing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The upgrade procedure is running...         .
        /// </summary>
        internal static string UpgradeRunning {
            get {
                return ResourceManager.GetString("UpgradeRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The upgrade procedure is verifying that it has completed...         .
        /// </summary>
        internal static string UpgradeVerifying {
            get {
                return ResourceManager.GetString("UpgradeVerifying", resourceCulture);
            }
        }
    }
}
