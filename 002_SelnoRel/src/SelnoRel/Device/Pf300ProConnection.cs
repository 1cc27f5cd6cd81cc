/*
 * Holds at most one open PF300Pro (FlowAnalyserPro) handle in a static field, shared by the static
 * methods and by every instance. Connect opens the handle and Disconnect closes it. Connect takes
 * the device ID from the newly created instance's own DeviceID, or from the first enumerated
 * device when that value is blank. After a successful Open it calls SetACL and saves the ID as
 * LastPF300ProDeviceID. The instance property reads and writes the same static field, so assigning
 * it through any instance replaces the handle for all callers.
 */
using WELVIREL.Boards.USBHidControl;
using SelnoRel.Properties;
using peldedex.WelvirelUsbProtocol;
using WelvirelUsbProtocol;
using WelvirelUsbProtocol.PF300Pro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelnoRel.Device
{
    /// <summary>
    /// PF300Proと接続を行う
    /// </summary>
    public class Pf300ProConnection : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null means nothing is open, so the next Connect creates a fresh instance.
        /// </summary>
        private static FlowAnalyserPro _FlowAnalyserPro;

        public FlowAnalyserPro FlowAnalyserPro { get { return _FlowAnalyserPro; } set { _FlowAnalyserPro = value; } }

        /// <summary>
        /// 接続可能なデバイスを検索する
        /// </summary>
        /// <returns>デバイスIDのリスト</returns>
        public static IEnumerable<string> GetPf300ProDevices()
        {
            List<string> deviceIdTable = new List<string>();
            {
#pragma warning disable CA1416 // プラットフォームの互換性を検証
                // The results are copied into a new list, so Connect can call Count and ElementAt
                // without enumerating the devices twice.
                var deviceIDs = FlowAnalyserPro.EnumerateConnectedDevices();
#pragma warning restore CA1416 // プラットフォームの互換性を検証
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
        public static FlowAnalyserPro Connect()
        {
            // Connect only opens when nothing is held; an instance whose Open fails is not held,
            // so the next Connect tries again.
            if (_FlowAnalyserPro == null)
            {
                _FlowAnalyserPro = FlowAnalyserPro.CreateInstance();
                if (_FlowAnalyserPro != null)
                {
#pragma warning disable CA1416 // プラットフォームの互換性を検証
                    // Unlike the Citrex path, the ID is read from the instance just created, not
                    // from a static library value.
                    string deviceId = _FlowAnalyserPro.DeviceID;
#pragma warning restore CA1416 // プラットフォームの互換性を検証
                    if (string.IsNullOrWhiteSpace(deviceId))
                    {
                        var deviceIdTable = GetPf300ProDevices();
                        if (deviceIdTable.Count() > 0)
                        {
                            // The first enumerated device is chosen; with none found, deviceId
                            // stays blank and Open is still attempted with it.
                            deviceId = deviceIdTable.ElementAt(0);
                        }
                    }

#pragma warning disable CA1416 // プラットフォームの互換性を検証
                    if (_FlowAnalyserPro.Open(deviceId))
#pragma warning restore CA1416 // プラットフォームの互換性を検証
                    {
                        // SetACL runs only after Open succeeds, on the handle that is kept.
                        _FlowAnalyserPro.SetACL();
                        // A blank ID is not saved, so LastPF300ProDeviceID keeps its previous
                        // value in that case.
                        if (!string.IsNullOrWhiteSpace(deviceId))
                        {
                            Settings.Default.LastPF300ProDeviceID = deviceId;
                            Settings.Default.Save();
                        }
                    }
                    else
                    {
                        _FlowAnalyserPro = null;
                    }
                }
            }
            // Null when CreateInstance or Open fails.
            return _FlowAnalyserPro;
        }

        /// <summary>
        /// 切断する
        /// </summary>
        public static void Disconnect()
        {
            // Close is called only on a held handle; clearing the field afterward lets the next
            // Connect open again.
            if (_FlowAnalyserPro != null)
            {
                _FlowAnalyserPro.Close();
                _FlowAnalyserPro = null;
            }
        }
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
        }
    }
}
