/*
 * Names the parts of an HTTP command, numbered 0 (Url) to 3 (Headers).
 */
namespace SELNERIO.Common
{
    public enum HttpCommandData: int
    {
        Url,
        Data,
        Verb,
        Headers
    }
}
