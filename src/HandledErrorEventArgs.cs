using System;

namespace QuadaBex
{
    /// <summary>
    /// Event arguements to encapsulate ErrorType
    /// </summary>
    [CLSCompliant(true)]
    public class HandledErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The various error types that are supported.
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// None is the default value and means no error has occurred.
            /// </summary>
            None,
            FileErrorUnauthorisedAccess,
            FilePathTooLong,
            FileNotFound,
            FileTooLarge,
            FileIOexception,
            PortCannotBeOpened,
            PortAccessDenied,
            DeviceComunicationsError,
            Timeout,
            /// <summary>
            /// Values are matched by name by handlers; reordering changes the underlying numbers
            /// but not these names.
            /// </summary>
            EssentialTimeout
        };

        private ErrorType error;

        /// <summary>
        /// Create a new event handler class with error passed in
        /// </summary>
        /// <param name="error">error type to pass into the event handler</param>
        public HandledErrorEventArgs( ErrorType error )
        {
            this.error = error;
        } //..end constructor

        /// <summary>
        /// Construct a none error by default
        /// </summary>
        public HandledErrorEventArgs()
        {
            error = ErrorType.None;
        } //..end constructor

        /// <summary>
        /// Property - Set or get the error type
        /// </summary>
        public ErrorType Error
        {
            get
            {
                return error;
            }
            set
            {
                // Settable so one instance can be reused; the file machine reuses its instance by
                // changing this field.
                error = value;
            }
        }

    }//..end class
}
