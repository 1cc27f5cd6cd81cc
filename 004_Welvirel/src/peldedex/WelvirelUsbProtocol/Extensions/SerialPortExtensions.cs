using System.IO.Ports;

namespace peldedex.WelvirelUsbProtocol.Extensions
{
    public static class SerialPortExtensions
    {
        /// <summary>
        /// Whether the port has been opened. The port is closed again, so that a connection can
        /// open it itself.
        /// </summary>
        public static bool IsInitialized(this SerialPort serialPort)
        {
            bool isOpen = serialPort.IsOpen;
            serialPort.Close();
            return isOpen;
        }
    }
}
