/*
 * Raised when a QR payload is too long. Both constructors ignore their arguments and pass the same
 * fixed message.
 */
using System;

namespace QRCoder.Exceptions
{
    public class DataTooLongException : Exception
    {
        public DataTooLongException(string eccLevel, string encodingMode, int maxSizeByte) :base("The QR payload is too long. Reduce the selected fields.")
        {
        }

        public DataTooLongException(string eccLevel, string encodingMode, int version, int maxSizeByte) : base("The QR payload is too long. Reduce the selected fields.")
        {
        }
    }
}
