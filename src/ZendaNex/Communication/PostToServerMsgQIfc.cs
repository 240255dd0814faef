using System;

namespace FenbeRex.ZendaNex.Communication
{
    #region Interface
    /// <summary>
    /// Contract for the outgoing-message queue. Callers only enqueue messages and supply new server
    /// settings; all sending happens on the queue's own worker thread after Start.
    /// </summary>
    public interface IPostToServerMsgQ
    {
        /// <summary>
        /// Initialization of PostToServerMsgQ and all it's sub objects
        /// </summary>
        /// <returns>true if succeeded , else will return false</returns>
        bool Init();
        /// <summary>
        /// Starts PostToServerMsgQ and all it's sub objects
        /// </summary>
        /// <returns>true if succeeded , else will return false</returns>
        bool Start();
        /// <summary>
        /// Stops PostToServerMsgQ and all it's sub objects
        /// </summary>
        /// <returns>true if succeeded , else will return false</returns>
        bool Stop();
        /// <summary>
        /// Enqueue new PostToServerMsgQ to the queue, in order to be send to server
        /// </summary>
        /// <param name="pBuffer">Object to send</param>
        /// <returns>true if succeeded , else will return false</returns>
        bool Enqueue(object pBuffer);
        /// <summary>
        /// Check if there is new server Url to be loaded.
        /// </summary>
        /// <returns>true if succeeded , else will return false</returns>
        bool CheckAndCopyNewHttpServerUrl();

        /// <summary>
        /// Flip to other server settings
        /// </summary>
        /// <param name="pReadHttpConf">server Url</param>
        /// <returns>true if succeeded , else will return false</returns>
        bool FlipServerCommunicationSettings(ref CurrentServerRDSConf pReadHttpConf);
    }
    #endregion
}
