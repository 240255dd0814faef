using System;
using System.Security.Cryptography;
using System.Text;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.ZendaNex
{
    /// <summary>
    /// Decrypts the secrets the server sends (licences, passwords): base64 of 3DES ECB with PKCS7
    /// padding, under the key that ExamineProxyAvailabilityHelper encrypts proxy passwords with.
    /// </summary>
    public class EncryptionUtilities
    {
        /// <summary>
        /// Decrypts a string that was encoded as Unicode before encryption.
        /// </summary>
        public Error.Error DecryptString(string a_szBase64EncryptedString, ref string a_szClearText)
        {
            return DecryptString(a_szBase64EncryptedString, ref a_szClearText, Encoding.Unicode);
        }

        /// <summary>
        /// Decrypts a string that was encoded with a_Encoding before encryption.
        /// </summary>
        public Error.Error DecryptString(string a_szBase64EncryptedString, ref string a_szClearText, Encoding a_Encoding)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error pError = new Error.Error();
            try
            {
                byte[] pbyteEncrypted = Convert.FromBase64String(a_szBase64EncryptedString);
                using (TripleDESCryptoServiceProvider pTripleDES = new TripleDESCryptoServiceProvider())
                {
                    pTripleDES.Mode = CipherMode.ECB;
                    pTripleDES.Padding = PaddingMode.PKCS7;
                    pTripleDES.Key = Encoding.ASCII.GetBytes(new ExamineProxyAvailabilityHelper().m_szProxyPasswordKey);
                    using (ICryptoTransform pCryptoTransform = pTripleDES.CreateDecryptor())
                    {
                        a_szClearText = a_Encoding.GetString(pCryptoTransform.TransformFinalBlock(pbyteEncrypted, 0, pbyteEncrypted.Length));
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
    }
}
