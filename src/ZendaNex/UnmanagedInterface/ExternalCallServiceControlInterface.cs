namespace FenbeRex.ZendaNex.UnmanagedInterface
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>Exposes the win32 services controlling API</summary>
    public class ExternalCallServiceControlInterface
    {
        #region Inner Types

        /// <summary>
        /// Declared as a class so it is passed by reference, as the pointer the API expects, and
        /// filled in on return. Field order and sizes must match the native SERVICE_STATUS.
        /// </summary>
        [StructLayoutAttribute( LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto )]
        private class SERVICE_STATUS
        {
            public int dwServiceType = 0;
            /// <summary>
            /// Typed as ServiceState so values can be compared directly; the enum's int base keeps
            /// the native size.
            /// </summary>
            public ServiceState dwCurrentState = 0;
            public int dwControlsAccepted = 0;
            public int dwWin32ExitCode = 0;
            public int dwServiceSpecificExitCode = 0;
            public int dwCheckPoint = 0;
            public int dwWaitHint = 0;
        };

        /// <summary>
        /// Layout is read with PtrToStructure from the buffer filled by QueryServiceConfig. The
        /// strings point into that same buffer, so the field order must match the native layout.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
        public class QUERY_SERVICE_CONFIG
        {
            [MarshalAs( UnmanagedType.U4 )]
            public UInt32 dwServiceType;

            [MarshalAs( UnmanagedType.U4 )]
            public UInt32 dwStartType;

            [MarshalAs( UnmanagedType.U4 )]
            public UInt32 dwErrorControl;

            [MarshalAs( UnmanagedType.LPWStr )]
            public string lpBinaryPathName;

            [MarshalAs( UnmanagedType.LPWStr )]
            public string lpLoadOrderGroup;

            [MarshalAs( UnmanagedType.U4 )]
            public UInt32 dwTagID;

            [MarshalAs( UnmanagedType.LPWStr )]
            public string lpDependencies;

            [MarshalAs( UnmanagedType.LPWStr )]
            public string lpServiceStartName;

            [MarshalAs( UnmanagedType.LPWStr )]
            public string lpDisplayName;
        }

        /// <summary>
        /// Used both for reading and for writing the description at level 1.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto )]
        public class SERVICE_DESCRIPTION
        {
            [MarshalAs( UnmanagedType.LPWStr )]
            public string lpDescription;
        }

        [Flags]
        public enum ServiceRights
        {
            QueryConfig = 0x00000001,
            ChangeConfig = 0x00000002,
            QueryStatus = 0x00000004,
            EnumerateDependants = 0x00000008,
            Start = 0x00000010,
            Stop = 0x00000020,
            PauseContinue = 0x00000040,
            Interrogate = 0x00000080,
            UserDefinedControl = 0x00000100,
            Delete = 0x00010000,
            StandardRightsRequired = 0x000F0000,
            /// <summary>
            /// Combines every specific right with the standard rights.
            /// </summary>
            AllAccess = QueryConfig | ChangeConfig | QueryStatus | EnumerateDependants |
             Start | Stop | PauseContinue | Interrogate | UserDefinedControl | Delete | StandardRightsRequired,
        };

        [Flags]
        public enum ServiceManagerRights
        {
            Connect = 0x0001,
            CreateService = 0x0002,
            EnumerateService = 0x0004,
            Lock = 0x0008,
            QueryLockStatus = 0x0010,
            ModifyBootConfig = 0x0020,
            StandardRightsRequired = 0xF0000,
            AllAccess = ( StandardRightsRequired |
             Connect | CreateService | EnumerateService | Lock | QueryLockStatus | ModifyBootConfig ),
        };

        /// <summary>
        /// Values are passed straight to CreateService as the start type.
        /// </summary>
        public enum ServiceBootFlag
        {
            Start = 0x00000000,
            SystemStart = 0x00000001,
            AutoStart = 0x00000002,
            DemandStart = 0x00000003,
            Disabled = 0x00000004,
        };

        public enum ServiceError
        {
            Ignore = 0x00000000,
            Normal = 0x00000001,
            Severe = 0x00000002,
            Critical = 0x00000003,
        };

        public enum ControlServiceInterface
        {
            Stop = 0x00000001,
            Pause = 0x00000002,
            Continue = 0x00000003,
            Interrogate = 0x00000004,
            Shutdown = 0x00000005,
            ParamChange = 0x00000006,
            NetBindAdd = 0x00000007,
            NetBindRemove = 0x00000008,
            NetBindEnable = 0x00000009,
            NetBindDisable = 0x0000000a
        };

        /// <summary>
        /// Unknown is returned when the status query fails or throws.
        /// </summary>
        public enum ServiceState
        {
            /// <summary>Not Actually Win32, manually added</summary>
            Unknown = -1,

            /// <summary>Service has been told to Continue</summary>
            SERVICE_CONTINUE_PENDING = 0x00000005,

            /// <summary>Service has been told to Pause</summary>
            SERVICE_PAUSE_PENDING = 0x00000006,

            /// <summary>Service has been Paused</summary>
            SERVICE_PAUSED = 0x00000007,

            /// <summary>Service is Alive.</summary>
            SERVICE_RUNNING = 0x00000004,

            /// <summary>The Service is starting</summary>
            SERVICE_START_PENDING = 0x00000002,

            /// <summary>Service has been told to Stop</summary>
            SERVICE_STOP_PENDING = 0x00000003,

            /// <summary>Service is Dead</summary>
            SERVICE_STOPPED = 0x00000001,
        }

        /// <summary>
        /// Cast to uint and passed directly as dwStartType to ChangeServiceConfig.
        /// </summary>
        public enum eServiceStartType
        {
            SERVICE_BOOT_START = 0x00000000,
            SERVICE_AUTO_START = 0x00000002,
            SERVICE_DEMAND_START = 0x00000003,
            SERVICE_DISABLED = 0x00000004,
            SERVICE_SYSTEM_START = 0x00000001,
        }

        #endregion Inner Types

        #region Service Control Manager API

        /// <summary>The SERVICE_NO_CHANGE constant specifies that the service type has not changed.</summary>
        private const uint SERVICE_NO_CHANGE = 0xffffffff;

        /// <summary>
        /// Same value as StandardRightsRequired in both rights enums.
        /// </summary>
        private const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;

        /// <summary>
        /// Type used by CreateService: the service runs in a process of its own.
        /// </summary>
        private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;

        /// <summary>
        /// Info level for the description, used by the description methods below.
        /// </summary>
        private const int SERVICE_CONFIG_DESCRIPTION = 1;

        /// <summary>The OpenSCManager function establishes a connection to the service control manager on the specified computer and opens the specified service control manager database.</summary>
        /// <param name="lpMachineName">Pointer to a null-terminated string that specifies the name of the target computer. If the pointer is NULL or if it points to an empty string, the function connects to the service control manager on the local computer.</param>
        /// <param name="lpDatabaseName">Pointer to a null-terminated string that specifies the name of the service control manager database to be opened.  </param>
        /// <param name="dwDesiredAccess">Specifies the access to the service control manager. Before granting the requested access, the system checks the access token of the calling process.  </param>
        /// <returns>
        /// if the function succeeds, the return value is a handle to the specified service control manager database.
        /// if the function fails, the return value is NULL (0). To get extended error information, call GetLastError.  
        /// </returns>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern IntPtr OpenSCManager( string lpMachineName, string lpDatabaseName, ServiceManagerRights dwDesiredAccess );

        /// <summary> The OpenService function opens an existing service.</summary>
        /// <param name="hSCManager">Handle to the service control manager database. The OpenSCManager function returns this handle.</param>
        /// <param name="lpServiceName">Pointer to a null-terminated string that specifies the name of the service to be opened. This is the name specified by the lpServiceName parameter of the CreateService function when the service object was created, not the service name displayed in user interface programs such as the Services application in Control Panel. To determine the service name from a display name, open the registry subkey HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services and find a subkey whose DisplayName value matches the display name. The service name is the name of the subkey.  </param>
        /// <param name="dwDesiredAccess">Specifies the access to the service. Before granting the requested access, the system checks the access token of the calling process.  </param>
        /// <returns>
        /// If the function succeeds, the return value is a handle to the service.
        /// If the function fails, the return value is NULL. To get extended error information, call GetLastError.  
        /// </returns>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern IntPtr OpenService( IntPtr hSCManager, string lpServiceName, ServiceRights dwDesiredAccess );

        /// <summary>  The CreateService function creates a service object and adds it to the specified service control manager database.  Example:
        ///     SC_HANDLE schService = CreateService(
        ///     SC_HANDLE schScManager,         // SCManager database
        ///     TEXT("DriverName"),             // name of service
        ///     TEXT("Sample Driver"),          // service name to display
        ///     SERVICE_ALL_ACCESS,             // desired access
        ///     SERVICE_KERNEL_DRIVER,          // service type
        ///     SERVICE_AUTO_START ,            // start type
        ///     SERVICE_ERROR_NORMAL,           // error control type
        ///     szDriverPath,                   // service's binary
        ///     NULL,                           // no load ordering group
        ///     NULL,                           // no tag identifier
        ///     NULL,                           // no dependencies
        ///     NULL,                           // LocalSystem account
        ///     NULL);                          // no password
        /// </summary>
        /// <param name="hSCManager">Handle to the service control manager database. The CreateService function reurns the handle of this database.</param>
        /// <param name="lpServiceName">Pointer to a null-terminated string that contains the name of the service to install. This is the name of the registry subkey specified by the lpServiceStartTable parameter when the service control manager starts the service process. Generally it is best to use the same name as the directory in which the service resides, such as Spooler. The maximum length of a service name is 256 characters. The service control manager database preserves the case of the characters, but service name comparisons are always case insensitive. The service name must not contain any forward or backslash characters.</param>
        /// <param name="lpDisplayName">Pointer to a null-terminated string that contains the user-friendly name to identify the service to user interface programs.</param>
        /// <param name="dwDesiredAccess">Specifies the access to the service object. Before granting the requested access, the system checks the access token of the calling process.</param>
        /// <param name="dwServiceType">Specifies the type of service to install. If this parameter specifies a kernel driver, the binary specified by the lpBinaryPath parameter must specify the full path of the driver; otherwise, the function fails.  </param>
        /// <param name="dwStartType">Specifies when to start the service. A service can be started at any time after StartService is called.  </param>
        /// <param name="dwErrorControl">Specifies the severity of the error if this service fails to start during startup and determines the action taken by the startup program if failure occurs.  </param>
        /// <param name="lpBinaryPathName">Pointer to a null-terminated string that contains the fully qualified path for the service binary file. If the path contains a space, it must be quoted so that it is correctly interpreted. For example, "d:\my share\myservice.exe" should be specified as "\"d:\my share\myservice.exe\"". </param>
        /// <param name="lpLoadOrderGroup">Pointer to a null-terminated string that names the load ordering group of which this service is a member. Specify NULL or an empty string if the service does not belong to a group.</param>
        /// <param name="lpdwTagId">Pointer to a variable that receives a tag value that is unique in the group specified in the lpLoadOrderGroup parameter. Specify NULL if you are not changing the existing tag.</param>
        /// <param name="lpDependencies">Pointer to a double null-terminated array of null-separated names of services or load ordering groups that the system must start before this service. Specify NULL or an empty string if the service has no dependencies. Dependency on a group means that this service can run if at least one member of the group is running after an attempt to start all members of the group. You must prefix group names with SC_GROUP_IDENTIFIER so that they can be distinguished from a service name, because services and service groups share the same name space. </param>
        /// <param name="lpServiceStartName">Pointer to a null-terminated string that specifies the name of the account under which the service should run. If the service type is SERVICE_WIN32_OWN_PROCESS, use an account name in the form DomainName\\UserName. The service process will be logged on as this user. If this account does not have the "Log on as a service" right, the CreateService function grants it to the account. If the service type is SERVICE_KERNEL_DRIVER or SERVICE_FILE_SYSTEM_DRIVER, this name is the driver object name that the system uses to load the device driver. Specify NULL if the driver is to use a default object name created by the I/O system. If the service type is SERVICE_WIN32_OWN_PROCESS, a name can be a null or an empty string, in which case CreateService creates a name of the form "NT AUTHORITY\\SYSTEM". This is the same as specifying the name of the LocalSystem account. </param>
        /// <param name="lpPassword">Pointer to a null-terminated string that contains the password to the account name specified by the lpServiceStartName parameter. Specify an empty string if the account has no password or if the service runs in the LocalService, NetworkService, or LocalSystem account. If the account name specified by the lpServiceStartName parameter is the name of a managed service account or it is a virtual account name, the lpPassword parameter must be NULL.</param>
        /// <returns>
        /// If the function succeeds, the return value is a handle to the service.
        /// If the function fails, the return value is NULL. To get extended error information, call GetLastError.  
        /// </returns>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern IntPtr CreateService( IntPtr hSCManager, string lpServiceName, string lpDisplayName, ServiceRights dwDesiredAccess, int dwServiceType, ServiceBootFlag dwStartType, ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword );

        /// <summary>
        /// Closes a handle to a service or to the service control manager
        /// </summary>
        /// <param name="hSCObject">Handle of the service or of the service control manager of interest</param>
        /// <returns>Non-zero value on success, zero indicates a failure</returns>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern int CloseServiceHandle( IntPtr hSCObject );

        /// <summary>
        /// This function is called by the GetServiceStatus
        /// </summary>
        /// <param name="hService">Handle of the service or of the service control manager of interest</param>
        /// <param name="lpServiceStatus">Pointer to a SERVICE_STATUS structure</param>
        /// <returns>Non-zero value on success, others indicates a failure</returns>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern int QueryServiceStatus( IntPtr hService, SERVICE_STATUS lpServiceStatus );

        /// <summary>
        /// DeleteService function marks the specified service for deletion from the service control manager database.
        /// </summary>
        /// <param name="hService">Handle of the service</param>
        /// <returns>Non-zero indicates success. Zero indicates failure</returns>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern int DeleteService( IntPtr hService );

        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern int ControlService( IntPtr hService, ControlServiceInterface dwControl, SERVICE_STATUS lpServiceStatus );

        /// <summary>
        /// An argument count of 0 with a 0 vector pointer starts the service with no arguments.
        /// </summary>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern int StartService( IntPtr hService, int dwNumServiceArgs, int lpServiceArgVectors );

        /// <summary>
        /// Called once with a zero buffer to get the size, then again with a buffer of that size.
        /// </summary>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern int QueryServiceConfig( IntPtr hService, IntPtr intPtrQueryConfig, uint cbBufSize, out uint pcbBytesNeeded );

        [DllImport( "Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern int ChangeServiceConfig( IntPtr hService, uint dwServiceType, uint dwStartType, uint dwErrorControl, IntPtr lpBinaryPathName, IntPtr lpLoadOrderGroup, IntPtr lpdwTagId, IntPtr lpDependencies, IntPtr lpServiceStartName, IntPtr lpPassWord, IntPtr lpDisplayName );

        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "QueryServiceConfig2W" )]
        private static extern int QueryServiceConfig2( IntPtr hService, uint dwInfoLevel, IntPtr buffer, uint cbBufSize, out uint pcbBytesNeeded );

        /// <summary>
        /// Public, unlike the other imports; SetServiceDescription uses it with level 1.
        /// </summary>
        [DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "ChangeServiceConfig2W" )]
        public static extern int ChangeServiceConfig2( IntPtr hService, int dwInfoLevel, IntPtr lpInfo );

        #endregion Service Control Manager API

        #region Public interface

        /// <summary>
        /// UninstallService
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <returns></returns>
        public static bool Uninstall( String ServiceName, ref string a_szErrorDescription )
        {
            bool retVal = true;
            IntPtr scman = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;
            int errno = 0;
            try
            {
                scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    errno = Marshal.GetLastWin32Error();
                    a_szErrorDescription = String.Format( "Error can not open sc manager system error code {0}", errno );
                    retVal = false;
                    goto Cleanup;
                }
                service = OpenService( scman, ServiceName, ServiceRights.AllAccess );
                if ( service == IntPtr.Zero )
                {
                    // A missing service, or one that cannot be opened, is reported as success with
                    // no error text, so callers cannot tell it apart from a real uninstall.
                    goto Cleanup;   // If the service does not exist return ...
                }

                // StopService opens its own handles by name; the service handle held here is not
                // shared with it. A false result there stops the uninstall before DeleteService
                // runs.
                if ( false == StopService( ServiceName, true, ref a_szErrorDescription ) )
                {
                    retVal = false;
                    goto Cleanup;
                }

                // DeleteService only marks the service for deletion; the entry is removed once
                // every open handle, including this one, is closed in the cleanup below.
                if ( 0 == DeleteService( service ) )
                {
                    errno = Marshal.GetLastWin32Error();
                    a_szErrorDescription = String.Format( "error can not delete windows service {0},system error {1}", ServiceName, errno );
                    retVal = false;
                }
            }
            catch ( Exception ex )
            {
                a_szErrorDescription = String.Format( "Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message );
                retVal = false;
            }

        // The success path falls through to this label, and every early exit jumps here, so both
        // handles are closed on every route. Any failure to close turns the result false.
        Cleanup:
            try
            {
                if ( service != IntPtr.Zero )
                {
                    if ( 0 == CloseServiceHandle( service ) )
                    {
                        Log4cplus.ERROR_LogMessage( String.Format( "Error: In close handle: Occurred error Code {0}", Marshal.GetLastWin32Error() ) );
                        retVal = false;
                    }
                }
                if ( scman != IntPtr.Zero )
                {
                    if ( 0 == CloseServiceHandle( scman ) )
                    {
                        Log4cplus.ERROR_LogMessage( String.Format( "Error: In close handle: Occurred error Code {0}", Marshal.GetLastWin32Error() ) );
                        retVal = false;
                    }
                }
            }
            catch ( Exception ex )
            {
                Log4cplus.ERROR_LogMessage( String.Format( "Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message ) );
            }

            return retVal;
        }

        /// <summary>
        /// InstallServiceIfNotInstalled
        /// </summary>
        /// <returns></returns>
        public static bool InstallServiceIfNotInstalled( String ServiceName,
            String DisplayName,
            String FileName,
            String CurrentPath,
            String sz_ServiceParams,
            ref bool bInstallatonNeeded,
            ref string a_szErrorDescription )
        {
            IntPtr scman = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;
            bool retVal = true;
            int errno = 0;
            bInstallatonNeeded = false;
            try
            {
                scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    errno = Marshal.GetLastWin32Error();
                    a_szErrorDescription = String.Format( "Error can not open sc manager system error code {0}", errno );
                    retVal = false;
                    goto Cleanup;
                }
                service = OpenService( scman, ServiceName, ServiceRights.AllAccess );
                if ( service == IntPtr.Zero )
                {
                    //Service does not exist install
                    String szFilePath = "\"" + FileName + "\" " + sz_ServiceParams;
                    // The service is created as its own process with automatic start and normal
                    // error control. The binary path is the quoted FileName followed by a space and
                    // the parameters, so a FileName containing spaces is not split at a space.
                    // The null account runs the service as LocalSystem.
                    service = CreateService( scman, ServiceName, DisplayName, ServiceRights.AllAccess, SERVICE_WIN32_OWN_PROCESS, ServiceBootFlag.AutoStart, ServiceError.Normal, szFilePath, null, IntPtr.Zero, null, null, null );
                    if ( IntPtr.Zero == service )
                    {
                        errno = Marshal.GetLastWin32Error();
                        a_szErrorDescription = String.Format( "Error can not create service system  error code {0}", errno );
                        retVal = false;
                        goto Cleanup;
                    }
                    // Set only when this call created the service; an existing service leaves it
                    // false.
                    bInstallatonNeeded = true;
                }
            }
            catch ( Exception ex )
            {
                a_szErrorDescription = String.Format( "Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message );
                retVal = false;
            }
            finally
            {
                // The finally block runs even when a goto leaves the try, so handles are closed
                // before Cleanup is reached.
                if ( false == CloseServiceAndScmGracefully( ref scman, ref service ) )
                {
                    Log4cplus.ERROR_LogMessage( String.Format( "Error: In CloseServiceAndScmGracefully" ) );
                    retVal = false;
                }
            }
        // Reached only after the finally block has run.
        Cleanup:
            return retVal;
        }

        /// <summary>Starts a windows service</summary>
        /// <param name="a_ServiceName">The name of the service to start</param>
        /// <returns>The error object, holding the failure details if the service start has failed</returns>
        public static Error.Error StartService( string a_ServiceName )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            IntPtr scman = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;
            Error.Error err = new Error.Error();

            try
            {
                scman = ExternalCallServiceControlInterface.OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    err.SetError( Marshal.GetLastWin32Error(), "Failed to open windows service manager" );
                    Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
                    goto CleanUp;
                }

                service = ExternalCallServiceControlInterface.OpenService( scman, a_ServiceName, ServiceRights.AllAccess );
                if ( service == IntPtr.Zero )
                {
                    err.SetError( Marshal.GetLastWin32Error(), String.Format( "Failed to open  service {0}", a_ServiceName ) );
                    Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
                    goto CleanUp;
                }

                // No arguments are passed to the service: the count is 0 and the argument-vector
                // pointer is 0.
                if ( 0 == ExternalCallServiceControlInterface.StartService( service, 0, 0 ) )
                {
                    err.SetError( Marshal.GetLastWin32Error(), String.Format( "Failed to start service {0}", a_ServiceName ) );
                    Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
                    goto CleanUp;
                }
            }
            catch ( Exception ex )
            {
                err.SetError( ex );
                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
            }
            finally
            {
                // The result of closing is ignored here, so a close failure does not change the
                // returned error.
                ExternalCallServiceControlInterface.CloseServiceAndScmGracefully( ref scman, ref service );
            }

        CleanUp:
            Log4cplus.DEBUG_LogMessage( "Leave" );
            return err;
        }

        /// <summary>
        /// StopService
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static bool StopService( String Name, bool a_bSynchronizeStop, ref string a_szErrorDescription )
        {
            IntPtr scman = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;
            SERVICE_STATUS tmpStatus = new SERVICE_STATUS();
            bool retVal = true;
            int errno = 0;

            try
            {
                scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    errno = Marshal.GetLastWin32Error();
                    a_szErrorDescription = String.Format( "Error can not open sc manager system error code {0}", errno );
                    retVal = false;
                    goto Cleanup;
                }
                // Only query and stop rights are asked for, so stopping needs fewer privileges
                // than the other operations. A service that fails to open, missing or not, counts
                // as success with retVal still true.
                service = OpenService( scman, Name, ServiceRights.QueryStatus | ServiceRights.Stop );
                if ( service == IntPtr.Zero )
                {
                    goto Cleanup;
                }
                // ControlService still fills tmpStatus when it fails, so an already-stopped
                // service is detected from dwCurrentState and treated as success.
                if ( 0 == ControlService( service, ControlServiceInterface.Stop, tmpStatus ) )
                {
                    // This call's result is discarded; the error code is read again below before
                    // it is reported.
                    Marshal.GetLastWin32Error();
                    if ( tmpStatus.dwCurrentState == ServiceState.SERVICE_STOPPED )
                    {
                        goto Cleanup;
                    }

                    errno = Marshal.GetLastWin32Error();
                    a_szErrorDescription = String.Format( "Error can not stop Service {0},System error code {1}", Name, errno );
                    retVal = false;
                    goto Cleanup;
                }

                if ( a_bSynchronizeStop )
                {
                    uint dwWaitTime = 3000;//ms
                    // A service handle is not a waitable object, so the status is polled until the
                    // service has stopped, for at most 3000 ms.
                    for ( uint dwWaited = 0; dwWaited < dwWaitTime && 0 != QueryServiceStatus( service, tmpStatus ) &&
                        tmpStatus.dwCurrentState != ServiceState.SERVICE_STOPPED; dwWaited += 100 )
                        System.Threading.Thread.Sleep( 100 );
                }
            }
            catch ( Exception ex )
            {
                a_szErrorDescription = String.Format( "Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message );
                retVal = false;
            }
            finally
            {
                if ( false == CloseServiceAndScmGracefully( ref scman, ref service ) )
                {
                    Log4cplus.ERROR_LogMessage( String.Format( "Error: In CloseServiceAndScmGracefully" ) );
                    retVal = false;
                }
            }
        Cleanup:
            return retVal;
        }

        /// <summary>
        /// GetServiceBinPath
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="szServiceBinPath"></param>
        /// <returns></returns>
        public static Error.Error GetServiceBinPath( String Name, ref string a_szServiceBinPath )
        {
            Error.Error Err = new Error.Error();
            IntPtr scman = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;
            a_szServiceBinPath = String.Empty;
            IntPtr pQueryConf = IntPtr.Zero;
            QUERY_SERVICE_CONFIG pQuerySvcConfig = null;
            uint dwSizeSvcConfigStruct = 0;
            uint dwBytesNeeded = 0;

            try
            {
                scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), "Failed to open services manager" );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }
                service = OpenService( scman, Name, ServiceRights.AllAccess );
                if ( service == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), String.Format( "Failed to open service {0}", Name ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                // First call passes a null buffer of size zero only to learn the required size in
                // dwBytesNeeded; its return value is ignored because this probe is expected to
                // fail. A dwBytesNeeded of 0 means the call failed for another reason, such as
                // access or a bad handle.
                QueryServiceConfig( service, pQueryConf, dwSizeSvcConfigStruct, out dwBytesNeeded );
                if ( 0 == dwBytesNeeded )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), String.Format( "Failed to query service {0}", Name ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                dwSizeSvcConfigStruct = dwBytesNeeded;
                pQueryConf = Marshal.AllocHGlobal( ( int )dwSizeSvcConfigStruct );

                QueryServiceConfig( service, pQueryConf, dwSizeSvcConfigStruct, out dwBytesNeeded );
                // The marshaler copies the strings that the LPWStr fields point to, and those
                // pointers lie inside the same buffer, so the buffer must stay allocated until
                // this copy is done.
                pQuerySvcConfig = ( QUERY_SERVICE_CONFIG )Marshal.PtrToStructure( pQueryConf, typeof( QUERY_SERVICE_CONFIG ) );
                a_szServiceBinPath = pQuerySvcConfig.lpBinaryPathName;
            }
            catch ( Exception ex )
            {
                Err.SetError( ex );
                Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                goto Cleanup;
            }
            finally
            {
                if ( !CloseServiceAndScmGracefully( ref scman, ref service ) )
                {
                    Log4cplus.ERROR_LogMessage( String.Format( "Failed to close service handles" ) );
                }

                if ( IntPtr.Zero != pQueryConf )
                    Marshal.FreeHGlobal( pQueryConf );
            }
        Cleanup:
            return Err;
        }

        /// <summary>
        /// GetServiceStatus
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static Error.Error GetServiceStatus( String a_ServiceName, ref ServiceState a_CurServiceStat )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );
            Error.Error Err = new Error.Error();
            IntPtr service = IntPtr.Zero;
            IntPtr scman = IntPtr.Zero;
            SERVICE_STATUS tmpStatus = null;

            try
            {
                scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), string.Format( "Failed to open services manager" ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }
                service = OpenService( scman, a_ServiceName, ServiceRights.AllAccess );
                if ( service == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), string.Format( "Failed to open service {0}", a_ServiceName ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }
                tmpStatus = new SERVICE_STATUS();
                if ( 0 == QueryServiceStatus( service, tmpStatus ) )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), string.Format( "Failed to query service {0}", a_ServiceName ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    a_CurServiceStat = ServiceState.Unknown;
                    goto Cleanup;
                }
                // a_CurServiceStat is set only on success or on query and exception failures; when
                // the manager or the service cannot be opened, the caller's value is left
                // unchanged.
                a_CurServiceStat = tmpStatus.dwCurrentState;
            }
            catch ( Exception ex )
            {
                Err.SetError( ex );
                Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                a_CurServiceStat = ServiceState.Unknown;
                goto Cleanup;
            }
            finally
            {
                ExternalCallServiceControlInterface.CloseServiceAndScmGracefully( ref scman, ref service );
            }

        Cleanup:
            Log4cplus.DEBUG_LogMessage( "Leave" );
            return Err;
        }

        /// <summary>
        /// Checks to see if a service is installed
        /// </summary>
        /// <param name="serviceName">The name of the service</param>
        /// <returns>true if the service exists, false if it does not exist</returns>
        public static bool ServiceIsInstalled( string serviceName )
        {
            bool retVal = true;
            // The manager handle is not checked for zero; a failed open makes OpenService below
            // fail and return false as if the service were missing.
            IntPtr scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
            try
            {
                IntPtr service = OpenService( scman, serviceName, ServiceRights.AllAccess );

                if ( service == IntPtr.Zero )
                {
                    CloseServiceAndScmGracefully( ref scman, ref service );
                    return false;
                }

                // The result reflects whether the handles closed, so an installed service with a
                // close failure is reported as false.
                retVal = CloseServiceAndScmGracefully( ref scman, ref service );
                if ( false == retVal )
                {
                    Log4cplus.ERROR_LogMessage( String.Format( "Error: In CloseServiceAndScmGracefully" ) );
                    retVal = false;
                }
            }
            catch ( Exception ex )
            {
                Log4cplus.ERROR_LogMessage( String.Format( "Exception: Occurred error Code {0}, System Description {1})", Marshal.GetLastWin32Error(), ex.Message ) );
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// GetServiceDescription
        /// </summary>
        /// <param name="a_ServiceName"></param>
        /// <returns></returns>
        public static Error.Error GetServiceDescription( string a_ServiceName, ref string a_Description )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );
            IntPtr scman = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;
            a_Description = string.Empty;

            Error.Error Err = new Error.Error();
            IntPtr pQueryConf = IntPtr.Zero;
            uint dwSizeSvcConfigStruct = 0;
            uint dwBytesNeeded = 0;

            SERVICE_DESCRIPTION pServiceDescription;
            try
            {
                scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), string.Format( "Failed to open sc manager system" ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                service = OpenService( scman, a_ServiceName, ServiceRights.AllAccess );
                if ( service == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), string.Format( "Failed to open service {0}", a_ServiceName ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                // Size probe: with a null buffer and size 0 the call fails and reports the needed
                // byte count.
                QueryServiceConfig2( service, SERVICE_CONFIG_DESCRIPTION, pQueryConf, dwSizeSvcConfigStruct, out dwBytesNeeded );

                // Two extra bytes on top of the reported size; the inline comment states the
                // second call needs them to work.
                pQueryConf = Marshal.AllocCoTaskMem( ( int )dwBytesNeeded + 2 );	// needed to make the next API call work
                dwSizeSvcConfigStruct = dwBytesNeeded;

                // The size passed is the reported count, not the larger allocation, so the two
                // spare bytes are never offered to the API.
                if ( 0 == QueryServiceConfig2( service, SERVICE_CONFIG_DESCRIPTION, pQueryConf, dwSizeSvcConfigStruct, out dwBytesNeeded ) )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), "Failed to get service description" );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                // The description string is copied into managed memory here, before the finally
                // block frees the buffer. A null lpDescription pointer, meaning there is no
                // description, gives null rather than an empty string.
                pServiceDescription = ( SERVICE_DESCRIPTION )Marshal.PtrToStructure( pQueryConf, typeof( SERVICE_DESCRIPTION ) );
                a_Description = pServiceDescription.lpDescription;
            }
            catch ( Exception ex )
            {
                Err.SetError( ex );
                Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                goto Cleanup;
            }
            finally
            {
                CloseServiceAndScmGracefully( ref scman, ref service );

                if ( IntPtr.Zero != pQueryConf )
                    Marshal.FreeCoTaskMem( pQueryConf );
            }

        Cleanup:
            Log4cplus.DEBUG_LogMessage( "Leave" );
            return Err;
        }

        /// <summary>
        /// SetServiceDescription
        /// </summary>
        /// <param name="a_ServiceName"></param>
        /// <param name="a_Description"></param>
        /// <returns></returns>
        public static Error.Error SetServiceDescription( string a_ServiceName, string a_Description )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );
            IntPtr scman = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;

            Error.Error Err = new Error.Error();
            IntPtr pDescriptionBuffer = IntPtr.Zero;

            try
            {
                scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), string.Format( "Failed to open sc manager system" ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                service = OpenService( scman, a_ServiceName, ServiceRights.AllAccess );
                if ( service == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), string.Format( "Failed to open service {0}", a_ServiceName ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                SERVICE_DESCRIPTION dscr = new SERVICE_DESCRIPTION();
                dscr.lpDescription = a_Description;
                // Only the one pointer field is allocated; the string itself is marshaled
                // separately by StructureToPtr.
                pDescriptionBuffer = Marshal.AllocCoTaskMem( Marshal.SizeOf( dscr ) );
                // fDeleteOld is false because the block is freshly allocated and holds no earlier
                // string to free. The unmanaged copy of the string created here is released by
                // DestroyStructure before the block is freed.
                Marshal.StructureToPtr( dscr, pDescriptionBuffer, false );

                // The SERVICE_CONFIG_DESCRIPTION level matches the layout of
                // SERVICE_DESCRIPTION.
                if ( 0 == ChangeServiceConfig2( service, SERVICE_CONFIG_DESCRIPTION, pDescriptionBuffer ) )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), "Failed to set service description" );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }
            }
            catch ( Exception ex )
            {
                Err.SetError( ex );
                Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                goto Cleanup;
            }
            finally
            {
                CloseServiceAndScmGracefully( ref scman, ref service );

                if ( IntPtr.Zero != pDescriptionBuffer )
                {
                    Marshal.DestroyStructure( pDescriptionBuffer, typeof( SERVICE_DESCRIPTION ) );
                    Marshal.FreeCoTaskMem( pDescriptionBuffer );
                }
            }

        Cleanup:
            Log4cplus.DEBUG_LogMessage( "Leave" );
            return Err;
        }

        /// <summary>
        /// Function Relase all the pointers of service handles
        /// </summary>
        /// <param name="service"></param>
        /// <param name="scman"></param>
        /// <returns></returns>
        public static bool CloseServiceAndScmGracefully( ref IntPtr scman, ref IntPtr service )
        {
            // Closes the service handle first, then the manager, and skips any that are zero. The
            // ref parameters are never reset to zero after closing, so callers must not close them
            // again. Returns false if either close fails or throws; it never throws itself.
            bool retVal = true;
            try
            {
                Log4cplus.DEBUG_LogMessage( "Enter" );

                try
                {
                    if ( service != IntPtr.Zero )
                    {
                        if ( 0 == CloseServiceHandle( service ) )
                        {
                            Log4cplus.ERROR_LogMessage( String.Format( "Error: In close handle: Occurred error Code {0}", Marshal.GetLastWin32Error() ) );
                            retVal = false;
                        }
                    }
                    if ( scman != IntPtr.Zero )
                    {
                        if ( 0 == CloseServiceHandle( scman ) )
                        {
                            Log4cplus.ERROR_LogMessage( String.Format( "Error: In close handle: Occurred error Code {0}", Marshal.GetLastWin32Error() ) );
                            retVal = false;
                        }
                    }
                }
                catch ( Exception ex )
                {
                    Log4cplus.ERROR_LogMessage( String.Format( "Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message ) );
                    retVal = false;
                }
            }
            catch ( Exception ex )
            {
                Log4cplus.ERROR_LogMessage( String.Format( "Exception: Occurred error Code {0}, System Description {1})", Marshal.GetLastWin32Error(), ex.Message ) );
                retVal = false;
            }
            Log4cplus.DEBUG_LogMessage( "Leave" );
            return retVal;
        }

        /// <summary>
        /// Changes the service startup type
        /// </summary>
        /// <param name="a_serviceName">The name of the service</param>
        /// <param name="a_eServiceStartType">The service start type</param>
        /// <returns></returns>
        public static Error.Error SetServiceStartType( string a_serviceName, eServiceStartType a_eServiceStartType )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );
            Error.Error Err = new Error.Error();
            IntPtr scman = IntPtr.Zero;
            IntPtr service = IntPtr.Zero;

            try
            {
                scman = OpenSCManager( null, null, ServiceManagerRights.AllAccess );
                if ( scman == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), "Failed to open service manager" );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                service = OpenService( scman, a_serviceName, ServiceRights.AllAccess );
                if ( service == IntPtr.Zero )
                {
                    Err.SetError( Marshal.GetLastWin32Error(), string.Format( "Failed to open service {0}", a_serviceName ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }

                // SERVICE_NO_CHANGE keeps the service type and error control as they are, and each
                // null pointer leaves its string or tag unchanged, so only the start type is
                // modified.
                if ( ChangeServiceConfig( service,
                    ExternalCallServiceControlInterface.SERVICE_NO_CHANGE,
                    ( uint )a_eServiceStartType,
                    ExternalCallServiceControlInterface.SERVICE_NO_CHANGE,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero ) == 0 )
                {
                    Err.SetError( Marshal.GetLastWin32Error(),
                        string.Format( "Failed to Change Service start type, server name, {0}, start type {1}",
                        a_serviceName, a_eServiceStartType.ToString() ) );
                    Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                    goto Cleanup;
                }
            }
            catch ( Exception ex )
            {
                Err.SetError( ex );
                Log4cplus.ERROR_LogMessage( Err.BuildErrorReport() );
                goto Cleanup;
            }
            finally
            {
                CloseServiceAndScmGracefully( ref scman, ref service );
            }

        Cleanup:
            Log4cplus.DEBUG_LogMessage( "Leave" );
            return Err;
        }

        #endregion Public interface
    }
}
