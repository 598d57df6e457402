using System;

namespace Pridevex.ZWave.Exceptions
{
    /// <summary>
    /// The stick gave no response to a Serial API request in time.
    /// </summary>
    public class RequestTimeoutException : TimeoutException
    {
        public RequestTimeoutException(string message)
            : base(message)
        {
        }
    }
}
