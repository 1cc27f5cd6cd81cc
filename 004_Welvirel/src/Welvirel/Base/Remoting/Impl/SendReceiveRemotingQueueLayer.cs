using System;
using System.Collections.Generic;
using Welvirel.Base.Remoting.Interfaces;
using System.Threading;
using Welvirel.Base.Diagnostics.Interfaces;
using Welvirel.Base.Util;

namespace Welvirel.Base.Remoting.Impl
{
    /// <summary>
    /// Layer for receiving and sending with separate queues for receiving and sending.
    /// This class has no thread itself and relies on provided senders and receivers.
    /// </summary>
    public class SendReceiveRemotingQueueLayer : DataSenderIfc, DataReceiverIfc
    {
        /// <summary>
        /// Maximum amount of data packages in the queue
        /// </summary>
        public const  int MAX_SENDQUEUE_SIZE = 20;
        /// <summary>
        /// Both queues are built with these capacities; what happens when a queue is full depends
        /// on DataFrameQueue, not on this layer.
        /// </summary>
        public const int MAX_RECEIVEQUEUE_SIZE = 20;
        
        private DataFrameQueue m_receiveQueue = new DataFrameQueue(MAX_RECEIVEQUEUE_SIZE);
        private DataFrameQueue m_sendQueue = new DataFrameQueue(MAX_SENDQUEUE_SIZE);

        /// <summary>
        /// May stay null; SendData then drops data silently instead of queueing it, but ProceedSend
        /// calls it without a check.
        /// </summary>
        private DataSenderIfc m_lowerLevelSender;
        /// <summary>
        /// May stay null; OnDataReceived then drops data silently, but ProceedReceive calls it
        /// without a check.
        /// </summary>
        private DataReceiverIfc m_upperLevelReceiver;

        /// <summary>
        /// Set sender of message. Sending data is initiated by upper levels (via SendData()). SendReceiveRemotingQueueLayer gets the data to
        /// be sent via SendData() and invokes m_sender.SendData().
        /// </summary>
        public DataSenderIfc LowerLevelSender
        {
            get { return m_lowerLevelSender; }
            set { m_lowerLevelSender = value; }
        }

        // set receiver of data. m_receiver.OnDataReceived() gets invoked if new data arrives and is conveyed to upper levels.
        public DataReceiverIfc UpperLevelReceiver
        {
            get { return m_upperLevelReceiver; }
            set { m_upperLevelReceiver = value; }
        }

        /// <summary>
        /// Returns true if there are data whose sending is scheduled.
        /// </summary>
        public Boolean SendDataQueued
        {
            get { return m_sendQueue.Count > 0; }
        }

        /// <summary>
        /// Returns true if there are data which need to be delivered to higher levels.
        /// </summary>
        public Boolean ReceiveDataQueued
        {
            get { return m_receiveQueue.Count > 0; }
        }

        /// <summary>
        /// Signalled by the send queue when an element is added, so a driving thread can wait here
        /// and then call ProceedSend.
        /// </summary>
        public WaitHandle SendDataQueuedEvent
        {
            get { return m_sendQueue.ElementAddedEvent; }
        }

        /// <summary>
        /// Signalled by the receive queue when an element is added, so a driving thread can wait
        /// here and then call ProceedReceive.
        /// </summary>
        public WaitHandle ReceiveDataQueuedEvent
        {
            get { return m_receiveQueue.ElementAddedEvent; }
        }

        public SendReceiveRemotingQueueLayer()
        {
            
        }


        /// <summary>
        /// One step of execution. Handles one data packet which needs to be delivered to higher levels by invoking
        /// m_upperLevelReceiver.OnDataReceived().
        /// Returns true if other packets are scheduled to be handled by delivering them to higher levels; false otherwise.
        /// </summary>
        /// <returns></returns>
        public Boolean ProceedReceive()
        {
            if (m_receiveQueue.IsEmpty)
            {
                return false;
            }

            DataFrame receivedData = m_receiveQueue.Dequeue();
            // Copies only Size bytes, so the receiver gets exactly the frame length even if Data
            // is longer.
            Byte[] dataClone = new Byte[receivedData.Size];
            receivedData.Data.CopyTo(dataClone,0);

            // Called after the dequeue, so a frame whose delivery throws is not delivered again.
            m_upperLevelReceiver.OnDataReceived(dataClone);
            // if receive-queue is not empty return true to indicate an additional execution cycle is needed
            return !m_receiveQueue.IsEmpty;
        }

       /// <summary>
        /// One step of execution. Handles one piece of data to be sent by invoking m_sender.SendData.
        /// Returns true if other packets are waiting to be sent, false otherwise.
        /// </summary>
        /// <returns></returns>
        public Boolean ProceedSend()
       {
            if (m_sendQueue.IsEmpty)
            {
                return false;
            }

            DataFrame sendData = m_sendQueue.Dequeue();
            // Same copy as on the receive path; the lower level sender gets its own array of Size
            // bytes.
            Byte[] dataClone = new Byte[sendData.Size];
            sendData.Data.CopyTo(dataClone,0);

            m_lowerLevelSender.SendData(dataClone);
            // if send-queue is not empty return true to indicate an additional execution cycle is needed
            return !m_sendQueue.IsEmpty;
        }

        /// <summary>
        /// Invoked by upper levels to indicate data need to be sent. The data is queued and sent when ProceedSend is called.
        /// </summary>
        /// <param name="sendData"></param>
        public void SendData(Byte[] sendData)
        {
            if (m_lowerLevelSender == null)
            {
                return;
            }
            // Checked before queueing, so nothing piles up while no lower level sender is set.
            // no clone necessary because derived object release the object itself
            m_sendQueue.Enqueue(new DataFrame(sendData));
        }

        // interface for DataReceiverIfc
        public void OnDataReceived(byte[] receivedBytes)
        {
            if (m_upperLevelReceiver == null)
            {
                return;
            }
            // Checked before queueing, so incoming data is discarded while no upper level receiver
            // is set.
            // no clone necessary because derived object release the object itself
            m_receiveQueue.Enqueue(new DataFrame(receivedBytes));
        }
    }

}
