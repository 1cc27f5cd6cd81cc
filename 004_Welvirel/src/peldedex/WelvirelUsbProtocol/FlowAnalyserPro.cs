/*
 * Connects to a PF300Pro over a serial port in the same way as the Citrex class, with
 * PF300ProProtocol timing and four settings objects in place of the Citrex configs. The
 * constructor registers eight remote objects with one remoting service and wires the CRC, sync,
 * queue and serial port layers into send and receive chains. Connect succeeds only if a detection
 * response arrives after the request was sent; it then sets IsConnected and starts a timer whose
 * ticks keep the detection going. Disconnect disposes the timer before stopping the port.
 */
using System;
using System.IO.Ports;
using System.Threading;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro.RemoteObjects;
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;
using Welvirel.Base.Util;

namespace peldedex.WelvirelUsbProtocol
{
    /// <summary>
    /// A PF300Pro on a USB serial port: its remote objects, the layer stack that carries them and
    /// the device detection that tells whether the device still answers.
    /// </summary>
    public class FlowAnalyserPro
    {
        private readonly LightweightRemotingService m_remoting;
        private readonly DataFrameCRC16CheckLayer m_crcLayer = new();
        private readonly DataFrameSyncLayer m_syncLayer = new();
        private readonly SendReceiveRemotingQueueLayer m_queueLayer = new();
        private readonly RemotingSerialPortLayer m_serialPortLayer = new();
        private readonly DeviceDetectionRemoteObject m_deviceDetectionRemoteObject = new();
        private Timer m_watchdog;
        /// <summary>
        /// Latches the lost state so that ExceptionOccurred is raised at most once per connection;
        /// Connect resets it.
        /// </summary>
        private bool m_isLost;

        /// <summary>
        /// Raised once, from the watchdog thread, when the device has not answered for
        /// DEVICE_DETECTION_TIMEOUT_MS; the handler may call Disconnect.
        /// </summary>
        public event EventHandler<Exception> ExceptionOccurred;

        public bool IsConnected { get; private set; }

        public ValuesAllDataRemoteObject ValuesAllDataRemoteObject { get; } = new();
        public ValuesFastDataRemoteObject ValuesFastDataRemoteObject { get; } = new();
        public ValuesIrmaDataRemoteObject ValuesIrmaDataRemoteObject { get; } = new();
        public MeasurementSettingsRemoteObject MeasurementSettingsRemoteObject { get; }
        public DeviceSettingsRemoteObject DeviceSettingsRemoteObject { get; }
        public TriggerSettingsRemoteObject TriggerSettingsRemoteObject { get; }
        /// <summary>
        /// The settings objects are assigned in the constructor rather than by initializers,
        /// because they take m_remoting and an initializer cannot read an instance field.
        /// </summary>
        public SettingRequestRemoteObject SettingRequestRemoteObject { get; }

        public FlowAnalyserPro()
        {
            m_remoting = new LightweightRemotingService(SynchronizationContext.Current);
            MeasurementSettingsRemoteObject = new MeasurementSettingsRemoteObject(m_remoting);
            DeviceSettingsRemoteObject = new DeviceSettingsRemoteObject(m_remoting);
            TriggerSettingsRemoteObject = new TriggerSettingsRemoteObject(m_remoting);
            SettingRequestRemoteObject = new SettingRequestRemoteObject(m_remoting);
            RemoteObjectIfc[] remoteObjects = { m_deviceDetectionRemoteObject, ValuesAllDataRemoteObject, ValuesFastDataRemoteObject,
                ValuesIrmaDataRemoteObject, MeasurementSettingsRemoteObject, DeviceSettingsRemoteObject, TriggerSettingsRemoteObject,
                SettingRequestRemoteObject };
            foreach (RemoteObjectIfc remoteObject in remoteObjects)
            {
                // Receiver delivery keeps messages on the receiving thread instead of posting them
                // to the user interface context.
                m_remoting.Add(remoteObject, ThreadOption.Receiver);
            }

            // sending runs down the stack, receiving up the same chain
            m_remoting.DataSender = m_crcLayer;
            m_crcLayer.LowerLevelSender = m_syncLayer;
            m_syncLayer.LowerLevelSender = m_queueLayer;
            m_queueLayer.LowerLevelSender = m_serialPortLayer;
            m_serialPortLayer.UpperLevelReceiver = m_queueLayer;
            m_queueLayer.UpperLevelReceiver = m_syncLayer;
            m_syncLayer.UpperLevelReceiver = m_crcLayer;
            // Each layer is linked in both directions: the CRC layer heads the send chain and is
            // also the last layer before the remoting service on the way up.
            m_crcLayer.UpperLevelReceiver = m_remoting;
        }

        /// <summary>
        /// Opens the port and asks for the device; without a reply within
        /// DEVICE_DETECTION_TIMEOUT_MS the port is closed again and IsConnected stays false.
        /// </summary>
        public void Connect(string portName)
        {
            m_serialPortLayer.Start(new SerialPort(portName));
            // If the serial layer's thread did not start, the object stays unconnected, and
            // nothing here raises an event or throws.
            if (!m_serialPortLayer.ThreadRunning)
            {
                return;
            }
            DateTime requested = DateTime.UtcNow;
            m_remoting.Send(m_deviceDetectionRemoteObject.UniqueId);
            TimeoutChecker timeout = new(PF300ProProtocol.DEVICE_DETECTION_TIMEOUT_MS);
            // Polls every 10 ms, so a reply is noticed at most about 10 ms after
            // LastResponseReceived moves past the request time.
            while (m_deviceDetectionRemoteObject.LastResponseReceived < requested && !timeout.IsTimeOut)
            {
                Thread.Sleep(10);
            }
            if (m_deviceDetectionRemoteObject.LastResponseReceived < requested)
            {
                m_serialPortLayer.Stop();
                return;
            }
            m_isLost = false;
            IsConnected = true;
            m_watchdog = new Timer(Watch, null, PF300ProProtocol.DEVICE_DETECTION_INTERVAL, PF300ProProtocol.DEVICE_DETECTION_INTERVAL);
        }

        public void Disconnect()
        {
            // Disposing the timer does not wait for a tick that is already running, so one last
            // detection request may still be sent while the port stops.
            m_watchdog?.Dispose();
            m_watchdog = null;
            if (IsConnected)
            {
                IsConnected = false;
                m_serialPortLayer.Stop();
            }
        }

        private void Watch(object state)
        {
            if (m_isLost)
            {
                return;
            }
            // Counts from the latest response to any request, not from this tick; an interval
            // longer than the timeout would report the device lost on the first tick.
            if ((DateTime.UtcNow - m_deviceDetectionRemoteObject.LastResponseReceived).TotalMilliseconds > PF300ProProtocol.DEVICE_DETECTION_TIMEOUT_MS)
            {
                m_isLost = true;
                ExceptionOccurred?.Invoke(this, new TimeoutException("PF300Pro does not answer"));
                return;
            }
            m_remoting.Send(m_deviceDetectionRemoteObject.UniqueId);
        }
    }
}
