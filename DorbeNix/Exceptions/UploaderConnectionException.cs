using System;

namespace DorbeNix.Exceptions
{
    /// <summary>
    /// The uploader gave no token or no session.
    /// </summary>
    public class UploaderConnectionException : Exception
    {
        public UploaderConnectionException(string message) : base(message)
        {
        }
    }
}
