/*
 * Constants for the serial device protocol: device identifier string, protocol version, detection
 * interval and timeout, and fast and all-data transmission periods.
 */
namespace peldedex.WelvirelUsbProtocol.Device.Citrex
{
    public class CitrexProtocol
    {
        public const string WELVIREL_USB_IDENTIFIER    = "Mobile Gas Flow Analyzer CDC Device";

        public const byte   PROTOCOL_VERSION       = 1;
        public const ushort DEVICE_DETECTION_INTERVAL= 1000;
        public const ushort DEVICE_DETECTION_TIMEOUT_MS= 3000;
        public const byte   TRANSMISSION_PERIOD_MS_DATA_FAST = 5;
        public const byte   TRANSMISSION_PERIOD_MS_DATA_ALL  = 200;
    }
}
