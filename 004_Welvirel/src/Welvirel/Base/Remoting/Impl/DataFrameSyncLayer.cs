/*
 * Turns frames into a byte stream and back. Sending escapes the special bytes and adds an end
 * marker. Receiving runs a state machine whose flags and partial frame persist between
 * OnDataReceived calls, so one received chunk may hold several frames and one frame may span
 * several chunks.
 */
namespace Welvirel.Base.Remoting.Impl
{
  using System;
  using Welvirel.Base.Remoting.Interfaces;
  /// <summary>
  /// This Layer terminates each Frame with an end character.
  /// If an escape or end character is used inside the sendable stream it is preceded by the escape character
  /// </summary>
  public class DataFrameSyncLayer : DataSenderIfc, DataReceiverIfc
  {
    /// <summary>
    /// Send DataFrame
    /// </summary>
    /// <param name="sendData"></param>
    public void SendData(byte[] sendData)
    {
      if (m_lowerLevelSender == null)
        return;
      m_sendDataFrame.Clear();
      // For example, the bytes a, ~, b are sent as a, \, ~, b, ~.
      for (int i = 0, len = sendData.Length; i < len; i++)
      {
        if (sendData[i] == ESCAPE_CHARACTER || sendData[i] == FRAME_END_CHARACTER)
        {
          m_sendDataFrame.Append(ESCAPE_CHARACTER);
        }
        m_sendDataFrame.Append(sendData[i]);
      }
      m_sendDataFrame.Append(FRAME_END_CHARACTER);

      byte[] dfData = new byte[m_sendDataFrame.Size];
      m_sendDataFrame.Data.CopyTo(dfData, 0);
      m_lowerLevelSender.SendData(dfData);
    }
    /// <summary>
    /// Receive Data: if it is completed DataFrame will be sent to remoting service receiver
    /// </summary>
    /// <param name="receivedBytes"></param>
    public void OnDataReceived(byte[] receivedBytes)
    {
      if (m_upperLevelReceiver == null)
        return;
      for (int i = 0, len = receivedBytes.Length; i < len; i++)
      {
        byte currentByte = receivedBytes[i];
        // After a bad escape, bytes are discarded until an unescaped end marker arrives. Escapes
        // are still tracked here, so an escaped ~ does not end the discard early.
        if (m_hasDetectedInvalidFrame)
        {
          // look for the end of the frame
          if (!m_isEscaping && currentByte == ESCAPE_CHARACTER)
          {
            m_isEscaping = true;
          }
          else if (!m_isEscaping && currentByte == FRAME_END_CHARACTER)
          {
            m_hasDetectedInvalidFrame = false;
          }
          else
          {
            m_isEscaping = false;
          }
        }
        else if (!m_isEscaping && currentByte == ESCAPE_CHARACTER)
        {
          m_isEscaping = true;
        }
        else if (m_isEscaping)
        {
          switch (currentByte)
          {
            case ESCAPE_CHARACTER:
            case FRAME_END_CHARACTER:
              m_receiveDataFrame.Append(currentByte);
              break;
            default:
              // An escape followed by any other byte makes the whole frame invalid and drops the
              // bytes collected so far. For example, \, x, a, ~, b, ~ discards everything up to
              // the first ~ and then delivers just b.
              m_receiveDataFrame.Clear();
              m_hasDetectedInvalidFrame = true;
              break;
          }
          m_isEscaping = false;
        }
        else if (currentByte == FRAME_END_CHARACTER)
        {
          // A lone end marker delivers an empty array upward.
          byte[] dfData = new byte[m_receiveDataFrame.Size];
          m_receiveDataFrame.Data.CopyTo(dfData, 0);
          m_upperLevelReceiver.OnDataReceived(dfData);
          m_receiveDataFrame.Clear();
        }
        else
        {
          m_receiveDataFrame.Append(currentByte);
        }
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

    #region implementation

    public const byte ESCAPE_CHARACTER = (byte)'\\';
    public const byte FRAME_END_CHARACTER = (byte)'~';

    /// <summary>
    /// Stays set between calls when a chunk ends on an escape, so the first byte of the next chunk
    /// is read as escaped.
    /// </summary>
    private bool m_isEscaping;
    private bool m_hasDetectedInvalidFrame;
    private DataSenderIfc m_lowerLevelSender;
    private DataReceiverIfc m_upperLevelReceiver;
    private DataFrame m_receiveDataFrame = new DataFrame();
    private DataFrame m_sendDataFrame = new DataFrame();
    #endregion
  }
}
