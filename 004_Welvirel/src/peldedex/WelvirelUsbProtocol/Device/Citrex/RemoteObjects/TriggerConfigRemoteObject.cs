using System.ComponentModel;
using peldedex.WelvirelUsbProtocol.Debug;
using Welvirel.Base.Remoting.Interfaces;

namespace peldedex.WelvirelUsbProtocol.Device.Citrex.RemoteObjects
{
    /// <summary>
    /// Remote object for trigger config.
    /// </summary>
    public class TriggerConfigRemoteObject : RemoteObjectAbs, INotifyPropertyChanged
    {
        /// <summary>
        /// These strings match the property names and are what PropertyChanged reports, so renaming
        /// a property needs the constant renamed too.
        /// </summary>
        public const string PROPERTY_ADULT_TRIGGER = "DeviceAdultTrigger";
        public const string PROPERTY_PEDIATRIC_TRIGGER = "DevicePediatricTrigger";
        public const string PROPERTY_HIGH_FREQUENCY_TRIGGER = "DeviceHighFrequencyTrigger";

        /// <summary>
        /// Identifier of the trigger config related to the adult mode.
        /// </summary>
        private const byte IDENTIFIER_ADULT = 0x00;

        /// <summary>
        /// Identifier of the trigger config related to the pediatric mode.
        /// </summary>
        private const byte IDENTIFIER_PEDIATRIC = 0x01;

        /// <summary>
        /// Identifier of the trigger config related to the high frequency mode.
        /// </summary>
        private const byte IDENTIFIER_HIGH_FREQUENCY = 0x02;

        /// <summary>
        /// Identifier which indicates only a request for settings.
        /// </summary>
        private const byte IDENTIFIER_REQUEST_SETTINGS = 0xFF;

        /// <summary>
        /// Remote service used for sending the trigger config.
        /// </summary>
        private readonly RemotingServiceIfc m_remoting;

        /// <summary>
        /// Current trigger config of the adult mode.
        /// </summary>
        private TriggerConfig m_adultTrigger;

        /// <summary>
        /// Current trigger config of the pediatric mode.
        /// </summary>
        private TriggerConfig m_pediatricTrigger;

        /// <summary>
        /// Current trigger config of the high frequency mode.
        /// </summary>
        private TriggerConfig m_highFrequencyTrigger;

        /// <summary>
        /// Identifier of the next frame to serialize: one of the mode identifiers or
        /// IDENTIFIER_REQUEST_SETTINGS.
        /// </summary>
        private byte m_triggerConfigToSendIdentifier;

        /// <summary>
        /// Config sent with the pending identifier. It is null for a settings request.
        /// </summary>
        private TriggerConfig m_triggerConfigToSendData;

        /// <summary>
        /// Implementation of INotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets the current confiured and used adult trigger. Indicates the setting on which
        /// the device is at this time.
        /// </summary>
        public TriggerConfig DeviceAdultTrigger
        {
            get => m_adultTrigger;
            private set
            {
                // Listeners are notified only when the value differs from the stored one, so
                // identical replies raise no event.
                if (!value.Equals(m_adultTrigger))
                {
                    m_adultTrigger = value;
                    NotifyPropertyChanged(PROPERTY_ADULT_TRIGGER);
                }
            }
        }

        /// <summary>
        /// Gets the current confiured and used pediatric trigger. Indicates the setting on which
        /// the device is at this time.
        /// </summary>
        public TriggerConfig DevicePediatricTrigger
        {
            get => m_pediatricTrigger;
            private set
            {
                // Same change check as the adult trigger.
                if (!value.Equals(m_pediatricTrigger))
                {
                    m_pediatricTrigger = value;
                    NotifyPropertyChanged(PROPERTY_PEDIATRIC_TRIGGER);
                }
            }
        }

        /// <summary>
        /// Gets the current confiured and used high frequency trigger. Indicates the setting on which
        /// the device is at this time.
        /// </summary>
        public TriggerConfig DeviceHighFrequencyTrigger
        {
            get => m_highFrequencyTrigger;
            private set
            {
                // Same change check as the adult trigger.
                if (!value.Equals(m_highFrequencyTrigger))
                {
                    m_highFrequencyTrigger = value;
                    NotifyPropertyChanged(PROPERTY_HIGH_FREQUENCY_TRIGGER);
                }
            }
        }

        /// <summary>
        /// Indicates if the settings are received completely.
        /// </summary>
        public bool SettingsReceived { get; set; }

        /// <summary>
        /// Creates a new trigger config remote object.
        /// </summary>
        /// <param name="remoting">Remoting</param>
        public TriggerConfigRemoteObject(RemotingServiceIfc remoting) : base(4)
        {
            m_remoting = remoting;
        }

        /// <summary>
        /// Client call server to request the current settings from the device.
        /// </summary>
        public void RequestSettings()
        {
            m_triggerConfigToSendIdentifier = IDENTIFIER_REQUEST_SETTINGS;
            // Cleared so that no stale config from an earlier send stays pending with the request
            // identifier.
            m_triggerConfigToSendData = null;

            Send();
        }

        /// <summary>
        /// Client call server to send a new adult trigger config.
        /// </summary>
        /// <param name="config">Config</param>
        public void SendTriggerConfigAdult(TriggerConfig config)
        {
            // Serialize reads the pending identifier and data, so both are set before Send is
            // called.
            m_triggerConfigToSendIdentifier = IDENTIFIER_ADULT;
            m_triggerConfigToSendData = config;

            // The check is against the last value read back from the device. Until a reply arrives
            // the stored configs are null, so any non-null config is sent. The pending fields are
            // overwritten even when nothing is sent.
            if (!Equals(m_adultTrigger, m_triggerConfigToSendData))
            {
                Send();
            }
        }

        /// <summary>
        /// Client call server to send a new pediatric trigger config.
        /// </summary>
        /// <param name="config">Config</param>
        public void SendTriggerConfigPediatric(TriggerConfig config)
        {
            m_triggerConfigToSendIdentifier = IDENTIFIER_PEDIATRIC;
            m_triggerConfigToSendData = config;

            if (!Equals(m_pediatricTrigger, m_triggerConfigToSendData))
            {
                Send();
            }
        }

        /// <summary>
        /// Client call server to send a new high frequency trigger config.
        /// </summary>
        /// <param name="config">Config</param>
        public void SendTriggerConfigHighFrequency(TriggerConfig config)
        {
            m_triggerConfigToSendIdentifier = IDENTIFIER_HIGH_FREQUENCY;
            m_triggerConfigToSendData = config;

            if (!Equals(m_highFrequencyTrigger, m_triggerConfigToSendData))
            {
                Send();
            }
        }

        /// <inheritdoc />
        protected override bool Serialize(Serializer serializer)
        {
            // Cleared on every outgoing frame and set again only in Deserialize, so it stays false
            // between a send and the device's reply.
            SettingsReceived = false;
            DebugOutput.WriteDebugMessage("trigger settings sent..", DebugLevel.Detail);

            // Serialize values.
            serializer.Push(m_triggerConfigToSendIdentifier);

            // A settings request frame holds only the identifier byte and has no config block.
            if (m_triggerConfigToSendIdentifier == IDENTIFIER_REQUEST_SETTINGS)
            {
                // Only a request for settings, so done.
                return true;
            }

            SerializeTriggerConfigValues(serializer, m_triggerConfigToSendData);

            return true;
        }

        /// <inheritdoc />
        protected override void Deserialize(Serializer serializer)
        {
            DebugOutput.WriteDebugMessage("..trigger settings received", DebugLevel.Detail);

            // The reply carries three blocks in fixed order (adult, pediatric, high frequency),
            // each read the same way. Reordering these lines would assign the wrong mode's
            // settings.
            DeviceAdultTrigger = DeserializeTriggerConfigValues(serializer);
            DevicePediatricTrigger = DeserializeTriggerConfigValues(serializer);
            DeviceHighFrequencyTrigger = DeserializeTriggerConfigValues(serializer);

            SettingsReceived = true;
        }

        /// <summary>
        /// A new instance is built for every block, so whether the property setters notify depends
        /// on how TriggerConfig defines Equals.
        /// </summary>
        private TriggerConfig DeserializeTriggerConfigValues(Serializer serializer)
        {
            var config = new TriggerConfig();

            // The field order must match SerializeTriggerConfigValues and the device layout: three
            // bytes, a float, a ushort, two bytes, a float, a ushort. Each block is read in full
            // before the next starts.
            serializer.Pop(out byte tmpByte);
            config.Source = (EnumIdentifiers.TriggerSource) tmpByte;

            serializer.Pop(out tmpByte);
            config.StartSignal = (EnumIdentifiers.TriggerSignal) tmpByte;

            serializer.Pop(out tmpByte);
            config.StartEdge = (EnumIdentifiers.TriggerEdge) tmpByte;

            serializer.Pop(out float tmpFloat);
            config.StartLevel = tmpFloat;

            serializer.Pop(out ushort tmpUshort);
            config.StartDelay = tmpUshort;

            serializer.Pop(out tmpByte);
            config.EndSignal = (EnumIdentifiers.TriggerSignal) tmpByte;

            serializer.Pop(out tmpByte);
            config.EndEdge = (EnumIdentifiers.TriggerEdge) tmpByte;

            serializer.Pop(out tmpFloat);
            config.EndLevel = tmpFloat;

            serializer.Pop(out tmpUshort);
            config.EndDelay = tmpUshort;

            return config;
        }

        private void SerializeTriggerConfigValues(Serializer serializer, TriggerConfig configToSerialize)
        {
            // A null config adds nothing, so the frame ends after the identifier byte.
            if (configToSerialize == null)
            {
                return;
            }

            // The enums travel as single bytes, and the push order is the wire layout that
            // Deserialize expects back.
            serializer.Push((byte) configToSerialize.Source);
            serializer.Push((byte) configToSerialize.StartSignal);
            serializer.Push((byte) configToSerialize.StartEdge);
            serializer.Push(configToSerialize.StartLevel);
            serializer.Push(configToSerialize.StartDelay);
            serializer.Push((byte) configToSerialize.EndSignal);
            serializer.Push((byte) configToSerialize.EndEdge);
            serializer.Push(configToSerialize.EndLevel);
            serializer.Push(configToSerialize.EndDelay);
        }

        private void Send()
        {
            // The frame content comes from the pending fields through Serialize, not from
            // arguments here.
            m_remoting.Send(UniqueId);
        }

        /// <summary>
        /// Implementation of INotifyPropertyChanged.
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
