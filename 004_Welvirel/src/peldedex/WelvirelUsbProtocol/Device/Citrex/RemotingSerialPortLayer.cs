/*
 * Moves bytes between a serial port and an upper queue layer on one background thread. Start needs
 * UpperLevelReceiver set, opens the port and launches the loop. Each pass of the loop drains
 * queued sends through ProceedSend, reads whatever bytes are waiting, hands them to OnDataReceived
 * and then ProceedReceive, and sleeps 5 ms. SendData writes straight to the port and logs errors
 * instead of throwing. Stop clears the running flag, waits for the loop to exit and only then
 * disconnects the port.
 */
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;
using peldedex.WelvirelUsbProtocol.Debug;
using System;
using System.IO.Ports;
using System.Threading;

namespace peldedex.WelvirelUsbProtocol.Device.Citrex
{
    class RemotingSerialPortLayer : DataSenderIfc
    {
        SendReceiveRemotingQueueLayer m_upperLevelReceiver;
        SerialPort m_serialPort;
        Thread m_sendReceiveThread;    // thread performing the sendreceive operation
        
        public SendReceiveRemotingQueueLayer UpperLevelReceiver
        {
            get { return m_upperLevelReceiver; }
            set { m_upperLevelReceiver = value; }
        }

        public bool ThreadRunning { get; private set; }

        public void Start(SerialPort serialPort)
        {
            // With no receiver set, Start returns without opening the port or starting the thread.
            if (m_upperLevelReceiver == null) 
                return;

            m_serialPort = serialPort;
            try
            {
                m_serialPort.Open();
            }
            catch (Exception e)
            {
                // A failed open is logged and no thread is started.
                DebugOutput.WriteDebugException(e, DebugLevel.Standard);
                return;
            }

            m_sendReceiveThread = new Thread(SendReceive);
            // The flag is set before the thread starts so the loop's first check sees true.
            ThreadRunning = true;
            m_sendReceiveThread.Start();
        }

        public void Stop()
        {
            ThreadRunning = false;
            // Join waits for the current pass to finish, so the port is not disconnected while the
            // loop still reads it.
            m_sendReceiveThread.Join();

            try
            {
                SerialPortHelper.SafeDisconnect(m_serialPort, m_serialPort.BaseStream);
                m_serialPort = null;
            }
            catch (Exception e)
            {
                DebugOutput.WriteDebugException(e, DebugLevel.Standard);
            }
        }

        public void SendData(byte[] sendData)
        {
            try
            {
                m_serialPort.Write(sendData, 0, sendData.Length);
            }
            catch (Exception e)
            {
                DebugOutput.WriteDebugException(e, DebugLevel.Standard);
            }
        }

        private void SendReceive()
        {
            while (ThreadRunning)
            {
                // proceed sending
                while (m_upperLevelReceiver.SendDataQueued)
                    m_upperLevelReceiver.ProceedSend();

                try
                {
                    if (m_serialPort.IsOpen && m_serialPort.BytesToRead > 0)
                    {
                        if (m_serialPort.BytesToRead > 1000)
                            DebugOutput.WriteDebugMessage($"Warning - {m_serialPort.BytesToRead} bytes in serial RX queue!", DebugLevel.Standard);

                        // The count is taken once here; bytes arriving after it are picked up on a
                        // later pass.
                        int rxBytes = m_serialPort.BytesToRead;
                        byte[] rxBuf = new byte[rxBytes];
                        // Read may return fewer bytes than asked for; only those are handed on.
                        Array.Resize(ref rxBuf, m_serialPort.Read(rxBuf, 0, rxBytes));
                        m_upperLevelReceiver.OnDataReceived(rxBuf);
                        m_upperLevelReceiver.ProceedReceive();
                    }
                }
                catch (Exception e)
                {
                    DebugOutput.WriteDebugException(e, DebugLevel.Standard);
                }

                Thread.Sleep(5);
            }
        }
    }
}
