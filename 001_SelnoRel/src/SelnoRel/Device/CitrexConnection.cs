/*
 * Finds Citrex serial ports, opens the first one found and keeps it in a static field so that a
 * later static Disconnect can close and dispose it. The instance Citrex property and the
 * PropertyChanged event are separate from that static connection, and these methods do not set
 * them.
 */
using peldedex.WelvirelUsbProtocol;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SelnoRel.Device
{
    public class CitrexConnection: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public Citrex? Citrex { get; set; }
        private static Citrex? connectedCitrex;


        public static IEnumerable<string> GetCitrexDevices()
        {

            var portNames = Citrex.GetCitrexDevices();

            return portNames;
        }

        /// <summary>
        /// When no port is listed, this returns null and leaves any stored connection untouched. A
        /// second successful call replaces the stored instance.
        /// </summary>
        public static Citrex? Connect()
        {
            var portNames = Citrex.GetCitrexDevices();
            Citrex? citrex = null;
            if (portNames.Any())
            {
                citrex = Citrex.Connect(portNames.First());
                connectedCitrex = citrex;
            }

            return citrex;
        }
        public static void Disconnect()
        {
            if (connectedCitrex != null)
            {
                connectedCitrex.Disconnect();
                connectedCitrex.SerialPort.Dispose();
                connectedCitrex = null;
            }
        }
        protected virtual void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName: propertyName));
        }
    }
}
