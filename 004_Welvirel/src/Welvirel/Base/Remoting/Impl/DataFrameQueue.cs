namespace Welvirel.Base.Remoting.Impl
{
  using System.Threading;
  using System;
  using System.Collections.Generic;

  public class DataFrameQueue : IDisposable
  {
    public void Dispose()
    {
      Dispose(true);
    }
    /// <summary>
    /// Gets the number of items in the queue.
    /// </summary>
    public int Count
    {
      get
      {
        int res;
        lock (m_queue)
        {
          res = m_queue.Count;
        }
        return res;
      }
    }

    /// <summary>
    /// Get if the queue is full.
    /// </summary>
    public bool IsFull
    {
      get
      {
        return this.Count >= this.MaxQueueSize;
      }
    }

    /// <summary>
    /// Gets whether the queue is empty.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        return this.Count <= 0;
      }
    }

    /// <summary>
    /// Gets the handle set when something new is in the queue.
    /// </summary>
    public WaitHandle ElementAddedEvent
    {
      get
      {
        return m_enqueuedEvent;
      }
    }

    /// <summary>
    /// Gets the handle set when something got removed from the queue.
    /// </summary>
    public WaitHandle ElementRemovedEvent
    {
      get
      {
        return m_dequeuedEvent;
      }
    }

    /// <summary>
    /// Gets the maximum queue size.
    /// </summary>
    public int MaxQueueSize { get; private set; }

    /// <summary>
    /// Constructs a new DataFrameQueue.
    /// </summary>
    public DataFrameQueue(string queueName, int maxQueueSize)
    {
      m_queueName = queueName;

      this.MaxQueueSize = maxQueueSize;
      m_enqueuedEvent = new AutoResetEvent(false);
      m_dequeuedEvent = new AutoResetEvent(false);

      m_queue = new Queue<DataFrame>(this.MaxQueueSize);
    }

    public DataFrameQueue(int maxQueueSize) :
      this("Default", maxQueueSize) {
    }

    /// <summary>
    /// Retrieves and removes a single queue element.
    /// </summary>
    /// <returns>The element, or null if the queue is empty.</returns>
    public DataFrame Dequeue()
    {
      DataFrame result;

      lock (m_queue)
      {
        if (m_queue.Count > 0)
        {
          result = m_queue.Dequeue();
        }
        else
        {
          result = null;
        }
      }
      // Signals even when nothing was removed, so a waiter can wake to find the queue unchanged.
      m_dequeuedEvent.Set();
      return result;
    }

    /// <summary>
    /// Enqueues a DataFrame.
    /// </summary>
    /// <param name="dataFrame">DataFrame containing data to enqueue</param>
    public void Enqueue(DataFrame dataFrame)
    {
      lock (m_queue)
      {
        // A frame that arrives while the queue is full is dropped with no notice, yet the added
        // event is still signalled.
        if (m_queue.Count < this.MaxQueueSize)
        {
          m_queue.Enqueue(dataFrame);
        }
      }
      m_enqueuedEvent.Set();
    }

    /// <summary>
    /// Clears the queue.
    /// </summary>
    public void Clear()
    {
      lock (m_queue)
      {
        m_queue.Clear();
      }
      m_dequeuedEvent.Set();
    }

    /// <summary>
    /// This code added to correctly implement the disposable pattern.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      if (isDisposing)
      {
        // After Dispose every other member throws, since m_queue is null and the events are
        // closed.
        this.m_queue = null;
        this.m_enqueuedEvent.Close();
        this.m_dequeuedEvent.Close();
        m_isDisposed = true;
      }
    }

    #region Member Declaration Part

    private readonly string m_queueName;
    private bool m_isDisposed;
    private Queue<DataFrame> m_queue;
    private AutoResetEvent m_enqueuedEvent;
    private AutoResetEvent m_dequeuedEvent;

    #endregion
  }
}
