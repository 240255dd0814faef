/*
 * Tests whether an HTTP proxy works by downloading a test URL through it into a temporary file,
 * and builds the IWebProxy that callers use from network parameters. Stored proxy passwords are
 * Base64 text of Triple DES output. EncryptProxyPassword produces that form and
 * DecryptProxyPassword reverses it, both keyed from m_szProxyPasswordKey, and
 * BuildProxyObjectHelper decrypts before creating credentials. The methods catch exceptions inside
 * their bodies, report failures through the returned Error and pass their results out through ref
 * parameters.
 */
using System;
using System.Text;
using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.ZendaNex.AgentConfiguration;
using System.Security.Cryptography;
using System.Reflection;
using System.IO;
using System.Net;

namespace FenbeRex.BelveRex
{
    public class ExamineProxyAvailabilityHelper
    {
        /// <summary>
        /// The ASCII bytes of this string are the Triple DES key for both encryption and
        /// decryption, so its length must encode to a key size Triple DES accepts (16 or 24 bytes);
        /// changing it makes previously stored encrypted passwords undecryptable.
        /// </summary>
        internal String m_szProxyPasswordKey = "PLACEHOLDER_KEY_24_CHARS";

        /// <summary>
        /// The proxy's state is reported in a_bIsProxyAvailability, not in the returned Error: an
        /// unreachable proxy still returns a successful Error with the flag false, and only setup
        /// failures produce a failed Error.
        /// </summary>
        public Error ExamineProxyAvailability(String a_szProxyAddress, Int32 a_iProxyPort, String a_szProxyUserName, String a_szProxyPassword, String a_szTestDownLoadURL, ref Boolean a_bIsProxyAvailability)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error pError = new Error();
            WebProxy pWebProxy = null;
            NetworkCredential pNetCredentials = null;
            WebClient pWebClient = null;
            String szTempFileName = null;
            String szRandomTempFileName = null;
            try
            {
                Log4cplus.INFO_LogMessage(String.Format("Examine Proxy Availability:  Proxy Address: {0}\n, Proxy Port {1}\n, Download url test {2}\n", a_szProxyAddress, a_iProxyPort, a_szTestDownLoadURL));

                // Build random temp file name, in the IxbeDor's executable folder under "logs" sub folder
                String szCurrentExecutingPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                // The temporary download goes into a "logs" subfolder beside the executing
                // assembly.
                String szTempFolderPath = Path.Combine(szCurrentExecutingPath, "logs");

                pError = BuildRandomTempFileName(ref szRandomTempFileName);
                if (!pError.Success)
                {
                    // Falls back to a fixed name, and Reset keeps the naming failure out of the
                    // Error this method returns.
                    szRandomTempFileName = "index.txt";
                    Log4cplus.WARN_LogMessage(String.Format("Failed to build random temp file name, Use default file name {0}", szRandomTempFileName));
                    pError.Reset();
                }
                szTempFileName = Path.Combine(szTempFolderPath, szRandomTempFileName);

                // Builds the proxy URI from host and port; a malformed host or port throws here
                // and is handled by the outer catch.
                pWebProxy = new WebProxy(a_szProxyAddress, a_iProxyPort);

                // Credentials are attached only when both user name and password are non-empty;
                // this method passes the password unchanged, whereas BuildProxyObjectHelper
                // decrypts it first.
                if (!String.IsNullOrEmpty(a_szProxyUserName) &&
                    !String.IsNullOrEmpty(a_szProxyPassword))
                {
                    Log4cplus.INFO_LogMessage(String.Format("Proxy Using Credential, User Name: {0}", a_szProxyUserName));

                    pNetCredentials = new NetworkCredential(a_szProxyUserName,
                                                            a_szProxyPassword);
                    pWebProxy.Credentials = pNetCredentials;
                }
                using (pWebClient = new WebClient())
                {
                    try
                    {
                        pWebClient.Proxy = pWebProxy;
                        // NoCacheNoStore makes the request go to the network through the proxy
                        // instead of being answered from a cache, so a success reflects the proxy
                        // itself.
                        pWebClient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                        // DefaultCredentials apply to the target server; they are separate from
                        // the proxy credentials set above.
                        pWebClient.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        pWebClient.DownloadFile(a_szTestDownLoadURL, szTempFileName);

                        Log4cplus.INFO_LogMessage("Proxy is available and ready to use");
                        // The flag is set to true only when DownloadFile completes without
                        // throwing.
                        a_bIsProxyAvailability = true;
                    }
                    catch (Exception e)
                    {
                        pError.SetError(0, "Proxy is not available", e);
                        Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
                        a_bIsProxyAvailability = false;
                        // After logging, Reset clears the error so the caller sees success with
                        // the flag false; callers must check the flag.
                        pError.Reset();
                    }
                    finally
                    {
                        // Deletes the downloaded file whether or not the download succeeded,
                        // including a partially written file.
                        if (File.Exists(szTempFileName))
                        {
                            File.Delete(szTempFileName);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                pError.SetError(e);
                Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
                // Setup failures, such as an invalid proxy URI, keep their error in pError, unlike
                // the download failure handled in the inner catch.
                a_bIsProxyAvailability = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return pError;
        }
        /// <summary>
        /// Produces a name of the form index_DD_MM_YYYY-hh_mm_ss_fff_N.txt, where N is a random
        /// number.
        /// </summary>
        protected Error BuildRandomTempFileName(ref String a_szTargetTempFileName)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error pError = new Error();
            DateTime CurrentTime = DateTime.MinValue;
            String szTimeStamp = null;
            Int32 iRandomKey = 0;
            try
            {
                // A new Random is created on each call and seeded from the system clock.
                Random pRand = new Random();
                CurrentTime = DateTime.Now;
                // The upper bound is exclusive, so N ranges from 0 to
                // PROXY_AVAILABILITY_MAX_RANDOM_VALUE minus 1.
                iRandomKey = pRand.Next(0, ApplicationDefinitions.PROXY_AVAILABILITY_MAX_RANDOM_VALUE);

                // Zero-padded fields (two digits for day, month, hour, minute and second, four for
                // year, three for milliseconds) together with the random number make collisions
                // between temp files unlikely.
                szTimeStamp = String.Format("{0:00}_{1:00}_{2:0000}-{3:00}_{4:00}_{5:00}_{6:000}", CurrentTime.Day,
                                                                                                   CurrentTime.Month,
                                                                                                   CurrentTime.Year,
                                                                                                   CurrentTime.Hour,
                                                                                                   CurrentTime.Minute,
                                                                                                   CurrentTime.Second,
                                                                                                   CurrentTime.Millisecond);

                a_szTargetTempFileName = String.Format("{0}_{1}_{2}.txt", "index", szTimeStamp, iRandomKey);
                Log4cplus.INFO_LogMessage(String.Format("Random Temp File Name {0}", a_szTargetTempFileName));
            }
            catch (Exception e)
            {
                pError.SetError(e);
                Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return pError;
        }
        /// <summary>
        /// a_pWebProxy is assigned only in the system-proxy branch or when a custom proxy is fully
        /// built; otherwise it keeps whatever value the caller passed in, so callers should
        /// initialise it. Having no proxy configured is not an error.
        /// </summary>
        public Error BuildProxyObjectHelper(NetworkParameters a_pNetworkParameters, ref IWebProxy a_pWebProxy)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error pError = new Error();
            NetworkCredential pNetCredentials = null;
            WebProxy pWebProxy = null;
            String szPassword = String.Empty;

            try
            {
                //Build IE7/8 Proxy Using option
                if (a_pNetworkParameters.UseSystemProxySetting == 1)
                {
                    // The system proxy may be null; that case only logs a warning and is not
                    // reported as an error.
                    a_pWebProxy = WebRequest.GetSystemWebProxy();
                    if (a_pWebProxy != null)
                    {
                        Log4cplus.INFO_LogMessage("Info: The Agent configured to use system web proxy");
                    }
                    else
                    {
                        Log4cplus.WARN_LogMessage("The Agent configured to use system web proxy but the system not have any proxy setting");
                    }
                }
                else if (a_pNetworkParameters.ProxyPort <= 0 ||
                         a_pNetworkParameters.ProxyPort > ushort.MaxValue)
                {
                    // A port outside 1..65535, such as 0 or 70000, means no custom proxy is built.
                    Log4cplus.DEBUG_LogMessage("Proxy setting was not provided");
                }
                else if (String.IsNullOrEmpty(a_pNetworkParameters.ProxyAddress) || a_pNetworkParameters.ProxyAddress.Length < 1)
                {
                    // An empty or null address also means no custom proxy is built, and the
                    // returned Error stays successful.
                    Log4cplus.DEBUG_LogMessage("Proxy setting was not provided");
                }
                else
                {
                    pWebProxy = new WebProxy(a_pNetworkParameters.ProxyAddress, a_pNetworkParameters.ProxyPort);

                    if (pWebProxy != null)
                    {
                        Log4cplus.INFO_LogMessage(String.Format("The Agent configured to use custom proxy setting, Address: {0}, Port: {1}", a_pNetworkParameters.ProxyAddress, a_pNetworkParameters.ProxyPort));

                        // Requests to local addresses go directly instead of through the proxy.
                        pWebProxy.BypassProxyOnLocal = true;

                        //Build Network Credentials
                        if (!String.IsNullOrEmpty(a_pNetworkParameters.ProxyUserName) &&
                            !String.IsNullOrEmpty(a_pNetworkParameters.ProxyPassword))
                        {
                            // The configured password is in the Base64 Triple DES form from
                            // EncryptProxyPassword, so it must be decrypted before use.
                            pError = DecryptProxyPassword(a_pNetworkParameters.ProxyPassword, ref szPassword);
                            if (!pError.Success)
                            {
                                Log4cplus.ERROR_LogMessage("Error: Failed to decrypt proxy password");
                                // On a decrypt failure the proxy is discarded, pError carries the
                                // failure and a_pWebProxy is left unchanged.
                                pWebProxy = null;
                            }
                            else
                            {
                                pNetCredentials = new NetworkCredential(a_pNetworkParameters.ProxyUserName, szPassword);
                                if (pNetCredentials != null)
                                {
                                    Log4cplus.DEBUG_LogMessage(String.Format("Using proxy credential, User name: {0}", a_pNetworkParameters.ProxyUserName));
                                    pWebProxy.Credentials = pNetCredentials;
                                }
                                else
                                {
                                    pError.SetError(0, "Failed to create \"NetworkCredential\" object");
                                    Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
                                    pWebProxy = null;
                                }
                            }
                        }
                        if (pWebProxy != null)
                        {
                            // Only a proxy that survived the credential step is handed out to the
                            // caller.
                            a_pWebProxy = pWebProxy;
                        }
                    }
                    else
                    {
                        pError.SetError(0, "Failed to create \"WebProxy\" object");
                        Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
                    }
                }
            }
            catch (Exception e)
            {
                pError.SetError(e);
                Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return pError;
        }
        /// <summary>
        /// Reverses EncryptProxyPassword by decoding the Base64 text, decrypting it with Triple DES
        /// and reading the bytes as UTF-16. On any failure a_szProxyPassword keeps its previous
        /// value.
        /// </summary>
        public Error DecryptProxyPassword(String a_szBase64EncryptedProxyPassword, ref String a_szProxyPassword)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error pError = new Error();
            Byte[] pbyteEncryptedProxyPassword = null;
            Byte[] pbyteKeyForDecrypt = null;
            Byte[] pbyteRawProxyPasswod = null;
            TripleDESCryptoServiceProvider pTripleDES = null;
            ICryptoTransform pCryptoTransform = null;
            try
            {
                // Invalid Base64 throws FormatException, which the catch below turns into an
                // error.
                pbyteEncryptedProxyPassword = Convert.FromBase64String(a_szBase64EncryptedProxyPassword);
                pbyteKeyForDecrypt = Encoding.ASCII.GetBytes(m_szProxyPasswordKey);
                using (pTripleDES = new TripleDESCryptoServiceProvider())
                {
                    // The mode, padding and key must match EncryptProxyPassword exactly, or the
                    // output will not decode to the original text.
                    pTripleDES.Mode = CipherMode.ECB;
                    pTripleDES.Padding = PaddingMode.PKCS7;
                    pTripleDES.Key = pbyteKeyForDecrypt;
                    using (pCryptoTransform = pTripleDES.CreateDecryptor())
                    {
                        // A wrong key or corrupted ciphertext normally fails the PKCS7 padding
                        // check and throws CryptographicException, which is caught below.
                        pbyteRawProxyPasswod = pCryptoTransform.TransformFinalBlock(pbyteEncryptedProxyPassword, 0, pbyteEncryptedProxyPassword.Length);
                    }
                }
                // The bytes are read as UTF-16 because EncryptProxyPassword encodes the password
                // with Encoding.Unicode.
                a_szProxyPassword = Encoding.Unicode.GetString(pbyteRawProxyPasswod);
            }
            catch (Exception e)
            {
                pError.SetError(e);
                Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return pError;
        }
        /// <summary>
        /// Example: the password "ab" becomes 4 UTF-16 bytes, PKCS7 pads them to one 8-byte block,
        /// giving 8 ciphertext bytes and 12 Base64 characters.
        /// </summary>
        public Error EncryptProxyPassword(String a_szProxyPassword, ref String a_szBase64EncryptedProxyPassword)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error pError = new Error();
            Byte[] pbyteRawProxyPasswod = null;
            Byte[] pbyteKeyForEncrypt = null;
            Byte[] pbyteEncryptedProxyPassword = null;
            TripleDESCryptoServiceProvider pTripleDES = null;
            ICryptoTransform pCryptoTransform = null;

            try
            {
                pbyteKeyForEncrypt = Encoding.ASCII.GetBytes(m_szProxyPasswordKey);
                // A null password throws ArgumentNullException, which is caught, and the output
                // parameter keeps its previous value.
                pbyteRawProxyPasswod = Encoding.Unicode.GetBytes(a_szProxyPassword);
                using (pTripleDES = new TripleDESCryptoServiceProvider())
                {
                    pTripleDES.Mode = CipherMode.ECB;
                    pTripleDES.Padding = PaddingMode.PKCS7;
                    pTripleDES.Key = pbyteKeyForEncrypt;
                    using (pCryptoTransform = pTripleDES.CreateEncryptor())
                    {
                        pbyteEncryptedProxyPassword = pCryptoTransform.TransformFinalBlock(pbyteRawProxyPasswod, 0, pbyteRawProxyPasswod.Length);
                    }
                }
                // Base64 lets the ciphertext be held as a string.
                a_szBase64EncryptedProxyPassword = Convert.ToBase64String(pbyteEncryptedProxyPassword);
            }
            catch (Exception e)
            {
                pError.SetError(e);
                Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return pError;
        }



    }
}
