using System;
using System.IO.Ports;
using peldedex.WelvirelUsbProtocol.Debug;

namespace peldedex.WelvirelUsbProtocol
{
    public static class SerialPortUtility
    {
        /// <summary>
        /// Returns the named port opened, or null when it cannot be opened.
        /// </summary>
        public static SerialPort OpenPort(string portName)
        {
            SerialPort serialPort = new(portName);
            try
            {
                serialPort.Open();
                return serialPort;
            }
            catch (Exception e)
            {
                DebugOutput.WriteDebugException(e, DebugLevel.Detail);
                serialPort.Dispose();
                return null;
            }
        }
    }
}
