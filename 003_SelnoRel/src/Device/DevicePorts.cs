/*
 * Supplies port-name lists. PF300 Pro candidates are ports that SerialPortUtility can open and
 * that report IsInitialized, while Citrex candidates are every port the system lists, unfiltered.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using peldedex.WelvirelUsbProtocol;
using peldedex.WelvirelUsbProtocol.Extensions;

namespace SelnoRel.Device
{
    public class DevicePorts
    {
        public static IEnumerable<string> GetPf300ProDevices()
        {
            var portNames = SerialPort.GetPortNames();
            // ToList below opens each port once, and IsInitialized closes it again.
            var serialPorts = portNames.Select(x => new
            {
                transport = SerialPortUtility.OpenPort(x),
                name = x
            });
            // A port is kept only when OpenPort returned a transport and IsInitialized is true;
            // null transports are dropped first.
            var available = serialPorts.Where(x => x.transport != null&&x.transport.IsInitialized()).Select(x=>x.name);
            return available.ToList();
        }
        public static IEnumerable<string> GetCitrexDevices()
        {
            string[] portNames = SerialPort.GetPortNames();
      
            return portNames;
        }
    }
}
