/*
 * Loads a native toast-notification library at run time and exposes its exports to managed code.
 * Init loads the DLL from the directory of the executing assembly and binds its exports to the
 * delegate fields. The other instance methods call through those delegates, so Init must succeed
 * first. The shortcut and toast wrappers marshal each string to a UTF-16 CoTaskMem buffer, call
 * the export, treat a FalseC result as failure and free the buffers in a finally block. The two
 * static methods only query the Windows version and need no Init, and Dispose closes open
 * notifications before unloading the library.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using FenbeRex.ZendaNex.NotificationData;

namespace FenbeRex.ZendaNex.UnmanagedInterface.ToastNotificationsEngineUtilities
{
    public class ToastNotificationsEngineUtilities : IDisposable
    {
        /// <summary>
        /// Module handle from LoadLibrary; nonzero means the library is loaded and Dispose has work
        /// to do.
        /// </summary>
        private IntPtr m_Inst = System.IntPtr.Zero;

        #region Exported From Library Members Delegates
        /// <summary>
        /// Signature of the InstallShortcutInStartMenu export. Each IntPtr points to a UTF-16
        /// string or is Zero, the refresh flag is passed as a BooleanResultCodeE value, and the
        /// Int32 result is compared with FalseC.
        /// </summary>
        protected delegate Int32 InstallShortcutInStartMenuDelegate(
            IntPtr a_szShortcutPath,
            IntPtr a_szIConeFileName,
            IntPtr a_szTargetPath,
            IntPtr a_szWorkingPath,
            IntPtr a_szArguments,
            Int32 a_HotKey,
            Int32 a_bRefreshIcons,
            IntPtr a_AppID);
        private InstallShortcutInStartMenuDelegate m_InstallShortcutInStartMenuProc = null;

        /// <summary>
        /// Takes the command ID as an integer, pointers to the toast XML and app ID strings, and a
        /// native function pointer made from a NotificationCallback.
        /// </summary>
        protected delegate Int32 ShowToastNotificationsMessageWithUserInteractionDelegate(
            Int32 a_CommandID,
            IntPtr a_ToastNotificationsXml,
            IntPtr a_AppID,
            IntPtr a_NotificationCallback);
        private ShowToastNotificationsMessageWithUserInteractionDelegate m_ShowToastNotificationsMessageWithUserInteractionProc = null;

        protected delegate Int32 CloseToastNotificationsDelegate();
        private CloseToastNotificationsDelegate m_CloseToastNotificationsProc = null;

        protected delegate void FreeBufferDelegate(
            IntPtr a_pBuffer);
        private FreeBufferDelegate m_FreeBufferProc = null;

        /// <summary>
        /// Signature of the callback whose function pointer ShowInteractiveToastNotification hands
        /// to the native library, receiving a notification ID and a pointer to the reply.
        /// </summary>
        public delegate void NotificationCallback(
            Int32 a_NotificationID,
            IntPtr a_NotificationReply);
        #endregion Exported From Library Members Delegates

        public ToastNotificationsEngineUtilities()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// Finalization path; Dispose does nothing once m_Inst is Zero, so this is a no-op after an
        /// explicit Dispose.
        /// </summary>
        ~ToastNotificationsEngineUtilities()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Dispose();

            Log4cplus.DEBUG_LogMessage("Leave");
        }
        
        /// <summary>
        /// Returns false when the library cannot be loaded or when any binding throws. A missing
        /// export makes GetProcAddress return Zero, and GetDelegateForFunctionPointer throws on a
        /// Zero pointer. The catch then returns false, but m_Inst stays loaded and the delegates
        /// bound before the failure stay set, so Dispose still frees the library.
        /// </summary>
        public virtual bool Init()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bRetVal = true;

            string szFullDllPath = null;

            IntPtr pProcAddress = System.IntPtr.Zero;

            try
            {
                // load the toast notifications dll(it must be in the same place as this dll)
                szFullDllPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "FenbeRexToastNotificationsEngineUtilities.dll");
                m_Inst = ExternCalls.LoadLibrary(szFullDllPath);
                if (System.IntPtr.Zero == m_Inst)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to load library {0}, System Error {1}", szFullDllPath, ExternCalls.GetLastError()));
                    bRetVal = false;
                }
                else
                {
                    // InstallShortcutInStartMenu
                    pProcAddress = ExternCalls.GetProcAddress(m_Inst, "InstallShortcutInStartMenu");
                    m_InstallShortcutInStartMenuProc = (InstallShortcutInStartMenuDelegate)Marshal.GetDelegateForFunctionPointer(
                        pProcAddress,
                        typeof(InstallShortcutInStartMenuDelegate));

                    // ShowToastNotificationsMessageWithUserInteraction
                    pProcAddress = ExternCalls.GetProcAddress(m_Inst, "ShowToastNotificationsMessageWithUserInteraction");
                    m_ShowToastNotificationsMessageWithUserInteractionProc = (ShowToastNotificationsMessageWithUserInteractionDelegate)Marshal.GetDelegateForFunctionPointer(
                         pProcAddress,
                         typeof(ShowToastNotificationsMessageWithUserInteractionDelegate));

                    // CloseToastNotifications
                    pProcAddress = ExternCalls.GetProcAddress(m_Inst, "CloseToastNotifications");
                    m_CloseToastNotificationsProc = (CloseToastNotificationsDelegate)Marshal.GetDelegateForFunctionPointer(
                         pProcAddress,
                         typeof(CloseToastNotificationsDelegate));

                    // FreeBuffer
                    pProcAddress = ExternCalls.GetProcAddress(m_Inst, "FreeBuffer");
                    m_FreeBufferProc = (FreeBufferDelegate)Marshal.GetDelegateForFunctionPointer(
                        pProcAddress,
                        typeof(FreeBufferDelegate));
                }
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
                bRetVal = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return bRetVal;
        }

        /// <summary>
        /// Static check independent of Init: passes 10, 0, 0 to
        /// SystemTools.IsWindowsVersionOrGreater and reports its answer; an exception from that
        /// call is logged and reported as false.
        /// </summary>
        public static bool IsToastNotificationsSupported()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bRetVal = true;

            try
            {
                bRetVal = SystemTools.IsWindowsVersionOrGreater(
                    10u,
                    0u,
                    0);
                if (bRetVal)
                {
                    Log4cplus.INFO_LogMessage(string.Format("Info: The running windows is windows 10 or greater"));
                }
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
                bRetVal = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return bRetVal;
        }

        /// <summary>
        /// Same pattern as IsToastNotificationsSupported, with 6, 3, 0 as the version arguments.
        /// </summary>
        public static bool IsRunningWindows8OrGreater()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bRetVal = true;

            try
            {
                bRetVal = SystemTools.IsWindowsVersionOrGreater(
                    6u,
                    3u,
                    0);
                if (bRetVal)
                {
                    Log4cplus.INFO_LogMessage(string.Format("Info: The running windows is windows 8 or greater"));
                }
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
                bRetVal = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return bRetVal;
        }

        /// <summary>
        /// Requires a successful Init; otherwise the delegate is null and the call throws, which is
        /// caught and returned as false. Every string is copied to CoTaskMem as UTF-16.
        /// StringToCoTaskMemUni returns Zero for a null string, and the icon file name is also left
        /// Zero when empty, so the native side receives Zero for those values. Any native result
        /// other than FalseC counts as success.
        /// </summary>
        public bool InstallShortcutInStartMenu(
            string a_szShortcutPath,
            string a_szIConeFileName,
            string a_szTargetPath,
            string a_szWorkingPath,
            string a_szArguments,
            Int32 a_HotKey,
            bool a_bRefreshIcons,
            string a_AppID)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bRetVal = true;

            IntPtr pszShortcutPath = System.IntPtr.Zero;
            IntPtr pszIconFileName = System.IntPtr.Zero;
            IntPtr pszTargetPath = System.IntPtr.Zero;
            IntPtr pszWorkingPath = System.IntPtr.Zero;
            IntPtr pszArguments = System.IntPtr.Zero;
            IntPtr pszAppID = System.IntPtr.Zero;
            // Starts as FalseC and becomes TrueC only when a_bRefreshIcons is set, turning the
            // bool into the Int32 the export expects.
            Int32 iRefreshIcons = (Int32)ZendaNexConstants.BooleanResultCodeE.FalseC;

            try
            {
                pszShortcutPath = Marshal.StringToCoTaskMemUni(a_szShortcutPath);
                pszTargetPath = Marshal.StringToCoTaskMemUni(a_szTargetPath);
                pszWorkingPath = Marshal.StringToCoTaskMemUni(a_szWorkingPath);
                pszArguments = Marshal.StringToCoTaskMemUni(a_szArguments);
                pszAppID = Marshal.StringToCoTaskMemUni(a_AppID);
                if (!string.IsNullOrEmpty(a_szIConeFileName))
                {
                    pszIconFileName = Marshal.StringToCoTaskMemUni(a_szIConeFileName);
                }

                if (a_bRefreshIcons)
                {
                    iRefreshIcons = (Int32)ZendaNexConstants.BooleanResultCodeE.TrueC;
                }

                // calls the function
                if ((Int32)ZendaNexConstants.BooleanResultCodeE.FalseC  ==
                    m_InstallShortcutInStartMenuProc(
                        pszShortcutPath,
                        pszIconFileName,
                        pszTargetPath,
                        pszWorkingPath,
                        pszArguments,
                        a_HotKey,
                        iRefreshIcons,
                        pszAppID))
                {
                    Log4cplus.ERROR_LogMessage("Error: Failed to install shortcut in start menu");
                    bRetVal = false;
                }
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
                bRetVal = false;
            }
            finally
            {
                #region Cleanup Buffers
                // deallocate unmanaged buffer if allocated
                if (pszShortcutPath != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszShortcutPath);
                }

                // deallocate unmanaged buffer if allocated
                if (pszIconFileName != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszIconFileName);
                }

                // deallocate unmanaged buffer if allocated
                if (pszTargetPath != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszTargetPath);
                }

                // deallocate unmanaged buffer if allocated
                if (pszWorkingPath != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszWorkingPath);
                }

                // deallocate unmanaged buffer if allocated
                if (pszArguments != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszArguments);
                }

                // deallocate unmanaged buffer if allocated
                if (pszAppID != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszAppID);
                }

                #endregion Cleanup Buffers
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return bRetVal;
        }

        /// <summary>
        /// Calls the CloseToastNotifications export and ignores its Int32 result; only an
        /// exception, such as calling the null delegate before Init, makes it return false.
        /// </summary>
        public bool CloseAllNotifications()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bRetVal = true;

            try
            {
                m_CloseToastNotificationsProc();

            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
                bRetVal = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return bRetVal;
        }

        /// <summary>
        /// Builds the toast XML from the notification data for the given command ID, then shows it.
        /// The same command ID string is converted with Convert.ToInt32: "42" becomes 42, a null
        /// string becomes 0, and non-numeric text throws FormatException, which is caught and
        /// returned as false. A failed XML build skips the native call and returns false.
        /// </summary>
        public bool ShowInteractiveToastNotification(
            string a_AppIDString,
            string a_CommandID,
            BaseNotificationData a_BaseNotificationData,
            NotificationCallback a_NotificationCallback)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bRetVal = true;

            string szToastNotificationsXml = null;

            IntPtr pszAppID = System.IntPtr.Zero;
            IntPtr pszToastNotificationXml = System.IntPtr.Zero;
            IntPtr pNotificationCallback = System.IntPtr.Zero;
 
            try 
            {
                // build the notifications xml
                bRetVal = a_BaseNotificationData.BuildToastNotificationsXml(a_CommandID, ref szToastNotificationsXml);
                if (!bRetVal)
                {
                    Log4cplus.ERROR_LogMessage("Error: Failed to build toast notifications xml");
                }
                else
                {
                    pszAppID = Marshal.StringToCoTaskMemUni(a_AppIDString);
                    pszToastNotificationXml = Marshal.StringToCoTaskMemUni(szToastNotificationsXml);

                    // GetFunctionPointerForDelegate needs no matching free, so only the two string
                    // buffers are released below. The callback pointer stays valid only while the
                    // caller keeps a_NotificationCallback itself reachable.
                    pNotificationCallback = Marshal.GetFunctionPointerForDelegate(a_NotificationCallback);

                    if ((Int32)ZendaNexConstants.BooleanResultCodeE.FalseC == m_ShowToastNotificationsMessageWithUserInteractionProc(
                            System.Convert.ToInt32(a_CommandID),
                            pszToastNotificationXml,
                            pszAppID,
                            pNotificationCallback))
                    {
                        Log4cplus.ERROR_LogMessage("Error: Failed to show  toast notifications");
                        bRetVal = false;
                    }
                }
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
                bRetVal = false;
            }
            finally
            {
                #region CleanUp Buffers
                if (pszAppID != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszAppID);
                }

                if (pszToastNotificationXml != System.IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pszToastNotificationXml);
                }

                #endregion CleanUp Buffers
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return bRetVal;

        }

        /// <summary>
        /// CloseAllNotifications runs before FreeLibrary because its delegate points into the
        /// library being unloaded. Resetting m_Inst afterwards makes a later call, including the
        /// finalizer's, do nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_Inst != System.IntPtr.Zero)
            {
                this.CloseAllNotifications();

                ExternCalls.FreeLibrary(m_Inst);
                m_Inst = System.IntPtr.Zero;
            }
        }
    } // class ToastNotificationsEngineUtilities
} // namespace
