using System;
using Microsoft.Win32;

namespace FenbeRex.ZendaNex.UnmanagedInterface
{
    /// <summary>
    /// Registry access across the WOW64 views.
    /// </summary>
    public static class ExternalCallRegistry
    {
        /// <summary>
        /// Opens the HKLM key at a_Path in the 64-bit registry view, writable.
        /// </summary>
        public static Error.Error OpenRegistryWow(string a_Path, ref RegistryKey a_RegistryKey)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error error = new Error.Error();
            try
            {
                using (RegistryKey pBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    a_RegistryKey = pBaseKey.OpenSubKey(a_Path, true);
                }
                if (a_RegistryKey == null)
                {
                    error.SetError(0, string.Format("Failed to open registry key HKLM\\{0} in the 64 bit view", a_Path));
                    Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
                }
            }
            catch (Exception e)
            {
                error.SetError(e);
                Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return error;
        }
    }
}
