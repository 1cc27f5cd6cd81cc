namespace peldedex.WelvirelUsbProtocol.Debug
{
    /// <summary>
    /// Level of a debug message; a message is written when its level is at most the level set in
    /// DebugOutput.
    /// </summary>
    public enum DebugLevel
    {
        Standard,
        Detail,
        /// <summary>
        /// Everything, including a line for each received data packet.
        /// </summary>
        LOG_DEBUG
    }
}
