/*
 * Holds at most one open Citrex handle in a static field, shared by the static methods and by
 * every instance. Connect opens the handle and Disconnect closes it. Connect takes the device ID
 * from WelvirelUsbProtocol.Citrex.DeviceID, or from the first enumerated device when that value is
 * blank. After a successful Open it calls SetACL and saves the ID to the application settings. The
 * instance property reads and writes the same static field, so assigning it through any instance
 * replaces the handle for all callers.
 */
using WELVIREL.Boards.USBHidControl;
using SelnoRel.Properties;
using peldedex.WelvirelUsbProtocol;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects;
using WelvirelUsbProtocol;
using WelvirelUsbProtocol.PF300Pro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelnoRel.Device
{
    /// <summary>
    /// CiTrexと接続を行う
    /// </summary>
    public class CitrexConnection : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static, so Connect, Disconnect and the instance property all see the same handle; null
        /// means nothing is open.
        /// </summary>
        private static Citrex _Citrex;

        public Citrex Citrex { get { return _Citrex; } set { _Citrex = value; } }

        /// <summary>
        /// 接続可能なデバイスを検索する
        /// </summary>
        /// <returns>デバイスIDのリスト</returns>
        public static IEnumerable<string> GetCitrexDevices()
        {
            List<string> deviceIdTable = new List<string>();
            {
                // The enumeration is copied into a new list, so callers can count and index it
                // repeatedly without enumerating the devices again.
                var deviceIDs = Citrex.EnumerateConnectedDevices(WelvirelUsbProtocol.Citrex.DeviceID);
                foreach (var deviceID in deviceIDs)
                {
                    deviceIdTable.Add(deviceID);
                }
            }
            return deviceIdTable;
        }

        /// <summary>
        /// 接続する
        /// </summary>
        /// <returns></returns>
        public static Citrex Connect()
        {
            // Connect only opens when nothing is held; an instance whose Open fails is not held,
            // so the next Connect tries again.
            if (_Citrex == null)
            {
                _Citrex = Citrex.CreateInstance();
                if (_Citrex != null)
                {
                    // A configured ID takes priority; enumeration is only a fallback when this
                    // value is blank.
                    string deviceId = WelvirelUsbProtocol.Citrex.DeviceID;
                    if (string.IsNullOrWhiteSpace(deviceId))
                    {
                        var deviceIdTable = GetCitrexDevices();
                        // When no device is found, deviceId stays blank and Open is still
                        // attempted with it.
                        if (deviceIdTable.Count() > 0)
                        {
                            deviceId = deviceIdTable.ElementAt(0);
                        }
                    }

                    if (_Citrex.Open(deviceId))
                    {
                        // SetACL runs only on a handle whose Open succeeded.
                        _Citrex.SetACL();
                        // An ID is saved only when non-blank, so an Open that succeeds with a
                        // blank ID leaves LastCitrexDeviceID unchanged.
                        if (!string.IsNullOrWhiteSpace(deviceId))
                        {
                            Settings.Default.LastCitrexDeviceID = deviceId;
                            Settings.Default.Save();
                        }
                    }
                    else
                    {
                        _Citrex = null;
                    }
                }
            }
            // Null when CreateInstance or Open fails.
            return _Citrex;
        }

        /// <summary>
        /// 切断する
        /// </summary>
        public static void Disconnect()
        {
            // With nothing held this does nothing; after a disconnect, the next Connect creates
            // and opens a new instance.
            if (_Citrex != null)
            {
                _Citrex.Close();
                _Citrex = null;
            }
        }
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
        }
    }
}
