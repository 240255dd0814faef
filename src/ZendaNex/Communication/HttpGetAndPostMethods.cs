/*
 * Sends HTTP GET and POST requests to the agent's server and returns the response body as a
 * string, along with an Error object that reports success or failure. PostToServer and GetRequest
 * both build an HttpWebRequest with keep-alive off and the process's default credentials. Each
 * then calls ConfigureInnerTimeout and ApplyProxySettingIfNeeded in that order, because these
 * settings must be in place before GetRequestStream or GetResponse starts the request. Exceptions
 * are caught, turned into a failed Error and logged; for a WebException, the body of the server's
 * error response, if any, is added to the message. The only instance state is the last timeout
 * applied, which each request recomputes from the agent configuration.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;

using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.BelveRex;

namespace FenbeRex.ZendaNex.Communication
    {
    public class HttpGetAndPostMethods
        {
        /// <summary>
        /// Timeout in milliseconds last applied by ConfigureInnerTimeout; it is overwritten on
        /// every request, so one instance used from several threads shares this value.
        /// </summary>
        private Int32 m_HttpTimeOut;

        public HttpGetAndPostMethods()
            {
            }


        /// <summary>
        /// Posts a_pBuffer to URLNoProxy and, on HTTP 200, fills pResponse with the whole response
        /// body. ContentLength is set from the buffer length before the body is written, and the
        /// content type is set only when one is given. Any failure returns a failed Error and
        /// leaves pResponse as the caller passed it.
        /// </summary>
        public FenbeRex.ZendaNex.Error.Error PostToServer(string URLNoProxy,
                                                                FenbeRex.ZendaNex.AgentConfiguration.NetworkParameters a_pNetworkParameters,
                                                                string a_ContentType,
                                                                byte[] a_pBuffer,
                                                                ref string pResponse)
            {
            FenbeRex.ZendaNex.Error.Error l_oError = new Error.Error();
            try
                {
                HttpWebRequest myWebRequest = null;
                HttpWebResponse l_oResponse = null;

                myWebRequest = (HttpWebRequest)WebRequest.Create(URLNoProxy);
                myWebRequest.Method = "POST";
                myWebRequest.KeepAlive = false;
                myWebRequest.Credentials = CredentialCache.DefaultCredentials;
                myWebRequest.ContentLength = a_pBuffer.Length;

                if (!string.IsNullOrEmpty(a_ContentType))
                    {
                    myWebRequest.ContentType = a_ContentType;
                    }

                // Timeout and proxy are applied before GetRequestStream opens the connection; a
                // failure in either returns at once without contacting the server.
                l_oError = ConfigureInnerTimeout(ref myWebRequest);
                if (l_oError.Success == false)
                    {
                    Log4cplus.ERROR_LogMessage(string.Format("Failed to set timeout in the Http Web Request object"));
                    return l_oError;
                    }

                l_oError = ApplyProxySettingIfNeeded(myWebRequest, a_pNetworkParameters);
                if (l_oError.Success == false)
                    {
                    Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to  apply proxy setting ProxyUrl {0}, ProxyPort = {1}", a_pNetworkParameters.ProxyAddress, a_pNetworkParameters.ProxyPort));
                    return l_oError;
                    }

                
                // The body is written and the stream closed before GetResponse is called, since
                // the request is not complete until its stream is closed.
                using (Stream l_oResquestStream = myWebRequest.GetRequestStream())
                    {
               
                    Boolean l_isBufferEmpty = a_pBuffer == null;
                    Log4cplus.INFO_LogMessage(String.Format("Info: Url:{0} ProxyUrl:{1} ProxyPort:{2} Is Buffer:{3} ", URLNoProxy, a_pNetworkParameters.ProxyAddress, a_pNetworkParameters.ProxyPort, !l_isBufferEmpty));
                    l_oResquestStream.Write(a_pBuffer, 0, a_pBuffer.Length);
                    l_oResquestStream.Flush();
                    l_oResquestStream.Close();
                    }

                // HttpWebRequest throws a WebException for 4xx and 5xx statuses, so this branch
                // sees only other non-200 codes; for example, 204 is reported as "StatusCode 204,
                // Description NoContent".
                l_oResponse = (HttpWebResponse)myWebRequest.GetResponse();
                if (l_oResponse.StatusCode != HttpStatusCode.OK)
                    {
                    l_oError.SetError(0, string.Format("The HTTP post have failed, StatusCode {0}, Description {1}", (int)l_oResponse.StatusCode, Enum.GetName(typeof(HttpStatusCode), l_oResponse.StatusCode)));
                    Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                    l_oResponse.Close();
                    return l_oError;
                    }
                else
                    {
                    using (StreamReader l_Reader = new StreamReader(l_oResponse.GetResponseStream()))
                        {
                        pResponse = l_Reader.ReadToEnd();
                        }
                    Log4cplus.INFO_LogMessage(String.Format("Info: Server response {0}", pResponse));
                    }

                }
            catch (WebException we)
                {
                // The server's error body, such as an error page sent with a 500, is read from the
                // exception's response and added to the message, so the log shows what the server
                // answered.
                string l_szServerResponseInCaseOfFailure = String.Empty;
                if (we.Response != null)
                    {
                    using (StreamReader l_Reader = new StreamReader(we.Response.GetResponseStream()))
                        {
                        l_szServerResponseInCaseOfFailure = l_Reader.ReadToEnd();
                        }
                    }
                l_oError.SetError(System.Runtime.InteropServices.Marshal.GetLastWin32Error(), string.Format("Failed to post data to the server {0}\n{1} ", URLNoProxy, l_szServerResponseInCaseOfFailure), we);
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }
            catch (Exception e)
                {
                l_oError.SetError(System.Runtime.InteropServices.Marshal.GetLastWin32Error(), string.Format("Failed to post data to the server {0}", URLNoProxy), e);
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }

            return l_oError;
            }

        /// <summary>
        /// Sends a GET to pCurServerUrl and, on HTTP 200, returns the body in pResponse. pResponse
        /// is cleared to an empty string before anything else, so after any failure the caller sees
        /// an empty response rather than an earlier value.
        /// </summary>
        public FenbeRex.ZendaNex.Error.Error GetRequest(String pCurServerUrl,
                                                                              FenbeRex.ZendaNex.AgentConfiguration.NetworkParameters a_pNetworkParameters,
                                                                              ref String pResponse)
            {
            FenbeRex.ZendaNex.Error.Error l_oError = new Error.Error();
            HttpWebRequest myWebRequest = null;
            HttpWebResponse l_oResponse = null;

            try
                {
                pResponse = string.Empty;
                myWebRequest = (HttpWebRequest)WebRequest.Create(pCurServerUrl);
                if (myWebRequest == null)
                    {
                    l_oError.SetError(0, "Failed to create HTTP web request object");
                    Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                    return l_oError;
                    }
                myWebRequest.Method = "GET";
                myWebRequest.KeepAlive = false;
                myWebRequest.Credentials = CredentialCache.DefaultCredentials;

                l_oError = ConfigureInnerTimeout(ref myWebRequest);
                if (l_oError.Success == false)
                    {
                    Log4cplus.ERROR_LogMessage(string.Format("Failed to set timeout in the Http Web Request object"));
                    return l_oError;
                    }

                l_oError = ApplyProxySettingIfNeeded(myWebRequest, a_pNetworkParameters);
                if (l_oError.Success == false)
                    {
                    Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to apply proxy setting ProxyUrl {0}, ProxyPort = {1}", a_pNetworkParameters.ProxyAddress, a_pNetworkParameters.ProxyPort));
                    return l_oError;
                    }
                
                l_oResponse = (HttpWebResponse)myWebRequest.GetResponse();
                // As with the post, only non-200 statuses that did not throw reach this branch,
                // and the response is closed before returning.
                if (l_oResponse.StatusCode != HttpStatusCode.OK)
                    {
                    l_oError.SetError(0, string.Format("The HTTP get have failed, StatusCode {0}, Description {1}", (int)l_oResponse.StatusCode, Enum.GetName(typeof(HttpStatusCode), l_oResponse.StatusCode)));
                    Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                    l_oResponse.Close();
                    return l_oError;
                    }

                using (StreamReader l_Reader = new StreamReader(l_oResponse.GetResponseStream()))
                    {

                    pResponse = l_Reader.ReadToEnd();
                    }

                // The response is closed once the body has been read, which releases its
                // connection.
                l_oResponse.Close();
                myWebRequest = null;

                }
            catch (WebException we)
                {
                string l_szServerResponseInCaseOfFailure = String.Empty;
                if (we.Response != null)
                    {
                    using (StreamReader l_Reader = new StreamReader(we.Response.GetResponseStream()))
                        {
                        l_szServerResponseInCaseOfFailure = l_Reader.ReadToEnd();
                        }
                    }
                l_oError.SetError(System.Runtime.InteropServices.Marshal.GetLastWin32Error(), string.Format("Failed to post data to the server {0}\n{1} ", pCurServerUrl, l_szServerResponseInCaseOfFailure), we);
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }
            catch (Exception e)
                {
                l_oError.SetError(System.Runtime.InteropServices.Marshal.GetLastWin32Error(), string.Format("Failed to get data from the server {0}", pCurServerUrl), e);
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }

            return l_oError;
            }

        /// <summary>
        /// Builds the proxy object from a_pNetworkParameters through ExamineProxyAvailabilityHelper
        /// and assigns it to the request only when that succeeds. On failure the request keeps its
        /// existing proxy setting and the helper's Error is returned. This must run before the
        /// request is sent, because HttpWebRequest does not allow the proxy to be changed after
        /// that.
        /// </summary>
        protected Error.Error ApplyProxySettingIfNeeded(HttpWebRequest myWebRequest, FenbeRex.ZendaNex.AgentConfiguration.NetworkParameters a_pNetworkParameters)
            {
            Error.Error l_oError = new FenbeRex.ZendaNex.Error.Error();
            System.Net.IWebProxy l_oWebProxy = null;

            try
                {
                ExamineProxyAvailabilityHelper l_oExamineProxy = new ExamineProxyAvailabilityHelper();
                l_oError = l_oExamineProxy.BuildProxyObjectHelper(a_pNetworkParameters, ref l_oWebProxy);
                if (l_oError.Success == false)
                    {
                    Log4cplus.ERROR_LogMessage("Failed to build web proxy object");
                    return l_oError;
                    }

                myWebRequest.Proxy = l_oWebProxy;
                }
            catch (Exception e)
                {
                l_oError.SetError(e);
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }


            return l_oError;
            }

        /// <summary>
        /// Certificate callback that accepts a server certificate only when the TLS handshake
        /// reported no policy errors, so a name mismatch, an untrusted chain or a missing
        /// certificate all reject the connection.
        /// </summary>
        protected bool ValidateRemoteCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors policyErrors)
            {
            return policyErrors == System.Net.Security.SslPolicyErrors.None;
            }

        /// <summary>
        /// Reads HttpTimeOut from the AgentConfig singleton and applies it as the request's timeout
        /// in milliseconds. A configured 0 means keep the request's current timeout, which for a
        /// new HttpWebRequest is 100000 ms, so 0 gives 100000 while 30000 gives 30 seconds. A value
        /// HttpWebRequest rejects, such as a negative number other than -1, throws on assignment
        /// and comes back as a failed Error.
        /// </summary>
        protected Error.Error ConfigureInnerTimeout(ref HttpWebRequest l_oHttpWebRequest)
            {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error l_oError = new Error.Error();
            try
                {
                
                AgentConfig l_oAgentConfig = CSingleton<AgentConfig>.CreateInstance();
                m_HttpTimeOut = l_oAgentConfig.m_AgentCommunication.m_oAgentHttpConfig.HttpTimeOut;
                if (m_HttpTimeOut == 0)
                    m_HttpTimeOut = l_oHttpWebRequest.Timeout;
                Log4cplus.DEBUG_LogMessage(string.Format("Http inner timeout default timeout {0} agent timeout configured to: {1}", l_oHttpWebRequest.Timeout, m_HttpTimeOut));
                l_oHttpWebRequest.Timeout = m_HttpTimeOut;
                }
            catch (Exception e)
                {
                l_oError.SetError(e);
                Log4cplus.ERROR_LogMessage(e.Message);
                }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_oError;
            }
        }
    }
