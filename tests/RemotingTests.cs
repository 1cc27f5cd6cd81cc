/*
 * Tests that a remote object's state, serialized into a frame, crosses one stack's CRC and sync
 * layers, an in-memory wire, and the second stack's matching layers in reverse order, then lands
 * in the object with the same id. Each test gets fresh stacks, since xUnit builds a new class
 * instance per test. A corrupted frame, an unknown id and frames posted to a user-interface
 * context are checked in turn.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;

namespace Welvirel.Tests
{
    /// <summary>
    /// Job 11: a remote object's message goes through the remoting service and the framing layers
    /// of one stack and reaches the object with the same id on a second stack.
    /// </summary>
    public class RemotingTests
    {
        private sealed class Probe : RemoteObjectAbs
        {
            /// <summary>
            /// The array keeps its length of four; Pop gets no out here, so the byte assert needs
            /// Pop to write into this existing array.
            /// </summary>
            public byte[] Bytes = new byte[4];
            public int Number;
            public float Level;
            /// <summary>
            /// Counts Deserialize calls, so the tests can see how many frames actually reached the
            /// object.
            /// </summary>
            public int Received;

            public Probe(int id) : base(id) { }

            /// <summary>
            /// The push order Bytes, Number, Level must match the pop order in Deserialize and the
            /// order Frame builds by hand.
            /// </summary>
            protected override bool Serialize(Serializer serializer)
            {
                serializer.Push(Bytes);
                serializer.Push(Number);
                serializer.Push(Level);
                return true;
            }

            protected override void Deserialize(Serializer serializer)
            {
                serializer.Pop(Bytes);
                serializer.Pop(out Number);
                serializer.Pop(out Level);
                Received++;
            }
        }

        /// <summary>
        /// The wire between the two stacks; Corrupt flips a payload byte of the next frame, past the object id.
        /// </summary>
        private sealed class Wire : DataSenderIfc
        {
            public DataReceiverIfc Receiver;
            public readonly List<byte[]> Frames = new();
            public bool Corrupt;

            public void SendData(byte[] sendData)
            {
                // The list keeps the same array reference, so a recorded frame also shows the
                // flipped byte below.
                Frames.Add(sendData);
                if (Corrupt)
                {
                    // Flips the lowest bit of byte 6 of the already encoded frame in place.
                    sendData[6] ^= 0x01;
                }
                // Delivery is a direct call, so the whole receive chain runs before SendData
                // returns and tests can assert right after Send.
                Receiver.OnDataReceived(sendData);
            }
        }

        /// <summary>
        /// A user interface thread that runs posted calls only when the test says so.
        /// </summary>
        private sealed class QueuedContext : SynchronizationContext
        {
            /// <summary>
            /// Posted calls only queue here; nothing runs until the test drains the queue.
            /// </summary>
            public readonly Queue<(SendOrPostCallback Call, object State)> Posted = new();

            public override void Post(SendOrPostCallback d, object state) => Posted.Enqueue((d, state));
        }

        private readonly Wire m_wire = new();
        /// <summary>
        /// Both services get null where the last test passes a SynchronizationContext; with it, the
        /// tests expect delivery during Send itself.
        /// </summary>
        private readonly LightweightRemotingService m_sender = new(null);
        private readonly LightweightRemotingService m_receiver = new(null);

        public RemotingTests()
        {
            // Outgoing path: service, then CRC layer, then sync layer, then wire.
            DataFrameCRC16CheckLayer sendCrc = new() { LowerLevelSender = new DataFrameSyncLayer { LowerLevelSender = m_wire } };
            m_sender.DataSender = sendCrc;
            // The incoming path mirrors it in reverse: the wire feeds the sync layer first, then
            // the CRC check, then the receiving service.
            DataFrameSyncLayer receiveSync = new() { UpperLevelReceiver = new DataFrameCRC16CheckLayer { UpperLevelReceiver = m_receiver } };
            m_wire.Receiver = receiveSync;
        }

        [Fact]
        public void MessageReachesTheObjectWithItsIdOnTheOtherStack()
        {
            // Bytes holds '\\', '~', 0 and 0xFF, and Number repeats 0x5C and 0x7E; the asserts
            // require every one of these bytes to arrive unchanged.
            Probe sent = new(7) { Bytes = new byte[] { (byte)'\\', (byte)'~', 0, 0xFF }, Number = 0x5C7E5C7E, Level = -2.5f };
            Probe received = new(7);
            m_sender.Add(sent, ThreadOption.Receiver);
            m_receiver.Add(received, ThreadOption.Receiver);

            m_sender.Send(7);

            Assert.Equal(1, received.Received);
            Assert.Equal(sent.Bytes, received.Bytes);
            Assert.Equal(0x5C7E5C7E, received.Number);
            Assert.Equal(-2.5f, received.Level);
        }

        [Fact]
        public void FrameWithWrongCrcIsDropped()
        {
            Probe received = new(7);
            m_sender.Add(new Probe(7), ThreadOption.Receiver);
            m_receiver.Add(received, ThreadOption.Receiver);
            m_wire.Corrupt = true;

            m_sender.Send(7);
            m_wire.Corrupt = false;
            // Only this second, uncorrupted send may reach the object, so Received is 1 and not 2.
            m_sender.Send(7);

            Assert.Equal(1, received.Received);
        }

        [Fact]
        public void UnknownIdIsIgnored()
        {
            Probe received = new(8);
            m_sender.Add(new Probe(7), ThreadOption.Receiver);
            m_receiver.Add(received, ThreadOption.Receiver);

            m_sender.Send(7);

            // One frame did go out, so the zero count shows the receiver dropped id 7 for lack of
            // a matching object.
            Assert.Single(m_wire.Frames);
            Assert.Equal(0, received.Received);
        }

        /// <summary>
        /// Builds a bare payload with no CRC or sync framing: the id first, then a probe's fields.
        /// For example, Frame(7, 1) is id 7, four zero bytes, Number 1, Level 1f.
        /// </summary>
        private static byte[] Frame(int id, int number)
        {
            List<byte> bytes = new();
            Serializer serializer = new(bytes);
            serializer.Push(id);
            serializer.Push(new byte[4]);
            serializer.Push(number);
            serializer.Push(1f);
            return bytes.ToArray();
        }

        [Fact]
        public void FramesPostedToTheUserInterfaceKeepTheirOwnObjectAndData()
        {
            QueuedContext ui = new();
            LightweightRemotingService receiver = new(ui);
            Probe first = new(7);
            Probe second = new(8);
            receiver.Add(first);
            receiver.Add(second);

            // With a context given, these calls only queue posts; nothing is deserialized yet.
            receiver.OnDataReceived(Frame(7, 1));
            receiver.OnDataReceived(Frame(8, 2));
            // Both frames are handled only after both have arrived, so each post must carry its
            // own object and data; otherwise first would get Number 2.
            while (ui.Posted.TryDequeue(out var post))
            {
                post.Call(post.State);
            }

            Assert.Equal((1, 1), (first.Received, first.Number));
            Assert.Equal((1, 2), (second.Received, second.Number));
        }
    }
}
