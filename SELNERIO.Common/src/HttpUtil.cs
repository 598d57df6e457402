/*
 * Class with only an empty constructor and no other members.
 */
namespace SELNERIO.Common
{
    public class HttpUtil
    {
        public HttpUtil()
        {
        }
    }
}
