/*
 * Wraps a native named-pipe library that is loaded at run time from a DLL beside the executing
 * assembly, binding each export to a delegate and exposing it as a method that logs and returns an
 * Error rather than throwing. Init must run first; it sets the shared flag that every wrapper
 * checks before using its delegate, and Dispose clears it when the library is unloaded. A caller
 * creates a native pipe object, then creates a server pipe and waits for a client or connects as a
 * client, exchanges data, and finally deletes and releases the object. Message calls frame each
 * payload as a 4-byte length followed by the bytes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using FenbeRex.ZendaNex.Error; 
using System.IO; 

namespace FenbeRex.ZendaNex.UnmanagedInterface
{
    /// <summary>
    /// All public methods are virtual and report failure through their return value, catching
    /// exceptions themselves, so callers must check the returned Error, bool or handle rather than
    /// rely on exceptions.
    /// </summary>
    public class UnmanagedNamePipeUtility : IDisposable
    {

        #region Local Data memebers

        /// <summary>
        /// Set true only at the very end of a fully successful Init, and set back to false by the
        /// Init catch block and by Dispose; every wrapper refuses to call into the library while it
        /// is false.
        /// </summary>
        protected bool m_bIsInstall;
        /// <summary>
        /// Module handle returned by LoadLibrary; it stays set even when Init later fails while
        /// binding exports, so Dispose is still needed to free the library in that case.
        /// </summary>
        protected IntPtr m_hPipeLibrary = IntPtr.Zero;
        /// <summary>
        /// Delegates bound in Init to the library's exports; they point into the loaded module and
        /// are only valid while m_hPipeLibrary is loaded.
        /// </summary>
        private CreateInstanceDelegate m_CreateInstanceProc;
        private ReleaseResourcesDelegate m_ReleaseResourcesProc;
        private CreatePipeDelegate m_CreatePipeProc;
        private ConnectToPipeServerDelegate m_oConnectToPipeServerProc;
        private WaitForConnectionDelegate m_oWaitForConnectionProc;
        private WriteToPipieDelegate m_oWriteToPipieProc;
        private ReadFromPipeDelegate m_oReadFromPipeProc;
        private DeletePipeDelegate m_oDeletePipeProc;
        private GetNamePipeHandleDelegate m_GetNamePipeHandleProc;

        #endregion Local Data member


        #region Constructor

        /// <summary>
        /// Does not load anything; the library is loaded and bound only when Init is called, so
        /// every wrapper reports "not initialized" until then.
        /// </summary>
        public UnmanagedNamePipeUtility()
        {
            Log4cplus.DEBUG_LogMessage("Enter");  
            m_hPipeLibrary = IntPtr.Zero;
            m_bIsInstall = false;
            Log4cplus.DEBUG_LogMessage("Leave");  
        }

        #endregion Constructor


        #region Private Data Member

        /// <summary>
        /// Each signature must match the native export it is bound to, because
        /// GetDelegateForFunctionPointer trusts the delegate type; the native pipe object travels
        /// as an opaque IntPtr created by CreateInstanceDelegate.
        /// </summary>
        private delegate IntPtr CreateInstanceDelegate();
        private delegate void ReleaseResourcesDelegate(IntPtr a_PipeInst);
        /// <summary>
        /// The name is passed as a pointer to UTF-16 memory prepared by the caller; bool values use
        /// the default delegate marshaling, a 4-byte Win32 BOOL.
        /// </summary>
        private delegate bool CreatePipeDelegate(IntPtr a_PipeInst, IntPtr a_szName, bool a_bSetPermissionsToEveryoneUser);
        private delegate bool WaitForConnectionDelegate(IntPtr a_PipeInst);
        private delegate bool ConnectToPipeServerDelegate(IntPtr a_PipeInst, IntPtr a_PipeName, uint a_dwMaxConnectionAttempts);
        private delegate bool WriteToPipieDelegate(IntPtr FenbeRexPipe, IntPtr a_pBuffer, uint a_dwBufferSize);
        private delegate bool ReadFromPipeDelegate(IntPtr FenbeRexPipe, IntPtr a_pBuffer, uint a_dwBufferSize);
        private delegate bool DeletePipeDelegate(IntPtr FenbeRexPipe);
        /// <summary>
        /// The native side writes the handle into the ref argument instead of returning it.
        /// </summary>
        private delegate void GetNamePipeHandleDelegate(IntPtr FenbeRexPipe, ref IntPtr a_PipeHandle);

        #endregion Private Data member


        #region Public Method

        /// <summary>
        /// Init the object will call this method for mapping local delegates to the unmananged library
        /// </summary>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error Init()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error oLastError = new Error.Error();
            string szPipeDllPath;
            IntPtr pProc = IntPtr.Zero;

            try
            {
                // A repeat call after a successful Init returns the fresh, untouched error object
                // without reloading the library or rebinding delegates.
                if (m_bIsInstall == true)
                {
                    Log4cplus.DEBUG_LogMessage("The unmanaged name pipe utility already initialized");
                    return oLastError;
                }

                // The DLL is looked up in the directory of the assembly containing this class, not
                // in the process working directory.
                szPipeDllPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "FenbeRexUnmangedUtilities.dll");

                m_hPipeLibrary = ExternCalls.LoadLibrary(szPipeDllPath);

                // A zero handle means the load failed; the error code taken from GetLastError is
                // stored with the full path so the report shows which file was tried.
                if (m_hPipeLibrary == IntPtr.Zero)
                {
                    oLastError.SetError((int)ExternCalls.GetLastError(), string.Format("Failed to Load Library {0}", szPipeDllPath));
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                Log4cplus.DEBUG_LogMessage(string.Format("The Library {0} loaded successfully", szPipeDllPath));

                pProc = IntPtr.Zero;
                // Each export is resolved by name; if one is missing GetProcAddress returns zero,
                // the delegate conversion then throws, and control ends in the catch block below
                // with the flag left false.
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "CreatePipeInstance");
                m_CreateInstanceProc = (CreateInstanceDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(CreateInstanceDelegate));
                GC.KeepAlive(m_CreateInstanceProc);

                pProc = IntPtr.Zero;
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "ReleasePipeResources");
                m_ReleaseResourcesProc = (ReleaseResourcesDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ReleaseResourcesDelegate));
                GC.KeepAlive(m_ReleaseResourcesProc);

                pProc = IntPtr.Zero;
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "CreateServerPipe");
                m_CreatePipeProc = (CreatePipeDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(CreatePipeDelegate));
                GC.KeepAlive(m_CreatePipeProc);

                pProc = IntPtr.Zero;
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "WaitForPipeConnection");
                m_oWaitForConnectionProc = (WaitForConnectionDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(WaitForConnectionDelegate));

                pProc = IntPtr.Zero;
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "ConnectToPipeServer");
                m_oConnectToPipeServerProc = (ConnectToPipeServerDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ConnectToPipeServerDelegate));
                GC.KeepAlive(m_oConnectToPipeServerProc);

                pProc = IntPtr.Zero;
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "PipeWrite");
                m_oWriteToPipieProc = (WriteToPipieDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(WriteToPipieDelegate));
                GC.KeepAlive(m_oWriteToPipieProc);

                pProc = IntPtr.Zero;
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "PipeRead");
                m_oReadFromPipeProc = (ReadFromPipeDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(ReadFromPipeDelegate));
                GC.KeepAlive(m_oReadFromPipeProc);

                pProc = IntPtr.Zero;
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "DeletePipe");
                m_oDeletePipeProc = (DeletePipeDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(DeletePipeDelegate));
                GC.KeepAlive(m_oDeletePipeProc);

                pProc = IntPtr.Zero;
                pProc = ExternCalls.GetProcAddress(m_hPipeLibrary, "GetNamePipeHandle");
                m_GetNamePipeHandleProc = (GetNamePipeHandleDelegate)Marshal.GetDelegateForFunctionPointer(pProc, typeof(GetNamePipeHandleDelegate));
                GC.KeepAlive(m_oDeletePipeProc);

                Log4cplus.DEBUG_LogMessage(string.Format("The unmanaged name pipe utility initialized successfully"));
                // Set only after all exports are bound, so a partial binding never counts as
                // initialized.
                m_bIsInstall = true;

            }
            catch (Exception oExc)
            {
                // Any exception, including a missing export, is turned into the returned error;
                // the library handle may remain loaded here and is released by Dispose.
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                m_bIsInstall = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;
        }


        /// <summary>
        /// Creaet an instance of unmanaged name pipe
        /// </summary>
        /// <param name="a_pPipeObject">If success return pointer to unmanaged pipe object else return NULL</param>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error CreateNamePipeUnmanagedObject(ref IntPtr a_pPipeObject)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error oLastError = new Error.Error();
            IntPtr pPipeObject = IntPtr.Zero;

            try
            {
                // Both the flag and the specific delegate are checked; on failure the out pointer
                // is cleared so the caller never holds a stale value.
                if (m_bIsInstall == false || m_CreateInstanceProc == null)
                {
                    oLastError.SetError(0, "The unmanaged name pipe utility is not initialize");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    a_pPipeObject = IntPtr.Zero;
                    return oLastError;
                }


                // The returned pointer is owned by the caller, who must pass it to the other pipe
                // methods and eventually to DeletePipe and ReleaseResources.
                a_pPipeObject = m_CreateInstanceProc();

                // The native factory signals failure with a null pointer; the error code is 0
                // because no system error is read.
                if (a_pPipeObject == IntPtr.Zero)
                {
                    oLastError.SetError(0, "Failed to create unmanaged pipe object");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    a_pPipeObject = IntPtr.Zero;
                    return oLastError;
                }

                Log4cplus.DEBUG_LogMessage("unmanaged name pipe object created successfully");

            }
            catch (Exception oExc)
            {
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;


        }//Eof CreateNamePipeUnmanagedObject


        /// <summary>
        /// Release the resources allocated bythe object
        /// </summary>
        /// <param name="a_pPipeObject">Pointer of the unamanged object</param>
        public virtual void ReleaseResources(IntPtr a_pPipeObject)
        {

            Log4cplus.DEBUG_LogMessage("Enter");

            string szModuleName = string.Empty;
            string szClassName = string.Empty;
            string szMethodName = string.Empty;

            try
            {
                // A zero pointer is treated as already released and the call becomes a logged
                // no-op, so releasing twice with a cleared pointer is harmless.
                if (a_pPipeObject == IntPtr.Zero)
                {
                    Log4cplus.INFO_LogMessage(string.Format("Warning: unmanaged name pipe already resources"));
                    return;
                }

                // After Dispose the flag is false, so objects not released before Dispose can no
                // longer be released through this method.
                if (m_bIsInstall == false || m_ReleaseResourcesProc == null)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Error: The unmanaged name pipe utility is not initialized"));
                    a_pPipeObject = IntPtr.Zero;
                    return;
                }

                // Hands the native object back to the library; after this the pointer must not be
                // used with any other method.
                m_ReleaseResourcesProc(a_pPipeObject);
                Log4cplus.INFO_LogMessage(string.Format("Info: unmanaged name pipe object release the resources successfully"));
            }
            catch (Exception oExc)
            {
                // Exceptions are only logged; the method returns normally whatever happens, so
                // callers get no failure signal.
                Log4cplus.ERROR_LogMessage(string.Format("Error: Exception occurred, System Error {0}, System description: {1}", Marshal.GetLastWin32Error(), oExc.Message));
            }

            Log4cplus.DEBUG_LogMessage("Leave");  
        }//Eof ReleaseResources


        /// <summary>
        /// Create the pipe name
        /// </summary>
        /// <param name="a_pPipeObject">Unamanaged pipe object</param>
        /// <param name="a_szPipeName">The pipe name</param>
        /// <param name="a_bSetPermissionsToEveryoneUser">True to enable access for everyone</param>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error CreatePipe(IntPtr a_pPipeObject, string a_szPipeName, bool a_bSetPermissionsToEveryoneUser)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error oLastError = new Error.Error();
            IntPtr pNameAsPtr = IntPtr.Zero;

            try
            {
                if (m_bIsInstall == false || m_CreatePipeProc == null)
                {
                    oLastError.SetError(0, "The unmanaged name pipe utility is not initialized");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                // The managed string is copied into COM task memory as null-terminated UTF-16 for
                // the native call; this memory is freed in the finally block below.
                pNameAsPtr = Marshal.StringToCoTaskMemUni(a_szPipeName);

                if (m_CreatePipeProc(a_pPipeObject, pNameAsPtr, a_bSetPermissionsToEveryoneUser) == false)
                {
                    // The failure code comes from Marshal.GetLastWin32Error, which reflects the
                    // last error recorded for the calling thread.
                    oLastError.SetError(Marshal.GetLastWin32Error(), string.Format("Failed to create pipe name: {0}", a_szPipeName));
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                Log4cplus.INFO_LogMessage(string.Format("The pipe name resource created successfully {0}", a_szPipeName));

            }
            catch (Exception oExc)
            {
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
            }
            finally
            { 
                // The finally runs on every path, including the early return after a native
                // failure, so the name buffer is freed exactly once.
                try
                {
                    if (pNameAsPtr != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(pNameAsPtr);
                    }
                }
                catch (Exception oExc)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Exception occurred, System Error {0}, System description: {1}", Marshal.GetLastWin32Error(), oExc.Message));
                }
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;
        }//Eof CreatePipe


        /// <summary>
        /// Wait (blocking) for client to connect to the server pip
        /// </summary>
        /// <param name="a_pPipeObject">Unamanged pipe object</param>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error WaitForConnection(IntPtr a_pPipeObject)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error oLastError = new Error.Error();  
            DateTime oStartedAt = DateTime.MinValue;
            DateTime oFinishAt = DateTime.MinValue;
            TimeSpan oTotalTimeDuration = TimeSpan.MinValue;
            string sTimeDuaration = null;

            try
            {
                // The parameter reset below only affects the local copy; the caller's pointer is
                // not changed.
                if (m_bIsInstall == false || m_oWaitForConnectionProc == null)
                {
                    oLastError.SetError(0, "The unmanaged name pipe utility is not initialized");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    a_pPipeObject = IntPtr.Zero;
                    return oLastError;
                }

                Log4cplus.INFO_LogMessage(string.Format("Name pipe server is wait for connection attempt"));
                // The start time is taken just before the blocking native call so the logged
                // duration measures only the wait for a client.
                oStartedAt = DateTime.Now;

                // Blocks the calling thread until a client connects or the native call fails;
                // CreatePipe must have succeeded on this object first.
                if (m_oWaitForConnectionProc(a_pPipeObject) == false)
                {
                    oLastError.SetError(Marshal.GetLastWin32Error(), "Failed to wait for name pipe connection");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                oTotalTimeDuration = DateTime.Now - oStartedAt;
                // Days are not included, so a wait of 1 minute 2.5 seconds prints "00:01:02:500"
                // and a 25-hour wait prints "01:00:00:000".
                sTimeDuaration = string.Format("{0:00}:{1:00}:{2:00}:{3:000}", oTotalTimeDuration.Hours, oTotalTimeDuration.Minutes, oTotalTimeDuration.Seconds, oTotalTimeDuration.Milliseconds);
                Log4cplus.INFO_LogMessage(string.Format("Name pipe connection established, after {0}", sTimeDuaration));
            }
            catch (Exception oExc)
            {
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;
        }//Eof WaitForConnection


        /// <summary>
        /// Try to connect to the Name Pipe server until the MaxConnectionAttempts is reach or connection established
        /// </summary>
        /// <param name="a_pPipeObject">Unamanged pipe object</param>
        /// <param name="a_PipeName">The pipe name</param>
        /// <param name="a_dwMaxConnectionAttempts">The maximum number of connection attempts</param>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error ConnectToPipeServer(IntPtr a_pPipeObject, string a_PipeName, uint a_dwMaxConnectionAttempts)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error oLastError = new Error.Error();
            IntPtr pPipeNameAsPtr = IntPtr.Zero;

            try
            {
                // The name is allocated before the initialization check; the finally block frees
                // it on every path, including the not-initialized return.
                pPipeNameAsPtr = Marshal.StringToCoTaskMemUni(a_PipeName);

                if (m_bIsInstall == false || m_oConnectToPipeServerProc == null)
                {
                    oLastError.SetError(0, "The unmanaged name pipe utility is not initialized");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                Log4cplus.INFO_LogMessage(string.Format("Info: trying to connect to name pipe server {0}, Max connection attempts {1}",a_PipeName, a_dwMaxConnectionAttempts));

                // The attempt count is passed straight to the native side, which does the
                // retrying; a failure here is reported with code 0 rather than a system error.
                if (m_oConnectToPipeServerProc(a_pPipeObject, pPipeNameAsPtr, a_dwMaxConnectionAttempts) == false)
                {
                    oLastError.SetError(0, string.Format("Failed to connect to name pipe server {0}", a_PipeName));
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                Log4cplus.INFO_LogMessage(string.Format("Info: Connection is established to the name pipe {0}", a_PipeName));
            }
            catch (Exception oExc)
            {
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
            }
            finally
            {
                try
                {
                    if (pPipeNameAsPtr != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(pPipeNameAsPtr);
                    }
                }
                catch (Exception oExc)
                {
                    // A separate error object is used here so a cleanup failure does not overwrite
                    // the result already held in oLastError.
                    Error.Error oLocalError = new Error.Error();
                    oLocalError.SetError(oExc);
                    Log4cplus.ERROR_LogMessage(oLocalError.BuildErrorReport());
                }
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;
        }//Eod ConnectToPipeServer


        /// <summary>
        /// Write buffer to name pipe
        /// </summary>
        /// <param name="a_pPipeObject">Unamanged pipe object</param>
        /// <param name="a_pBuffer">Buffer to write into the pipe</param>
        /// <param name="a_dwBufferSize">Buffer size</param>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error WriteToPipe(IntPtr a_pPipeObject, IntPtr a_pBuffer, uint a_dwBufferSize)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error oLastError = new Error.Error();
            DateTime oStartedAt = DateTime.MinValue;
            DateTime oFinishAt = DateTime.MinValue;
            TimeSpan oTotalTimeDuration = TimeSpan.MinValue;
            string sTimeDuaration = null;

            try
            {
                if (m_bIsInstall == false || m_oWriteToPipieProc == null)
                {
                    oLastError.SetError(0, "The unmanaged name pipe utility is not initialized");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                oStartedAt = DateTime.Now;
                // Writes exactly a_dwBufferSize bytes from the unmanaged buffer; the caller keeps
                // ownership of that buffer and must free it.
                if (m_oWriteToPipieProc(a_pPipeObject, a_pBuffer, a_dwBufferSize) == false)
                {
                    // The byte count is included in the error text so failed writes can be matched
                    // to the message size that was being sent.
                    oLastError.SetError(Marshal.GetLastWin32Error(), string.Format("Failed to write buffer into the pipe, Data size in byte {0}", a_dwBufferSize));
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                oTotalTimeDuration = DateTime.Now - oStartedAt;
                sTimeDuaration = string.Format("{0:00}:{1:00}:{2:00}:{3:000}", oTotalTimeDuration.Hours, oTotalTimeDuration.Minutes, oTotalTimeDuration.Seconds, oTotalTimeDuration.Milliseconds);
                Log4cplus.DEBUG_LogMessage(string.Format("Write buffer to name pipe successfully, Data size in byte {0}, Total time {1}", a_dwBufferSize, sTimeDuaration));
            }
            catch (Exception oExc)
            {
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;
        }//Eof WriteToPipe


        /// <summary>
        /// Read buffer from name pipe
        /// </summary>
        /// <param name="a_pPipeObject">Unamanged pipe object</param>
        /// <param name="a_pBuffer">Buffer to read from the pipe</param>
        /// <param name="a_dwBufferSize">Buffer size</param>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error ReadFromPipe(IntPtr a_pPipeObject, IntPtr a_pBuffer, uint a_dwBufferSize)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error oLastError = new Error.Error();
            DateTime oStartedAt = DateTime.MinValue;
            DateTime oFinishAt = DateTime.MinValue;
            TimeSpan oTotalTimeDuration = TimeSpan.MinValue;
            string sTimeDuaration = null;

            try
            {
                if (m_bIsInstall == false || m_oReadFromPipeProc == null)
                {
                    oLastError.SetError(0, "The unmanaged name pipe utility is not initialized");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                oStartedAt = DateTime.Now;
                // Expects a_dwBufferSize bytes into the caller's unmanaged buffer, which must be
                // at least that large; the caller owns and frees it.
                if (m_oReadFromPipeProc( a_pPipeObject, a_pBuffer, a_dwBufferSize) == false)
                {
                    oLastError.SetError(Marshal.GetLastWin32Error(), "Failed to read buffer from the pipe");
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                oTotalTimeDuration = DateTime.Now - oStartedAt;
                sTimeDuaration = string.Format("{0:00}:{1:00}:{2:00}:{3:000}", oTotalTimeDuration.Hours, oTotalTimeDuration.Minutes, oTotalTimeDuration.Seconds, oTotalTimeDuration.Milliseconds);
                Log4cplus.DEBUG_LogMessage(string.Format("Read buffer from  name pipe successfully, Data size in byte {0}, Total Time {1}", a_dwBufferSize, sTimeDuaration));
            }
            catch (Exception oExc)
            {
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;
        }//Eof ReadFromPipe


        /// <summary>
        /// Write string to the pipe
        /// </summary>
        /// <param name="a_pPipeObject">Unamanged pipe object</param>
        /// <param name="a_pBuffer">Buffer/Message to write into the pipe</param>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error WriteMessageToPipe(IntPtr a_pPipeObject, byte[] a_pBuffer)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error oLastError = new Error.Error();
            IntPtr pBuffer = IntPtr.Zero;
            byte[] byMessageSizeAsArray = null;
            DateTime oStartedAt = DateTime.MinValue;
            DateTime oFinishAt = DateTime.MinValue;
            TimeSpan oTotalTimeDuration = TimeSpan.MinValue;
            string sTimeDuaration = null;

            try
            {
                // The payload is logged before sending, decoded as UTF-16 text by
                // WriteMessageToLog.
                WriteMessageToLog("Write", a_pBuffer);

                oStartedAt = DateTime.Now;
                // Framing step: the payload length becomes a 4-byte prefix in the machine's byte
                // order; a 10-byte message is sent as 4 bytes holding 10, then the 10 payload
                // bytes, 14 bytes in all.
                byMessageSizeAsArray = BitConverter.GetBytes(a_pBuffer.Length);
                // sizeof(Int32) is 4, matching the length of the array BitConverter.GetBytes
                // returns for an int.
                pBuffer = Marshal.AllocHGlobal(sizeof(Int32));
                Marshal.Copy(byMessageSizeAsArray, 0, pBuffer, byMessageSizeAsArray.Length);

                //Write message size
                oLastError = WriteToPipe(a_pPipeObject, pBuffer, (uint)byMessageSizeAsArray.Length);
                // Each unmanaged buffer is freed and zeroed right after its write, so the finally
                // block only frees one if an exception interrupted this sequence.
                Marshal.FreeHGlobal(pBuffer);
                pBuffer = IntPtr.Zero;

                // If the prefix write fails the payload is never sent, so the reader is not left
                // with bytes it cannot frame.
                if (oLastError.Success == false)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Failed to write the size of the message to pipe successfully, Data size in byte {0}", a_pBuffer.Length));
                    return oLastError;
                }
                
                Log4cplus.DEBUG_LogMessage(string.Format("Write the message size to name pipe, Data size in byte {0}", a_pBuffer.Length));

                // The payload is copied into a second unmanaged buffer sized exactly to the
                // message.
                pBuffer = Marshal.AllocHGlobal(a_pBuffer.Length);
                Marshal.Copy(a_pBuffer, 0, pBuffer, a_pBuffer.Length);
                
                //WRite message
                oLastError = WriteToPipe(a_pPipeObject, pBuffer, (uint)a_pBuffer.Length);
                Marshal.FreeHGlobal(pBuffer);
                pBuffer = IntPtr.Zero;

                if (oLastError.Success == false)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Failed to write the message buffer to pipe,  Data size in byte {0}", a_pBuffer.Length));
                    return oLastError;
                }

                // The measured time covers the prefix write and the payload write together.
                oTotalTimeDuration = DateTime.Now - oStartedAt;
                sTimeDuaration = string.Format("{0:00}:{1:00}:{2:00}:{3:000}", oTotalTimeDuration.Hours, oTotalTimeDuration.Minutes, oTotalTimeDuration.Seconds, oTotalTimeDuration.Milliseconds);
                Log4cplus.DEBUG_LogMessage(string.Format("Write the message buffer to name pipe, Data size in byte {0}, Total time {1}", a_pBuffer.Length, sTimeDuaration));               
            }
            catch (Exception oExc)
            {
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
            }
            finally
            {
                try
                {
                    // Frees a buffer only if an exception left it allocated; on the normal path
                    // pBuffer is already zero here.
                    if (pBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pBuffer);
                    }
                }
                catch (Exception oExc)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Exception occurred, System Error {0}, System description: {1}", Marshal.GetLastWin32Error(), oExc.Message));
                }
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;
        }//Eof WriteMessageToPipe


        /// <summary>
        /// Read message from the pipe
        /// </summary>
        /// <param name="a_pPipeObject">Unamanged pipe object</param>
        /// <param name="a_pBuffer">Message bufer</param>
        /// <returns>Description of the error and the error code if there is error</returns>
        public virtual Error.Error ReadMessageFromPipe(IntPtr a_pPipeObject, ref byte[] a_pBuffer)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error oLastError = new Error.Error();
            IntPtr pBuffer = IntPtr.Zero;
            Int32 iMessageSize = 0;
            byte[] byMessageSizeAsArray = null;
            DateTime oStartedAt = DateTime.MinValue;
            DateTime oFinishAt = DateTime.MinValue;
            TimeSpan oTotalTimeDuration = TimeSpan.MinValue;
            string sTimeDuaration = null;

            try
            {
                oStartedAt = DateTime.Now;
                // Holds the 4-byte length prefix written by WriteMessageToPipe on the other end.
                pBuffer = Marshal.AllocHGlobal(sizeof(int));

                //Read message size
                oLastError = ReadFromPipe(a_pPipeObject, pBuffer, sizeof(int));
                // On this early return pBuffer is still allocated; the finally block frees it.
                if (oLastError.Success == false)
                {
                    Log4cplus.ERROR_LogMessage("Failed to read the  message size from name pip");
                    return oLastError;
                }

                byMessageSizeAsArray = new byte[sizeof(int)];

                Marshal.Copy(pBuffer, byMessageSizeAsArray, 0, byMessageSizeAsArray.Length);
                Marshal.FreeHGlobal(pBuffer);
                pBuffer = IntPtr.Zero;

                // Decoded in the machine's byte order, which must match the writer's; bytes 0A 00
                // 00 00 on a little-endian machine give 10.
                iMessageSize = BitConverter.ToInt32(byMessageSizeAsArray, 0);

                // A negative prefix, such as all four bytes 0xFF giving -1, is rejected before any
                // allocation; zero passes this check.
                if (iMessageSize < 0)
                {
                    oLastError.SetError(0, string.Format("Invalid message size read from name pipe: {0}", iMessageSize));
                    Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
                    return oLastError;
                }

                Log4cplus.DEBUG_LogMessage(string.Format("Successfully read the message size from name pipe , The message size in byte: {0}", iMessageSize));

                // Allocates exactly the announced size, so the next read must deliver that many
                // bytes.
                pBuffer = Marshal.AllocHGlobal(iMessageSize);

                //Read message
                oLastError = ReadFromPipe(a_pPipeObject, pBuffer, (uint)iMessageSize);
                if (oLastError.Success == false)
                {
                    Log4cplus.ERROR_LogMessage("Failed to read the  message size from name pip");
                    return oLastError;
                }

                // The caller's array is replaced only after both reads succeed; on any failure
                // a_pBuffer keeps whatever it referenced before.
                a_pBuffer = new byte[iMessageSize];
                Marshal.Copy(pBuffer, a_pBuffer, 0, a_pBuffer.Length);
                Marshal.FreeHGlobal(pBuffer);
                pBuffer = IntPtr.Zero;


                oTotalTimeDuration = DateTime.Now - oStartedAt;
                sTimeDuaration = string.Format("{0:00}:{1:00}:{2:00}:{3:000}", oTotalTimeDuration.Hours, oTotalTimeDuration.Minutes, oTotalTimeDuration.Seconds, oTotalTimeDuration.Milliseconds);
                Log4cplus.INFO_LogMessage(string.Format("Successfully read the message from name pipe, Total time {0}", sTimeDuaration));

                // Logged after the read so the log shows the received payload as UTF-16 text.
                WriteMessageToLog("Read", a_pBuffer);
            }
            catch (Exception oExc)
            {
                oLastError.SetError(oExc);
                Log4cplus.ERROR_LogMessage(oLastError.BuildErrorReport());
            }
            finally
            {
                try
                {
                    if (pBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pBuffer);
                    }
                }
                catch (Exception oExc)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Exception occurred, System Error {0}, System description: {1}", Marshal.GetLastWin32Error(), oExc.Message));
                }
            }


            Log4cplus.DEBUG_LogMessage("Leave");

            return oLastError;
        }//Eof ReadMessageFromPipe


        /// <summary>
        /// Delete the named pipe
        /// </summary>
        /// <param name="a_pPipeObject">Unamanged pipe object</param>
        /// <returns>True or False if process failed</returns>
        public virtual bool DeletePipe(IntPtr a_pPipeObject)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bSuccess = true; 

            try
            {

                // Unlike the Error-returning wrappers, failure here is reported only as false plus
                // a log entry.
                if (m_bIsInstall == false || m_oDeletePipeProc == null)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Error: The unmanaged name pipe utility is not initialized"));
                    bSuccess = false;
                    return bSuccess;
                }

                // The native result is returned as is; true means the pipe was deleted.
                bSuccess = m_oDeletePipeProc(a_pPipeObject);

                if (bSuccess == false)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to delete The unmanaged name pipe object"));
                    bSuccess = false;
                    return bSuccess;
                }

                Log4cplus.INFO_LogMessage(string.Format("Info: The unmanaged name pipe object delete successfully"));
            }
            catch (Exception oExc)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Error: Exception occurred, System Error {0}, System description: {1}", Marshal.GetLastWin32Error(), oExc.Message));
                bSuccess = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return bSuccess;

        }//Eof DeletePipe
        
        
        /// <summary>
        /// Return the name pipe handle
        /// </summary>
        /// <param name="a_pPipeObject">Unamanged pipe object</param>
        /// <returns>The name pipe handle, or IntPtr.Zero on failure</returns>
        public virtual IntPtr GetNamePipeHandle(IntPtr a_pPipeObject)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            IntPtr hPipeHandle = IntPtr.Zero;

            try
            {

                // Returns zero when not initialized, the same value used for an exception, so
                // callers cannot tell the two apart from the result.
                if (m_bIsInstall == false || m_GetNamePipeHandleProc == null)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Error: The unmanaged name pipe utility is not initialized"));
                    hPipeHandle = IntPtr.Zero;
                    return hPipeHandle;
                }

                // The native call fills hPipeHandle through the ref argument; if it writes nothing
                // the zero set above is returned.
                m_GetNamePipeHandleProc(a_pPipeObject, ref hPipeHandle);

            }
            catch (Exception oExc)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Error: Exception occurred, System Error {0}, System description: {1}", Marshal.GetLastWin32Error(), oExc.Message));
                hPipeHandle = IntPtr.Zero;
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return hPipeHandle;
        }//Eof GetNamePipeHandle


        #endregion Public Method


        #region Private Method


        /// <summary>
        /// Write pipe messages into the log
        /// </summary>
        /// <param name="a_szMethodType">The methdo name that relate the message</param>
        /// <param name="a_pBuffer">Message to write to log</param>
        protected virtual void WriteMessageToLog(string a_szMethodType, byte[] a_pBuffer)
        {
            // Used by both message methods to record each payload as text at info level.
            Log4cplus.DEBUG_LogMessage("Enter");

            string sMessage = null;
            string sExcutingProcess = null;

            try
            {
                // The current process name is added so entries from both ends of a pipe can be
                // told apart in a shared log.
                sExcutingProcess = Path.GetFileNameWithoutExtension( System.Diagnostics.Process.GetCurrentProcess().ProcessName);

                // Bytes are decoded as UTF-16, so senders are expected to encode text with
                // Encoding.Unicode; other payloads show up as unreadable characters.
                sMessage = Encoding.Unicode.GetString(a_pBuffer);
                Log4cplus.INFO_LogMessage(string.Format("{0} message using pipe, Data size in byte {1}\nExecuting Process: {2}\nMessage Buffer:\n{3}", a_szMethodType, a_pBuffer.Length, sExcutingProcess, sMessage));
            }
            catch(Exception oExc)
            {
                // Logging failures are swallowed so a problem in the log never interrupts the pipe
                // operation that called this.
                Log4cplus.ERROR_LogMessage(string.Format("Error: Exception occurred, System Error {0}, System description: {1}", Marshal.GetLastWin32Error(), oExc.Message));
            }

            Log4cplus.DEBUG_LogMessage("Leave");

        }//Eof WriteMessageToLog

        #endregion Private Method

        #region IDisposable Members

        /// <summary>
        /// Release the resources of the class
        /// </summary>
        public void Dispose()
        {
            Log4cplus.DEBUG_LogMessage("Enter");  

            try
            {
                // Only acts while a library is loaded, so a second Dispose is a no-op.
                if (m_hPipeLibrary != IntPtr.Zero)
                {
                    // After unloading, the stored delegates point into freed code; clearing the
                    // flag makes every wrapper refuse to call them, and a later Init loads the
                    // library again. Pipe objects must be deleted and released before this call.
                    ExternCalls.FreeLibrary(m_hPipeLibrary);
                    m_bIsInstall = false; 
                    m_hPipeLibrary = IntPtr.Zero;
                    Log4cplus.INFO_LogMessage(string.Format("Info: The library {0} free successfully", "FenbeRexUnmangedUtilities.dll"));
                }
            }
            catch(Exception oExc)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Error: Exception occurred, System Error {0}, System description: {1}", Marshal.GetLastWin32Error(), oExc.Message));
            }

            Log4cplus.DEBUG_LogMessage("Leave"); 
        }//Eof Dispose

        #endregion IDisposable Members
    }//Eof UnmanagedNamePipeUtility
}
