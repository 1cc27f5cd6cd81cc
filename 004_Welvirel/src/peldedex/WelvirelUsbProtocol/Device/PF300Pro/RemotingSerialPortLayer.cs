/*
 * Connects a serial port to a SendReceiveRemotingQueueLayer. Start opens the port and launches a
 * background thread that repeatedly flushes the upper layer's queued sends, then reads any waiting
 * bytes and hands them up, pausing 1 ms between passes. SendData writes a buffer to the port once
 * CTS is asserted. UpperLevelReceiver must be set before Start; Stop clears ThreadRunning, joins
 * the thread and then disconnects the port.
 */
using System;
using System.IO.Ports;
using System.Threading;
using peldedex.WelvirelUsbProtocol.Debug;
using Welvirel.Base.Remoting.Impl;
using Welvirel.Base.Remoting.Interfaces;

namespace peldedex.WelvirelUsbProtocol.Device.PF300Pro;

internal class RemotingSerialPortLayer : DataSenderIfc
{
    /// <summary>
    /// Byte count in the receive queue above which a warning is written.
    /// </summary>
    private const int RX_QUEUE_WARNING_SIZE = 5000;
    private SendReceiveRemotingQueueLayer m_upperLevelReceiver;
    public SendReceiveRemotingQueueLayer UpperLevelReceiver { get => m_upperLevelReceiver; set => m_upperLevelReceiver = value; }
    private SerialPort m_serialPort;

    public bool ThreadRunning { get; private set; }

    private Thread m_sendReceiveThread;

    public void Start(SerialPort serialPort)
    {
        // With no upper layer to hand received data to, Start does nothing: the port stays closed
        // and no thread is started.
        if(m_upperLevelReceiver == null)
        {
            return;
        }
        m_serialPort = serialPort;
        try
        {
            m_serialPort.Open();
        }
        catch (Exception e)
        {
            DebugOutput.WriteDebugException(e, DebugLevel.Standard);
            // If opening fails, no thread is started and ThreadRunning stays false.
            return;
        }
        m_sendReceiveThread = new Thread(SendReceive);
        ThreadRunning = true;
        m_sendReceiveThread.Start();
    }

    public void Stop()
    {
        // Clearing the flag ends the loop after its current pass; Join waits for that before the
        // port is disconnected.
        ThreadRunning = false;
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
            long t0 = System.DateTime.Now.Ticks;
            // Spins on CTS for up to five seconds (TicksPerSecond * 5 = 50,000,000 ticks); on
            // timeout the exception is caught below, so the data is dropped with only a log entry.
            while (!m_serialPort.CtsHolding)   // send data only, if device is ready to receive (might be sent out more frequently in case of a busy device)
            {
                if(DateTime.Now.Ticks - t0 > TimeSpan.TicksPerSecond * 5)
                {
                    throw new Exception("CTS wait timeout");
                }
            }
            if (m_serialPort.CtsHolding)    // device is ready to receive
            {
                m_serialPort.Write(sendData, 0, sendData.Length);
            }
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
            // All queued sends are flushed before each read.
            while (m_upperLevelReceiver.SendDataQueued)
            {
                m_upperLevelReceiver.ProceedSend();
            }
            try
            {
                if (m_serialPort.IsOpen && m_serialPort.BytesToRead > 0)
                {
                    if (m_serialPort.BytesToRead > RX_QUEUE_WARNING_SIZE)
                    {
                        DebugOutput.WriteDebugMessage($"Warning - {m_serialPort.BytesToRead} bytes in serial RX queue!", DebugLevel.Standard);
                    }
                    int readCount = m_serialPort.BytesToRead;
                    byte[] data = new byte[readCount];
                    // Read may return fewer bytes than asked for; only those are handed on.
                    Array.Resize(ref data, m_serialPort.Read(data, 0, readCount));
                    m_upperLevelReceiver.OnDataReceived(data);
                    m_upperLevelReceiver.ProceedReceive();
                }
            }
            catch (Exception e)
            {
                // A failed read is only logged; the loop carries on with the next pass.
                DebugOutput.WriteDebugException(e, DebugLevel.Standard);
            }
            // The 1 ms pause keeps the idle loop from spinning a core.
            Thread.Sleep(1);
        }
    }
}
