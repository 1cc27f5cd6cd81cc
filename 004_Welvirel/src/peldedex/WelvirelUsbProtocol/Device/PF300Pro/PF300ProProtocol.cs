using peldedex.WelvirelUsbProtocol.Debug;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro;

/// <summary>
/// Holds only shared constants for the device protocol; it has no instance state, so values here
/// are compile-time and change every caller at once.
/// </summary>
public class PF300ProProtocol
{
    /// <summary>
    /// if this identifier is contained in the USB VID/PID string, it is an peldedex device
    /// </summary>
    public const string WELVIREL_USB_IDENTIFIER = "Mobile Gas Flow Analyzer CDC Device";

    /// <summary>
    /// local protocol version: must match the device-#defined PROTOCOL_VERSION
    /// </summary>
    public const byte PROTOCOL_VERSION = 3;

    /// <summary>
    /// data is accessed with the time step of this value (ms)
    /// </summary>
    public const ushort DEVICE_DETECTION_INTERVAL = 1000;

    /// <summary>
    /// communication is interrupted in case of a timeout (ms)
    /// </summary>
    public const ushort DEVICE_DETECTION_TIMEOUT_MS = 3000;

    /// <summary>
    /// v0.90: reduce data transmission period to 1 ms 
    /// </summary>
    public const byte TRANSMISSION_PERIOD_MS_DATA_FAST = 1;

    /// <summary>
    /// v0.90: reduce data transmission period to 200 ms 
    /// </summary>
    public const byte TRANSMISSION_PERIOD_MS_DATA_ALL = 200;
}
