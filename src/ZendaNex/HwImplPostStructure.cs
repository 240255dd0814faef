namespace FenbeRex.ZendaNex
{
    /// <summary>
    /// One message for PostToServerMsgQ: where it goes, how, and who is told of the result.
    /// </summary>
    public class HwImplPostStructure
    {
        /// <summary>
        /// Servlet name without a leading '/', for example ServletListDefinition.AGENT_MESSAGE_SERVLET.
        /// </summary>
        public string m_ServletName;

        /// <summary>
        /// Appended as it is after the servlet name, for example "?accountId=..", or empty.
        /// </summary>
        public string m_UrlTail;

        /// <summary>
        /// true posts m_HandlerData, false sends a GET.
        /// </summary>
        public bool m_bPost;

        /// <summary>
        /// Content type of a POST; empty leaves the header out.
        /// </summary>
        public string m_ContentType;

        /// <summary>
        /// Body of a POST; must not be null for a POST.
        /// </summary>
        public byte[] m_HandlerData;

        /// <summary>
        /// The message may go through the relay (RDS) when one is in use.
        /// </summary>
        public bool m_bUseRds;

        /// <summary>
        /// Append "RdsName=relay name" to the URL.
        /// </summary>
        public bool m_AddRdsNameToUrlTail;

        /// <summary>
        /// Send even when the agent is disabled.
        /// </summary>
        public bool m_bForceSendRequestInDisableAgentState;

        /// <summary>
        /// What the message is, for the log.
        /// </summary>
        public string m_ActionDescription;

        /// <summary>
        /// Called with the server's answer (empty on failure), the result and this message.
        /// </summary>
        public PostFinalizeOperationDelegate PostFinalizeOperationDelegate;
    }
}
