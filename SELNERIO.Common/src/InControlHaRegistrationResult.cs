/*
 * Reports a registration outcome with a success flag, user id and registration code.
 */
using System.Collections.Generic;

namespace SELNERIO.Common
{
    public class InControlHaRegistrationResult
    {
        private List<string> errorList { get; set; }
        public bool success { get; set; }
        public int userId { get; set; }
        public string registrationCode { get; set; }
    }
}
