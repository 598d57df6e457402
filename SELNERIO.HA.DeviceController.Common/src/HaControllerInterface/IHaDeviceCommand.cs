using System;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// In order to support clients over devices-specific pathways, the Controller can
    /// optionally implement the IHaDeviceCommand interface.  Commands are specified
    /// in HaDeviceCommand DTO class, which support dynamic languages like Javascript,
    /// Python, and IronPython (extensions to Visual Studio).  This avoids compilation
    /// of code into the application for specialty command sets on devices. 
    /// 
    /// The device command pathway is an alternative to SpecialCommand mechanism.
    /// 
    /// One of the requirements of this approach is that the results be returned to
    /// the caller in the form of a DTO which can serialize the response.  The callers
    /// SHOULD already know about the data structure.  
    /// 
    /// For example, a SCS HaBaseMsgBasedDevice supports the IHaDeviceCommandMethod.  It
    /// uses a HaSCSService capable of parsing messages (e.g. 06 88 11 14 12 cmd format) from
    /// any device, and extracting the command data.  The caller passes in a device id, and
    /// a HaDeviceCommand DTO with name "Exec", and CommandData.  The command processor
    /// strips off the first part of the message (cmd field 06), and the addr field 88 11 )
    /// then turns the rest of the messages into JSON.  On the client end, it extracts the
    /// returned JSON from the response DTO, and provides it to generic serializers for DTO
    /// response objects, which rebuilds the response DTO.  Details on the serialization
    /// are of course left to the implementor, the idea is to make the data structures more
    /// obvious and more tightly typed, though this is not required.  The same approach could
    /// also be used to form an interpreted macro and scripting interface.
    ///
    /// InterpretedCode- is not implemented.  This provides a way to have code interpreted
    /// by the device by setting the Flags to InterpretedCode.  Commands can then be any code
    /// strings acceptable.  If none can be interpreted, an error is returned.
    /// 
    /// String mode which will then attempt to parse the command and process it using the hierarchical
    /// lookup of objects as described above.
    /// </summary>

    public interface IHaDeviceCommand
    {
        /// <summary>
        /// Processes a command on a device- see above discussion.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="jsonCommandData"></param>
        /// <returns></returns>
        HaDeviceCommandResult processCommand(System.Guid deviceId, HaDeviceCommand jsonCommandData);
    }
}
