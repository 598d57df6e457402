/*
 * Declares an empty command creator class with no members.
 */
namespace InControlZWaveController
{


    public class ZWaveCommandCreator
    {
    }
}
