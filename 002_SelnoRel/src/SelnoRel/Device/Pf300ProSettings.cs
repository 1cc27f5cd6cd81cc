/*
 * Supplies the lists of selectable PF300Pro device-settings and trigger-settings values, for
 * example as combo-box sources. Each list property calls EnumerateValueModelId on a settings
 * remote-object type, passing a matching ID list from WelvirelUsbProtocol.PF300Pro. Gas type and
 * ULF gas type are exceptions and come from SharedData. The lists are rebuilt on every read, and
 * nothing is cached. The class also carries the current remote objects and data snapshots as plain
 * settable properties, plus a trigger-settings visibility flag whose setter calls
 * NotifyPropertyChanged.
 */
using peldedex.WelvirelUsbProtocol.Device;
using WelvirelUsbProtocol;
using WelvirelUsbProtocol.PF300Pro;
using Packet.Tool;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using static WELVIREL.Device.PF300Pro.RemoteObjectList;

namespace SelnoRel.Device
{
    public class Pf300ProSettings : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Defaults to Visible, so trigger settings are shown until this is set to another value.
        /// </summary>
        private Visibility _IsVisibleTriggerSetting = Visibility.Visible;

        /// <summary>
        /// The first eight lists go through DeviceSettingsRemoteObject's enumerator; each read runs
        /// the enumeration again.
        /// </summary>
        public IEnumerable<string> DeviceBaseFlowMode { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.BaseFlowModeValueModelIdList); } }
        /// <summary>
        /// Gas type uses the shared list in SharedData, which CitrexSettings.CitrexGasType also
        /// enumerates.
        /// </summary>
        public IEnumerable<string> DeviceGasType { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.SharedData.GasTypeValueModelIdList); } }
        public IEnumerable<string> DeviceVolumeStandard { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.VolumeStandardValueModelIdList); } }
        public IEnumerable<string> DeviceUlfVolumeStandard { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.UlfBaseVolumeStandardValueModelIdList); } }
        /// <summary>
        /// ULF gas type also comes from SharedData, while ULF volume standard, two lines up, comes
        /// from the PF300Pro lists.
        /// </summary>
        public IEnumerable<string> DeviceUlfGasType { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.SharedData.UlfGasTypeValueModelIdList); } }
        public IEnumerable<string> DeviceVentilationParameterPressureSource { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.VentilationPressureSourceValueModelIdList); } }
        public IEnumerable<string> DeviceFilterType { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.FilterTypeValueModelIdList); } }
        public IEnumerable<string> DeviceRS232Protocol { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.RS232ProtocolValueModelIdList); } }

        /// <summary>
        /// All six trigger lists go through TriggerSettingsRemoteObject's enumerator, trigger mode
        /// included, unlike in CitrexSettings.
        /// </summary>
        public IEnumerable<string> DeviceTriggerMode { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.TriggerSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.TriggerModeValueModelIdList); } }
        public IEnumerable<string> DeviceTriggerSource { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.TriggerSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.TriggerSourceValueModelIdList); } }
        public IEnumerable<string> DeviceTriggerStartEdge { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.TriggerSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.TriggerStartEdgeValueModelIdList); } }
        public IEnumerable<string> DeviceTriggerStartSignal { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.TriggerSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.TriggerStartSignalValueModelIdList); } }
        public IEnumerable<string> DeviceTriggerEndEdge { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.TriggerSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.TriggerEndEdgeValueModelIdList); } }
        public IEnumerable<string> DeviceTriggerEndSignal { get { return peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.TriggerSettingsRemoteObject.EnumerateValueModelId(WelvirelUsbProtocol.PF300Pro.TriggerEndSignalValueModelIdList); } }

        public Visibility IsVisibleTriggerSetting
        {
            get { return this._IsVisibleTriggerSetting; }
            // NotifyPropertyChanged is called on every assignment, even when the value is
            // unchanged, and the name passed must match the property name exactly.
            set { this._IsVisibleTriggerSetting = value; NotifyPropertyChanged("IsVisibleTriggerSetting"); }
        }

        /// <summary>
        /// The three remote objects are null until assigned, and replacing one raises no change
        /// notification.
        /// </summary>
        public peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.DeviceSettingsRemoteObject DeviceSettingsRemoteObject { get; set; }
        public peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.TriggerSettingsRemoteObject TriggerSettingsRemoteObject { get; set; }
        public peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects.MeasurementSettingsRemoteObject MeasurementSettingsRemoteObject { get; set; }

        /// <summary>
        /// The data snapshots are plain auto-properties with no notification, null until assigned.
        /// </summary>
        public PF300ProAllData PF300ProAllData { get; set; }
        public PF300ProFastData PF300ProFastData { get; set; }
        public PF300ProIrmaData PF300ProIrmaData { get; set; }

        /// <summary>
        /// Derived classes can override this to react to the property name passed by a setter; the
        /// base body is empty.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
        }
    }
}
