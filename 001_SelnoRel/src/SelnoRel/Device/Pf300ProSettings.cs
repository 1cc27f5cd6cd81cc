/*
 * Holds the PF300 Pro values a settings view binds to: option id lists from the PF300Pro command
 * types, the trigger section's visibility, and the latest settings, measurement and data objects.
 * Settable properties keep a backing field and raise PropertyChanged through NotifyPropertyChanged
 * only when the assigned value compares unequal, so bindings refresh once per change. The class
 * holds state only; callers fill it with objects received from the device.
 */
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects;
using WelvirelUsbProtocol.PF300Pro;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using AnalogOut1ValueModelId = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.AnalogOut1ValueModelId;
using AnalogOut2ValueModelId = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.AnalogOut2ValueModelId;
using EthernetIpMode = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.EthernetIpMode;
using EthernetMacMode = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.EthernetMacMode;
using FilterType = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.FilterType;
using GasType = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.GasType;
using PressureCompensationType = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.PressureCompensationType;
using RS232BaudRate = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.RS232BaudRate;
using RS232Protocol = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.RS232Protocol;
using TriggerMode = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.TriggerMode;
using TriggerSource = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.TriggerSource;
using TriggerStartEdge = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.TriggerStartEdge;
using TriggerSignal = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.TriggerSignal;
using TriggerEndEdge = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.TriggerEndEdge;
using UlfGasMixture = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.UlfGasMixture;
using VentilationParameterPressureSource = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.VentilationParameterPressureSource;
using VolumeStandard = peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.VolumeStandard;

namespace SelnoRel.Device
{
    public class Pf300ProSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// BaseFlowMode has no alias and resolves through the imported namespaces.
        /// </summary>
        public IEnumerable<string> DeviceBaseFlowMode => BaseFlowMode.Ids;
        public IEnumerable<string> DeviceGasType => GasType.Ids;
        public IEnumerable<string> DeviceVolumeStandard => VolumeStandard.Ids;
        /// <summary>
        /// The fully qualified name selects the PF300Pro.Commands type for the ULF volume standard
        /// list.
        /// </summary>
        public IEnumerable<string> DeviceUlfVolumeStandard => peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.UlfVolumeStandard.Ids;
        /// <summary>
        /// The ULF gas list comes from UlfGasMixture, not GasType, so its options can differ from
        /// DeviceGasType.
        /// </summary>
        public IEnumerable<string> DeviceUlfGasType => UlfGasMixture.Ids;
        public IEnumerable<string> DeviceVentilationParameterPressureSource => VentilationParameterPressureSource.Ids;
        public IEnumerable<string> DeviceFilterType => FilterType.Ids;
        /// <summary>
        /// Written with its full name, which is the same type the RS232Protocol alias names.
        /// </summary>
        public IEnumerable<string> DeviceRS232Protocol => peldedex.WelvirelUsbProtocol.Device.PF300Pro.Commands.RS232Protocol.Ids;
        public IEnumerable<string> DeviceTriggerMode => TriggerMode.Ids;
        public IEnumerable<string> DeviceTriggerSource => TriggerSource.Ids;
        public IEnumerable<string> DeviceTriggerStartEdge => TriggerStartEdge.Ids;
        /// <summary>
        /// The start and end signal lists share TriggerSignal, so both drop-downs offer identical
        /// options.
        /// </summary>
        public IEnumerable<string> DeviceTriggerStartSignal => TriggerSignal.Ids;
        public IEnumerable<string> DeviceTriggerEndEdge => TriggerEndEdge.Ids;
        public IEnumerable<string> DeviceTriggerEndSignal => TriggerSignal.Ids;

        public Visibility IsVisibleTriggerSetting
        {
            get
            {
                return isVisibleTriggerSetting;
            }
            set
            {
                if (value != isVisibleTriggerSetting)
                {
                    isVisibleTriggerSetting = value;
                    NotifyPropertyChanged();
                }
                
            }
        }
        /// <summary>
        /// Starts as Hidden; the trigger section appears only after a caller assigns Visible.
        /// </summary>
        private Visibility isVisibleTriggerSetting = Visibility.Hidden;
        public DeviceSettingsRemoteObject DeviceSettingsRemoteObject
        {
            get
            {
                return deviceSettingsRemoteObject;
            }
            set
            {
                // The != check uses the type's equality. Reassigning the current instance raises
                // no event, so this property does not announce edits made inside that object.
                if (value != deviceSettingsRemoteObject)
                {
                    deviceSettingsRemoteObject = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Device and trigger settings start as freshly constructed instances, while measurement
        /// settings and the data objects start from their DefaultValue.
        /// </summary>
        private DeviceSettingsRemoteObject deviceSettingsRemoteObject = new();
        public TriggerSettingsRemoteObject TriggerSettingsRemoteObject
        {
            get
            {
                return triggerSettingsRemoteObject;
            }
            set
            {
                if (value != triggerSettingsRemoteObject)
                {
                    triggerSettingsRemoteObject = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private TriggerSettingsRemoteObject triggerSettingsRemoteObject = new();
        public MeasurementSettingsRemoteObject MeasurementSettingsRemoteObject
        {
            get
            {
                return measurementSettingsRemoteObject;
            }
            set
            {
                if (value != measurementSettingsRemoteObject)
                {
                    measurementSettingsRemoteObject = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// DefaultValue gives the measurement settings an object before any is assigned.
        /// </summary>
        private MeasurementSettingsRemoteObject measurementSettingsRemoteObject = MeasurementSettingsRemoteObject.DefaultValue;
        public PF300ProAllData PF300ProAllData
        {
            get
            {
                return pF300ProAllData;
            }
            set
            {
                if (value != pF300ProAllData)
                {
                    pF300ProAllData = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private PF300ProAllData pF300ProAllData = PF300ProAllData.DefaultValue;
        /// <summary>
        /// Assigning a new fast-data snapshot replaces the field and raises one PropertyChanged for
        /// PF300ProFastData.
        /// </summary>
        public PF300ProFastData PF300ProFastData
        {
            get
            {
                return pF300ProFastData;
            }
            set
            {
                if (value != pF300ProFastData)
                {
                    pF300ProFastData = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private PF300ProFastData pF300ProFastData = PF300ProFastData.DefaultValue;

        /// <summary>
        /// Separate from the all-data and fast-data snapshots; each of the three is replaced and
        /// announced on its own.
        /// </summary>
        public PF300ProIrmaData PF300ProIrmaData
        {
            get
            {
                return pF300ProIrmaData;
            }
            set
            {
                if (value != pF300ProIrmaData)
                {
                    pF300ProIrmaData = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private PF300ProIrmaData pF300ProIrmaData = PF300ProIrmaData.DefaultValue;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the setter of PF300ProIrmaData
        /// reports "PF300ProIrmaData" without passing it.
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName: propertyName));
        }
    }
}
