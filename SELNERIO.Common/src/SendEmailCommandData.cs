/*
 * Names the fields of an email command, numbered 0 (Subject) to 2 (ToEmail).
 */
namespace SELNERIO.Common
{
    public enum SendEmailCommandData : int
    {
        Subject,
        Body,
        ToEmail
    }
}
