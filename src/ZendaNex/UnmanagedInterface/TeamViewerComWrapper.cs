/*
 * Loads FenbeRexUnmangedUtilities.dll from beside the executing assembly and binds four exports.
 * It uses them to create, query, configure and free one native instance, held as an opaque
 * pointer. Init must run first: it loads the library, creates the instance from a token, and sets
 * the initialized flag only when both steps succeed. GetTeamViewerClientID and
 * SetTeamViewerPassword call through that pointer, and the password is decrypted first. Dispose
 * releases the instance through the library's own free export before unloading the library, and
 * the finalizer calls Dispose.
 */
using System;
using System.Text;
using FenbeRex.ZendaNex.Error;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;


namespace FenbeRex.ZendaNex.UnmanagedInterface
    {
    public class TeamViewerComWrapper : IDisposable
        {

        public TeamViewerComWrapper()
            {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
            }

        /// <summary>
        /// Dispose checks for zero handles, so this does nothing after an explicit Dispose.
        /// </summary>
        ~TeamViewerComWrapper()
            {
            Log4cplus.DEBUG_LogMessage("Enter");

            Dispose();

            Log4cplus.DEBUG_LogMessage("Leave");
            }

        /// <summary>
        /// The create export takes a UTF-16 token pointer and returns an instance pointer, zero on
        /// failure. The other exports take that pointer first, and those returning int use 1 for
        /// success.
        /// </summary>
        protected delegate IntPtr CreateTeamViewerComWrapperInterfaceDelegate(IntPtr a_TeamViewerToken);
        protected delegate void FreeTeamViewerComWrapperInterfacDelegate(IntPtr a_TeamViewerComWrapperInterface);
        protected delegate int GetTeamViewerClientIdDelegate(IntPtr a_TeamViewerComWrapperInterface, ref int a_TeamViewerClientID);
        protected delegate int SetTeamViewerPasswordDelegate(IntPtr a_TeamViewerComWrapperInterface, IntPtr a_Password);

        /// <summary>
        /// Each step checks its own handle. If the library is loaded but creating the instance
        /// failed, a retry skips loading and tries creation again. A call after success only logs.
        /// </summary>
        public Error.Error Init(String a_Token)
            {
            Error.Error l_Error = new Error.Error();

            Log4cplus.DEBUG_LogMessage("Enter");

            try
                {
                if (m_IsInitialized == true)
                    {
                    Log4cplus.DEBUG_LogMessage("The object already initialize");
                    }
                else
                    {
                    l_Error = InitUnmangedUtilities();
                    if (l_Error.Success == false)
                        {
                        Log4cplus.ERROR_LogMessage("Failed to prepare team viewer unmanaged component");
                        }
                    else
                        {
                        l_Error = CreateTeamViewerComInstance(a_Token);

                        if (l_Error.Success == false)
                            {
                            Log4cplus.ERROR_LogMessage("Failed to create team viewer com instance");
                            }
                        else
                            {
                            m_IsInitialized = true;
                            }
                        }
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            }

        /// <summary>
        /// Loads the library and binds all four exports. A non-zero handle means it is already
        /// loaded, and the method then returns without binding again. A load failure stores the
        /// code from GetLastError in the Error.
        /// </summary>
        protected Error.Error InitUnmangedUtilities()
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_Error = new Error.Error();
            String l_Path = null;
            IntPtr l_ProcAddress = IntPtr.Zero;

            try
                {
                if (m_pUnmangedUtilitiesInstance != IntPtr.Zero)
                    {
                    Log4cplus.DEBUG_LogMessage("Unmanaged utilities library was already initialized");
                    }
                else
                    {
                    l_Path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), 
                                "FenbeRexUnmangedUtilities.dll");
                    m_pUnmangedUtilitiesInstance = ExternCalls.LoadLibrary(l_Path);

                    if(m_pUnmangedUtilitiesInstance == IntPtr.Zero)
                        {
                        l_Error.SetError((int)ExternCalls.GetLastError(), String.Format("Failed to load {0} library", l_Path));
                        Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                        }
                    else
                        {
                        l_ProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "CreateTeamViewerComWrapperInterface");
                        m_CreateTeamViewerComWrapperInterfaceProc = (CreateTeamViewerComWrapperInterfaceDelegate)Marshal.GetDelegateForFunctionPointer(l_ProcAddress, typeof(CreateTeamViewerComWrapperInterfaceDelegate));

                        // All four exports are bound together; any missing one throws, and the
                        // library is freed so that a later Init loads and binds it again.
                        l_ProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "FreeInstanceTeamViewer");
                        m_FreeTeamViewerComWrapperInterfacProc = (FreeTeamViewerComWrapperInterfacDelegate)Marshal.GetDelegateForFunctionPointer(l_ProcAddress, typeof(FreeTeamViewerComWrapperInterfacDelegate));

                        l_ProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "GetTeamViewerClientID");
                        m_GetTeamViewerClientIdProc = (GetTeamViewerClientIdDelegate)Marshal.GetDelegateForFunctionPointer(l_ProcAddress, typeof(GetTeamViewerClientIdDelegate));

                        l_ProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "SetTeamViewerPassword");
                        m_SetTeamViewerPasswordProc = (SetTeamViewerPasswordDelegate)Marshal.GetDelegateForFunctionPointer(l_ProcAddress, typeof(SetTeamViewerPasswordDelegate));

                        }
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                if (m_pUnmangedUtilitiesInstance != IntPtr.Zero)
                    {
                    ExternCalls.FreeLibrary(m_pUnmangedUtilitiesInstance);
                    m_pUnmangedUtilitiesInstance = IntPtr.Zero;
                    }
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            } 

        /// <summary>
        /// Creates the native instance once. If m_TeamViewerComWrapper is already non-zero, this
        /// only logs a warning and returns the Error unchanged.
        /// </summary>
        protected Error.Error CreateTeamViewerComInstance(String a_Token)
            {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error l_Error = new Error.Error();
            IntPtr l_Token = IntPtr.Zero;

            try
                {
                if (m_TeamViewerComWrapper != IntPtr.Zero)
                    {
                    Log4cplus.WARN_LogMessage("The team viewer com object already initialized");
                    }
                else
                    {
                    // The token copy is freed in finally right after the create call, so the
                    // native side must copy anything it keeps from it.
                    l_Token = Marshal.StringToCoTaskMemUni(a_Token);
                    // This delegate is bound before this point because Init calls this method only
                    // after InitUnmangedUtilities succeeded.
                    m_TeamViewerComWrapper = m_CreateTeamViewerComWrapperInterfaceProc(l_Token);

                    if(m_TeamViewerComWrapper == IntPtr.Zero)
                        {
                        l_Error.SetError(0, "Failed to generate team viewer com interface");
                        Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                        }
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }
            finally
                {
                if (l_Token != IntPtr.Zero)
                    {
                    Marshal.FreeCoTaskMem(l_Token);
                    }
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            }

        /// <summary>
        /// The native export writes the client ID through the ref parameter. The guard checks the
        /// instance pointer, which is non-zero only between a successful create and Dispose.
        /// </summary>
        public Error.Error GetTeamViewerClientID(ref int a_TeamViewerClientID)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_Error = new Error.Error();
            try
                {
                if (m_TeamViewerComWrapper == IntPtr.Zero)
                    {
                    l_Error.SetError(0, "The team viewer com object is not initialized");
                    Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                    }
                else if(m_GetTeamViewerClientIdProc(m_TeamViewerComWrapper, ref a_TeamViewerClientID) != 1)
                    {
                    l_Error.SetError(0, "Failed to get team viewer client id");
                    Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            }

        /// <summary>
        /// a_Password arrives encrypted. EncryptionUtilities decrypts it using UTF-8, and only the
        /// clear text reaches the native setter. If decryption fails, its Error is returned and the
        /// native call is skipped.
        /// </summary>
        public Error.Error SetTeamViewerPassword(String a_Password)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_Error = new Error.Error();
            IntPtr l_Password = IntPtr.Zero;
            String l_ClearTextPassword = null;

            try
                {
                if (m_TeamViewerComWrapper == IntPtr.Zero)
                    {
                    l_Error.SetError(0, "The team viewer com object is not initialized");
                    Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                    }
                else
                    {
                    EncryptionUtilities l_EncryptionUtilities = new EncryptionUtilities();

                    l_Error = l_EncryptionUtilities.DecryptString(a_Password, ref l_ClearTextPassword, Encoding.UTF8);
                    if (l_Error.Success == false)
                        {
                        Log4cplus.ERROR_LogMessage("Failed to decrypt the team viewer password");
                        }
                    else
                         {
                        // The clear text is copied to COM task memory as UTF-16 and freed in
                        // finally, whether the native call succeeds, fails or throws.
                        l_Password = Marshal.StringToCoTaskMemUni(l_ClearTextPassword);
                        if (m_SetTeamViewerPasswordProc(m_TeamViewerComWrapper, l_Password) != 1)
                           {
                            l_Error.SetError(0, "Failed to set team viewer password");
                            Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                            }
                        }
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }
            finally
                {
                if (l_Password != IntPtr.Zero)
                    {
                    Marshal.FreeCoTaskMem(l_Password);
                    }
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            }

        /// <summary>
        /// The free export lives inside the library, so the instance is released before FreeLibrary
        /// unloads it; the reverse order would call into unloaded code. Both handles are zeroed, so
        /// repeated calls do nothing.
        /// </summary>
        public void Dispose()
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_Error = new Error.Error();

            try
                {
                if (m_TeamViewerComWrapper != IntPtr.Zero)
                    {
                    m_FreeTeamViewerComWrapperInterfacProc(m_TeamViewerComWrapper);
                    m_TeamViewerComWrapper = IntPtr.Zero;
                    }

                if (m_pUnmangedUtilitiesInstance != IntPtr.Zero)
                    {
                    // Resetting the flag makes Init load the library and create the wrapper again.
                    ExternCalls.FreeLibrary(m_pUnmangedUtilitiesInstance);
                    m_pUnmangedUtilitiesInstance = IntPtr.Zero;
                    m_IsInitialized = false;
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }


            Log4cplus.DEBUG_LogMessage("Leave");
            }

        /// <summary>
        /// Set by InitUnmangedUtilities and usable only while m_pUnmangedUtilitiesInstance is
        /// non-zero.
        /// </summary>
        protected CreateTeamViewerComWrapperInterfaceDelegate m_CreateTeamViewerComWrapperInterfaceProc;
        protected FreeTeamViewerComWrapperInterfacDelegate m_FreeTeamViewerComWrapperInterfacProc;
        protected GetTeamViewerClientIdDelegate m_GetTeamViewerClientIdProc;
        protected SetTeamViewerPasswordDelegate m_SetTeamViewerPasswordProc;

        /// <summary>
        /// Library handle from LoadLibrary; zero means not loaded.
        /// </summary>
        protected IntPtr m_pUnmangedUtilitiesInstance = IntPtr.Zero;
        /// <summary>
        /// Opaque instance pointer from the create export. Zero means no instance, and this pointer
        /// gates the client-ID and password calls.
        /// </summary>
        protected IntPtr m_TeamViewerComWrapper = IntPtr.Zero;
        /// <summary>
        /// True only after both the library load and instance creation succeeded; Dispose clears it
        /// together with the library handle.
        /// </summary>
        protected bool m_IsInitialized = false;
        }
    
    }
