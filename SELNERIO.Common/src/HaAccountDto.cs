/*
 * Carries account sign-up details as plain strings: user name, password, email, registration code
 * and two channel ids.
 */
namespace SELNERIO.Common
{
    public class HaAccountDto
    {
        public string userName { get; set; }
        public string password { get; set; }
        public string channelId { get; set; }
        public string controlChannelId { get; set; }
        public string email { get; set; }
        public string registrationCode { get; set; }
    }
}
