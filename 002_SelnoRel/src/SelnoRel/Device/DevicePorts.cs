/*
 * Static helpers that list the IDs of connected PF300Pro and Citrex devices. Each helper copies
 * the library's enumeration into a new list. They match the enumeration methods in
 * Pf300ProConnection and CitrexConnection.
 */
using WELVIREL.Boards.USBHidControl;
using peldedex.WelvirelUsbProtocol;
using System.Collections.Generic;

namespace SelnoRel.Device
{
    public class DevicePorts
    {
        public static IEnumerable<string> GetPf300ProDevices()
        {
            List<string> deviceIdTable = new List<string>();
            {
#pragma warning disable CA1416 // プラットフォームの互換性を検証
                // The CA1416 suppression surrounds only this call, which the analyzer flags as
                // platform-specific.
                var deviceIDs = FlowAnalyserPro.EnumerateConnectedDevices();
#pragma warning restore CA1416 // プラットフォームの互換性を検証
                foreach (var deviceID in deviceIDs)
                {
                    deviceIdTable.Add(deviceID);
                }
            }
            return deviceIdTable;
        }

        public static IEnumerable<string> GetCitrexDevices()
        {
            List<string> deviceIdTable = new List<string>();
            {
                // The configured Citrex ID is passed to the enumeration, as in
                // CitrexConnection.GetCitrexDevices.
                var deviceIDs = Citrex.EnumerateConnectedDevices(WelvirelUsbProtocol.Citrex.DeviceID);
                foreach (var deviceID in deviceIDs)
                {
                    deviceIdTable.Add(deviceID);
                }
            }
            return deviceIdTable;
        }

    }
}
