namespace Welvirel.Base.Remoting.Interfaces
{
    /// <summary>
    /// Thread on which a remote object receives its messages.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// On the thread that received the data.
        /// </summary>
        Receiver,
        /// <summary>
        /// Posted to the user interface context.
        /// </summary>
        UserInterface
    }
}
