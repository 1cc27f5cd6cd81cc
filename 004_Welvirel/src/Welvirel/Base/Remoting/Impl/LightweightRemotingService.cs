/*
 * Connects registered remote objects to a byte-level sender and receiver. An outgoing message
 * starts with the object's UniqueId, followed by whatever its OnSend pushes. Incoming messages are
 * read the same way: the leading id picks the target, which runs either on the UI context or on
 * the receiving thread, depending on how it was added. One reader/writer lock guards both
 * dictionaries.
 */
namespace Welvirel.Base.Remoting.Impl {
  using System;
  using System.Collections.Generic;

  using Welvirel.Base.Remoting.Interfaces;
  using System.Threading;

  public class LightweightRemotingService : RemotingServiceIfc, DataReceiverIfc
  {
    #region constructor

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="uiContext"></param>
    public LightweightRemotingService(SynchronizationContext uiContext) {
      this.m_uiContext = uiContext;
      this.m_dictionaryLock = new ReaderWriterLock();
      this.m_receiverDictionary = new Dictionary<int, RemoteObjectIfc>();
      this.m_uiDictionary = new Dictionary<int, RemoteObjectIfc>();
    }

    #endregion

    #region public members

    public void Send(int remoteObjectId)
    {
      RemoteObjectIfc remoteObject;
      if (this.IsAdded(remoteObjectId, out remoteObject))
      {
        List<byte> byteList = new List<byte>();
        Serializer serializer = new Serializer(byteList);

        // The id goes first because OnDataReceived pops an int id before handing the rest of the
        // message to the target.
        serializer.Push(remoteObject.UniqueId);
        // The object can veto the send by returning false, and then nothing is sent.
        if (!remoteObject.OnSend(serializer))
        {
          return;
        }
        m_dataSender.SendData(byteList.ToArray());
      }
    }

    public void Add(RemoteObjectIfc remoteObject) {
      // Without an option, an object runs its OnReceive on the UI context.
      this.Add(remoteObject, ThreadOption.UserInterface);
    }

    public void Add(RemoteObjectIfc remoteObject, ThreadOption option) {
      // An id already registered in either dictionary is ignored, so an object keeps the thread
      // option it was first added with.
      if (!this.IsRemoteObjectAdded(remoteObject.UniqueId)) {
        this.m_dictionaryLock.AcquireWriterLock(-1);
        switch (option) {
          case ThreadOption.Receiver:
            this.m_receiverDictionary[remoteObject.UniqueId] = remoteObject;
            break;
          case ThreadOption.UserInterface:
            this.m_uiDictionary[remoteObject.UniqueId] = remoteObject;
            break;
        }
        this.m_dictionaryLock.ReleaseWriterLock();
      }
    }

    public void Remove(RemoteObjectIfc remoteObject) {
      if (this.IsRemoteObjectAdded(remoteObject.UniqueId)) {
        this.m_dictionaryLock.AcquireWriterLock(-1);
        // Removing from both dictionaries clears the id whichever option it was added with.
        this.m_receiverDictionary.Remove(remoteObject.UniqueId);
        this.m_uiDictionary.Remove(remoteObject.UniqueId);
        this.m_dictionaryLock.ReleaseWriterLock();
      }
    }

    public bool IsRemoteObjectAdded(int remoteObjectId) {
      RemoteObjectIfc remoteObject;
      if (this.IsAdded(remoteObjectId, out remoteObject)) {
        return true;
      }
      return false;
    }

    public DataSenderIfc DataSender {
      get {
        return this.m_dataSender;
      }
      set {
        this.m_dataSender = value;
      }
    }

    public void OnDataReceived(byte[] receivedBytes) {
      // Null or empty input is ignored, and so is a message whose id cannot be read.
      if (receivedBytes == null || receivedBytes.Length == 0) return;
      Serializer deserial = new Serializer(new List<byte>(receivedBytes));
      int remoteId;
      if (deserial.Pop(out remoteId)) {
        this.CallReceive(remoteId, deserial);
      }
    }

    #endregion

    #region private members

    private void CallReceive(int remoteObjectId, Serializer serializer) {
      this.m_dictionaryLock.AcquireReaderLock(-1);
      // The target and the serializer are handed to Call as its state, so a frame arriving before
      // a posted Call runs does not change what that Call delivers.
      RemoteObjectIfc remoteObject;
      // check the ui dictionary
      bool isUiExecution = this.m_uiDictionary.TryGetValue(remoteObjectId, out remoteObject);
      // The UI dictionary is searched first, so the receiver dictionary is consulted only for ids
      // not found there.
      bool isReceiverExecution = false;
      // if not check receiver dictionary
      if (!isUiExecution) {
        isReceiverExecution = this.m_receiverDictionary.TryGetValue(remoteObjectId, out remoteObject);
      }
      // The lock is released before dispatch, so OnReceive runs without it being held.
      this.m_dictionaryLock.ReleaseReaderLock();

      // Post queues the call on the UI context and returns without waiting for OnReceive to
      // finish.
      if (isUiExecution) {
        // implementation for single ui thread
        this.m_uiContext.Post(this.Call, Tuple.Create(remoteObject, serializer));
        return;
      }

      // Receiver objects run synchronously on the thread that called OnDataReceived. An unknown id
      // falls through both checks, and its message is dropped.
      if (isReceiverExecution) {
        this.Call(Tuple.Create(remoteObject, serializer));
        return;
      }
    }

    private void Call(object state) {
      Tuple<RemoteObjectIfc, Serializer> call = (Tuple<RemoteObjectIfc, Serializer>)state;
      call.Item1.OnReceive(call.Item2);
    }

    private bool IsAdded(int remoteId, out RemoteObjectIfc remoteObject) {
      // Checks both dictionaries under the reader lock and releases it on every return path.
      this.m_dictionaryLock.AcquireReaderLock(-1);
      if (this.m_uiDictionary.TryGetValue(remoteId, out remoteObject)) {
        this.m_dictionaryLock.ReleaseReaderLock();
        return true;
      }
      if (this.m_receiverDictionary.TryGetValue(remoteId, out remoteObject)) {
        this.m_dictionaryLock.ReleaseReaderLock();
        return true;
      }
      this.m_dictionaryLock.ReleaseReaderLock();
      return false;
    }

    #endregion
    #region member

    private ReaderWriterLock m_dictionaryLock;
    private Dictionary<int, RemoteObjectIfc> m_uiDictionary;
    private Dictionary<int, RemoteObjectIfc> m_receiverDictionary;
    private DataSenderIfc m_dataSender;
    private SynchronizationContext m_uiContext;
    #endregion
  }
}
