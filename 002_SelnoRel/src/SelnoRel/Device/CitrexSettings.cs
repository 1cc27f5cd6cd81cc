/*
 * Supplies the lists of selectable Citrex device-config and trigger-config values, for example as
 * combo-box sources. Each list property calls EnumerateValueModelId on a config remote-object
 * type, passing a matching ID list from WelvirelUsbProtocol.Citrex. The gas-type list is the
 * exception and comes from SharedData. The lists are rebuilt on every read, and nothing is cached.
 * The class also carries the current remote objects and data snapshots as plain settable
 * properties, plus a visibility flag for trigger settings whose setter calls
 * NotifyPropertyChanged.
 */
using WelvirelUsbPacketProtocol.Commands;
using SelnoRel.Properties;
using peldedex.WelvirelUsbProtocol.Device;
using WelvirelUsbProtocol;
using WelvirelUsbProtocol.PF300Pro;
using Packet.Tool;
using System.Collections.Generic;
using System.Windows;
using static WELVIREL.Device.CiTrex.RemoteObjectList;
using static WelvirelUsbProtocol.Citrex;

namespace SelnoRel.Device
{
    public class CitrexSettings : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Defaults to Visible, so trigger settings are shown until this is set to another value.
        /// </summary>
        private Visibility _IsVisibleCitrexTriggerSetting = Visibility.Visible;

        /// <summary>
        /// Each read of a list property runs the enumeration again, so two reads produce two
        /// separate enumerations of the same ID list.
        /// </summary>
        public IEnumerable<string> CitrexAnalogOut1ValueModelId { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.AnalogOut1ValueModelIdList); } }
        public IEnumerable<string> CitrexAnalogOut2ValueModelId { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.AnalogOut2ValueModelIdList); } }
        public IEnumerable<string> CitrexEthernetIpMode { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.EthernetIpModeValueModelIdList); } }
        public IEnumerable<string> CitrexVentilationParameterPressureSource { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.VentilationParameterPressureSourceValueModelIdList); } }
        public IEnumerable<string> CitrexFilterType { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.FilterTypeValueModelIdList); } }
        public IEnumerable<string> CitrexVolumeStandard { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.VolumeStandardValueModelIdList); } }
        /// <summary>
        /// The gas-type options come from the shared list in SharedData, the same list that
        /// Pf300ProSettings.DeviceGasType enumerates, not from a Citrex-specific list.
        /// </summary>
        public IEnumerable<string> CitrexGasType { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.SharedData.GasTypeValueModelIdList); } }
        public IEnumerable<string> CitrexPressureCompensationType { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.PressureCompensationTypeValueModelIdList); } }
        public IEnumerable<string> CitrexRS232Protocol { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.RS232ProtocolValueModelIdList); } }

        /// <summary>
        /// Trigger mode goes through DeviceConfigRemoteObject's enumerator, while the five trigger
        /// lists after it go through TriggerConfigRemoteObject's.
        /// </summary>
        public IEnumerable<string> CitrexTriggerMode { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.TriggerModeValueModelIdList); } }
        public IEnumerable<string> CitrexTriggerSource { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.TriggerConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.TriggerSourceValueModelIdList); } }
        public IEnumerable<string> CitrexTriggerStartEdge { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.TriggerConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.TriggerStartEdgeValueModelIdList); } }
        public IEnumerable<string> CitrexTriggerStartSignal { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.TriggerConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.TriggerStartSignalValueModelIdList); } }
        public IEnumerable<string> CitrexTriggerEndEdge { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.TriggerConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.TriggerEndEdgeValueModelIdList); } }
        public IEnumerable<string> CitrexTriggerEndSignal { get { return peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.TriggerConfigRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.Citrex.TriggerEndSignalValueModelIdList); } }

        /// <summary>
        /// The setter calls NotifyPropertyChanged on every assignment, even when the new value
        /// equals the old one.
        /// </summary>
        public Visibility IsVisibleCitrexTriggerSetting
        {
            get { return this._IsVisibleCitrexTriggerSetting; }
            // The name passed here must match the property name exactly for a handler keyed on it
            // to match.
            set { this._IsVisibleCitrexTriggerSetting = value; NotifyPropertyChanged("IsVisibleCitrexTriggerSetting"); }
        }

        /// <summary>
        /// These remote objects are plain auto-properties: they are null until assigned, and
        /// replacing one raises no change notification.
        /// </summary>
        public peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.TriggerConfigRemoteObject CitrexTriggerConfigRemoteObject { get; set; }
        public peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects.DeviceConfigRemoteObject CitrexDeviceConfigRemoteObject { get; set; }

        /// <summary>
        /// The data snapshots are null until assigned, and assigning one does not call
        /// NotifyPropertyChanged.
        /// </summary>
        public CitrexAllData CitrexAllData { get; set; }
        public CitrexFastData CitrexFastData { get; set; }

        /// <summary>
        /// Derived classes can override this to react to the property name passed by a setter; the
        /// base body is empty.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
        }

    }
}
