namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// (This interface is under consideration for delivery 2 as optional)
    /// 
    /// This interface is intended to be implemented by controllers which
    /// would like to receive a callback from the DAL on a regular basis
    /// for devices which that controller implements.   There is infrastructure
    /// in the DAL to provide polling methods to interface hardware, a good
    /// example of the use of this class is in the SCS HaSCSController
    /// </summary>
    public interface IHaPoll
    {
        /// <summary>
        /// The called method is provided with a providerDeviceId (opaque to the DAL,
        /// but presumably useful to the controller), and returns a nullable byte value.
        /// </summary>
        byte? pollDevice(object providerDeviceId);
    }
}
