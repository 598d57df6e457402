namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// The interface to enable a controller to set and get configuration parameters.
    /// The types and values of the parameters that a device supports are very
    /// controller specific.  These can be set, and accessed here.  Units with
    /// firmware updates can be transparently modified using this interface.
    /// </summary>
    public interface IHaConfiguration
    {
        /// <summary>
        /// Gets a parameter value by its index number.  This number may be controller and device
        /// specific, and are defined in the controller class itself.
        /// </summary>
        ConfigurationCommandResult getConfigurationValue(object providerDeviceId, byte parameterNumber);

        /// <summary>
        ///  Sets a configuration parameter by its index number. This number may be controller and device
        /// specific, and are defined in the controller class itself.  The size of the data types, and
        /// the affected parameter are handled uniquely in each controller class, and must be determined
        /// by expert knowledge of the target device and its firmware.
        /// </summary>
        CommandResult setConfigurationValue(object providerDeviceId, byte parameterNumber, int size, int parameterValue);
    }
}
