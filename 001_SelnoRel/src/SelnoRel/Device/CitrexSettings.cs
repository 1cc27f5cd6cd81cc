/*
 * Holds the Citrex values a settings view binds to: option id lists read from the protocol command
 * types, the visibility of the trigger section, and the latest configuration and measurement
 * objects. Each settable property keeps its value in a backing field. It raises PropertyChanged
 * through NotifyPropertyChanged only when the new value differs, so bound controls refresh once
 * per real change. Nothing here talks to the device; callers assign received objects to these
 * properties.
 */
using WelvirelUsbProtocol.Citrex;
using peldedex.WelvirelUsbProtocol;
using peldedex.WelvirelUsbProtocol.Device.Citrex.Commands;
using peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SelnoRel.Device
{
    public class CitrexSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Each get returns the command type's Ids directly, so this class keeps no copy of the
        /// options.
        /// </summary>
        public IEnumerable<string> CitrexAnalogOut1ValueModelId => AnalogOut1ValueModelId.Ids;
        public IEnumerable<string> CitrexAnalogOut2ValueModelId => AnalogOut2ValueModelId.Ids;
        public IEnumerable<string> CitrexEthernetIpMode => EthernetIpMode.Ids;
        /// <summary>
        /// The fully qualified name selects the Commands type for this option list.
        /// </summary>
        public IEnumerable<string> CitrexVentilationParameterPressureSource => peldedex.WelvirelUsbProtocol.Device.Citrex.Commands.VentilationParameterPressureSource.Ids;
        public IEnumerable<string> CitrexFilterType => FilterType.Ids;
        public IEnumerable<string> CitrexVolumeStandard => VolumeStandard.Ids;
        public IEnumerable<string> CitrexGasType => GasType.Ids;
        public IEnumerable<string> CitrexPressureCompensationType => PressureCompensationType.Ids;
        public IEnumerable<string> CitrexRS232Protocol => RS232Protocol.Ids;
        public IEnumerable<string> CitrexTriggerMode => peldedex.WelvirelUsbProtocol.Device.Citrex.Commands.TriggerMode.Ids;
        public IEnumerable<string> CitrexTriggerSource => peldedex.WelvirelUsbProtocol.Device.Citrex.Commands.TriggerSource.Ids;
        public IEnumerable<string> CitrexTriggerStartEdge => peldedex.WelvirelUsbProtocol.Device.Citrex.Commands.TriggerStartEdge.Ids;
        /// <summary>
        /// The start and end signal lists both come from TriggerSignal, so the two drop-downs offer
        /// the same options.
        /// </summary>
        public IEnumerable<string> CitrexTriggerStartSignal => peldedex.WelvirelUsbProtocol.Device.Citrex.Commands.TriggerSignal.Ids;
        public IEnumerable<string> CitrexTriggerEndEdge => peldedex.WelvirelUsbProtocol.Device.Citrex.Commands.TriggerEndEdge.Ids;
        public IEnumerable<string> CitrexTriggerEndSignal => peldedex.WelvirelUsbProtocol.Device.Citrex.Commands.TriggerSignal.Ids;

        public Visibility IsVisibleCitrexTriggerSetting
        {
            get
            {
                return isVisibleCitrexTriggerSetting;
            }
            set
            {
                // The comparison skips the event when the same visibility is assigned again, for
                // example setting Hidden while it is already Hidden.
                if (value != isVisibleCitrexTriggerSetting)
                {
                    isVisibleCitrexTriggerSetting = value;
                    NotifyPropertyChanged();
                }

            }
        }
        /// <summary>
        /// Starts as Hidden, so the trigger section stays hidden until a caller assigns Visible.
        /// </summary>
        private Visibility isVisibleCitrexTriggerSetting = Visibility.Hidden;
        public TriggerConfigRemoteObject CitrexTriggerConfigRemoteObject
        {
            get
            {
                return citrexTriggerConfigRemoteObject;
            }
            set
            {
                // The != test uses the type's own equality. Assigning the current instance again
                // raises nothing, so this property does not announce edits made inside that
                // object.
                if (value != citrexTriggerConfigRemoteObject)
                {
                    citrexTriggerConfigRemoteObject = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Initialised from DefaultValue so that the property holds an object before any
        /// configuration is assigned.
        /// </summary>
        private TriggerConfigRemoteObject citrexTriggerConfigRemoteObject = TriggerConfigRemoteObject.DefaultValue;
        public DeviceConfigRemoteObject CitrexDeviceConfigRemoteObject
        {
            get
            {
                return citrexDeviceConfigRemoteObject;
            }
            set
            {
                if (value != citrexDeviceConfigRemoteObject)
                {
                    citrexDeviceConfigRemoteObject = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private DeviceConfigRemoteObject citrexDeviceConfigRemoteObject = DeviceConfigRemoteObject.DefaultValue;
        public CitrexAllData CitrexAllData
        {
            get
            {
                return citrexAllData;
            }
            set
            {
                if (value != citrexAllData)
                {
                    citrexAllData = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Replaced as a whole when a new snapshot is assigned, with one PropertyChanged for
        /// CitrexAllData.
        /// </summary>
        private CitrexAllData citrexAllData = CitrexAllData.DefaultValue;
        public CitrexFastData CitrexFastData
        {
            get
            {
                return citrexFastData;
            }
            set
            {
                if (value != citrexFastData)
                {
                    citrexFastData = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private CitrexFastData citrexFastData = CitrexFastData.DefaultValue;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a setter's bare
        /// NotifyPropertyChanged() call reports, for example, "CitrexAllData".
        /// </summary>
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName: propertyName));
        }
    }
}
