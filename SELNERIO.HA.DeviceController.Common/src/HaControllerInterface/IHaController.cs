using System;
using System.Collections.Generic;

using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// The primary control class for the device abstraction layer.  Control flows
    /// pass through this class intended for devices.  For each type of controller
    /// which is to be used, an implementation of this class must be written.  The
    /// interface library contains example controllers for different purposes.
    /// </summary>
    public interface IHaController
    {
        /// <summary>
        /// This name is meant only for the debugging console and logs, so nothing should depend on
        /// it to identify a controller.
        /// </summary>
        string controllerName { get; set; }  //debugging console and logging purposes only

        /// <summary>
        /// Discovers the devices which are available to be tracked and/or controlled.
        /// This will only provide the list of devices the controller knows about.  To
        /// cause the controller to make the devices known, use the trackDevice() method.
        /// </summary>
        List<HaDevice> getHaDevices();

        /// <summary>
        /// Returns an HaDevice given its provider id, which is different for
        /// each controller type, or even instance.  Use with caution, since
        /// HaDeviceId (a GUID) is the preferred device identifying mechanism.
        /// </summary>
        HaDevice getHaDevice(object providerId);

        /// <summary>
        /// Returns an HaDevice given its unique Id.  If you have the HaDeviceId field for
        /// an HaDevice, then always use this method to return the device.
        /// </summary>
        HaDevice getHaDevice(Guid deviceId);

        /// <summary>
        /// Tracked devices become functional control points for devices.  Tracking establishes that
        /// callback queues will be established, and the device should be updated periodically by the
        /// controller, and change notifications in system received back related to the device should
        /// be sent.
        ///
        /// This method can take HaDeviceDto as input, allowing callers to specify a device by passing
        /// HaDeviceDto."AttributeBag'.  This functionality is intended to allow simple control code
        /// to be included in a web or PDA application by re-hosting the definition of the device.  Its
        /// intended for establishing a control point for desktop-unsupported platforms to queue up
        /// device commands, the system control app would process.  You may supply a null if not
        /// using the Dto interface.
        /// </summary>
        /// <param name="haDevice"></param>
        /// <returns></returns>
        HaDevice trackDevice(HaDeviceDto haDevice);

        /// <summary>
        /// Signals the IHaController that the call to trackDevice is complete.  This is useful
        /// to trigger reloading lookup tables (like for devices and scenes in the SCS IHaController).
        /// </summary>
        void finishedTracking();

        /// <summary>
        /// Sets the level of a controlled device.  Primarily it is useful for variable level
        /// devices, though it is also useful on lighting device controllers which have alternative
        /// power levels, like a third party Grafik Eye compatible controller.  Understand that each
        /// controller must map this value to its own internal range, so to set a 25% on value,
        /// controller code for X10 and UOL must convert the 25% into an 8 bit value, and third party
        /// Grafik Eye code must convert it into a 3-bit (divide by 12) value.  Similarly, setting
        /// a 25% level in the XML data file, must be converted by the receiving platform's controller
        /// into its own internal format.
        /// 
        /// All points of control to a controlled device's level, including from XML scene changes
        /// must pass through this interface- setPower() is handled on the controller by converting
        /// the call into an invocation of setLevel(0) or setLevel(100) for offf and on.
        /// </summary>
        void setLevel(object providerDeviceId, int newLevel);

        /// <summary>
        /// Sets the power status of a device to fully on or off.  All points of control must pass
        /// through this interface. 
        /// </summary>
        /// <param name="powered"></param>
        void setPower(object providerDeviceId, bool powered);

        /// <summary>
        /// Special commands require that client software have a priori knowledge of the device
        /// being controlled, and how the commands should impact that device.  This allows
        /// third parties to develop "one-off" integrations of their hardware to the HomeAutomationLibrary
        /// that may either interface to existing, or modified, controllers.
        /// </summary>
        /// <param name="providerDeviceId">The opaque device ID passed by the controller during discovery</param>
        /// <param name="command">The special command being requested- must be one of those supported by the target device</param>
        /// <param name="value">May be an integer, string, or other datatype depending on the command being executed</param>
        /// <returns></returns>
        void executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value);

        /// <summary>
        /// The device is named by the opaque provider id handed out at discovery, not by its
        /// HaDeviceId Guid, so a Guid passed here is not a valid lookup key.
        /// </summary>
        HaDeviceDetails getDeviceDetails(object providerDeviceId);

        /// <summary>
        /// Invokes a controller specific diagnostic routine on the controller itself, triggered from a client
        /// app.  The results are returned in an HaDiagnosticResult struct.  All controllers must
        /// support this functionality to function properly with the overall HomeAutomationLibrary.
        /// While it is permitted to return success always, it is highly desirable to have this
        /// actually perform a diagnostic function.
        /// </summary>
        ControllerTestResult testController();

        /// <summary>
        /// Signals the device controller to terminate execution.  The controller must cause all its thread to
        /// shut down wthin an acceptable amount of time, and must terminate. 
        /// </summary>
        void stop();
    }
}
