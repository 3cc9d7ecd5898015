/*
 * Carries one device's discovery and programming status to event handlers. The constructor stores
 * every value once without checks, and the read-only properties hand them back unchanged, so an
 * instance never changes after creation.
 */
namespace QuadaBex.DeviceClasses {

    using System;

    /// <summary>
    /// This is the specialisation of EventArgs that is used to indicate the result of a device discovery operation.
    /// </summary>
    [CLSCompliant(true)]
    public class DeviceDetailsEventArgs : EventArgs {

        private bool   deviceReady;
        private string serialNumber;
        private string comPort;
        private string firmwareVersionNumber;
        private string firmwarePartNumber;
        private string bootloaderVersionNumber;
        private string bootloaderPartNumber;
        private string hardwareRevision;
        /// <summary>
        /// Kept exactly as passed; nothing here limits it to 0 to 100.
        /// </summary>
        private double completedPercentage;
        /// <summary>
        /// Stored independently of lastProgrammingSuccessfull; no combination of the two is
        /// rejected.
        /// </summary>
        private bool   programming;
        private bool   lastProgrammingSuccessfull;

        /// <summary>
        /// EventArgs Constructor.
        /// </summary>
        public DeviceDetailsEventArgs(bool deviceReady, string serialNumber, string comPort, 
        string firmwareVersionNumber, string firmwarePartNumber, string bootloaderVersionNumber, 
        string bootloaderPartNumber, string hardwareRevision, double completedPercentage, bool programming,
        bool lastProgrammingSuccessfull) {
            // Seven of the parameters are strings in a row, so swapping two of them still compiles
            // and silently mislabels the data. Keep the argument order matched to this signature.
            this.deviceReady                  = deviceReady;
            this.serialNumber                 = serialNumber;
            this.comPort                      = comPort;
            this.firmwareVersionNumber        = firmwareVersionNumber;
            this.firmwarePartNumber           = firmwarePartNumber;
            this.bootloaderVersionNumber      = bootloaderVersionNumber;
            this.bootloaderPartNumber         = bootloaderPartNumber;
            this.hardwareRevision             = hardwareRevision;
            this.completedPercentage          = completedPercentage;
            this.programming                  = programming;
            this.lastProgrammingSuccessfull   = lastProgrammingSuccessfull;
        }

        /// <summary>
        /// Returned as supplied; the class itself never sets or clears readiness.
        /// </summary>
        public bool   DeviceReady {
            get {
                return deviceReady;
            }
        }

        /// <summary>
        /// Null or empty strings pass through as given, since the constructor does no checks.
        /// </summary>
        public string SerialNumber {
            get {
                return serialNumber;
            }
        }

        public string ComPort {
            get {
                return comPort;
            }
        }

        /// <summary>
        /// Exposes firmwareVersionNumber under a different name, as CurrentFirmwarePartNumber does
        /// for firmwarePartNumber.
        /// </summary>
        public string CurrentFirmwareVersionNumber {
            get {
                return firmwareVersionNumber;
            }
        }

        public string CurrentFirmwarePartNumber {
            get {
                return firmwarePartNumber;
            }
        }

        public string BootloaderVersionNumber {
            get {
                return bootloaderVersionNumber;
            }
        }

        public string BootloaderPartNumber {
            get {
                return bootloaderPartNumber;
            }
        }

        public string HardwareRevision {
            get {
                return hardwareRevision;
            }
        }

        public double CompletedPercentage {
            get {
                return completedPercentage;
            }
        }

        public bool   Programming {
            get {
                return programming;
            }
        }

        /// <summary>
        /// Reports the flag as given; it is not derived from CompletedPercentage or Programming.
        /// </summary>
        public bool LastProgrammingSuccessfull {
            get {
                return lastProgrammingSuccessfull;
            }
        }
    }
}
