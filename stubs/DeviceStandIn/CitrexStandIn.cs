// Stand-in for a Citrex H5 analyser (a device these machines lack): it keeps the device's
// configuration and answers and streams as the library's Citrex remote objects expect.
using System;
using System.Collections.Generic;
using System.Linq;
using peldedex.WelvirelUsbProtocol.Device.Citrex;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Interfaces;

namespace DeviceStandIn
{
    public sealed class CitrexStandIn : AnalyserStandIn
    {
        private const int TRIGGER_CONFIG = 4;
        private const int DEVICE_CONFIG = 5;
        private const byte TRIGGER_REQUEST_SETTINGS = 0xFF;
        private const uint VM_OWNER_DETAILS = 0x0FA9;
        private const uint VM_BASEFLOW_SETTINGS = 0x0FB3;
        private const int OWNER_DETAILS_SIZE = 20;

        /// <summary>
        /// Where the value of each vm id stands in the settings block. The owner details and base
        /// flow ids carry a selector byte that picks the second place or the first.
        /// </summary>
        private static readonly Dictionary<uint, int> s_offsets = new()
        {
            { 0x0FB1, 0 }, { 0x0FB4, 1 }, { 0x0FB5, 5 }, { VM_OWNER_DETAILS, 9 }, { 0x0BC7, 49 }, { 0x0FB6, 58 }, { 0x0FB9, 59 }, { 0x0FB8, 60 },
            { 0x0FB0, 61 }, { 0x0FAA, 62 }, { 0x0FAB, 63 }, { 0x0FAC, 64 }, { 0x1778, 68 }, { VM_BASEFLOW_SETTINGS, 72 }, { 0x0FC0, 79 }, { 0x0FC1, 80 },
            { 0x0BC0, 85 }, { 0x0FCF, 87 }
        };

        // the settings block as the device sends it: x axis, analog outs, owner name and company
        // (20 bytes each), ethernet, options and measurement settings
        private readonly byte[] m_deviceConfig = Block(s =>
        {
            s.Push((byte)XAxisScale.Auto);
            s.Push((uint)AnalogOutValueModelId.Flow);
            s.Push((uint)AnalogOutValueModelId.Volume);
            s.Push(new byte[2 * OWNER_DETAILS_SIZE]);
            s.Push((byte)EthernetIpMode.Dhcp);
            s.Push(0u);
            s.Push(0u);
            s.Push(false);
            s.Push((byte)SensorPressureCompensationType.Dynamic);
            s.Push((byte)FilterType.Medium);
            s.Push((byte)TriggerMode.ADULT);
            s.Push((byte)CitrexGasType.AirO2Man);
            s.Push((byte)VolumeStandard.BTPS);
            s.Push(40f);
            s.Push(50f);
            s.Push(false);
            s.Push(0f);
            s.Push(true);
            s.Push(true);
            s.Push(false);
            s.Push(60u);
            s.Push(false);
            s.Push((byte)CitrexRS232Protocol.Standard);
            s.Push(false);
            s.Push((byte)CitrexVentilationParameterPressureSource.AirwayPressure);
        });
        // one block per trigger mode: adult, pediatric, high frequency
        private readonly byte[][] m_triggerConfigs = Enumerable.Range(0, 3).Select(_ => TriggerBlock(3f)).ToArray();

        protected override int DetectionId => (int)RemoteObjectIDs.RemoteObjectFlowDetection;

        protected override int[] TransmissionPeriodsMs => new int[]
        {
            CitrexProtocol.TRANSMISSION_PERIOD_MS_DATA_FAST, CitrexProtocol.TRANSMISSION_PERIOD_MS_DATA_ALL
        };

        protected override void OnMessage(int id, Serializer message)
        {
            switch (id)
            {
                case (int)RemoteObjectIDs.RemoteObjectFlowDetection:
                    Send(id, s =>
                    {
                        s.Push((byte)IdRequest.FlowId);
                        s.Push(false);                      // FlowLab licence not active
                        s.Push((byte)DeviceType.Npm);
                        s.Push(42u);                        // serial number
                        s.Push((byte)1);
                        s.Push(2u);                         // firmware 2.1.5
                        s.Push(1u);
                        s.Push(5u);
                        s.Push(0x0F0707E8u);                // calibrated 2024-07-15
                    });
                    break;
                case DEVICE_CONFIG:
                    message.Pop(out uint vm);
                    if (s_offsets.TryGetValue(vm, out int offset))
                    {
                        if (vm == VM_OWNER_DETAILS || vm == VM_BASEFLOW_SETTINGS)
                        {
                            message.Pop(out byte select);
                            offset += vm == VM_OWNER_DETAILS ? (1 - select) * OWNER_DETAILS_SIZE : select;
                        }
                        // the value is written at its place as long as it is, up to the block's end
                        byte[] value = Rest(message);
                        Array.Copy(value, 0, m_deviceConfig, offset, Math.Min(value.Length, m_deviceConfig.Length - offset));
                    }
                    Send(DEVICE_CONFIG, s => s.Push(m_deviceConfig));
                    break;
                case TRIGGER_CONFIG:
                    message.Pop(out byte mode);
                    if (mode != TRIGGER_REQUEST_SETTINGS)
                    {
                        m_triggerConfigs[mode] = Rest(message);
                    }
                    Send(TRIGGER_CONFIG, s => Array.ForEach(m_triggerConfigs, s.Push));
                    break;
            }
        }

        /// <summary>
        /// Values go out in display units (L/min, mbar, mL, %), pressure high in mbar x 1000.
        /// </summary>
        protected override void Transmit(int stream, double t)
        {
            float pressure = PressureMbar(t);
            float[] fast = { FlowLpm(t), pressure / 10, pressure / 5, pressure, 1013000 + pressure * 1000, VolumeMl(t) };
            if (stream == 0)
            {
                Send((int)RemoteObjectIDs.RemoteObjectValuesFast, s => Array.ForEach(fast, s.Push));
                return;
            }
            float[] rest =
            {
                40f, 50f, 37f, 1013f, 1.33f, 2.67f, 0.5f, 15f, 637f, 630f, 30f, 30f, 20f, 9f, 5f, 33f, 30f, 30f, 18f, 50f, 19f,
                0f, 5f, 0f, 0f, 0f, 2f, 0f
            };
            Send((int)RemoteObjectIDs.RemoteObjectValues, s => Array.ForEach(fast.Concat(rest).ToArray(), s.Push));
        }
    }
}
