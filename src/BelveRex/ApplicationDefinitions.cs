namespace FenbeRex.BelveRex
{
    /// <summary>
    /// Holds constant defenitions valid in agent application context.
    /// </summary>
    public static class ApplicationDefinitions
    {
        /// <summary>
        /// Maximum wait for all threads to exit timeout
        /// In ms
        /// </summary>
        public const int MAIN_APP_THREAD_TIMEOUT = 5 * 1000;

        /// <summary>
        /// Main Stop service timeout in Ms
        /// </summary>
        public const int MAIN_STOP_SERVICE_TIMEOUT = 3 * 1000;

        /// <summary>
        /// Max connectivity timeout to exit Miliseconds
        /// </summary>
        public const int MAX_CONNECTIVITY_TIMEOUT_FAILURE = 1500;

        /// <summary>
        /// In MS
        /// Time to wait for async io operations to be freed in MS
        /// </summary>
        public const int TIME_OUT_FREE_IO_RESOURCES = 500;

        /// <summary>
        /// Time to wait after thread signalled to exit and it does exit by it self.
        /// </summary>
        public const int TIME_OUT_STOP_THREAD = 1000;

        /// <summary>
        /// Disable agent timeout
        /// </summary>
        public const int DISABLE_AGENT_TIMEOUT = 5 * 60;

        /// <summary>
        /// Maximum wait time for the configuration to be released and the agent will crash
        /// Time in mili seconds beffor time out will happened
        /// </summary>
        public const int AGENT_CONFIG_FILE_MUTEX_WAIT_TIME_OUT = 10 * 1000;

        /// <summary>
        /// 30 seconds in miliseconds
        /// </summary>
        public const int GET_SERVER_LOG_ID_RESPONSE_TIME_OUT = 30000;

        /// <summary>
        /// Max wait timeout for process to in Mili seconds
        /// </summary>
        public const int PROCESS_WAIT_FOR_EXIT_TIME_OUT = 5000;

        /// <summary>
        /// Max wait for managed libraries to exit untill timeout
        /// </summary>
        public const int FEATURE_PACK_MANAGER_MAX_WAIT_SYSTEM_FREE_IO_RESOURCES = 2000;

        /// <summary>
        /// 2 seconds
        /// </summary>
        public const int FEATURE_PACK_MANAGER_THREAD_TIME_OUT = 2000;

        /// <summary>
        /// Max time-out for name pipe import thread to exit
        /// Time in MS.
        /// </summary>
        public const int NAME_PIPE_EXIT_EVENT_MAX_TIME_OUT = 2 * 60 * 1000;

        /// <summary>
        /// Name Pipe refresh Time out
        /// Time in MS
        /// </summary>
        public const int NAME_PIPE_EXIT_REFRESH_TIME_OUT = 10 * 1000;

        /// <summary>
        /// Time to wait for regedit action to finish with
        /// </summary>
        public const int REGEDIT_TIME_OUT = 2 * 1000; //2seocnds

        /// <summary>
        /// Stop FenbeRexWorker Service Check interval in seconds
        /// </summary>
        public const int STOP_SYSAIDWORKER_INTERVAL_IN_SECONDS = 15;

        /// <summary>
        /// Timeout for stop FenbeRexWorker process on install or update in ms
        /// </summary>
        public const int STOP_SYSAIDWORKER_TIME_OUT_WITH_PATCH_MANAGEMENT_INSTALL = 210000; // 3.5 minditt

        /// <summary>
        /// Timeout for stop FenbeRexWorker process on install or update in ms
        /// </summary>
        public const int STOP_SYSAIDWORKER_TIME_OUT_WITHOUT_PATCH_MANAGEMENT_INSTALL = STOP_SYSAIDWORKER_INTERVAL_IN_SECONDS * 8 * 1000; //120000

        /// <summary>
        /// User login interval in ms
        /// </summary>
        public const int USER_LOGIN_INTERVAL = 30000;

        /// <summary>
        /// Session Utilities Binary name
        /// </summary>
        public const string SESSION_UTILITIES_APPLICATIONS_NAME = "FenbeRexSessionUtilities.exe";

        /// <summary>
        /// Desktop Image Capture Binary name
        /// </summary>
        public const string DESKTOP_IMAGE_CAPTURE_APPLICATIONS_NAME = "FenbeRexDesktopImageCaptureUtility.exe";
        
        /// <summary>
        /// Rcc binary name
        /// </summary>
        public const string FENBEREX_RCC_BINARY_NAME = "FenberexRcc.exe";

        /// <summary>
        /// UnInstall Utilities Binary name
        /// </summary>
        public const string UNINSTALL_UTILITIES_APPLICATIONS_NAME = "UnInstallAgentUtilities.exe";

        /// <summary>
        /// Native helper library shipped beside the agent binaries; only its file name is kept
        /// here, and how it is loaded happens elsewhere.
        /// </summary>
        public const string UNMANGED_UTILITIES_LIBRARY = "FenbeRexUnmangedUtilities.dll";

        /// <summary>
        /// 
        /// Agent Info Send Status file name
        /// </summary>
        public const string STATUS_LOG_FILE_NAME = "SendStatus.xml";

        /// <summary>
        /// Report session log file
        /// </summary>
        public const string REPORT_SESSIONS_LOG_FILE_NAME = "ReportSessions.xml";

        /// <summary>
        /// 
        /// Agent Info Inventory Info Send Status file name
        /// </summary>
        public const string INVENTORY_LOG_FILE_NAME = "Inventory.xml";

        /// <summary>
        /// Sub path to agent persistent configuration file
        /// </summary>
        public const string AGENT_HASH_PERSISTENT_SUB_PATH = "Configuration\\AgentHashPersistent.xml";

        /// <summary>
        /// Contains the old agent path
        /// </summary>
        public const string OLD_AGENT_PATH = "Configuration\\OldAgentPath.txt";

        /// <summary>
        /// Agent Configuration file path
        /// </summary>
        public const string FENBEREX_CONFIGURATION_FILE_PATH = "Configuration\\AgentConfigurationFile.xml";

        /// <summary>
        /// File Name of agent update executable
        /// </summary>
        public const string AGENT_UPDATE_FILE_NAME = "FenbeRexAgentUpdate.exe";

        /// <summary>
        /// File Name of agent update file downloaded
        /// </summary>
        public const string UPGRADE_FILE_NAME = "Update.zip";

        /// <summary>
        /// Name of feature pack states file name
        /// </summary>
        public const string FEATURE_PACK_STATE_FILE_NAME = "Configuration\\FeaturePackState.xml";

        /// <summary>
        /// Name of the infrastructure .net library
        /// </summary>
        public const string INFRASTRUCTURE_DLL_FILE_NAME = "ZendaNex.dll";

        /// <summary>
        /// Name of the log .net library
        /// </summary>
        public const string LOG_DLL_FILE_NAME = "SALog4cplus.dll";

        /// <summary>
        /// Name of the log properties file
        /// </summary>
        public const string LOG_PROPERTIES_FILE_NAME = "log4cplus.properties";

        /// <summary>
        /// Name of the worker executable file
        /// </summary>
        public const string FENBEREX_WORKER_EXE_FILE_NAME = "FenbeRexWorker.exe";

        /// <summary>
        /// Name of the ultravnc configuration file
        /// </summary>
         public const string ULTRAVNC_CONFIG_FILE_NAME = "ultravnc.ini";

        /// <summary>
        /// Name of input file for feature pack manager
        /// </summary>
        public const string FEATURE_PACK_MANAGER_NPUT_FILE_NAME = "AgentUpdateModuleParam.xml";

        /// <summary>
        /// Name of temp file holds all servers from servers list file for avalibility check
        /// </summary>
        public const string PROXY_AVAILABILITY_TEMP_NAME_FILE_PATH = "index";

        /// <summary>
        /// Name of default file holds servers for availability check
        /// </summary>
        public const string PROXY_AVAILABILITY_DEFAULT_NAME_FILE_PATH = "index.txt";

        /// <summary>
        /// Newtonsoft.Json.dll
        /// </summary>
        public const string JSON_UTILITIES_LIBRARY = "Newtonsoft.Json.dll";

        /// <summary>
        /// File name of the library that converts the agent configuration file, kept beside the
        /// other agent binaries.
        /// </summary>
        public const string AGENT_CONFIG_FILE_CONVETOR_LIBRARY = "AgentConfigFileConvetor.dll";

        /// <summary>
        /// File name of the library used to install the embedded services found under the embedded
        /// services folder.
        /// </summary>
        public const string EMBEDDED_SERVICES_INSTALLATION_UTILITY = "SAEmbeddedServicesInstallationUtility.dll";

        /// <summary>
        /// FenbeRexRCC Remote service name
        /// </summary>
        public const string FENBEREX_RCC_SERVICE_NAME = "FenbeRexRCC Remote";

        /// <summary>
        /// Invalid remote control message
        /// </summary>
        public const int REMOTE_CONTROL_MESSAGE_FAILED_TO_PARSE = -1;

        /// <summary>
        /// Start agent property JSON key/value
        /// </summary>
        public const string START_AGENT_PROPERTY_CONFIRM_VALUE = "AgentStartupProperty";

        /// <summary>
        /// Fenberex rcc remote service name
        /// </summary>
        public const string FENBEREX_RCC_REMOTE_SERVICE_NAME = "FenbeRexRCC Remote";

        /// <summary>
        /// valid remote control confirm message indicator
        /// </summary>
        public const string REMOTE_CONTROL_CONFIRM_VALUE = "ConfirmRc";

        /// <summary>
        /// Agent messege remote control JSON key/value
        /// </summary>
        public const string REMOTE_CONTROL_HEADER_VALUE = "RemoteControlHeader";

        /// <summary>
        /// Messege remote control JSON key/value
        /// </summary>
        public const string REMOTE_CONTROL_MESSAGE_VALUE = "RCmessage";

        /// <summary>
        /// Action remote control accept JSON key/value
        /// </summary>
        public const string REMOTE_CONTROL_ACCEPT_VALUE = "RemoteControlAccept";

        /// <summary>
        /// Action remote control deny JSON key/value
        /// </summary>
        public const string REMOTE_CONTROL_DENY_VALUE = "RemoteControlDeny";

        /// <summary>
        /// Post to server maximum allowed number of element
        /// </summary>
        public const int POST_TOSERVER_MAX_ALLOWED_NUMBER_OF_ELEMENTS = 100;

        /// <summary>
        /// Extra action argument to get message for forward message if not generic message, example getMessage.jsp?onlyForward=true&rdsName=FenbeRex Server
        /// </summary>
        public const string DEFAULT_FENBEREX_SERVER_RDS_NAME = "FenbeRex Server";

        /// <summary>
        /// Extra action argument to get message for forward message if not generic message, example getMessage.jsp?onlyForward=true&rdsName=FenbeRex Server
        /// </summary>
        public const string DEFAULT_RDS_NAME_PARAMETER = "RdsName";

        /// <summary>
        /// Get message appendeds forced RDS registration information
        /// </summary>
        public const string GET_MESG_RDS_FORCE_REGISTER = "&forceRegisterRds=true";

        /// <summary>
        /// Download file max random sleep time in seconds
        /// </summary>
        public const int DOWNLOAD_FILE_MAX_RANDOM_SLEEP_TIME = 60;

        /// <summary>
        /// Valid only outside the agent.
        /// Invalid port value can be used to indicate if the agent takes the port value set by the server/configuration import and if not then overrides this invalid port value by acctual value.
        /// </summary>
        public const int INVALID_PORT_VALUE = -1;

        /// <summary>
        /// Invalid port number value indicates an error.
        /// </summary>
        public const int INVALID_PORT_NUMBER = 0;

        /// <summary>
        /// 16bit
        /// </summary>
        public const int INVALID_MAX_PORT_NUMBER = 65535;

        /// <summary>
        /// Default output file send status
        /// </summary>
        public const int DEFAULT_SEND_STATUS_TIME_INTERVAL = 30000;

        /// <summary>
        /// Time out to wait before resume getMsg after send status request
        /// </summary>
        public const int RESUME_GET_MSG_AFTER_SEND_STATUS_REQ_TIMEOUT = 3000;

        /// <summary>
        /// Default minimal time interval
        /// </summary>
        public const int DEFAULT_MINIMAL_SEND_STATUS_TIME_INTERVAL = 3600000;

        /// <summary>
        /// Default time interval for monitoring settings send status
        /// </summary>
        public const int DEFAULT_MONITORING_SEND_STATUS_TIME_INTERVAL = 300000;

        /// <summary>
        /// Default time interval for inventory settings send status
        /// </summary>
        public const int DEFAULT_INVENTORY_SEND_STATUS_TIME_INTERVAL = 3600000;

        /// <summary>
        /// Default time interval for patch management settings send status
        /// </summary>
        public const int DEFAULT_PATCH_MANAGEMENT_SEND_STATUS_TIME_INTERVAL = 3600000;

        /// <summary>
        /// Default relay patch management delay time
        /// </summary>
        public const int DEFAULT_RELAY_PATCHMANAGEMENT_DELAY_TIME = 120000;

        /// <summary>
        /// Default report sttings id delay time
        /// </summary>
        public const int DEFAULT_REPORT_SETTINGS_ID_DELAY_TIME = 120000;

        /// <summary>
        /// Default max proxy availability check random value
        /// </summary>
        public const int PROXY_AVAILABILITY_MAX_RANDOM_VALUE = 5000;

        /// <summary>
        /// Download file default retries
        /// </summary>
        public const int DOWNLOAD_FILE_DEFAULT_RETRIES = 1;

        /// <summary>
        /// Download file timeout in ms
        /// </summary>
        public const int DOWNLOAD_FILE_DEFAULT_TIME_OUT = 5 * 60 * 1000; // 5 minutes

        /// <summary>
        /// Invalid time out value
        /// </summary>
        public const int DOWNLOAD_FILE_INVALID_TIME_OUT_VALUE = 0;

        /// <summary>
        /// Protocol ID XML element name.
        /// </summary>
        public const string PROTOCOL_ID_XML_ELEMENT_NAME = @"agen:protocolId";

        /// <summary>
        /// Lock value
        /// </summary>
        public const string LOCK_VALUE = "Lock";

        /// <summary>
        /// UNlock value
        /// </summary>
        public const string UNLOCL_VALUE = "UnLock";

        /// <summary>
        /// version
        /// </summary>
        public const string UDP_VERSION_MESSAGE = "version";

        /// <summary>
        /// Wake Up Lan command message over UDP the received buffer string
        /// </summary>
        public const string UDP_WAKEUP_MESSAGE = "wakeupflag";

        /// <summary>
        /// Session id key name
        /// </summary>
        public const string SESSION_ID_KEY_NAME = "SESSION_ID";

        /// <summary>
        /// Process online status
        /// </summary>
        public const string PROCESS_ON_LINE_STATUS = "ProcessOnLine";

        /// <summary>
        /// Process exit status
        /// </summary>
        public const string PROCESS_EXIT_STATUS = "ProcessExit";

        /// <summary>
        /// Request from main application status
        /// </summary>
        public const string REQUEST_STATUS = "RequestStatus";

        /// <summary>
        /// Event for Session utilties to close
        /// </summary>
        public const string GLOBAL_EVENT_FOR_SESSION_UTILITIES_CLOSE = @"Global\EventForSessionUtilitiesClose";

        /// <summary>
        /// Active value
        /// </summary>
        public const string SESSION_ACTIVE_VALUE = "Active";

        /// <summary>
        /// Agent Service Name
        /// </summary>
        public const string AGENT_SERVICE_NAME = "FenbeRexAgent";

        /// <summary>
        /// Proxy patch managemnet uninstall registry key path for windows 32 bit
        /// </summary>
        public const string REGISTRY_PROXY_PATCH_MANAGEMENT_UNINSTALL_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F31DE85-62C5-4ACF-BA7C-E497827A4AB5}";

        /// <summary>
        /// Registry key for MSI installed applications
        /// </summary>
        public const string REGISTRY_MSI_UNINSTALL_PATH_1 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC5E1D1D-6D3F-4844-A937-567D589F655E}";

        /// <summary>
        /// Registry key for MSI installed applications OS Before Windows 7
        /// </summary>
        public const string REGISTRY_MSI_UNINSTALL_PATH_2 = @"SOFTWARE\Classes\Installer\Products\D1D1E5CFF3D644849A7365D785F956E5";

        ///<summary>
        /// Registry key for MSI installed applications login prompt
        /// </summary>
        public const string REGISTRY_MSI_UNINSTALL_USER_DATA = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData";

        /// <summary>
        /// Registry key suffix for MSI GUILD
        /// </summary>
        public const string REGISTRY_MSI_GUILD = @"D1D1E5CFF3D644849A7365D785F956E5";

        /// <summary>
        /// Registry key for install cluster uninstall application
        /// </summary>
        public const string INSTALL_AGENT_UNINSTALL_REG_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\FenbeRex_is1";

        /// <summary>
        /// Registry key for WIX MSI upgrade code sub key for agent installer
        /// </summary>
        public const string REGISTRY_WIX_MSI_UNINSTALL_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\A94431B6F65B9194FB8DB4F5B48664B8";

        ///<summary>
        /// FenbeRex Agent display name
        /// </summary>
        public const string AGENT_DISPLAY_NAME = "FenbeRex Agent";

        ///<summary>
        /// FenbeRex publisher display name
        /// </summary>
        public const string AGENT_PUBLISHER = "FenbeRex Ltd";

        ///<summary>
        /// DevicePacketManagement Listening Folder name
        /// </summary>
        public const string DEVICE_PACKET_MANAGEMENT_LISTENING_FOLDER_NAME = "PackManagerUpdater";

        /// <summary>
        /// Credential Providers install mode name
        /// </summary>
        public const string CREDENTIAL_PROVIDERS_INSTALL_MODE = "install";

        /// <summary>
        /// Credential Providers uninstall mode name
        /// </summary>
        public const string CREDENTIAL_PROVIDERS_UNINSTALL_MODE = "uninstall";

        /// <summary>
        /// Event for FenbeRex Agent Exit - in case the local provider asks for a verdict.
        /// </summary>
        public const string FENBEREX_CLOSE_AGENT_EVENT_NAME = @"Global\FenbeRexCloseAgentEvent";

        /// <summary>
        /// default shortcut name
        /// </summary>
        public const string DEFAULT_SHORTCUT_FILE_NAME = "FenbeRex";

        /// <summary>
        /// Mac address delimiter char MS format
        /// </summary>
        public const string MAC_ADDRESS_DELIMITER_CHAR = @"-";

        /// <summary>
        /// Mac Address delimiter Char old format
        /// </summary>
        public const string OLD_MAC_ADDRESS_DELIMITER_CHAR = @":";

        /// <summary>
        /// Minimum number of separates to format old MAC address to MS format
        /// </summary>
        public const int MIN_SEPARATES_FOR_MAC_ADDRESS = 4;
        
        /// <summary>
        /// Agent upgrade failed value when the proxy server was invalid
        /// </summary>
        public const string AGENT_UPGRADE_INVALID_PROXY_SERVER_VALUE = @"None";

        /// <summary>
        /// Folder name to hold agent backup log files for debug
        /// </summary>
        public const string AGENT_BACKUP_LOGS_FOLDER_NAME = @"AgentBackupLogs";

        /// <summary>
        /// Maximum number of time to try to connect to the windows pipe
        /// </summary>
        public const int MAX_PIPE_CONNECT_ATTEMPT = 20;

        /// <summary>
        /// Global Mutex name use for thread syncronisation
        /// </summary>
        public const string GLOBAL_MUTEX_NAME = @"Global\FenbeRexAgentConfigurationFileMutex";

        /// <summary>
        /// Session utilties command type index
        /// </summary>
        public const int SESSION_UTILITIES_COMMAND_TYPE_INDEX = 0;

        /// <summary>
        /// Session utilties pipe name command index
        /// </summary>
        public const int SESSION_UTILITIES_PIPE_NAME_COMMAND_INDEX = 1;

        /// <summary>
        /// Minimum index for scan missing parameter
        /// </summary>
        public const int SESSION_UTILITIES_MIN_MISSING_SCAN_COMMAND_INDEX = 2;

        /// <summary>
        /// Maximum number of time allowed for uninstall to try again and run the NT SERVICE
        /// </summary>
        public const int UNINSTALL_AGENT_UTILITIES_MAX_START_RETRYS = 4;

        /// <summary>
        /// Log folder name also construted in the installation program
        /// </summary>
        public const string AGENT_LOG_FOLDER_NAME = @"logs";

        /// <summary>
        /// Configuration folder name
        /// </summary>
        public const string AGENT_CONFIGURATION_FOLDER_NAME = @"Configuration";

        /// <summary>
        /// Patch management utility folder name
        /// </summary>
        public const string AGENT_PATCH_MANAGEMENT_UTILITY_FOLDER_NAME = @"PatchManagementUtility";

        /// <summary>
        /// Name pipe write value.
        /// </summary>
        public const string NAME_PIPE_WRITE_ACTION = "Write";

        /// <summary>
        /// Name pipe read value.
        /// </summary>
        public const string NAME_PIPE_READ_ACTION = "Read";

        /// <summary>
        /// HKLM left right path for debug logs
        /// </summary>
        public const string PATCH_MANAGEMENT_GFI_DEBUG_LOGS_PATH = @"DebugLogs";

        /// <summary>
        /// HKLM Left right path to operational logs
        /// </summary>
        public const string PATCH_MANAGEMENT_GFI_OPERATIONAL_LOGS_PATH = @"OperationalLogs";

        /// <summary>
        /// Shortcut key value field name
        /// </summary>
        public const string SHORTCUT_KEY_VALUE_PROPERTY_NAME = "ShortcutKeyValue";

        /// <summary>
        /// Icon file property name
        /// </summary>
        public const string SHORTCUT_ICON_FILE_NAME = "IconFileName";

        /// <summary>
        /// Show submit service request dialog property name
        /// </summary>
        public const string SHORTCUT_SUBMIT_SR_SHORTCUT_PROPERTY_NAME = "SubmitSRShortcut";

        /// <summary>
        /// Provider installed state property name
        /// </summary>
        public const string CREDENTIAL_PROVIDER_INSTALLED_STATE_PROPERTY_NAME = "InstalledState";

        /// <summary>
        /// Dynamic configuration agent settings ID property name
        /// </summary>
        public const string DYNAMIC_CONFIGURATION_AGENT_SETTINGS_ID_PROPERTY_NAME = "AgentSettingsID";

        /// <summary>
        /// Support packs log prefix
        /// </summary>
        public const string SUPPORT_LOG_PREFIX = @"Support_PatchManagement";

        /// <summary>
        /// Max length of an asset ID in the agent
        /// </summary>
        public const int MAX_ASSET_ID_LENGTH = 64;

        /// <summary>
        /// Registration shortcut sleep interval in miliseconds
        /// </summary>
        public const int REGISTRATION_SHORTCUT_SLEEP_INTERVAL = 5000;

        /// <summary>
        /// Failed MD5 checksum, should be formated
        /// </summary>
        public const string FAILED_MD5_CHECKSUM = @"{0} failed - {1} failed MD5 checksum test - file deleted.";

        /// <summary>
        /// Default Enable Patch Management value
        /// </summary>
        public const string ENABLE_PATCH_MANAGEMENT = @"Enable Patch Management";

        /// <summary>
        /// Default value for EnableClienVideoTicket
        /// </summary>
        public const string ENABLE_VIDEO_TICKET = @"Enable Video Ticket";

        /// <summary>
        /// ToasNotifications library name
        /// </summary>
        public const string TOAST_NOTIFICATION_LIBRARY_NAME = "FenbeRexToastNotificationsEngineUtilities.dll";

        /// <summary>
        /// Windows 10. Windows Server 2016
        /// Major Windows 10 version
        /// </summary>
        public const uint WINDOWS_10_MAJOR_VERSION = 10;

        /// <summary>
        /// Windows 10. Windows Server 2016
        /// Minor Windows 10 version
        /// </summary>
        public const uint WINDOWS_10_MINOR_VERSION = 0;

        /// <summary>
        /// Windows 10. Windows Server 2016
        /// Windows 10 Service pack major version
        /// </summary>
        public const ushort WINDOWS_10_SERVICE_PACK_MAJOR = 0;

        /// <summary>
        /// Windows 8.1, Windows Server 2012 R2
        /// Windows 8 Major version.
        /// </summary>
        public const uint WINDOWS_8_MAJOR_VERSION = 6;

        /// <summary>
        /// Windows 8.1, Windows Server 2012 R2
        /// Windows 8 Minor version.
        /// </summary>
        public const uint WINDOWS_8_MINOR_VERSION = 3;

        /// <summary>
        /// Windows 8.1, Windows Server 2012 R2
        /// Windows 8 Service pack major.
        /// </summary>
        public const ushort WINDOWS_8_SERVICE_PACK_MAJOR = 0;

        /// <summary>
        /// Windows8 AppId 
        /// </summary>
        public const string APP_ID = "com.fenberex.agent";

        /// <summary>
        /// Stop process time out
        /// </summary>
        public const int STOP_PROCESS_TIME_OUT = 10 * 1000; //10 seconds

        /// <summary>
        /// Pipe default buffer size
        /// </summary>
        public const int PIPE_MAX_BUFFER_SIZE = 2048;

        /// <summary>
        /// correct encoded name string value
        /// </summary>
        public const string ENCODED_DEFAULT_NAME = "libx264";

        /// <summary>
        /// correct default bitrate
        /// </summary>
        public const string DEFAULT_BITRATE = "512k";

        /// <summary>
        /// Default max length value
        /// </summary>
        public const int DEFAULT_MAX_LENGTH = 60;

        /// <summary>
        /// Enabled Video Ticket property name
        /// </summary>
        public const string ENABLED_VIDEO_TICKET_PROPERTY_NAME = @"EnabledVideoTickete";

        /// <summary>
        /// Encoded property name
        /// </summary>
        public const string ENCODED_PROPERTY_NAME = @"Encoded";

        /// <summary>
        /// Bitrate property name
        /// </summary>
        public const string BITRATE_PROPERTY_NAME = @"Bitrate";

        /// <summary>
        /// Max Lentrh property name
        /// </summary>
        public const string MAX_LENGTH_PROPERTY_NAME = @"MaxLength";

        /// <summary>
        /// Video encoder binary name
        /// </summary>
        public const string VIDEO_ENCODER_FILE_NAME = @"VideoEncoder.exe";

        /// <summary>
        /// Zip archive that carries the video encoder executable named just above.
        /// </summary>
        public const string VIDEO_ENCODER_ZIP_FILE_NAME = "VideoEncoder.zip";

        /// <summary>
        /// Video encoder download interval in hour
        /// </summary>
        public const string VIDEO_ENCODER_DOWNLOAD_INTERVAL = @"VideoEncoderDownloadInterval";

        /// <summary>
        /// Video encoder download check interval default value
        /// </summary>
        public const int VIDEO_ENCODER_DOWNLOAD_INTERVAL_DEFAULT_VALUE = 6;

        /// <summary>
        /// Time out to wait for window from being active and the select window is executed.
        /// </summary>
        public const int HOT_KEY_WINFROM_TIMEOUT = 30;

        /// <summary>
        /// Command line for ffmpge / new {0} = vacodec {1} bitrate {2} output file
        /// </summary>
        public const string FFMPGE_COMMAND_LINE = "-f gdigrab -framerate 15 -i desktop -profile:v baseline -level 3.0 -vcodec:v {0} -preset slow -an -b:v {1}  -vf fps=15 -an  -pix_fmt yuv420p -vf scale=1280:-2 {2}";

        /// <summary>
        /// upload Bufer size in byte ~512kb 
        /// </summary>
        public const long UPLOAD_BUFFER_SIZE = 1024 * 512;

        /// <summary>
        /// Windows vista major version
        /// </summary>
        public const uint WINDOWS_VISTA_MAJOR_VERSION = 6;

        /// <summary>
        /// Windows vista minor version
        /// </summary>
        public const uint WINDOWS_VISTA_MINOR_VERSION = 0;

        /// <summary>
        /// Windows vista service pack major version
        /// </summary>
        public const ushort WINDOWS_VISTA_SERVICE_PACK_MAJOR = 2;

        /// <summary>
        /// Service name used to look up the TeamViewer Windows service; it matches the process name
        /// constant further down.
        /// </summary>
        public const string TEAM_VIEWER_SERVICE_NAME = "TeamViewer";

        /// <summary>
        /// Description Suffix
        /// </summary>
        public const string FENBEREX_DESCRIPTION_SUFFIX = "Provided by FenbeRex";

        /// <summary>
        /// Name of Embedded services root folder
        /// </summary>
        public const string EMBEDDED_SERVICES_FOLDER_NANE = "EmbeddedServices";

        /// <summary>
        /// Name of Embedded services zip file
        /// </summary>
        public const string EMBEDDED_SERVICES_ZIP_FILE_NAME = "install.zip";

        /// <summary>
        /// Name of implemented OEM GUI
        /// </summary>
        public const string EMBEDDED_SERVICES_OEM_GUI_KEY = "OEM_ID";

        /// <summary>
        /// Name of Token ID
        /// </summary>
        public const string EMBEDDED_SERVICES_TOKEN_ID = "Token";

        /// <summary>
        /// TeamViewer setup binary file name
        /// </summary>
        public const string TEAM_VIEWER_SETUP_FILE_NAME = "TeamViewer_Host_Setup.exe";

        /// <summary>
        /// Uniintall utility file name
        /// </summary>
        public const string TEAM_VIEWER_UNINSTALL_FILE_NAME = "uninstall.exe";

        /// <summary>
        /// Team viewer client ID key name
        /// </summary>
        public const string TEAM_VIEWER_CLIENTID_KEY_NAME = "TeamViewerClientID";

        /// <summary>
        /// Team viewer Process name
        /// </summary>
        public const string TEAM_VIEWER_PROCESS_NAME = "TeamViewer";

        /// <summary>
        /// TeamViewer temp folder name to delete, after agent update(engine) and after install
        /// </summary>
        public const string TEAM_VIEWER_TEMPORARY_FOLDER_NAME = "temp";

        /// <summary>
        /// Stop teamviewer interval property name
        /// </summary>
        public const string TEAM_VIEWER_STOP_TEAM_VIEWER_INTERVAL_PROPERTY_NAME = "StopTeamViewerInterval";

        /// <summary>
        /// Stop Team viewer Interval default value
        /// </summary>
        public const int TEAM_VIEWER_STOP_TEAM_VIEWER_INTERVAL_DEFAULT_VALUE = 300000;

        /// <summary>
        /// Session connector checker interval property name
        /// </summary>
        public const string SESSION_CONNECTED_CHECKER_INTERVAL_PROPERTY_NAME = "SessionConnectedcheckerInterval";

        /// <summary>
        /// Session connector checker interval default value
        /// </summary>
        public const int SESSION_CONNECTED_CHECKER_INTERVAL_DEFAULT_VALUE = 30000;

        /// <summary>
        /// OEM ID, implemented in gui
        /// </summary>
        public const string TEAM_VIEWER_OEM_ID = "OemID";

        /// <summary>
        /// Team viewer registry path
        /// </summary>
        public const string TEAMVIEWER_REGISTRY_PATH = @"SOFTWARE\TeamViewer";

        /// <summary>
        /// Teamviewer OEM ID
        /// </summary>
        public const string TEAMVIEWER_OEM_ID_REGISTRY_KEY = @"OEMID";

        /// <summary>
        /// Teamviewer Proces name
        /// </summary>
        public const string TEAMVIEWER_PROCESS_NAME = @"TeamViewer_Desktop";

        /// <summary>
        /// Disable Team viewer update key name
        /// </summary>
        public const string TEAMVIEWER_DISABLE_UPDATE_REG_KEY = @"UpdateCheckInterval";

        /// <summary>
        /// Disable Team viewer update Value
        /// </summary>
        public const int TEAMVIEWER_DISABLE_UPDATE_REG_VALUE = 2;

        /// <summary>
        /// Disable Team viewer unattende wizard shown key name
        /// </summary>
        public const string TEAMVIEWER_DISABLE_UNATTENDED_ACCESS_WIZARD_SHOWN_KEY = @"UnattendedAccessWizardShown";

        /// <summary>
        /// Disable Team viewer unattende wizard shown Value
        /// </summary>
        public const int TEAMVIEWER_DISABLE_UNATTENDED_ACCESS_WIZARD_REG_VALUE = 1;

        /// <summary>
        /// Attended service name
        /// </summary>
        public const string TEAMVIEWER_ATTENDED_EMBEDDED_NAME = @"TeamViewerQuickSupport";

        /// <summary>
        /// Attended file name
        /// </summary>
        public const string TEAMVIEWER_ATTENDED_FILE_NAME = @"TeamViewerQS.exe";

        /// <summary>
        /// Attended quick support zip file name
        /// </summary>
        public const string TEAMVIEWER_ATTENDED_QUICK_SUPPORT_ZIP_FILE_NAME = @"FenbeRexTVQS.zip";

        /// <summary>
        /// Team viewer attended server return code for invalid user name and password
        /// </summary>
        public const int TEAMVIEWER_ATTENDED_BAD_USER_NAME_OR_PASSWORD = 1326;

        /// <summary>
        /// Msi uninstall guid property name
        /// </summary>
        public const string MSI_UNINSTALL_GUID_PROPERTY = "MsiUninstallGUID";

        /// <summary>
        /// Folder name to store the agent latest autoupdate msi file
        /// </summary>
        public const string MSI_UPGRADE_FOLDER = "msiupgrade";

        /// <summary>
        /// Folder name to store the agent latest autoupdate msi file logs
        /// </summary>
        public const string MSI_UPGRADE_LOG_FOLDER = @"msiupgrade\logs";

        /// <summary>
        /// File name of the agent upgrade engine
        /// </summary>
        public const string AGENT_UPGRADE_ENGINE_ASSEMBLY_NAME = "FenbeRexAgentUpgradeEngine.dll";

        /// <summary>
        /// Name of FenbeRex agent object manages
        /// </summary>
        public const string AGENT_OBJECTS_MANAGER_FILE_NAME = "AgentObjectsManager.dll";

        /// <summary>
        /// Start agent property confirm value indicator
        /// </summary>
        public const string AGENT_STARTUP_PRORERTY_DEFAULT_VALUE = "AgentStartupProperty";

        /// <summary>
        /// Update message sent Successfully
        /// </summary>
        public const string UPDATE_MESSAGE_TO_SERVER_SUCCESSFULLY_SENT = @"UpdateMessageToServerSuccessfullySent";

        /// <summary>
        /// Log type deployment
        /// </summary>
        public const string LOG_TYPE_DEPLOYMENT = @"Deployment";

        /// <summary>
        /// Sleep between sending log information
        /// </summary>
        public const string SLEEP_BETWEEN_SENDING = @"SleepBetweenSending";

        /// <summary>
        /// Property Name indicating the old agent version
        /// </summary>
        public const string OLD_AGENT_VERSION = @"OldAgentVersion";

        /// <summary>
        /// Uninstall agent from MSI property name
        /// </summary>
        public const string UNINSTALL_AGENT_FROM_MSI = @"UninstallAgentFromMsi";

        /// <summary>
        /// Uninstalled agent from MSI property name
        /// </summary>
        public const string UNINSTALLED_AGENT_FROM_MSI = @"UninstalledAgentFromMsi";
        /// <summary>
        /// Agent startup property description name
        /// </summary>
        public const string AGENT_STARTUP_PROPERTY_DESCRIPTION = @"AgentStartupPropertyDescription";

        /// <summary>
        /// Name of automic property root folder
        /// </summary>
        public const string AUTOMIC_PROPERTY_ROOT_FOLDER = @"AutomicRootFolder";

        /// <summary>
        /// Automic logs folder name
        /// </summary>
        public const string AUTOMIC_LOGS_FOLDER_NAME = "AutomicLogs";

        /// <summary>
        /// Automic service name
        /// </summary>
        public const string AUTOMIC_SERVICE_NAME = @"UC4.ServiceManager";

        /// <summary>
        /// Automic service manager root folder name
        /// </summary>
        public const string AUTOMIC_SERVICE_MANAGER_FOLDER_NAME = "ServiceManager";

        /// <summary>
        /// Automic agents root folder
        /// </summary>
        public const string AUTOMIC_AGERNTS_ROOT_FOLDER = @"Agents";

        /// <summary>
        /// Relative path from root folder of SM to SM ini file
        /// </summary>
        public const string AUTOMIC_SERVICE_MANAGER_INI_FILE = @"bin\ucybsmgr.ini";

        /// <summary>
        /// Relative path from Windows root folder of SM to windows agent ini file
        /// </summary>
        public const string AUTOMIC_WINDOWS_AGENT_INI_FILE = @"bin\UCXJWX6.ini";

        /// <summary>
        /// Relative path from Windows root folder of SM to Windows agent EXE path
        /// </summary>
        public const string AUTOMIC_WINDOWS_EXECUTABLE_FILE_PATH = @"bin\UCXJWX6.EXE";

        /// <summary>
        /// Relative path from Service manager root folder of SM to Windows agent Exe path
        /// </summary>
        public const string AUTOMIC_SERVICE_MANAGER_EXECUTABLE_FILE_PATH = @"bin\UCYBSMgr.exe";

        /// <summary>
        /// File name of the SMC file with default configuration for SMC
        /// </summary>
        public const string AUTOMIC_UC4_SMC_FILE_NAME = "uc4.smc";

        /// <summary>
        /// File name of the SMD file with default configuration for SMC
        /// </summary>
        public const string AUTOMIC_UC4_SMD_FILE_NAME = "UC4.smd";

        /// <summary>
        /// INI file global section name
        /// </summary>
        public const string AUTOMIC_GLOBAL_INI_SECTION = "GLOBAL";

        /// <summary>
        /// INI File TCP/IP section name
        /// </summary>
        public const string AUTOMIC_COMMUNICATION_INI_SECTION = "TCP/IP";

        /// <summary>
        /// INI File SQL section name
        /// </summary>
        public const string AUTOMIC_SQL_INI_SECTION = "SQL";

        /// <summary>
        /// INI File Oracle section name
        /// </summary>
        public const string AUTOMIC_ORACLE_INI_SECTION = "ORACLE";

        /// <summary>
        /// INI File List of servers section name
        /// </summary>
        public const string AUTOMIC_CP_LIST_INI_SECTION = "CP_LIST";

        /// <summary>
        /// key to inject host name to agents ini files
        /// </summary>
        public const string AUTOMIC_AGENT_LOGICAL_NAME_INI_KEY = "name";

        /// <summary>
        /// key to inject system name to agents ini files
        /// </summary>
        public const string AUTOMIC_SYSTEM_LOGICAL_NAME_INI_KEY = "system";

        /// <summary>
        /// key to inject server host name to agents ini files
        /// </summary>
        public const string AUTOMIC_SERVER_ADDRESS_INI_KEY = "cp";

        /// <summary>
        /// key to inject log file to agents ini files
        /// </summary>
        public const string AUTOMIC_LOG_FILE_INI_KEY = "LOGGING";

        /// <summary>
        /// key to inject agent to agent connection point 
        /// </summary>
        public const string AUTOMIC_AGENT_TO_AGENT_INI_KEY = "port";

        /// <summary>
        /// Command line to create SM NT Service
        /// </summary>
        public const string AUTOMIC_SERVICE_MANAGER_CREATE_COMMAND_LINE = "-install";

        /// <summary>
        /// Command line to stop remove SM NT Service. must stop service first for operation to work
        /// </summary>
        public const string AUTOMIC_SERVICE_MANAGER_STOP_AND_REMOVE_COMMAND_LINE = "-remove";

        /// <summary>
        /// Folder name in Service manager for java 
        /// </summary>
        public const string AUTOMIC_JDK_FOLDER_NAME = "jdk";

        /// <summary>
        /// Name of the jar file for rest agent
        /// </summary>
        public const string AUTOMIC_REST_AGENT_JAR_FILE_PATH = @"bin\ucxjcitx.jar";

        /// <summary>
        /// Automic REST agent ini file
        /// </summary>
        public const string AUTOMIC_REST_AGENT_INI_FILE = @"bin\ucxjcitx.ini";

        /// <summary>
        /// Automic JDK java executable file
        /// </summary>
        public const string JDK_JAVA_EXECUTABLE_FILE_PATH = @"bin\java.exe";

        /// <summary>
        /// Name of the jar file for DB agent
        /// </summary>
        public const string AUTOMIC_DB_AGENT_JAR_FILE_PATH = @"bin\ucxjsqlx.jar";

        /// <summary>
        /// Name of the ini file for automic DB agent
        /// </summary>
        public const string AUTOMIC_DB_AGENT_INI_FILE = @"bin\ucxjsqlx.ini";

        /// <summary>
        /// value to be set in ini file for windows authentication for db
        /// </summary>
        public const string AUTOMIC_DB_USE_WINDOWS_AUTHENTICATION_INI_KEY = "WindowsAuthentication";

        /// <summary>
        /// value to be set in ini file for use of oracle client true
        /// </summary>
        public const string AUTOMIC_DB_USE_ORA_CLIENT_INI_KEY = "useOraClient";

        /// <summary>
        /// value to be set in ini file for enable output for db
        /// </summary>
        public const string AUTOMIC_DB_ORACLE_ENABLE_OUTPUTT_INI_KEY = "enable_Output";

        /// <summary>
        /// value to be set in ini file for Oracle vsession machine value key
        /// </summary>
        public const string AUTOMIC_DB_ORACLE_VSESSION_MACHINE_INI_KEY = "vsession_Machine";

        /// <summary>
        /// Value to be set in ini file for DB type key
        /// </summary>
        public const string AUTOMIC_DB_TYPE_INI_KEY = "type";

        /// <summary>
        /// Static, not const, because it is computed at type initialisation from the running
        /// system. The drive root of the system folder is joined with the Automic folder name, so a
        /// system folder of C:\Windows\system32 gives C:\Automic. Callers can assign to this field,
        /// so its value is not fixed for the life of the process.
        /// </summary>
        public static string AUTOMIC_DEFAULT_ROOT_FOLDER = System.IO.Path.Combine(System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System)), @"Automic");
    }
}
