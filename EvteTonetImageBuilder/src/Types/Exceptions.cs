/*
 * Exception types for the image builder. Each passes its message straight to Exception, except the
 * validation error, which puts its list of error strings after the message.
 */
using System;

namespace EvteTo.net.ImageBuilder.Types
{
    public class EsxImageProfileNotFoundError : Exception
    {
        public EsxImageProfileNotFoundError(string message) : base(message) { }
    }

    /// <summary>
    /// Validation failure; the message ends with the list of errors.
    /// </summary>
    public class EsxImageProfileValidationError : Exception
    {
        public EsxImageProfileValidationError(string message) : this(message, new string[0]) { }

        public EsxImageProfileValidationError(string[] errors) : this("The image profile fails validation:", errors) { }

        /// <summary>
        /// With errors {"a","b"}, the message is the given text, a newline, "a", a newline, "b".
        /// With no errors it is just the text, so the one-string constructor gives only its
        /// message. errors must not be null, because its Length is read.
        /// </summary>
        public EsxImageProfileValidationError(string message, string[] errors)
            : base(errors.Length == 0 ? message : message + Environment.NewLine + string.Join(Environment.NewLine, errors)) { }
    }

    public class DepotConnectError : Exception
    {
        public DepotConnectError(string message) : base(message) { }
    }

    public class DepotSaveDiskIOError : Exception
    {
        public DepotSaveDiskIOError(string message) : base(message) { }
    }

    public class ReadOnlyProfileException : Exception
    {
        public ReadOnlyProfileException(string message) : base(message) { }
    }
}
