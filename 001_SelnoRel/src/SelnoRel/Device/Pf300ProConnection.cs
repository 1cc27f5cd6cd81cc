/*
 * Lists the serial ports that SerialPortUtility reports in Pf300Pro mode, connects a
 * FlowAnalyserPro to the first of them and keeps it in a static field. The static Disconnect later
 * closes and disposes it through that field. These methods do not set the instance FlowAnalyserPro
 * property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using peldedex.WelvirelUsbProtocol;

namespace SelnoRel.Device
{
    public class Pf300ProConnection : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public FlowAnalyserPro? FlowAnalyserPro { get; set; }
        private static FlowAnalyserPro? connectedFlowAnalyserPro;
        public static IEnumerable<string> GetPf300ProDevices()
        {

            var portNames = SerialPortUtility.GetComportsSerialPortsNamesWithChipTypes()
                .Where(x => x.Mode == SerialPortMode.Pf300Pro);
            // Only the port name of each matching entry is returned; the mode and chip details are
            // dropped.
            return portNames.Select(x=>x.Name);
        }

        public static FlowAnalyserPro? Connect()
        {
            FlowAnalyserPro? pf300Pro = null;
            var portNames = SerialPortUtility.GetComportsSerialPortsNamesWithChipTypes()
                .Where(x => x.Mode == SerialPortMode.Pf300Pro);
            // Any and First each enumerate the deferred Where query. With no match, the method
            // returns null and keeps any stored connection.
            if (portNames.Any())
            {
                pf300Pro = FlowAnalyserPro.Connect(portNames.First().Name);
                connectedFlowAnalyserPro = pf300Pro;
            }
            return pf300Pro;
        }
        public static void Disconnect()
        {
            if (connectedFlowAnalyserPro != null)
            {
                connectedFlowAnalyserPro.Disconnect();
                connectedFlowAnalyserPro.SerialPort.Dispose();
                connectedFlowAnalyserPro = null;
            }
        }
        protected virtual void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName: propertyName));
        }
    }
}
