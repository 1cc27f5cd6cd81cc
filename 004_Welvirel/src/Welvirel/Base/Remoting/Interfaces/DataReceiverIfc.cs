using System;

namespace Welvirel.Base.Remoting.Interfaces {
    /// <summary>
    /// Receive raw data
    /// </summary>
    public interface DataReceiverIfc {
        /// <summary>
        /// Implementations may keep the array; SendReceiveRemotingQueueLayer passes each call its
        /// own copy.
        /// </summary>
        void OnDataReceived ( Byte[] receivedData );
    }
}
