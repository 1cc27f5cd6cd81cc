/*
 * Sits between two layers. Outgoing byte arrays get a CRC-16 appended before they go to the lower
 * sender. Incoming arrays have their trailing CRC checked and stripped before the payload goes to
 * the upper receiver. Each incoming array is treated as one whole frame.
 */
namespace Welvirel.Base.Remoting.Impl
{
  using System;
  using Welvirel.Base.Remoting.Interfaces;

  public class DataFrameCRC16CheckLayer : DataSenderIfc, DataReceiverIfc
  {
    /// <summary>
    /// Send DataFrame
    /// </summary>
    /// <param name="sendData"></param>
    public void SendData(byte[] sendData)
    {
      // With no lower sender attached, the data is dropped.
      if (m_lowerLevelSender == null)
        return;
      m_sendDataFrame.Clear();
      // The reused frame is cleared first because the Data setter appends.
      m_sendDataFrame.Data = sendData;
      m_sendDataFrame.AppendCrc16();

      byte[] dfData = new byte[m_sendDataFrame.Size];
      m_sendDataFrame.Data.CopyTo(dfData, 0);
      m_lowerLevelSender.SendData(dfData);
    }
    /// <summary>
    /// Receive DataFrame
    /// </summary>
    /// <param name="receivedBytes"></param>
    public void OnDataReceived(byte[] receivedBytes)
    {
      if (m_upperLevelReceiver == null)
        return;
      m_receiveDataFrame.Clear();
      m_receiveDataFrame.Data = receivedBytes;
      // A frame whose checksum fails, or one shorter than two bytes, is dropped without notice.
      if (m_receiveDataFrame.RemoveCrc16())
      {
        byte[] dfData = new byte[m_receiveDataFrame.Size];
        m_receiveDataFrame.Data.CopyTo(dfData, 0);
        m_upperLevelReceiver.OnDataReceived(dfData);
        m_receiveDataFrame.Clear();
      }
    }

    public DataSenderIfc LowerLevelSender
    {
      get
      {
        return m_lowerLevelSender;
      }
      set
      {
        m_lowerLevelSender = value;
      }
    }

    public DataReceiverIfc UpperLevelReceiver
    {
      get
      {
        return m_upperLevelReceiver;
      }
      set
      {
        m_upperLevelReceiver = value;
      }
    }

    #region members

    DataSenderIfc m_lowerLevelSender;
    DataReceiverIfc m_upperLevelReceiver;

    DataFrame m_receiveDataFrame = new DataFrame();
    DataFrame m_sendDataFrame = new DataFrame();
    #endregion
  }
}
