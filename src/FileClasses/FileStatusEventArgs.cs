/*
 * Carries the result of checking a firmware file: whether it verified, plus its name, version,
 * description, part number, release date and compatibility strings. All values are set once in the
 * constructor and are read through get-only properties.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace QuadaBex.FileClasses
{
    [CLSCompliant(true)]
    public class FileStatusEventArgs : EventArgs
    {
        private bool fileVerified;
        private string filename;
        private string firmwareVersionNumber;
        private string firmwareDescription;
        private string firmwarePartNumber;
        private string firmwareReleaseDate;
        /// <summary>
        /// Exposed read-only so that event handlers can read the list but cannot add to it or
        /// change it.
        /// </summary>
        private ReadOnlyCollection<string> firmwareCompatabilityList;

        public FileStatusEventArgs(bool fileVerified, string filename, string firmwareVersionNumber, string firmwareDescription, string firmwarePartNumber, string firmwareReleaseDate, string[] firmwareCompatabilityList)
            : base()
        {
            this.fileVerified = fileVerified;
            this.filename = filename;
            this.firmwareVersionNumber = firmwareVersionNumber;
            this.firmwareDescription = firmwareDescription;
            this.firmwarePartNumber = firmwarePartNumber;
            this.firmwareReleaseDate = firmwareReleaseDate;
            // A null list becomes an empty collection, so FirmwareCompatabilityList is never null
            // and a handler can read Count without a null check.
            if (firmwareCompatabilityList == null)
            {
                this.firmwareCompatabilityList =  new ReadOnlyCollection<string>(new string[]{});
            }
            else
            {
                // ReadOnlyCollection wraps the caller's array rather than copying it, so any later
                // change the caller makes to that array is visible here.
                this.firmwareCompatabilityList = new ReadOnlyCollection<string>(firmwareCompatabilityList);
            }
        }

        public bool FileVerified
        {
            get { return fileVerified; }
        }

        public string Filename
        {
            get { return filename; }
        }

        public string FirmwareVersionNumber
        {
            get { return firmwareVersionNumber; }
        }

        public string FirmwareDescription
        {
            get { return firmwareDescription; }
        }

        public string FirmwarePartNumber
        {
            get { return firmwarePartNumber; }
        }

        public string ReleaseDate
        {
            get { return firmwareReleaseDate; }
        }

        public ReadOnlyCollection<string> FirmwareCompatabilityList
        {
            get { return firmwareCompatabilityList; }
        }
    }
}
