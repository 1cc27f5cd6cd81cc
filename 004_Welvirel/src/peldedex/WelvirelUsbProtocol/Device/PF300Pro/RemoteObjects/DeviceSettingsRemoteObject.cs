/*
 * Keeps the PF300Pro RS232 protocol setting in step with the device. SendRS232Protocol stores a
 * new value, which raises PropertyChanged, and asks the remoting service to send this object;
 * Serialize then writes the value as one byte. Deserialize reads that byte from a settings packet,
 * stores it through the same setter and sets SettingsReceived.
 */
using System;
using System.ComponentModel;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Interfaces;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects
{
    /// <summary>
    /// Mirrors the instrument's device settings: the RS232 protocol, one byte on the wire. The
    /// value is changed locally through SendRS232Protocol and overwritten from settings packets in
    /// Deserialize, and each change is reported through PropertyChanged.
    /// </summary>
    public class DeviceSettingsRemoteObject : RemoteObjectAbs, INotifyPropertyChanged
    {
        private readonly RemotingServiceIfc m_remoting;

        public const String PROPERTY_RS232_PROTOCOL = "DeviceRS232Protocol";

        private Pf300ProRS232Protocol m_rs232Protocol;

        public event PropertyChangedEventHandler PropertyChanged;

        public Pf300ProRS232Protocol DeviceRS232Protocol
        {
            get
            {
                return m_rs232Protocol;
            }
            private set
            {
                // Only a real change raises the event, so a received value equal to the current
                // one stays silent.
                if (m_rs232Protocol != value)
                {
                    m_rs232Protocol = value;
                    NotifyPropertyChanged(PROPERTY_RS232_PROTOCOL);
                }
            }
        }

        public Boolean SettingsReceived { get; set; }

        public DeviceSettingsRemoteObject(RemotingServiceIfc remoting)
            : base(5000)
        {
            m_remoting = remoting;
        }

        public void SendRS232Protocol(Pf300ProRS232Protocol newValue)
        {
            if (newValue != DeviceRS232Protocol)
            {
                DeviceRS232Protocol = newValue;
                // The value is stored before Send because Serialize reads DeviceRS232Protocol; an
                // unchanged value sends nothing at all.
                m_remoting.Send(UniqueId);
            }
        }

        protected override bool Serialize(Serializer serializer)
        {
            serializer.Push((Byte)DeviceRS232Protocol);
            return true;
        }

        protected override void Deserialize(Serializer serializer)
        {
            Byte byteReadBack;
            serializer.Pop(out byteReadBack);
            DeviceRS232Protocol = (Pf300ProRS232Protocol)byteReadBack;

            // Set on every received packet, whether the value changed or not; this class never
            // resets it.
            SettingsReceived = true;
        }

        protected virtual void NotifyPropertyChanged(String propertyName)
        {
            // The local copy keeps a handler that is removed on another thread between the check
            // and the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
