using System;

namespace NorteNix
{
    /// <summary>
    ///     The standard exception class for the WelneNia plugin.
    ///     Includes an error code for additional granularity.
    /// </summary>
    [Serializable]
    public sealed class WelneNiaException : Exception
    {
        public enum ErrorCodes
        {
            /// <summary>
            /// 1 &lt;&lt; 12 is 4096 (0x1000). Because | binds looser than &lt;&lt;,
            /// NoBackupSelected is 4097 (0x1001); Unknown is 65535.
            /// </summary>
            OneDriveFailed = 1 << 12,
            NoBackupSelected = 1 << 12 | 1,
            Unknown = 0xFFFF
        }
        /// <summary>
        ///     Holds the associated error code.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        ///     Customized message, with reason and error code.
        /// </summary>
        public override string Message
        {
            // Returns the base text unchanged; the constructors already append ':' and the code to
            // it.
            get { return base.Message; }
        }

        /// <summary>
        ///     Creates a new WelneNia exception with the associated message and error code.
        /// </summary>
        /// <param name="message">Reason for the exception.</param>
        /// <param name="code">Error code associated with exception.</param>
        public WelneNiaException(string message, int code)
            : base(message + ":" + code)
        {
            // With an int code the message ends in digits, e.g. "Backup failed:4097".
            this.Code = code;
        }

        /// <summary>
        ///     Creates a new WelneNia exception with the associated message and error code.
        /// </summary>
        /// <param name="message">Reason for the exception.</param>
        /// <param name="code">Error code associated with exception.</param>
        /// <param name="ex">Encapsulated exception.</param>
        public WelneNiaException(string message, int code, Exception ex)
            : base(message + ":" + code, ex)
        {
            this.Code = code;
        }

        /// <summary>
        ///     Creates a new WelneNia exception with the associated message and error code.
        /// </summary>
        /// <param name="message">Reason for the exception.</param>
        /// <param name="code">Error code associated with exception.</param>
        public WelneNiaException(string message, ErrorCodes code)
            : base(message + ":" + code)
        {
            // Concatenating the enum writes its name, so the message ends ":NoBackupSelected"
            // while Code holds 4097; a value outside the enum prints as a number.
            this.Code = (int)code;
        }

        /// <summary>
        ///     Creates a new WelneNia exception with the associated message and error code.
        /// </summary>
        /// <param name="message">Reason for the exception.</param>
        /// <param name="code">Error code associated with exception.</param>
        /// <param name="ex">Encapsulated exception.</param>
        public WelneNiaException(string message, ErrorCodes code, Exception ex)
            : base(message + ":" + code, ex)
        {
            this.Code = (int)code;
        }
    }
}
