using System;


namespace Welvirel.Base.Remoting.Interfaces {
    /// <summary>
    /// Send raw data
    /// </summary>
    public interface DataSenderIfc {
        /// <summary>
        /// Implementations may keep the array; SendReceiveRemotingQueueLayer passes each call its
        /// own copy.
        /// </summary>
        void SendData ( Byte[] sendData );
    }
}
