using System;

namespace Welvirel.Base.Remoting.Interfaces
{
    /// <summary>
    /// Object that the remoting service routes messages to by its unique id.
    /// </summary>
    public interface RemoteObjectIfc
    {
        int UniqueId { get; }

        /// <summary>
        /// Reads a received message; the id has already been read from the serializer.
        /// </summary>
        void OnReceive(Serializer serializer);

        /// <summary>
        /// Writes the message to send; false cancels sending.
        /// </summary>
        Boolean OnSend(Serializer serializer);
    }
}
