using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Communication;
using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.BelveRex;
namespace FenbeRex.ZendaNex.Communication
{
    /// <summary>
    /// The class will be responsible to protect against concurrency access to server's Url
    /// Every module that wants to send a message to server is allowed only enqueue
    /// To send the message, actual posting functionality is done by this class
    /// </summary>
    public class PostToServerMsgQ : IPostToServerMsgQ
    {
        /// <summary>
        /// Will protect concurrency access Enqueue or Dequeue of message from the m_MainMsgQueue
        /// </summary>
        private static Object m_Guard = new Object();
        /// <summary>
        /// Will protect concurrency access on m_pCurrentServerRDSConfTemp, m_pCurrentServerRDSConf
        /// </summary>
        private static Object m_GuardServerUrl = new Object();
        /// <summary>
        /// Is the first time the binary is started
        /// Used to detect if RDS/Server link was connected or not
        /// </summary>
        private bool m_bFirstTime = true;
        /// <summary>
        /// Set again when the relay and the server both fail, so the next
        /// CheckAndCopyNewHttpServerUrl copies the pending settings even if their RDS flag matches
        /// the current one.
        /// </summary>
        private bool m_ForceCheckRDS = true;
        /// <summary>
        /// Represent the main thread of the class
        /// </summary>
        private Thread m_MainThread;
        /// <summary>
        /// Signal is raise when new message is enqueued to the queue
        /// </summary>
        private AutoResetEvent m_MsgEnqueueSignal = new AutoResetEvent(false);
        /// <summary>
        /// Signal is raised when the main thread should stop
        /// </summary>
        private AutoResetEvent m_MainThreadStopSignal = new AutoResetEvent(false);
        /// <summary>
        /// Represent thread state if it's false it will exits from it's thread function.
        /// </summary>
        private bool m_bMainThreadContinue = true;
        /// <summary>
        /// This queue will holds all messages that was enqueued using Enqueue function
        /// </summary>
        private Queue<object> m_MainMsgQueue;
        /// <summary>
        /// Represent rds/server link that is now in use
        /// </summary>
        private CurrentServerRDSConf m_pCurrentServerRDSConfTemp = new CurrentServerRDSConf();
        /// <summary>
        /// Represent rds/server now is in actual use
        /// </summary>
        private CurrentServerRDSConf m_pCurrentServerRDSConf = new CurrentServerRDSConf();
        /// <summary>
        /// Represent the Url parameters of the server
        /// </summary>
        private CurrentServerRDSConf m_pFenbeRexServerConf = new CurrentServerRDSConf();
        /// <summary>
        /// C'tor
        /// </summary>
        public PostToServerMsgQ()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            m_MainMsgQueue = new Queue<object>();
            // The thread is created here but runs only after Start, so messages enqueued before
            // Start stay queued until then.
            m_MainThread = new Thread(Run);
            Log4cplus.DEBUG_LogMessage("Leave");
        }
        #region Public Methods
        /// <summary>
        /// Init for PostToServerMsgQ
        /// </summary>
        /// <returns>true if succeeded , else will return false</returns>
        public bool Init()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool bOperationSucceeded = true;
            try
            {
                Log4cplus.DEBUG_LogMessage("Enter");
                ServerRDSUrlConfig objServerRDSUrlConfig = new ServerRDSUrlConfig();
                bool bRds = false;
                /// read FenberexServer only configuration
                bOperationSucceeded = objServerRDSUrlConfig.ReadFenbeRexServerConfiguration(ref bRds);
                if (!bOperationSucceeded)
                {
                    bOperationSucceeded = false;
                }
                else
                {
                    // Only this direct-server configuration is kept. The relay settings reach this
                    // class only through FlipServerCommunicationSettings.
                    m_pFenbeRexServerConf = objServerRDSUrlConfig.m_CurrentServerRDSConf;
                }
                Log4cplus.DEBUG_LogMessage("Leave");
                return bOperationSucceeded;
            }
            catch (Exception exception)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
                bOperationSucceeded = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bOperationSucceeded;
        }

        /// <summary>
        /// Start, for PostToServerMsgQ
        /// </summary>
        /// <returns>return true if succeeded, else will return false</returns>
        public bool Start()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            m_MainThread.Start();
            Log4cplus.DEBUG_LogMessage("Leave");
            return true;
        }

        /// <summary>
        /// Stop, for PostToServerMsgQ
        /// </summary>
        /// <returns>true is succeeded, else will return false</returns>
        public bool Stop()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool bOperationSucceeded = true;
            try
            {
                //For graceful stop wait 5 second
                m_bMainThreadContinue = false;
                m_MainThreadStopSignal.Set();
                // Join waits up to 5000 ms. The worker may be in the middle of an HTTP call, so it
                // notices the stop signal only after that call returns.
                bOperationSucceeded = m_MainThread.Join(5000);
                if (!bOperationSucceeded)
                {
                    //Graceful stop was failed
                    m_MainThread.Abort();
                    Log4cplus.ERROR_LogMessage(string.Format("Error: Stop Thread timeout = {0} abort thread ", 5000));
                    bOperationSucceeded = false;
                }
            }
            catch (Exception exception)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
                bOperationSucceeded = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bOperationSucceeded;
        }
        /// <summary>
        /// Stores new server communication settings to be taken into use
        /// </summary>
        /// <param name="pReadHttpConf">New server/RDS settings</param>
        /// <returns>always true</returns>
        public bool FlipServerCommunicationSettings(ref CurrentServerRDSConf pReadHttpConf)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool bRetValue = true;
            lock (m_GuardServerUrl)
            {
                // Only the pending copy is replaced here. The sending thread picks it up in
                // CheckAndCopyNewHttpServerUrl before each post, so a post already in progress
                // keeps its old settings.
                m_pCurrentServerRDSConfTemp = pReadHttpConf;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bRetValue;
        }

        /// <summary>
        /// Send message to server, using mechanism that was selected in construction of object
        /// </summary>
        /// <param name="a_DequeuedObj">Actual message to send with all details about it</param>
        /// <returns>true if succeed , else will return false</returns>
        public bool PostToServer(HwImplPostStructure a_DequeuedObj)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            NetworkParameters pCurrentNetworkParameters = null;
            string Response = string.Empty;
            string szUrl = null;
            bool bSucceded = true;
            bool bUseRdsUsed = false;
            try
            {
                // The relay is used only when the current settings enable it and the message also
                // allows it. Either flag alone being false sends the message straight to the
                // server.
                bUseRdsUsed = m_pCurrentServerRDSConf.m_UseRds && a_DequeuedObj.m_bUseRds;
                szUrl = BuildURL(a_DequeuedObj, bUseRdsUsed, ref pCurrentNetworkParameters);
                bSucceded = SendRequestToServer(szUrl, a_DequeuedObj, pCurrentNetworkParameters, ref Response);
                if (bSucceded)
                {
                    Log4cplus.INFO_LogMessage(string.Format("Info: The request have been send successfully to: {0}, Response, {1}", pCurrentNetworkParameters.URL, Response));
                }
                else
                {
                    // A failed direct send is final here. Only a relay attempt gets a second try
                    // against the server.
                    if (!bUseRdsUsed)
                    {
                        /// if fenberex server is connected the attempt to connect to server failed return false.
                        Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to send request to : {0}", pCurrentNetworkParameters.URL));
                        bSucceded = false;
                    }
                    else
                    {
                        /// Send failed, try to send via fenberex server.
                        Log4cplus.Persistent_LogMessage("Info: Trying to flip from RDS to Fenberex Server");
                        bUseRdsUsed = false;
                        // This retry always targets the direct server, using the same message.
                        // BuildURL leaves out the "/rds" segment when its flag is false.
                        szUrl = BuildURL(a_DequeuedObj, bUseRdsUsed, ref pCurrentNetworkParameters);
                        // Response is reset because SendRequestToServer overwrites it, and any
                        // relay response must not reach the callback.
                        Response = null;
                        bSucceded = SendRequestToServer(szUrl, a_DequeuedObj, pCurrentNetworkParameters, ref Response);
                        if (bSucceded)
                        {
                            Log4cplus.INFO_LogMessage(string.Format("Info: The request have been send successfully to: {0}, Response, {1}", pCurrentNetworkParameters.URL, Response));
                        }
                        else
                        {
                            Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to send request to : {0}", pCurrentNetworkParameters.URL));
                            // When both routes fail, the relay is switched off for later messages.
                            // Setting m_ForceCheckRDS makes the next check reload the pending
                            // settings, so the relay can be tried again.
                            m_pCurrentServerRDSConf.m_UseRds = false;
                            m_ForceCheckRDS = true;
                        }
                    }
                }
                // The callback runs once per message, after the final attempt, whichever route was
                // used. It does not run if an exception skipped past this line.
                ActivateCallBackIfExistes(a_DequeuedObj, ref Response, bSucceded);
            }
            catch (Exception exception)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
                bSucceded = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bSucceded;
        }
        /// <summary>
        /// Enqueue new object to m_MainMsgQueue
        /// </summary>
        /// <param name="pBuffer">Object to enqueue</param>
        /// <returns>true if succeeded, else will return false</returns>
        public bool Enqueue(object pBuffer)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool bOperationSucceeded = true;
            try
            {
                lock (m_Guard)
                {
                    /// if the queue contain more than 100 elements the message will be drop
                    if (m_MainMsgQueue.Count > ApplicationDefinitions.POST_TOSERVER_MAX_ALLOWED_NUMBER_OF_ELEMENTS)
                    {
                        Log4cplus.ERROR_LogMessage(string.Format("Error:Number of elements in m_MainMsgQueue has been exceeded:{0}", ApplicationDefinitions.POST_TOSERVER_MAX_ALLOWED_NUMBER_OF_ELEMENTS));
                    }
                    else
                    {
                        m_MainMsgQueue.Enqueue(pBuffer);
                    }
                    // The signal is set even when the message is dropped. The worker then drains
                    // whatever is queued.
                    m_MsgEnqueueSignal.Set();//raise the signal
                }
            }
            catch (Exception exception)
            {
                bOperationSucceeded = false;
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bOperationSucceeded;
        }

        /// <summary>
        /// Check and copy new page of url(RDS/ Server) from temp to actual used.
        /// </summary>
        /// <returns>always true</returns>
        public bool CheckAndCopyNewHttpServerUrl()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool bOperationSucceeded = true;
            lock (m_GuardServerUrl)
            {
                //RDS Use flag was flipped
                if ((m_pCurrentServerRDSConf.m_UseRds != m_pCurrentServerRDSConfTemp.m_UseRds) || m_bFirstTime || m_ForceCheckRDS)
                {
                    m_bFirstTime = false;
                    m_ForceCheckRDS = false;
                    // This copies the contents, so later writes to m_UseRds in PostToServer change
                    // neither the pending settings nor the object that the caller passed to
                    // FlipServerCommunicationSettings.
                    m_pCurrentServerRDSConf = m_pCurrentServerRDSConfTemp.Copy();
                    Log4cplus.INFO_LogMessage(string.Format("INFO: RDS/Server link has been changed: "));
                    m_pCurrentServerRDSConf.Print();
                }
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bOperationSucceeded;
        }
        #endregion Public Methods

        #region Protected Methods
        /// <summary>
        /// Dequeued messages and send them using http
        /// </summary>
        /// <param name="sReadMessage">Dequeued object decode as string</param>
        /// <returns>true if succeeded,else will return false</returns>
        protected bool HandleMessage(ref string  sReadMessage)
        {
            bool bRetValue = true;
            Log4cplus.DEBUG_LogMessage("Enter");
            object pBuffer = null;
            HwImplPostStructure DequeuedObj = null;
            try
            {
                // Drains the whole queue on one signal. AutoResetEvent holds only one pending set,
                // so several quick enqueues may produce only one wake-up.
                do
                {
                    lock (m_Guard)
                    {
                        // Dequeue locks m_Guard again itself. Monitor locks are re-entrant, so
                        // this nested lock does not deadlock.
                        bRetValue = Dequeue(ref pBuffer);
                        if (!bRetValue)
                        {
                            Log4cplus.ERROR_LogMessage(string.Format("Error: Dequeue function failed"));
                            bRetValue = false;
                        }
                        // If the item is not an HwImplPostStructure, the cast throws. That
                        // exception ends this drain, and the remaining items wait for the next
                        // signal.
                        DequeuedObj = (HwImplPostStructure)pBuffer;
                    }
                    if (DequeuedObj != null)
                    {
                        /// next line will check if the agent is disable 
                        string agentState = CSingleton<AgentConfig>.CreateInstance().m_AgentCommunication.m_oAgentSettingsConfig.DisableAgent.ToUpper();
                        // The value is upper-cased first, so "Y", "1" and "YES" in any case mean
                        // disabled. Any other value, including empty, means enabled.
                        bool bIsAgentDisable = (agentState == "Y" || agentState == "1" || agentState.ToLower() == "yes");
                        if (bIsAgentDisable && !DequeuedObj.m_bForceSendRequestInDisableAgentState)
                        {
                            // A message dropped while the agent is disabled is discarded, not kept
                            // for later, and its callback is not run.
                            Log4cplus.INFO_LogMessage(string.Format("Info: Agent is disabled the message will not be posted:\nDecription:{0}\nurlTail:{1}\nServletName:{2}", DequeuedObj.m_ActionDescription, DequeuedObj.m_UrlTail, DequeuedObj.m_ServletName));
                        }
                        else
                        {
                            if (bIsAgentDisable && DequeuedObj.m_bForceSendRequestInDisableAgentState)
                            {
                                Log4cplus.INFO_LogMessage(string.Format("Info: Agent is in disabled  mode but the message is labled as must sent therefore message will be delivered :\nDecription:{0}\nurlTail:{1}\nServletName:{2}", DequeuedObj.m_ActionDescription, DequeuedObj.m_UrlTail, DequeuedObj.m_ServletName));
                            }
                            // Settings are refreshed before every post, so a flip applies from the
                            // next message onward.
                            CheckAndCopyNewHttpServerUrl();
                            PostToServer(DequeuedObj);
                        }
                    }
                   
                } while (DequeuedObj != null);
            }
            catch (Exception exception)
            {
                bRetValue = false;
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bRetValue;
        }

        /// <summary>
        /// Dequeue's element from m_MainMsgQueue
        /// </summary>
        /// <param name="pBuffer">Dequeued element, null if the queue is empty</param>
        /// <returns>true if succeeded, else will return false</returns>
        protected bool Dequeue(ref object pBuffer)
        {
            bool bOperationSucceeded = true;
            Log4cplus.DEBUG_LogMessage("Enter");
            try
            {
                lock (m_Guard)
                {
                    if (m_MainMsgQueue.Count > 0)
                    {
                        pBuffer = m_MainMsgQueue.Dequeue();
                    }
                    else
                    {
                        pBuffer = null;
                    }
                }
            }
            catch (Exception exception)
            {
                bOperationSucceeded = false;
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bOperationSucceeded;
        }

        /// <summary>
        /// The actual thread function
        /// </summary>
        protected void Run()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            WaitHandle[] waitHandles = new WaitHandle[] { m_MainThreadStopSignal, m_MsgEnqueueSignal };
            do
            {
                // The 5000 ms timeout only lets the loop re-check m_bMainThreadContinue. Messages
                // are sent only after an enqueue signal.
                int retVal = WaitHandle.WaitAny(waitHandles, 5000);
                //This thread will be stop when m_bMainThreadContinue will be false
                //stop event have been accured
                switch (retVal)
                {
                    case 0://The MainThread stop event was raised
                        // Stop is checked first because WaitAny returns the lowest signalled
                        // index. When both signals are set, shutdown wins and the queued messages
                        // stay unsent.
                        m_bMainThreadContinue = false;
                        break;
                    case 1:///The Message enqueue event was raised.
                        /// Dequeue message and send it
                        {
                            string out_buff = null;
                            HandleMessage(ref out_buff);
                        }
                        break;
                    case WaitHandle.WaitTimeout:
                        m_bMainThreadContinue = true;/// just time out
                        break;
                }
            } while (m_bMainThreadContinue);
            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// Add RDS parameter into the url tail, that allowed detect enter from web-site.
        /// </summary>
        /// <param name="szCurrentUrl">Url to extend</param>
        /// <param name="szRDSName">RDS name to add</param>
        /// <param name="szCurrentUrlOut">Url with the RDS name parameter</param>
        /// <returns>true if succeeded, else will return false</returns>
        protected bool AddRdsNameParameterToUrlTail(string szCurrentUrl, string szRDSName, ref string szCurrentUrlOut)
        {
            bool bOperationSucceeded = true;
            string szEncodedRDSName = string.Empty;
            try
            {
                Log4cplus.DEBUG_LogMessage("Enter");
                szCurrentUrlOut = string.Empty;
                if (string.IsNullOrEmpty(szRDSName))
                {
                    Log4cplus.WARN_LogMessage(string.Format("Warn: RDS Name was Encoded as null"));
                }
                // EscapeDataString throws on null, so a missing RDS name makes this method return
                // false. BuildURL then keeps the URL without the parameter.
                szEncodedRDSName = Uri.EscapeDataString(szRDSName);
                Uri uri = new Uri(szCurrentUrl);
                if (!string.IsNullOrEmpty(uri.Query))
                {
                    /// The url contains '?' add '&'
                    szCurrentUrlOut = string.Format("{0}&{1}={2}", szCurrentUrl, "RdsName", szEncodedRDSName);
                }
                else
                {
                    /// The url is not contain '?' so add
                    szCurrentUrlOut = string.Format("{0}?{1}={2}", szCurrentUrl, "RdsName", szEncodedRDSName);
                }
            }
            catch (Exception exception)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
                bOperationSucceeded = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bOperationSucceeded;
        }
        /// <summary>
        /// Check if callback was registered and try to call them.
        /// </summary>
        /// <param name="pDequeuedObj">Containing all messages that will send into and the callback function pointer</param>
        /// <param name="pResponse">Server response</param>
        /// <param name="bSuccess">If callback function is called the message was end in succeeded or failed state
        /// Will be send to the callback </param>
        /// <returns>true if succeeded, else will return false</returns>
        protected bool ActivateCallBackIfExistes(HwImplPostStructure pDequeuedObj, ref string pResponse, bool bSuccess)
        {
            bool bOperationSucceeded = true;
            Log4cplus.DEBUG_LogMessage("Enter");
            try
            {
                /// if call back is set will call all responders with success or with GeneralFailedOperation
                if (pDequeuedObj.PostFinalizeOperationDelegate != null)
                {
                    if (bSuccess)
                    {
                        pDequeuedObj.PostFinalizeOperationDelegate(pResponse, true, pDequeuedObj);
                    }
                    else
                    {
                        // On failure the callback receives an empty string rather than any partial
                        // response.
                        pDequeuedObj.PostFinalizeOperationDelegate(string.Empty, bSuccess, pDequeuedObj);
                    }
                }
            }
            catch (Exception exception)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
                bOperationSucceeded = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bOperationSucceeded;
        }
        
        /// <summary>
        /// Construct final URL contains all required parameters for agent.
        /// </summary>
        /// <param name="a_DequeuedObj">Original message structure</param>
        /// <param name="a_ConsiderRDS">Flag that will define created RDS/Server url (true - use site,no - use server</param>
        /// <param name="a_pCurrentNetworkParameters">param that holds all the product configuration that not saved
        /// in registry</param>
        /// <returns>Constructed Url , in success the url pointer will be not null else will return null</returns>
        protected string BuildURL(HwImplPostStructure a_DequeuedObj, bool a_ConsiderRDS, ref NetworkParameters a_pCurrentNetworkParameters)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            string szUrl = null;
            string szUrlWithRdsName = string.Empty;
            try
            {
                if (a_ConsiderRDS)
                {
                    // Relay form: base URL + "/rds" + servlet name + tail. Servlet name and tail
                    // are appended with no separator of their own.
                    szUrl = string.Format("{0}/rds{1}{2}", m_pCurrentServerRDSConf.CurrentParameters.URL, a_DequeuedObj.m_ServletName, a_DequeuedObj.m_UrlTail);
                    a_pCurrentNetworkParameters = m_pCurrentServerRDSConf.CurrentParameters;
                }
                else /// construct URL for the fenberex server.
                {
                    szUrl = string.Format("{0}/{1}{2}", m_pFenbeRexServerConf.CurrentParameters.URL, a_DequeuedObj.m_ServletName, a_DequeuedObj.m_UrlTail);
                    a_pCurrentNetworkParameters = m_pFenbeRexServerConf.CurrentParameters;
                }
                /// attach the rds name to the url tail ( rds-name become part of the url)
                if (a_DequeuedObj.m_AddRdsNameToUrlTail)
                {
                    // The RDS name always comes from the current relay settings, even when the URL
                    // is built for the direct server.
                    if (!AddRdsNameParameterToUrlTail(szUrl, m_pCurrentServerRDSConf.m_CurrentRdsName, ref szUrlWithRdsName))
                    {
                        Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to adding rdsname parameter \"{0}\"= {1}", "RdsName", m_pCurrentServerRDSConf.m_CurrentRdsName));
                    }
                    else
                    {
                        szUrl = szUrlWithRdsName;
                    }
                }
            }
            catch (Exception exception)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), exception.Message));
                // A null URL makes the send fail, which the caller handles as an ordinary send
                // failure.
                szUrl = null;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return szUrl;
        }
        /// <summary>
        /// Print all messages settings before send the request to server.
        /// </summary>
        /// <param name="a_URL">Server Url</param>
        /// <param name="a_DequeuedObj">HwImplPostStructure Object</param>
        /// <param name="a_pCurrentNetworkParameters">All the not saved configuration</param>
        protected void PrintRequestSettingToLog(string a_URL, HwImplPostStructure a_DequeuedObj, NetworkParameters a_pCurrentNetworkParameters)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            try
            {
                Log4cplus.INFO_LogMessage(string.Format("Info: Connection to {0}" + "\nCurrent server proxy address = {1}" + "\nCurrent server proxy port = {2}" + "\nCurrent Server Proxy User Name= {3}" +
                    "\nUseRdsConf = {4}" + "\nUseRdsMessage = {5}" + "\nPost Method = {6}" + "\nGet Method = {7}",
                    a_URL, a_pCurrentNetworkParameters.ProxyAddress, a_pCurrentNetworkParameters.ProxyPort, a_pCurrentNetworkParameters.ProxyUserName, m_pCurrentServerRDSConf.m_UseRds, a_DequeuedObj.m_bUseRds, a_DequeuedObj.m_bPost, !a_DequeuedObj.m_bPost));
            }
            catch (Exception)
            {
            }
            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// Send request to server using WebRequest class
        /// </summary>
        /// <param name="a_URL">Complete url with all parameters </param>
        /// <param name="a_DequeuedObj">Object that containing all information to be send</param>
        /// <param name="a_pCurrentNetworkParameters">All the not saved configuration</param>
        /// <param name="a_Response">Server response</param>
        /// <returns>true if succeeded, else will return false</returns>
        protected bool SendRequestToServer(string a_URL, HwImplPostStructure a_DequeuedObj, NetworkParameters a_pCurrentNetworkParameters, ref string a_Response)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            HttpGetAndPostMethods objHttpGetAndPostMethods = null;
            Error.Error objError = new Error.Error();
            bool bSucceeded = true;
            // The response is cleared first, so a caller never sees a value left over from an
            // earlier attempt.
            a_Response = string.Empty;
            try
            {
                PrintRequestSettingToLog(a_URL, a_DequeuedObj, a_pCurrentNetworkParameters);
                objHttpGetAndPostMethods = new HttpGetAndPostMethods();
                if (a_DequeuedObj.m_bPost == true)
                {
                    objError = objHttpGetAndPostMethods.PostToServer(a_URL, a_pCurrentNetworkParameters, a_DequeuedObj.m_ContentType, a_DequeuedObj.m_HandlerData, ref a_Response);
                }
                else
                {
                    objError = objHttpGetAndPostMethods.GetRequest(a_URL, a_pCurrentNetworkParameters, ref a_Response);
                }
                if (!objError.Success)
                {
                    bSucceeded = false;
                }
            }
            catch (Exception exception)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Error: Exception occurred when try to send  request to server, System Description {0} Sytem Error Code {1}", exception.Message, Marshal.GetLastWin32Error()));
                bSucceeded = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bSucceeded;
        }
        #endregion
    }
}
