// Stand-in for a PF300Pro analyser (a device these machines lack): it keeps the device's settings
// and answers and streams as the library's PF300Pro remote objects expect.
using System;
using System.Linq;
using peldedex.WelvirelUsbProtocol.Device.PF300Pro;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Interfaces;

namespace DeviceStandIn
{
    public sealed class Pf300ProStandIn : AnalyserStandIn
    {
        private const int DEVICE_DETECTION = 10000;
        private const int VALUES_FAST = 10001;
        private const int VALUES_ALL = 10002;
        private const int VALUES_IRMA = 10003;
        private const int DEVICE_SETTINGS = 5000;
        private const int MEASUREMENT_SETTINGS = 5001;
        private const int TRIGGER_SETTINGS = 5002;
        private const int SETTING_REQUEST = 5004;

        private byte[] m_deviceSettings = { (byte)Pf300ProRS232Protocol.Standard };
        private byte[] m_measurementSettings = Block(s =>
        {
            s.Push((byte)Pf300ProVentilationParameterPressureSource.ChannelPressure);
            s.Push(false);
            s.Push((byte)FilterType.Medium);
            s.Push((byte)TriggerMode.ADULT);
            s.Push((byte)Pf300ProGasType.AirO2Man);
            s.Push((byte)VolumeStandard.BTPS);
            s.Push(40f);
            s.Push((byte)BaseFlowMode.Off);
            s.Push(0f);
            s.Push((byte)UlfGasType.Air);
            s.Push((byte)UlfVolumeStandard.STP);
        });
        // one block per trigger mode; levels in SI units as on the wire (0.00005 m³/s = 3 L/min)
        private readonly byte[][] m_triggerSettings = Enumerable.Range(0, 3).Select(_ => TriggerBlock(0.00005f)).ToArray();

        protected override int DetectionId => DEVICE_DETECTION;

        protected override int[] TransmissionPeriodsMs => new int[]
        {
            PF300ProProtocol.TRANSMISSION_PERIOD_MS_DATA_FAST, PF300ProProtocol.TRANSMISSION_PERIOD_MS_DATA_ALL, PF300ProProtocol.TRANSMISSION_PERIOD_MS_DATA_ALL
        };

        protected override void OnMessage(int id, Serializer message)
        {
            switch (id)
            {
                case DEVICE_DETECTION:
                    Send(DEVICE_DETECTION, s =>
                    {
                        s.Push((byte)Identities.IdDevDetectObj);
                        s.Push(false);                      // FlowLab licence not active
                        s.Push((byte)DeviceType.GasFlow);
                        s.Push(42u);                        // serial number
                        s.Push((byte)0);
                        s.Push(1u);                         // firmware 1.2.3
                        s.Push(2u);
                        s.Push(3u);
                        s.Push(0x0F0307E8u);                // calibrated 2024-03-15
                    });
                    break;
                case DEVICE_SETTINGS:
                    m_deviceSettings = Rest(message);
                    Send(DEVICE_SETTINGS, s => s.Push(m_deviceSettings));
                    break;
                case MEASUREMENT_SETTINGS:
                    m_measurementSettings = Rest(message);
                    Send(MEASUREMENT_SETTINGS, s => s.Push(m_measurementSettings));
                    break;
                case TRIGGER_SETTINGS:
                    if (message.Pop(out byte mode))
                    {
                        m_triggerSettings[mode] = Rest(message);
                        SendTriggerSettings(mode);
                    }
                    else
                    {
                        SendAllTriggerSettings();
                    }
                    break;
                case SETTING_REQUEST:
                    message.Pop(out byte request);
                    switch ((RequestType)request)
                    {
                        case RequestType.DeviceSettings:
                            Send(DEVICE_SETTINGS, s => s.Push(m_deviceSettings));
                            break;
                        case RequestType.MeasurementSettings:
                            Send(MEASUREMENT_SETTINGS, s => s.Push(m_measurementSettings));
                            SendAllTriggerSettings();
                            break;
                        case RequestType.TriggerSettings:
                            SendAllTriggerSettings();
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Values go out in SI units (m³/s, Pa, m³, fractions, K, Hz), as the device measures them.
        /// </summary>
        protected override void Transmit(int stream, double t)
        {
            float flow = FlowLpm(t) / 60000;
            float pressure = PressureMbar(t) * 100;
            float[] fast = { flow, pressure / 10, pressure / 5, pressure, 101325 + pressure, VolumeMl(t) / 1e6f, flow / 100 };
            float[] irma = { 0f, 0.05f, 0f, 0f, 0f, 0.02f, 0f };
            switch (stream)
            {
                case 0:
                    Send(VALUES_FAST, s => Array.ForEach(fast, s.Push));
                    break;
                case 1:
                    float[] rest =
                    {
                        0.4f, 0.5f, 310.15f, 101325f, 1.33f, 2.67f, 0.5f, 0.25f, 0.000637f, 0.000630f, 0.5f / 60, 0.5f / 60,
                        2000f, 900f, 500f, 0.33f, 0.0005f, 0.0005f, 1800f, 5e-7f, 1900f, 0f, 0f, 0.1f
                    };
                    Send(VALUES_ALL, s => Array.ForEach(fast.Concat(rest).Concat(irma).ToArray(), s.Push));
                    break;
                default:
                    Send(VALUES_IRMA, s => Array.ForEach(irma, s.Push));
                    break;
            }
        }

        private void SendTriggerSettings(int mode)
        {
            Send(TRIGGER_SETTINGS, s =>
            {
                s.Push((byte)mode);
                s.Push(m_triggerSettings[mode]);
            });
        }

        private void SendAllTriggerSettings()
        {
            for (int mode = 0; mode < m_triggerSettings.Length; mode++)
            {
                SendTriggerSettings(mode);
            }
        }
    }
}
