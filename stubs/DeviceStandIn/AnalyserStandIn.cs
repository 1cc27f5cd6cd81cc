// Stand-in part: what the PF300Pro and Citrex H5 stand-ins share. An analyser is a device these
// machines lack; this answers on a pseudo-terminal the way the device classes expect.
using System;
using System.Diagnostics;
using System.Threading;
using peldedex.WelvirelUsbProtocol.EnumIdentifiers;
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;

namespace DeviceStandIn
{
    /// <summary>
    /// Frames messages with the library's own layers, hands each received message to the device
    /// and streams the device's data once a host has sent its first detection request. Everything
    /// runs on one thread that polls the pseudo-terminal every millisecond.
    /// </summary>
    public abstract class AnalyserStandIn : IDisposable, DataSenderIfc, DataReceiverIfc
    {
        private const double BREATH_PERIOD_S = 4;
        private const double PEAK_FLOW_LPM = 30;

        private readonly PseudoTerminal m_terminal = new();
        private readonly DataFrameCRC16CheckLayer m_crcLayer = new();
        private readonly DataFrameSyncLayer m_syncLayer = new();
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private readonly Thread m_thread;
        private readonly long[] m_nextTransmissionMs;
        private volatile bool m_isRunning = true;
        private volatile bool m_isAnswering = true;
        private bool m_isStreaming;

        /// <summary>
        /// The port name a host connects to.
        /// </summary>
        public string PortName => m_terminal.SlavePath;

        protected AnalyserStandIn()
        {
            m_crcLayer.LowerLevelSender = m_syncLayer;
            m_syncLayer.LowerLevelSender = this;
            m_syncLayer.UpperLevelReceiver = m_crcLayer;
            m_crcLayer.UpperLevelReceiver = this;
            m_nextTransmissionMs = new long[TransmissionPeriodsMs.Length];
            m_thread = new Thread(Run) { IsBackground = true, Name = GetType().Name };
            m_thread.Start();
        }

        /// <summary>
        /// From now on the device neither answers nor streams, as if it had been unplugged.
        /// </summary>
        public void StopAnswering()
        {
            m_isAnswering = false;
        }

        public void Dispose()
        {
            m_isRunning = false;
            m_thread.Join();
            m_terminal.Dispose();
        }

        protected abstract int DetectionId { get; }

        /// <summary>
        /// One period per data stream, in the order Transmit is called with.
        /// </summary>
        protected abstract int[] TransmissionPeriodsMs { get; }

        /// <summary>
        /// Answers one message from the host; the object id has been read already.
        /// </summary>
        protected abstract void OnMessage(int id, Serializer message);

        /// <summary>
        /// Sends the data of one stream for the time t in seconds.
        /// </summary>
        protected abstract void Transmit(int stream, double t);

        protected void Send(int id, Action<Serializer> write)
        {
            Serializer message = new();
            message.Push(id);
            write(message);
            m_crcLayer.SendData(message.DumpData());
        }

        protected static byte[] Block(Action<Serializer> write)
        {
            Serializer block = new();
            write(block);
            return block.DumpData();
        }

        /// <summary>
        /// A trigger block: internal source, rising flow start and falling flow end at the level.
        /// </summary>
        protected static byte[] TriggerBlock(float level) => Block(s =>
        {
            s.Push((byte)TriggerSource.INTERNAL);
            s.Push((byte)TriggerSignal.AIRWAY_FLOW);
            s.Push((byte)TriggerEdge.Rising);
            s.Push(level);
            s.Push((ushort)0);
            s.Push((byte)TriggerSignal.AIRWAY_FLOW);
            s.Push((byte)TriggerEdge.Falling);
            s.Push(level);
            s.Push((ushort)0);
        });

        /// <summary>
        /// The unread rest of a message.
        /// </summary>
        protected static byte[] Rest(Serializer message)
        {
            byte[] rest = new byte[message.Count];
            message.Pop(rest);
            return rest;
        }

        // A simple breathing model: sinusoidal flow, inspiration while it is positive.
        protected static float FlowLpm(double t) => (float)(PEAK_FLOW_LPM * Math.Sin(2 * Math.PI * t / BREATH_PERIOD_S));

        protected static float VolumeMl(double t) =>
            (float)(PEAK_FLOW_LPM / 60 * 1000 * BREATH_PERIOD_S / (2 * Math.PI) * (1 - Math.Cos(2 * Math.PI * t / BREATH_PERIOD_S)));

        protected static float PressureMbar(double t) => 5 + 15 * Math.Max(0, FlowLpm(t)) / (float)PEAK_FLOW_LPM;

        void DataSenderIfc.SendData(byte[] sendData)
        {
            m_terminal.Write(sendData);
        }

        void DataReceiverIfc.OnDataReceived(byte[] receivedData)
        {
            Serializer message = new(receivedData);
            if (!m_isAnswering || !message.Pop(out int id))
            {
                return;
            }
            m_isStreaming |= id == DetectionId;
            OnMessage(id, message);
        }

        private void Run()
        {
            while (m_isRunning)
            {
                byte[] received = m_terminal.Read();
                if (received.Length > 0)
                {
                    m_syncLayer.OnDataReceived(received);
                }
                long now = m_clock.ElapsedMilliseconds;
                for (int stream = 0; m_isStreaming && m_isAnswering && stream < m_nextTransmissionMs.Length; stream++)
                {
                    if (now >= m_nextTransmissionMs[stream])
                    {
                        m_nextTransmissionMs[stream] = now + TransmissionPeriodsMs[stream];
                        Transmit(stream, now / 1000.0);
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
}
