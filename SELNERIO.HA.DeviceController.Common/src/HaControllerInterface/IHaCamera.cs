using System;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// An extension interface for controllers which control cameras.  If this interface is
    /// implemented by an IHaController, then the sharp edges of the camera communications
    /// are handled by that controller's wrapper.  All control flows intended to configure
    /// and use cameras pass through this interface.
    /// </summary>
    public interface IHaCamera
    {
        /// <summary>
        /// Presets are addressed per camera by an integer index, with setPreset storing the current
        /// position under that index and gotoPreset returning to it.
        /// </summary>
        void setPreset(Guid deviceId, int index);
        void gotoPreset(Guid deviceId, int index);
        /// <summary>
        /// The commandType string must be one the camera's controller recognises.
        /// </summary>
        void processCommand(Guid deviceId, string commandType);
    }
}
