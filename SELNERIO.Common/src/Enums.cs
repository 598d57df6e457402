/*
 * Internal class holding only an empty public constructor.
 */
namespace SELNERIO.Common
{
    class Enums
    {
        public Enums()
        {

        }
    }
}
