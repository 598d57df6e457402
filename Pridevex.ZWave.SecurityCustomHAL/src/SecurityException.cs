/*
 * Defines an exception type with no members of its own; each constructor passes its message and
 * inner exception straight to Exception.
 */
using System;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    public class SecurityException : Exception
    {
        public SecurityException() 
            : base()
        {

        }

        public SecurityException(String describe) 
            : base(describe)
        {

        }

        /// <summary>
        /// Wraps a lower-level failure, which stays reachable through InnerException.
        /// </summary>
        public SecurityException(String describe, Exception innerException)
            : base(describe, innerException)
        {

        }
    }
}
