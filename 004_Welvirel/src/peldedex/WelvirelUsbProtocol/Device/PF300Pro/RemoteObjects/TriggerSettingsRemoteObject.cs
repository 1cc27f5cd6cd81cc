using Welvirel.Base.Remoting.Interfaces;
using peldedex.WelvirelUsbProtocol.Debug;
using System;
using System.ComponentModel;
using System.Linq;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects
{
    /// <summary>
    /// Holds the last adult, pediatric and high-frequency trigger configs reported by the device in
    /// L/min and mbar. It raises PropertyChanged when a received config differs from the stored
    /// one.
    /// </summary>
    public class TriggerSettingsRemoteObject : RemoteObjectAbs, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public const string PROPERTY_ADULT_TRIGGER = "DeviceAdultTrigger";
        public const string PROPERTY_PEDIATRIC_TRIGGER = "DevicePediatricTrigger";
        public const string PROPERTY_HIGH_FREQUENCY_TRIGGER = "DeviceHighFrequencyTrigger";

        private const byte IDENTIFIER_ADULT = 0;
        private const byte IDENTIFIER_PEDIATRIC = 1;
        private const byte IDENTIFIER_HIGH_FREQUENCY = 2;
        private const byte IDENTIFIER_REQUEST_SETTINGS = 255;

        private const float M3PERS_TO_LPERMIN = 60000;
        private const float LPERMIN_TO_M3PERS = 1f / 60000;
        private const float PA_TO_MBAR = 1f / 100;
        private const float MBAR_TO_PA = 100f;

        private readonly RemotingServiceIfc m_remoting;

        private TriggerConfig? m_adultTrigger = null;
        /// <summary>
        /// config for adult trigger values
        /// </summary>
        public TriggerConfig? DeviceAdultTrigger
        {
            get { return m_adultTrigger; }
            private set
            {
                // A null value always raises the event, even when the field is already null. A
                // non-null value raises it only when TriggerConfig.Equals reports a difference
                // from the stored config.
                if (!value?.Equals(m_adultTrigger) ?? true)
                {
                    m_adultTrigger = value;
                    NotifyPropertyChanged(PROPERTY_ADULT_TRIGGER);
                }
            }
        }

        private TriggerConfig? m_pediatricTrigger = null;
        /// <summary>
        /// config for pediatric trigger values
        /// </summary>
        public TriggerConfig? DevicePediatricTrigger
        {
            get { return m_pediatricTrigger; }
            private set
            {
                if (!value?.Equals(m_pediatricTrigger) ?? true)
                {
                    m_pediatricTrigger = value;
                    NotifyPropertyChanged(PROPERTY_PEDIATRIC_TRIGGER);
                }
            }
        }

        private TriggerConfig? m_highFrequencyTrigger = null;
        /// <summary>
        /// config for high frequency trigger values
        /// </summary>
        public TriggerConfig? DeviceHighFrequencyTrigger
        {
            get { return m_highFrequencyTrigger; }
            private set
            {
                if (!value?.Equals(m_highFrequencyTrigger) ?? true)
                {
                    m_highFrequencyTrigger = value;
                    NotifyPropertyChanged(PROPERTY_HIGH_FREQUENCY_TRIGGER);
                }
            }
        }

        public bool SettingsReceived { get; set; }

        public TriggerSettingsRemoteObject(RemotingServiceIfc remoting) : base(5002)
        {
            m_remoting = remoting;
        }

        /// <summary>
        /// requests the settings values from the device
        /// </summary>
        public void RequestSettings()
        {
            // Clearing the pending config makes SerializeTriggerConfigValues push no trigger
            // fields, so this send carries no settings. The pending config stays set after the
            // Send methods below, so it has to be cleared here.
            m_triggerConfigToSendData = null;
            Send();
        }
        
        /// <summary>
        /// sends the adult trigger config values to the device
        /// </summary>
        /// <param name="config">the config to load to the device</param>
        public void SendTriggerConfigAdult(TriggerConfig config)
        {
            // The config and mode must be stored before Send, because Serialize reads both of
            // them.
            m_triggerConfigToSendData = config;
            m_triggerMode = EnumIdentifiers.TriggerMode.ADULT;
            // i am not interested in current device value, just want to send the new config
            // so check if current value is different from what i want to send
            if (m_adultTrigger == null || !m_adultTrigger.Equals(m_triggerConfigToSendData))
            {
                Send();
            }
        }

        /// <summary>
        /// sends the pediatric trigger config values to the device
        /// </summary>
        /// <param name="config">the config to load to the device</param>
        public void SendTriggerConfigPediatric(TriggerConfig config)
        {
            m_triggerConfigToSendData = config;
            m_triggerMode = EnumIdentifiers.TriggerMode.PEDIATRIC;
            // i am not interested in current device value, just want to send the new config
            // so check if current value is different from what i want to send
            if (m_pediatricTrigger == null || !m_pediatricTrigger.Equals(m_triggerConfigToSendData))
            {
                Send();
            }
        }

        /// <summary>
        /// sends the high frequency trigger config values to the device
        /// </summary>
        /// <param name="config">the config to load to the device</param>
        public void SendTriggerConfigHighFrequency(TriggerConfig config)
        {
            m_triggerConfigToSendData = config;
            m_triggerMode = EnumIdentifiers.TriggerMode.HIGH_FREQUENCY;
            // i am not interested in current device value, just want to send the new config
            // so check if current value is different from what i want to send
            if (m_highFrequencyTrigger == null || !m_highFrequencyTrigger.Equals(m_triggerConfigToSendData))
            {
                Send();
            }
        }

        protected override bool Serialize(Serializer serializer)
        {
            // This flag is false from the moment a message is sent until the next message from the
            // device is deserialized.
            SettingsReceived = false;
            DebugOutput.WriteDebugMessage("trigger settings sent..", DebugLevel.Detail);
            // serialize the trigger settings, because we want to send the trigger settings to the device
            SerializeTriggerConfigValues(serializer, m_triggerConfigToSendData);
            return true;
        }

        protected override void Deserialize(Serializer serializer)
        {
            byte type;
            serializer.Pop(out type);

            // A mode byte outside the three cases pops nothing more, yet SettingsReceived is still
            // set to true below.
            switch ((EnumIdentifiers.TriggerMode)type)
            {
                case EnumIdentifiers.TriggerMode.ADULT:
                    DeviceAdultTrigger = DeserializeTriggerConfigValues(serializer);
                    DebugOutput.WriteDebugMessage("adult trigger settings received", DebugLevel.Detail);
                    break;
                case EnumIdentifiers.TriggerMode.PEDIATRIC:
                    DevicePediatricTrigger = DeserializeTriggerConfigValues(serializer);
                    DebugOutput.WriteDebugMessage("pediatric trigger settings received", DebugLevel.Detail);
                    break;
                case EnumIdentifiers.TriggerMode.HIGH_FREQUENCY:
                    DeviceHighFrequencyTrigger = DeserializeTriggerConfigValues(serializer);
                    DebugOutput.WriteDebugMessage("high freq trigger settings received", DebugLevel.Detail);
                    break;
            }
            // This is set after any reply, whatever its mode byte.
            SettingsReceived = true;
        }

        private TriggerConfig DeserializeTriggerConfigValues(Serializer serializer)
        {
            byte byteValue;
            float level;
            ushort delay;

            TriggerConfig config = new TriggerConfig();

            serializer.Pop(out byteValue);
            config.Source = (EnumIdentifiers.TriggerSource)byteValue;
            serializer.Pop(out byteValue);
            config.StartSignal = (EnumIdentifiers.TriggerSignal)byteValue;
            serializer.Pop(out byteValue);
            config.StartEdge = (EnumIdentifiers.TriggerEdge)byteValue;
            DebugOutput.WriteDebugMessage("start source " + config.Source.ToString() +
                " signal " + config.StartSignal.ToString() +
                " start edge " + config.StartEdge.ToString(), DebugLevel.Detail);
            serializer.Pop(out level);
            // This is the reverse of the conversion in SerializeTriggerConfigValues. A flow of
            // 0.0005 m³/s × 60000 gives 30 L/min. Any non-flow signal is treated as pressure, so
            // 250 Pa / 100 gives 2.5 mbar.
            if (config.StartSignal == EnumIdentifiers.TriggerSignal.AIRWAY_FLOW)
                level = level * M3PERS_TO_LPERMIN;
            else
                level = level * PA_TO_MBAR;
            config.StartLevel = level;
            serializer.Pop(out delay);
            config.StartDelay = delay;

            serializer.Pop(out byteValue);
            config.EndSignal = (EnumIdentifiers.TriggerSignal)byteValue;
            serializer.Pop(out byteValue);
            config.EndEdge = (EnumIdentifiers.TriggerEdge)byteValue;
            serializer.Pop(out level);
            // The end level is converted according to EndSignal, independently of the start
            // signal.
            if (config.EndSignal == EnumIdentifiers.TriggerSignal.AIRWAY_FLOW)
                level = level * M3PERS_TO_LPERMIN;
            else
                level = level * PA_TO_MBAR;
            config.EndLevel = level;
            serializer.Pop(out delay);
            config.EndDelay = delay;

            return config;
        }

        private void SerializeTriggerConfigValues(Serializer serializer, TriggerConfig? configToSerialize)
        {
            // A null config pushes nothing, and Serialize still returns true.
            if (configToSerialize == null)
                return;

            // The field order here must match DeserializeTriggerConfigValues: mode, source, start
            // signal, edge, level (float), delay (ushort), then end signal, edge, level and delay.
            // There is no end source. Deserialize pops the mode byte itself before calling that
            // method.
            byte byteValue = (byte)m_triggerMode;
            serializer.Push(byteValue);
            byteValue = (byte)configToSerialize.Source;
            serializer.Push(byteValue);
            byteValue = (byte)configToSerialize.StartSignal;
            serializer.Push(byteValue);
            byteValue = (byte)configToSerialize.StartEdge;
            serializer.Push(byteValue);
            float level = configToSerialize.StartLevel;
            // Levels go to the device in SI units. For flow, 30 L/min × 1/60000 gives 0.0005 m³/s.
            // Every other signal is taken as pressure, so 2.5 mbar × 100 gives 250 Pa.
            if (configToSerialize.StartSignal == EnumIdentifiers.TriggerSignal.AIRWAY_FLOW)
                level = level * LPERMIN_TO_M3PERS;
            else
                level = level * MBAR_TO_PA;
            serializer.Push(level);
            ushort delay = configToSerialize.StartDelay;
            serializer.Push(delay);

            byteValue = (byte)configToSerialize.EndSignal;
            serializer.Push(byteValue);
            byteValue = (byte)configToSerialize.EndEdge;
            serializer.Push(byteValue);
            level = configToSerialize.EndLevel;
            if (configToSerialize.EndSignal == EnumIdentifiers.TriggerSignal.AIRWAY_FLOW)
                level = level * LPERMIN_TO_M3PERS;
            else
                level = level * MBAR_TO_PA;
            serializer.Push(level);
            delay = configToSerialize.EndDelay;
            serializer.Push(delay);
        }

        private void Send()
        {
            m_remoting.Send(UniqueId);
        }

        /// <summary>
        /// Propagates PropertyChanged event to other properties in current class
        /// </summary>
        /// <param name="propertyName">the property which had changed</param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This is set only by the SendTriggerConfig methods. RequestSettings leaves it unchanged.
        /// </summary>
        private EnumIdentifiers.TriggerMode m_triggerMode;
        private TriggerConfig? m_triggerConfigToSendData = null;
    }
}
