using System;
using System.Collections.Generic;
using System.ComponentModel;
using peldedex.WelvirelUsbProtocol.Debug;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Interfaces;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects
{
    /// <summary>
    /// Holds a local copy of the measurement settings exchanged with the device. The Send* methods
    /// change one setting and push it out. Serialize writes the whole set, and Deserialize reads an
    /// incoming set back into the same properties.
    /// </summary>
    public class MeasurementSettingsRemoteObject : RemoteObjectAbs, INotifyPropertyChanged
    {
        /// <summary>
        /// Remoting service supplied by the constructor; Send hands this object's UniqueId to it.
        /// </summary>
        private readonly RemotingServiceIfc m_remoting;

        /// <summary>
        /// Names raised through PropertyChanged. Several differ from the property that raises them:
        /// DynamicPressureCompensationEnabled raises DevicePressureCompensationType,
        /// DeviceBaseFlowMode raises DeviceBaseFlowEnabled, and
        /// DeviceVentilationParameterPressureSource raises DeviceRespiratoryPressureSource.
        /// Subscribers must therefore compare against these constants, not against the property
        /// names.
        /// </summary>
        public const String PROPERTY_PRESSURE_COMPENSATION_TYPE = "DevicePressureCompensationType";
        public const string PROPERTY_FILTER_TYPE = "DeviceFilterType";
        public const String PROPERTY_TRIGGER_MODE = "DeviceTriggerMode";
        public const String PROPERTY_GAS_TYPE = "DeviceGasType";
        public const String PROPERTY_VOLUME_STANDARD = "DeviceVolumeStandard";
        public const String PROPERTY_GASTYPE_OXYGENCONCENTRATION = "DeviceGasTypeOxygenConcentration";
        public const String PROPERTY_HUMIDITY = "DeviceHumidity";
        public const String PROPERTY_BASEFLOW_ENABLED = "DeviceBaseFlowEnabled";
        public const String PROPERTY_BASEFLOW_VALUE = "DeviceBaseFlowValue";
        public const String PROPERTY_RESPIRATORY_PRESSURE_SOURCE = "DeviceRespiratoryPressureSource";
        public const String PROPERTY_ULF_GAS_TYPE = "DeviceUlfGasType";
        public const String PROPERTY_ULF_VOLUME_STANDARD = "DeviceUlfVolumeStandard";

        /// <summary>
        /// Identifiers passed as the first argument of Send. The ULF settings have no identifier of
        /// their own and reuse the gas type and volume standard ones.
        /// </summary>
        private const UInt32 VM_PRESSURE_COMPENSATION_TYPE = 4025;
        private const UInt32 VM_FILTER_TYPE = 4024;
        private const UInt32 VM_TRIGGER_MODE = 4016;
        private const UInt32 VM_GAS_TYPE = 4010;
        private const UInt32 VM_VOLUME_STANDARD = 4011;
        private const UInt32 VM_GAS_TYPE_OXYGENCONCENTRATION = 4012;
        private const UInt32 VM_HUMIDITY = 6008;
        private const UInt32 VM_BASEFLOW_SETTINGS = 4019;
        private const UInt32 VM_RESPIRATORY_PRESSURE_SOURCE = 4047;

        /// <summary>
        /// Selector placed first in the two-element list sent for base flow settings. It tells
        /// which field the second element updates under the shared base flow identifier: 0 for the
        /// mode, 1 for the value.
        /// </summary>
        private const byte BASEFLOW_SETTINGS_ENABLED = 0;
        private const byte BASEFLOW_SETTINGS_VALUE = 1;

        /// <summary>
        /// Backing fields for the properties below; Deserialize and the Send* methods write them
        /// only through the private setters.
        /// </summary>
        private bool m_dynamicPressureCompensationEnabled;
        private FilterType m_filterType;
        private TriggerMode m_triggerMode;
        private Pf300ProGasType m_gasType;
        private VolumeStandard m_volumeStandard;
        private float m_gasTypeOxygenConcentrationPercent;
        private UlfGasType m_ulfGasType;
        private UlfVolumeStandard m_ulfVolumeStandard;
        private float m_humidityPercent;
        private BaseFlowMode m_baseFlowMode;
        private float m_baseFlowValue;
        private Pf300ProVentilationParameterPressureSource m_respiratoryPressureSource;

        public event PropertyChangedEventHandler PropertyChanged;

        
        /// <summary>
        /// Like each property below, the getter returns the cached field. The private setter writes
        /// it and raises PropertyChanged only when the value actually changes, so code outside this
        /// class changes settings only through the Send* methods or an incoming Deserialize.
        /// </summary>
        public Boolean DynamicPressureCompensationEnabled {
            get
            {
                return m_dynamicPressureCompensationEnabled;
            }
            private set
            {
                if (m_dynamicPressureCompensationEnabled != value)
                {
                    m_dynamicPressureCompensationEnabled = value;
                    NotifyPropertyChanged(PROPERTY_PRESSURE_COMPENSATION_TYPE);
                } 
            }
        }

        public FilterType DeviceFilterType
        {
            get {
                return m_filterType;
            }
            private set
            {
                if (m_filterType != value)
                {
                    m_filterType = value;
                    NotifyPropertyChanged(PROPERTY_FILTER_TYPE);
                }
            }
        }

        public TriggerMode DeviceTriggerMode
        {
            get
            {
                return m_triggerMode;
            }
            private set
            {
                if (m_triggerMode != value)
                {
                    m_triggerMode = value;
                    NotifyPropertyChanged(PROPERTY_TRIGGER_MODE);
                }
            }
        }

        public Pf300ProGasType DeviceGasType
        {
            get
            {
                return m_gasType;
            }
            private set
            {
                if (m_gasType != value)
                {
                    m_gasType = value;
                    NotifyPropertyChanged(PROPERTY_GAS_TYPE);
                }
            }
        }

        public VolumeStandard DeviceVolumeStandard
        {
            get
            {
                return m_volumeStandard;
            }
            private set
            {
                if (m_volumeStandard != value)
                {
                    m_volumeStandard = value;
                    NotifyPropertyChanged(PROPERTY_VOLUME_STANDARD);
                }
            }
        }

        public Single DeviceGasTypeOxygenConcentration
        {
            get
            {
                return m_gasTypeOxygenConcentrationPercent;
            }
            private set
            {
                // float.Equals is used instead of != so that NaN compared with NaN counts as equal
                // and does not re-raise the event. 0f and -0f also compare equal, so a sign change
                // of zero raises nothing.
                if (!m_gasTypeOxygenConcentrationPercent.Equals(value))
                {
                    m_gasTypeOxygenConcentrationPercent = value;
                    NotifyPropertyChanged(PROPERTY_GASTYPE_OXYGENCONCENTRATION);
                }
            }
        }

        public UlfGasType DeviceUlfGasType
        {
            get
            {
                return m_ulfGasType;
            }
            private set
            {
                if (m_ulfGasType != value)
                {
                    m_ulfGasType = value;
                    NotifyPropertyChanged(PROPERTY_ULF_GAS_TYPE);
                }
            }
        }

        public UlfVolumeStandard DeviceUlfVolumeStandard
        {
            get
            {
                return m_ulfVolumeStandard;
            }
            private set
            {
                if (m_ulfVolumeStandard != value)
                {
                    m_ulfVolumeStandard = value;
                    NotifyPropertyChanged(PROPERTY_ULF_VOLUME_STANDARD);
                }
            }
        }

        public Single DeviceHumidity
        {
            get
            {
                return m_humidityPercent;
            }
            private set
            {
                if (!m_humidityPercent.Equals(value))
                {
                    m_humidityPercent = value;
                    NotifyPropertyChanged(PROPERTY_HUMIDITY);
                }
            }
        }

        public BaseFlowMode DeviceBaseFlowMode
        {
            get
            {
                return m_baseFlowMode;
            }
            private set
            {
                if (m_baseFlowMode != value)
                {
                    m_baseFlowMode = value;
                    NotifyPropertyChanged(PROPERTY_BASEFLOW_ENABLED);
                }
            }
        }

        public float DeviceBaseFlowValue
        {
            get
            {
                return m_baseFlowValue;
            }
            private set
            {
                if (!m_baseFlowValue.Equals(value))
                {
                    m_baseFlowValue = value;
                    NotifyPropertyChanged(PROPERTY_BASEFLOW_VALUE);
                }
            }
        }

        public Pf300ProVentilationParameterPressureSource DeviceVentilationParameterPressureSource
        {
            get
            {
                return m_respiratoryPressureSource;
            }
            private set
            {
                if (m_respiratoryPressureSource != value)
                {
                    m_respiratoryPressureSource = value;
                    NotifyPropertyChanged(PROPERTY_RESPIRATORY_PRESSURE_SOURCE);
                }
            }
        }

        /// <summary>
        /// Set to true once Deserialize has read a complete settings set. Nothing in this class
        /// clears it, so a caller waiting for a fresh reply has to reset it first.
        /// </summary>
        public Boolean SettingsReceived { get; set; }

        /// <summary>
        /// The number passed to the base constructor differs for each class in this file (5001,
        /// 5003, 5004).
        /// </summary>
        public MeasurementSettingsRemoteObject(RemotingServiceIfc remoting)
            : base(5001)
        {
            m_remoting = remoting;
        }


        /// <summary>
        /// Each Send* method follows the same steps. It compares with the cached value and returns
        /// if they are equal, so repeating a setting sends nothing. Otherwise it updates the
        /// property first, which raises PropertyChanged before anything goes out, and then calls
        /// Send. Because the cache is updated before Send, an exception from Send leaves the new
        /// value cached locally.
        /// </summary>
        public void SendDynamicPressureCompensationEnabled(Boolean newValue)
        {
            if (newValue != DynamicPressureCompensationEnabled)
            {
                DynamicPressureCompensationEnabled = newValue;
                Send(VM_PRESSURE_COMPENSATION_TYPE, newValue);
            }
        }

        public void SendFilterType(FilterType newValue)
        {
            if (newValue != DeviceFilterType)
            {
                DeviceFilterType = newValue;
                Send(VM_FILTER_TYPE, newValue);
            }
        }

        public void SendTriggerMode(TriggerMode newValue)
        {
            if (newValue != DeviceTriggerMode)
            {
                DeviceTriggerMode = newValue;
                Send(VM_TRIGGER_MODE, newValue);
            }
        }

        public void SendGasType(Pf300ProGasType newGasType)
        {
            if (newGasType != DeviceGasType)
            {
                DeviceGasType = newGasType;
                Send(VM_GAS_TYPE, newGasType);
            }
        }

        public void SendVolumeStandard(VolumeStandard newValue)
        {
            if (newValue != DeviceVolumeStandard)
            {
                DeviceVolumeStandard = newValue;
                Send(VM_VOLUME_STANDARD, newValue);
            }
        }
        
        public void SendGasTypeOxygenConcentration(Single newValue)
        {
            if (!newValue.Equals(DeviceGasTypeOxygenConcentration))
            {
                DeviceGasTypeOxygenConcentration = newValue;
                Send(VM_GAS_TYPE_OXYGENCONCENTRATION, newValue);
            }
        }

        public void SendUlfGasType(UlfGasType newGasType)
        {
            if (newGasType != DeviceUlfGasType)
            {
                DeviceUlfGasType = newGasType;
                //ULF-RemObj has no own gasType so we send Pf300GasType for init
                Send(VM_GAS_TYPE, newGasType);
            }
        }

        public void SendUlfVolumeStandard(UlfVolumeStandard newValue)
        {
            if (newValue != DeviceUlfVolumeStandard)
            {
                DeviceUlfVolumeStandard = newValue;
                //ULF-RemObj has no own volumestandard so we send the Pf300 volume standard for init
                Send(VM_VOLUME_STANDARD, newValue);
            }
        }

        /// <summary>
        /// Base flow mode and value share one identifier, so the payload is a list whose first
        /// element selects the field. For a mode change the list is [0, newBaseFlowMode].
        /// </summary>
        public void SendBaseFlowEnabled(BaseFlowMode newBaseFlowMode)
        {
            if (newBaseFlowMode != DeviceBaseFlowMode)
            {
                DeviceBaseFlowMode = newBaseFlowMode;
                List<object> tmp = new List<object>();
                tmp.Add(BASEFLOW_SETTINGS_ENABLED);
                tmp.Add(newBaseFlowMode);
                Send(VM_BASEFLOW_SETTINGS, tmp);
            }
        }

        /// <summary>
        /// Uses the same shared identifier as SendBaseFlowEnabled; a value of 2.5 goes out as [1,
        /// 2.5]. Here the value is sent unscaled, whereas Serialize divides it by 60000.
        /// </summary>
        public void SendBaseFlowValue(float newBaseFlowValue)
        {
            if (!newBaseFlowValue.Equals(DeviceBaseFlowValue))
            {
                DeviceBaseFlowValue = newBaseFlowValue;
                List<object> tmp = new List<object>();
                tmp.Add(BASEFLOW_SETTINGS_VALUE);
                tmp.Add(newBaseFlowValue);
                Send(VM_BASEFLOW_SETTINGS, tmp);
            }
        }

        public void SendVentilationParameterPressureSource(Pf300ProVentilationParameterPressureSource newRespiratoryPressureSource)
        {
            if (newRespiratoryPressureSource != DeviceVentilationParameterPressureSource)
            {
                DeviceVentilationParameterPressureSource = newRespiratoryPressureSource;
                Send(VM_RESPIRATORY_PRESSURE_SOURCE, newRespiratoryPressureSource);
            }
        }

        /// <summary>
        /// Writes the full settings set in a fixed order that Deserialize reads back field for
        /// field: pressure source, compensation flag, filter, trigger, gas type, volume standard,
        /// oxygen concentration, base flow mode, base flow value, ULF gas type, ULF volume
        /// standard. Each enum is narrowed to one byte. Reordering or widening any entry shifts
        /// every later field for the reader. Returning true signals there is data to send.
        /// </summary>
        protected override bool Serialize(Serializer serializer)
        {
            serializer.Push((Byte)DeviceVentilationParameterPressureSource);
            serializer.Push(DynamicPressureCompensationEnabled);
            serializer.Push((Byte)DeviceFilterType);
            serializer.Push((Byte)DeviceTriggerMode);
            serializer.Push((Byte)DeviceGasType);
            serializer.Push((Byte)DeviceVolumeStandard);
            serializer.Push(DeviceGasTypeOxygenConcentration);
            serializer.Push((Byte)DeviceBaseFlowMode);
            // Scaled down by 60000 on the way out and multiplied back in Deserialize, so a local
            // value of 30000 travels as 0.5 and reads back as 30000.
            serializer.Push(DeviceBaseFlowValue / 60000);
            serializer.Push((Byte)DeviceUlfGasType);
            serializer.Push((Byte)DeviceUlfVolumeStandard);

            return true;
        }

        /// <summary>
        /// Pops in the exact order Serialize pushes. Each assignment goes through a private setter,
        /// so only fields that differ from the cache raise PropertyChanged, and a set identical to
        /// the cached one raises none. A byte with no matching enum member is still stored as that
        /// numeric enum value.
        /// </summary>
        protected override void Deserialize(Serializer serializer)
        {
            Byte byteReadBack;
            Boolean boolValue;
            Single singleValue;

            //EnumType
            serializer.Pop(out byteReadBack);
            DeviceVentilationParameterPressureSource = (Pf300ProVentilationParameterPressureSource)byteReadBack;
            //DynamicPressureCompensationEnabled
            serializer.Pop(out boolValue);
            DynamicPressureCompensationEnabled = boolValue;

            serializer.Pop(out byteReadBack);
            DeviceFilterType = (FilterType)byteReadBack;
            serializer.Pop(out byteReadBack);
            DeviceTriggerMode = (TriggerMode)byteReadBack;
            serializer.Pop(out byteReadBack);
            DeviceGasType = (Pf300ProGasType)byteReadBack;
            serializer.Pop(out byteReadBack);
            DeviceVolumeStandard = (VolumeStandard)byteReadBack;
            serializer.Pop(out singleValue);
            DeviceGasTypeOxygenConcentration = singleValue;
            serializer.Pop(out byteReadBack);
            DeviceBaseFlowMode = (BaseFlowMode)byteReadBack;
            serializer.Pop(out singleValue);
            // Reverses the division in Serialize: a received 0.5 becomes 30000.
            DeviceBaseFlowValue = singleValue * 60000;
            //ULF-Settings
            serializer.Pop(out byteReadBack);
            DeviceUlfGasType = (UlfGasType)byteReadBack;
            serializer.Pop(out byteReadBack);
            DeviceUlfVolumeStandard = (UlfVolumeStandard)byteReadBack;

            // Set last, so it becomes true only after every field has been read and assigned.
            SettingsReceived = true;
        }

        /// <summary>
        /// Copies the delegate into a local first, so a subscriber removing itself between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shared exit for all Send* methods; the remoting service is addressed with this object's
        /// UniqueId.
        /// </summary>
        public void Send(UInt32 vmToSend, Object dataToSend)
        {
            m_remoting.Send(UniqueId);
        }
    }

    /// <summary>
    /// Receive-only object: Serialize reports nothing to send, and Deserialize only logs that
    /// options arrived.
    /// </summary>
    public class OptionsRemoteObject : RemoteObjectAbs
    {
        public OptionsRemoteObject()
            : base(5003)
        {
        }

        protected override bool Serialize(Serializer serializer)
        {
            return false; //Set from PF always return false (nothing to send!)
        }

        protected override void Deserialize(Serializer serializer)
        {
            // Nothing is popped, so whatever the serializer carries for this object is left
            // unread.
            DebugOutput.WriteDebugMessage("..option settings received", DebugLevel.Detail);

        }
    }

    /// <summary>
    /// Asks the device for one group of settings. A Request* method records which group and calls
    /// Send, and Serialize writes the recorded group as one byte. SettingsReceived goes false when
    /// a request is serialized and true when any reply is deserialized.
    /// </summary>
    public class SettingRequestRemoteObject : RemoteObjectAbs, INotifyPropertyChanged
    {
        private readonly RemotingServiceIfc m_remoting;
        /// <summary>
        /// Read by Serialize, so each Request* method must set it before calling Send; it holds
        /// only the most recently requested group.
        /// </summary>
        private RequestType m_requestType;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Flag for callers polling for an answer: cleared in Serialize and set in Deserialize.
        /// </summary>
        public Boolean SettingsReceived { get; set; }
        
        public SettingRequestRemoteObject(RemotingServiceIfc remoting) : base(5004)
        {
            m_remoting = remoting;
        }

        /// <summary>
        /// Sets the request type before Send, because Serialize reads it when the request is
        /// written.
        /// </summary>
        public void RequestMeasurementSettings()
        {
            m_requestType = RequestType.MeasurementSettings;
            Send();
        }

        public void RequestDeviceSettings()
        {
            m_requestType = RequestType.DeviceSettings;
            Send();
        }

        public void RequestTriggerSettings()
        {
            m_requestType = RequestType.TriggerSettings;
            Send();
        }

        /// <summary>
        /// Clears SettingsReceived before pushing, so a true value seen afterwards comes from a
        /// Deserialize that ran after this request was written.
        /// </summary>
        protected override bool Serialize(Serializer serializer)
        {
            SettingsReceived = false;
            DebugOutput.WriteDebugMessage ("trigger settings sent..", DebugLevel.Detail);
            serializer.Push((Byte)m_requestType);
            return true;
        }

        /// <summary>
        /// Reads nothing from the serializer; only the arrival of a reply is recorded.
        /// </summary>
        protected override void Deserialize(Serializer serializer)
        {
            SettingsReceived = true;
        }
        
        private void Send()
        {
            m_remoting.Send(UniqueId);
        }

        /// <summary>
        /// Same local-copy pattern as the handler in MeasurementSettingsRemoteObject.
        /// </summary>
        protected virtual void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
