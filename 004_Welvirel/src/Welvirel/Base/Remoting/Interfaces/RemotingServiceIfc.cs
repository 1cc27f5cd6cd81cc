namespace Welvirel.Base.Remoting.Interfaces
{
    /// <summary>
    /// Sends the current state of a registered remote object.
    /// </summary>
    public interface RemotingServiceIfc
    {
        void Send(int remoteObjectId);
    }
}
