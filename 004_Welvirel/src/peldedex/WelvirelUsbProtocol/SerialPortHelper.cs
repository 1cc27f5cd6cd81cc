using System.IO;
using System.IO.Ports;

namespace peldedex.WelvirelUsbProtocol
{
    public static class SerialPortHelper
    {
        /// <summary>
        /// Closes the port's stream and then the port; a port that is not open is left alone.
        /// </summary>
        public static void SafeDisconnect(SerialPort serialPort, Stream stream)
        {
            if (serialPort == null || !serialPort.IsOpen)
            {
                return;
            }
            stream?.Close();
            serialPort.Close();
        }
    }
}
