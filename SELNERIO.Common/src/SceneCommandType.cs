/*
 * Scene command kinds are numbered 1 to 7, with lower-case and alternate names aliasing values 2
 * to 6.
 */
namespace SELNERIO.Common
{
    public enum SceneCommandType
    {
        Device = 1, 
        Pause = 2, 
        PowerToggle = 3,
        HttpCommand = 4,
        NotificationCommand = 5,
        SendEmailCommand = 6,
        Delay = Pause,
        toggle = PowerToggle,
        httpcommand = HttpCommand,
        notificationCommand = NotificationCommand,
        sendEmailCommand = SendEmailCommand,
        /// <summary>
        /// It is declared after the aliases but has its own explicit value 7, which no other name
        /// shares.
        /// </summary>
        IpCamrea = 7
    }
}
