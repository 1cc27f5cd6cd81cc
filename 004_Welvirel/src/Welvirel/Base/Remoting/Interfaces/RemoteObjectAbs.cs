using System;
using Welvirel.Base.Diagnostics.Interfaces;


namespace Welvirel.Base.Remoting.Interfaces
{
    /// <summary>
    /// Base class representing objects which use the communication stream. Derived classes can simply use OnSend() and
    /// OnReceive().
    /// </summary>
    public abstract class RemoteObjectAbs : RemoteObjectIfc
    {
        /// <summary>
        /// Unique id can be used to distinguish objects
        /// </summary>
        public int UniqueId { get; private set; }
        
        /// <summary>
        /// Returns false to tell the protocol level that nothing valid was written; OnSend passes
        /// this result on.
        /// </summary>
        protected abstract Boolean Serialize(Serializer serializer);
        /// <summary>
        /// Reads in the same order and with the same types that the remote side used in Serialize,
        /// because the stream carries no field tags.
        /// </summary>
        protected abstract void Deserialize(Serializer serializer);

        public RemoteObjectAbs(int uniqueId)
        {
            // Set once; the protocol level can use it to route incoming data to the matching
            // object.
            UniqueId = uniqueId;
        }

        /// <summary>
        /// Is invoked on this side (application w.r.t. communication stream) upon send() on remote side.
        /// </summary>
        /// <param name="serializer"></param>
        public void OnReceive(Serializer serializer)
        {
            this.Deserialize(serializer);
        }

        // overridden is protected but provides access for protocol related level
        public virtual Boolean OnSend(Serializer serializer)
        {
            return this.Serialize(serializer);
        }
    }
}
