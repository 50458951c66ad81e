using System;

namespace DorbeNix.Exceptions
{
    /// <summary>
    /// The back-office refused the connection or the version; the message is shown to the user.
    /// </summary>
    public class CheckConnectionException : Exception
    {
        public CheckConnectionException(string message) : base(message)
        {
        }
    }
}
