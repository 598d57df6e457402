namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// A extension interface for controllers which offer door code functionality.
    /// This is specifically intended for the Kwikset 270,274 and 514 door locks, 
    /// which have this capability.  Using this interface, user codes and door
    /// codes can be setup and provisioned on the controller coupled with a
    /// time-synchronized specific device.  (i.e. a door lock has a separate
    /// controller station install in parallel with the normal setup).
    /// </summary>
    public interface IHaDoorCode        //Access to door code control functions)
    {
        /// <summary>
        /// User codes are kept per lock, keyed by a byte userId, so one lock can hold at most 256
        /// distinct ids before getMaxUserCodes narrows the range.
        /// </summary>
        bool setUserCode(object providerDeviceId, byte userId, string userCode);
        /// <summary>
        /// This returns the code as a string, using the same byte userId that setUserCode stored it
        /// under.
        /// </summary>
        string getUserCode(object providerDeviceId, byte userId);
        /// <summary>
        /// This gives the per-lock upper bound on user codes, which callers should check before
        /// choosing a userId.
        /// </summary>
        int getMaxUserCodes(object providerDeviceId);
        /// <summary>
        /// Unlike setUserCode's plain bool, deletion reports its outcome as a CommandResult.
        /// </summary>
        CommandResult deleteUserCode(object providerDeviceId, byte userId);
    }
}
