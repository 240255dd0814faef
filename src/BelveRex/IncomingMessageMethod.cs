namespace FenbeRex.BelveRex
{
    /// <summary>
    /// Defines several common constants that are used when an incoming message is received from agent
    /// </summary>
    public enum IncomingMessageMethod
    {
        /// <summary>
        /// Reserved value if incoming packet has not been assigned
        /// </summary>
        NON_ASSIGNED_MSG_TYPE = 0,
        /// <summary>
        /// Polling from Server through HTTP
        /// </summary>
        POLLING_SERVER_HTTP,
        /// <summary>
        /// Service/Core internal Pipe (Sync) messaging
        /// </summary>
        INTERNAL_MESSAGES,
        /// <summary>
        /// UDP-based messages
        /// </summary>
        UDP_LISTENER,
        /// <summary>
        /// REST_CONNECTION messages
        /// </summary>
        REST_CONNECTION,
        /// <summary>
        /// GUI Module, from the UI world (tray or other UI windows) 
        /// </summary>
        GUI_INTERACTION

    }
}
