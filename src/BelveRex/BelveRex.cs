using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using System.Security.Principal;
using System.ServiceProcess;


namespace FenbeRex.BelveRex
{
    /// <summary>
    /// Values here are shared with installers, server messages and the scheduler, so a changed
    /// string or number must be changed on every side that reads it.
    /// </summary>
    public static class PatchManagementDefinitions
    {
        public const string PATCH_MANAGEMENT_GFI_EXECUTABLE_FILE_NAME = "lnssatt.exe";

        public const string PATCH_MANAGEMENT_INSTALL_ID = "FenbeRex";

        // How will time wait for Patch Management Manager installation
        public const int PATCH_MANAGEMENT_INSTALL_TIME_OUT = (1000 * 60) * 10; // 10 minutes
        
        /// <summary>
        /// Relative paths with a backslash, so they are meant to be joined to an install or data
        /// folder rather than used alone.
        /// </summary>
        public const string PATCH_MANAGEMENT_MSI_SUB_FOLDER_NAME = @"PatchManagementUtility\FenbeRexPmComponent.msi";
        /// <summary>
        /// The older MSI location is kept alongside the current one so both layouts can be
        /// recognised.
        /// </summary>
        public const string PATCH_MANAGEMENT_OLD_MSI_SUB_FOLDER_NAME = @"PatchManagement\FenbeRexPmComponent.msi";
        
        public const string PATCH_MANAGEMENT_UPGRADE_PACKAGE = "PatchManagementUtility\\FenbeRexPmComponent.zip";
        public const string PATCH_MANAGEMENT_AGENT_TARGET_FOLDER_NAME = @"PatchManagementInstallation\Agent";
        public const string PATCH_MANAGEMENT_DEFAULT_CACHE_FOLDER = @"PatchManagementUtility\Repository";
        public const string PATCH_MANAGEMENT_LAST_FENBEREX_SCHEMA_RESULT_FILE_NAME = @"PatchManagementUtility\LastFenbeRexSchemaScanResult.xml";
        public const string PATCH_MANAGEMENT_TEMP_SCAN_RESULT_FILE_NAME = @"PatchManagementUtility\ScanResult.xml";
        public const string PATCH_MANAGEMENT_GFI_AGENT_INFORMATION_FILE_PATH = @"PatchManagementUtility\AgentLicenseInformation.xml";

        
        //info and scan result files (missig patches, installes e.t.c.) file name
        public const string PATCH_MANAGEMENT_SCAN_RESULTS_FILE_NAME = "PatchScanResults.xml";

        // How much bits is needed for eight decimal digists (in yyyyMMdd format).
        public const int PATCH_MANAGEMENT_MAX_GFI_VERSION_SIZE = 2;

        // The format of the build number read from the registry
        public const string PATCH_MANAGEMENT_GFI_BUILD_FORMAT = "yyyyMMdd";
        /// <summary>
        /// Relative to the agent folder, like the patch management paths above.
        /// </summary>
        public const string PATCH_MANAGEMENT_INSTALLATION_LOG_FILE = @"logs\PatchManagementInstallationLog.txt";
        /// <summary>
        /// 1024 * 1024 * 5 = 5242880 bytes; it is a long so size comparisons against file lengths
        /// need no cast.
        /// </summary>
        public const long PATCH_MANAGEMENT_MAX_INSTALLATION_LOG_FILE_SIZE = 1024 * 1024 * 5;	// 5 MB

        // The format of the date returned from StatusCode call.
        public const string PATCH_MANAGEMENT_SERVER_NEXT_OCCURANCE_DATE_FORMAT = "dd:MM:yyyy:HH:mm:ss";
        /// <summary>
        /// 24-hour clock, so "14:30:00" is half past two in the afternoon.
        /// </summary>
        public const string PATCH_MANAGEMENT_HOUR_FORMAT = "HH:mm:ss";

        /// <summary>
        /// Reboot notice in minutes; 1 is the smallest allowed value and 5 the default.
        /// </summary>
        public const int PATCH_MANAGEMENT_MINIMAL_REBOOT_NOTIFICATIONTIME_MIN = 1;
        public const int PATCH_MANAGEMENT_DEFAULT_REBOOT_NOTIFICATIONTIME_MIN = 5;

        /// <summary>
        /// int.MaxValue milliseconds is roughly 24.8 days, which is used as an effectively
        /// unbounded wait.
        /// </summary>
        public const int PATCH_MANAGEMENT_SCAN_THREAD_INFINITY_WAIT = int.MaxValue;
        /// <summary>
        /// Milliseconds, so 30 seconds.
        /// </summary>
        public const int PATCH_MANAGEMENT_REMEDIATE_MAIN_THREAD_TIME_OUT = 30000;

        // Relay default port value
        public const int PATCH_MANAGEMENT_DEFAULT_RELAY_PORT_VALUE = 1070;

        // Not in policy
        public const int PATCH_MANAGEMENT_NOT_IN_POLICY_ID = 0;

        /// <summary>
        /// Milliseconds; 3000 is the normal relay launch wait and 500 the lowest allowed.
        /// </summary>
        public const int PATCH_MANAGEMENT_TIME_OUT_FOR_RELAY_LAUNCH = 3000;
        public const int PATCH_MANAGEMENT_MINIMAL_TIME_OUT_FOR_RELAY_LAUNCH = 500;


        // The argument perform first scan indication pass to the patch management process.
        public const string PATCH_MANAGEMENT_PERFORM_FIRST_SCAN = "PerformFirstPatchesScan";
        /// <summary>
        /// These arguments are matched as exact strings by the receiving process, so casing
        /// matters.
        /// </summary>
        public const string PATCH_MANAGEMENT_PERFORM_ONCE_PATCHES_SCAN = "PerformOncePatchesScan";
        public const string PATCH_MANAGEMENT_PERFORM_MANUAL_PATCHES_SCAN = "PerformManualPatchesScan";

        // error message return to server
        public const string PATCH_MANAGEMENT_ERROR_MESSAGE_INSTALL_FAILED_WITHOUT_SCAN_ERROR_MESSAGE = "Can not perform remediate patch without scan";
        public const string PATCH_MANAGEMENT_ERROR_MESSAGE_FAILED_TO_SET_POXEY_VALUES = "The agent failed to define proxy patch management setting";

        // Default proxy user name
        public const string PATCH_MANAGEMENT_PROXY_USER_NAME = "FenbeRex";
        public const string PATCH_MANAGEMENT_PROXY_PASSWORD = "<PROXY_PASSWORD>";
        public const string PATCH_MANAGEMENT_TEST_PROXY_URL = "http://software.gfi.com/lnsupdate/index.txt";

        //The retry number in case scan fail during scan operation
        public const int PATCH_MANAGEMENT_SCAN_RETRY_FOR_MANUAL_SCAN = 6;
        public const int PATCH_MANAGEMENT_SCAN_RETRY_FOR_SCHEDULED_SCAN = 1;

        /// <summary>
        /// A retry is delayed by a random number of minutes between 5 and 15, which spreads retries
        /// from many agents over time.
        /// </summary>
        public const int PATCH_MANAGEMENT_SCAN_RETRY_MINIMUM_RANDOM_TIME_IN_MINUTES = 5;
        public const int PATCH_MANAGEMENT_SCAN_RETRY_MAXIMUM_RANDOM_TIME_IN_MINUTES = 15;

        public const string PATCH_MANAGEMENT_DUMMY_PATCH_ID = "DUMMY_PATCH";

        /// <summary>
        /// Braces are part of the value, so compare against registry product codes in the same
        /// form.
        /// </summary>
        public const string PATCH_MANAGEMENT_GFI_PRODUCT_GUID = "{A0707C59-4B32-48B8-94ED-73BB68E1C569}";
        public const string PATCH_MANAGEMENT_DISPLAY_NAME = "FenbeRex Patch Management";

        public const int PATCH_MANAGEMENT_REMEDIATE_OPERATION_MINIMUM_TASK_TIME = 0;

        /// <summary>
        /// Upper bound on scheduling timers that may run at the same time.
        /// </summary>
        public const int PATCH_MANAGEMENT_MAX_SUPPORTED_CONCURENT_TIMERS = 15;
        /// <summary>
        /// 24 * 60 / 30 = 48 slots a day; 47 is the zero-based index of the last slot, not the slot
        /// count.
        /// </summary>
        public const int PATCH_MANAGEMENT_GRANULARITY_HALF_HOUR_TIME = 30;
        public const int PATCH_MANAGEMENT_HALF_HOUR_TIMES_PER_DAY = 47;
        /// <summary>
        /// 24 * 60 / 15 = 96 slots a day; 95 is the zero-based index of the last slot.
        /// </summary>
        public const int PATCH_MANAGEMENT_GRANULARITY_QAURTER_HOUR_TIME = 15;
        public const int PATCH_MANAGEMENT_QUARTER_NUMBER_OF_TIMES_PER_DAY = 95;
    }

    /// <summary>
    /// Member values are implicit from 0 to 4, so inserting a member shifts every later value.
    /// </summary>
    public enum PatchManagementRebootCommands
    {
        eNone,							//  0
        eRebootImmediatelyAfterPatch,   //  1
        eBetweenHours,					//  2
        eLetUserDecide,					//  3
        eDontReboot						//  4
    }

    /// <summary>
    /// Implicit values 0 to 6; new members belong at the end so stored or transmitted numbers keep
    /// their meaning.
    /// </summary>
    public enum PatchPattern
    {
        eNone,           //  0
        eDaily,          //  1
        eWeekly,         //  2
        eMonthly,        //  3
        eManual,         //  4
        eNewAssetFirstScan, //5
        eNewAssetOneScan    //6
    }

    public static class PinvokeDefinition
    {
        /// <summary>
        /// Compared with Win32 wait results; 258 is the value a wait function returns when it times
        /// out.
        /// </summary>
        public const int NET_WAIT_TIMEOUT = 258;
    }

    public static class RemoteControlAcknoledgeMsg
    {
        /// <summary>
        /// Reply strings are compared verbatim, so every side must use these exact lowercase texts.
        /// </summary>
        public const string REMOTE_CONTROL_MSG_CONFIRMED = "confirm";
        public const string REMOTE_CONTROL_MSG_NOT_CONFIRMED = "noconfirm";

        public const string REMOTE_CONTROL_AUTOMATIC_LAUNCH = "auto";

        public const string REMOTE_CONTROL_MSG_DENY = "deny";
        public const string REMOTE_CONTROL_FAILED = "failed";

        public const string REMOTE_CONTROL_DUPLICATE_MESSAGE = "duplicate";
    }

    /// <summary>
    /// These texts are compared as they stand; the sessions entry starts with a dash.
    /// </summary>
    public static class ServerTaskDecription
    {
        public const string TASK_DEC_SET_NONE = "Set None";
        public const string TASK_DEC_STATUS = "Status";
        public const string TASK_DEC_SESSIONS = "-TaskParamInt";
    }

    /// <summary>
    /// This static class provides all the commands that the Agents (Service and user
    /// process can use to communicate between one-another
    /// </summary>
    public static class SessionCommans
    {
        /// <summary>
        /// A hot key was pressed by an end user and the user process should take action.
        /// </summary>
        public const string HotKeyEventCommand = "hotkeyevent";

        /// <summary>
        /// The user process should display a message box on the end user working session.
        /// </summary>
        public const string DisplayInformationCommand = "displayinformation";

        /// <summary>
        /// Command the userPrpcess to execute executable file within the end-user session.
        /// </summary>
        public const string RunProcessInCurrentSessionCommand = "runprocess";

        /// <summary>
        /// Sent by the end-user from a hot key dialog requesting to lock the computer.
        /// </summary>
        public const string LOCK_WORK_STATION = "lockworkstation";

        /// <summary>
        /// Sent by the service process, on new shortcut to the hot key.
        /// </summary>
        public const string SHORTCUT_COMMAND = "shortcut";

        /// <summary>
        /// Sent by the service process, on enrypt the user password.
        /// </summary>
        public const string ENCRYPTION_COMMAND = "Encrypt";

        /// <summary>
        /// Indicates the UserProcess to start a patch management operation.
        /// </summary>
        public const string PATCH_MANAGEMENT_OPERATION = "PatchManagementOperation";

        /// <summary>
        /// Invokes the password services wizard on the active session
        /// </summary>
        public const string PASSWORD_SERVICES_WIZARD = "PasswordServicesWizard";

        /// <summary>
        /// Indicates the FenbeRexSessionUtilities process to open the notifications channel communication
        /// </summary>
        public const string OPEN_NOTIFICATIONS_CHANNEL = "OpenNotificationsChannel";
    }

    /// <summary>
    /// Values match System.Net.SecurityProtocolType, so a member can be cast to it and combined
    /// with bitwise OR, for example Tls11 | Tls12 = 3840.
    /// </summary>
    public enum FenbeRexSecurityProtocolType
    {
        // unknown security protocol type
        Ssl3 = 48,
        Tls = 192,
        Tls11 = 768,
        Tls12 = 3072
    };

    public static class UnInstallDefines
    {
        //Define the uninstall command
        public const string UNINSTALL_COPY_YOURSELF_COMMAND = "/c";
        /// <summary>
        /// Uninstall switches are matched as exact strings on the command line.
        /// </summary>
        public const string UNINSTALL_QUIET_COMMAND = "QuietMode";
        public const string UNINSTALL_WITH_USER_INTERFACE_COMMAND = "UserInterfaceMode";
        public const string UNINSTALL_CLASSIC_COMMAND = "ClassicUninstall";
        public const string UNINSTALL_PROXY_PATCH_MANAGEMENT_COMMAND = "ProxyPatchManagementUninstall";
        public const string UNINSTALL_FORCE_COMMAND = "ForceUninstall";
        //Clean MSI
        public const string UNINSTALL_CLEAN_MSI="CleanMSI";

        public const string DELPHI_AGENT_SETTING_REG_PATH = @"SOFTWARE\Telvero\Agent";
        /// <summary>
        /// Milliseconds: 30 seconds to stop the service and 10 seconds to delete it.
        /// </summary>
        public const int UNINSTALL_STOP_SERVICE_TIME_OUT = 30000;
        public const int UNINSTALL_DELETE_SERVICE_TIME_OUT = 10000;
    }


    /// <summary>
    /// Each value is a zero-based position in the argument list of the copy step, so reordering
    /// breaks argument lookup.
    /// </summary>
    public enum UnUnInstallAgentCopyMode
    {
        eCopyCommand = 0,
        eUninstallType = 1,
        eUninstallMode = 2,
        eServerReportProgressURL = 3
    }

    /// <summary>
    /// This enum provides the different of unique running mode that is 
    /// reside in the agent application command line arguments list.
    /// </summary>
    public enum UnUnInstallAgentRunningMode
    {
        /// <summary>
        /// Zero-based argument positions for the running uninstall; positions differ from the copy
        /// mode by one because the copy command is not present here.
        /// </summary>
        eUninstallType = 0,
        eUninstallMode = 1,
        eUninstallTargetPath = 2,
        eParentProcessId = 3,
        eServerReportProgressURL = 4
    }

    /// <summary>
    /// This enumeration provides all the days of the week
    /// </summary>
    public enum WeekDayds
    {
        /// <summary>
        /// Sunday starts at 1, while System.DayOfWeek starts Sunday at 0, so converting from
        /// DayOfWeek needs +1 (Sunday 0 becomes 1, Saturday 6 becomes 7).
        /// </summary>
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Suturday = 7
    }

    /// <summary>
    /// This enum provides a list of all currently valid agent settings version in the Runtime
    /// Pay ATTENTION!!! the enum members must have increasing values (0, 1, 2, ...)
    /// </summary>
    public enum eAgentSettingsProtocolID
    {
        /// <summary>
        /// -1 marks an unsupported version; valid versions must keep increasing from 0 so ordering
        /// comparisons stay correct.
        /// </summary>
        eUnsupportedAgentSettings = -1,
        eAgentSettingsV0 = 0,
        eAgentSettingsV2 = 1
    }

    public enum eAgentStartupProperty
    {
        NONE,
        INSTALL_FROM_MSI,
        INSTALL_FROM_NETWORK_DISCOVERY,
        UPDATE_FROM_MSI,
        UPDATE_FROM_NETWORK_DISCOVERY,
        UPDATE_AGENT_REGULAR,
        UPDATE_FAILURE,
        UPDATE_AGENT_SUCCESS_BUT_SOMETHING_WENT_EORNG
    }

    /// <summary>
    /// This Enum holds the list of all the sub processes agent can opent: FenbeRexSessionUitlities, FenbeRexUpgrade and QtsPlugin. the values any sam are dependent. Do not CHANGE!
    /// </summary>
    public enum eAgentSubProcesses
    {
        /// <summary>
        /// Values start at 0 and follow declaration order; the summary notes other code depends on
        /// them, so add new members only at the end.
        /// </summary>
        sysaidsessionutilities = 0,
        sysaidsm,
        sysaidworker,
        sysaiddesktopimagecaptureutility,
        ilias,
        ilitask,
        iliusr,
        ilimess,
        FenbeRexRCC
    }

    /// <summary>
    /// This Enum holds the list of all the atomic agent settings keys
    /// </summary>
    public enum eAtomicAgentSettingsKeys
    {
        /// <summary>
        /// Implicit values from 0; the order is the key index, so new keys go at the end.
        /// </summary>
        atomicServerAddress = 0,
        atomicServerPort,
        atomicLogicName,
        atomicServerName,
        atomicProxyAddress,
        atomicProxyPort,
        atomicAgentToAgentPort,
        atomicJdkVersion,
        atomicJavaCommandArguments,
        atomicMsSQLUseWindowsAuthentication,
        atomicUseOraClient,
        atomicOracleEnableOutput,
        atomicOracleVsessionMachine
    }


    /// <summary>
    /// This enum holds all the indices of parameters transfered from server to agent in the boradcast notification dialog
    /// </summary>
    public enum eBroadCastServerKeys
    {
        /// <summary>
        /// Indices start at 1, so position 0 of the received parameter list is not one of these
        /// keys.
        /// </summary>
        DomainName = 1,
        Parameter1,
        Parameter2,
        MsgText,
        TextDirection,
        LeftButtonTxt,
        RightButtonTxt,
        Info,
        Date,
        ShowMoreButtonTxt
    }

    /// <summary>
    /// This Enum contains all the names of each property of statistical information of sub process
    /// </summary>
    public enum eCallBack
    {
        ACTIVITY_LOG_ENTRY,
        CALLBACK
    }

    /// <summary>
    /// This enum holds all the indices of parameters transfered from server to agent in the chat notification dialog
    /// </summary>
    public enum eChatServerKeys
    {
        /// <summary>
        /// Indices start at 1 like the broadcast keys; Date and Date1 are separate positions.
        /// </summary>
        DomainName = 1,
        Parameter1,
        Date,
        GMT,
        ChatURL,
        Parameter2,
        Parameter3,
        Parameter4,
        Parameter5,
        Parameter6,
        Date1,
        ShowMoreButtonTxt
    }

    /// <summary>
    /// When solve "STATUS_ACCESS_VIOLATION 0xC0000005" problem, the lib CreateUserProcess_x64.DLL export functions(CreateUserProcess and CreateUserProcessEx) 
    /// could pass "pProcessStartTimeInMilliseconds" parameter to set the process create process wait time.
    /// Here, we define diffirent values for different method.
    /// </summary>
    public static class eCreateProcessMethod
    {
        /// <summary>
        /// Plain int constants rather than an enum so they can be passed straight to native calls.
        /// </summary>
        public const int INHERIT_FROM_WINLOGON = 0;
        public const int INHERIT_FROM_LOGIN_USER_CREDENTIAL = 1;
        public const int INHERIT_FROM_CURRENT_PROCESS_CREDENTIAL = 2;
    }

    public enum eFileDigestState
    {
        eFileDigestNotFound,
        eFileDigestFoundInInstalledList,
        eFileDigestFoundInMissingList
    }

    /// <summary>
    /// Numbers must match the server side exactly; 1 is left out on purpose.
    /// </summary>
    public enum eLogLevel // don't add any more members!! we risk a mal-sync of values betweeen Server (Java) and Agent (C#)!!!
    {
        eErrorLevel = 0,
        eInfoLevel = 2, // skip 1 on purpose because the Server enumeration!!!
        eInfoLevelEx = 3,
        eDebug = 4
    }

    public enum eNotificationTypes
    {
        /// <summary>
        /// Starts at 1, so 0 is not a valid notification type.
        /// </summary>
        eBroadcastNotification = 1,
        eChatNotification,
        eRemoteControlNotification,
        eRebootSettingsNotification,
        eCloseNotification,
        eHotKeyNotification,
        eShowLoadingNotification,
        eTeamViewerAttendedSession
    }

    public enum ePAtchMgmtServerOperationDefinitions
    {
        /// <summary>
        /// Scan is 0 and remediate 1; 2 is skipped, restart is 3.
        /// </summary>
        PATCH_MGMT_SCAN,    //scan 
        PATCH_MGMT_REMEDIATE,    //remediate 	
        PATCH_MGMT_RESTART = 3, //reboot 
    }

    /// <summary>
    /// This enum represent all optional time resolotion for each patch operation.
    /// The resulotion value represent the time scale need for each operation.
    /// For instance, operation can occur on a specific day.
    /// </summary>
    public enum ePAtchMgmtTimeResolution
    {
        /// <summary>
        /// The two monthly members are 3 (by day time) and 4 (by day name).
        /// </summary>
        PM_NO_OCCURANCE = 0,
        PM_DAILY_TIMERS,
        PM_WEEKLY_TIMERS,
        PM_MONTHLY_TIMERS_BY_DAY_TIME,
        PM_MONTHLY_TIMERS_BY_DAY_NAME = 4
    }

    public enum ePatchMgmtCallBackEnum
    {
        /// <summary>
        /// Zero-based callback indices: scan 0, remediate 1, reboot 2.
        /// </summary>
        PATCH_MGMT_SCAN_OPERATION, // 0
        PATCH_MGMT_REMEDIATE_OPERATION, // 1
        PATCH_MGMT_REBOOT_OPERATION, // 2
    }

    public enum ePatchMgmtOperationType
    {
        /// <summary>
        /// Each operation is its callback index plus one, for example remediate is 2 here and 1 in
        /// ePatchMgmtCallBackEnum, so convert by subtracting 1.
        /// </summary>
        PATCH_MGMT_SCAN_OPERATION = 1, // as the scan callback index
        PATCH_MGMT_REMEDIATE_OPERATION, // as the remediate callback index
        PATCH_MGMT_REBOOT_OPERATION, // as the reboot callback index
        // In this case the scheduler will check if reboot is needed
        PATCH_MGMT_REBOOT_NOTIFICATION, // as the reboot notification

        /// <summary>
        /// Far outside the valid range so an unset operation is never taken for a real one.
        /// </summary>
        PATCH_MGMT_NOT_INITIALIZED_OPERATION = -999
    }

    public enum ePeriodicSendStatusNames
    {
        SEND_STATUS_REQUEST_REPORT_SESSIONS,
        SEND_STATUS_REQUEST_MONITORING,
        SEND_STATUS_REQUEST_INVENTORY,
        SEND_STATUS_REQUEST_PATCH_MANAGEMENT_SCHEDULING,
        SEND_STATUS_QUERY_PATCH_MANAGEMENT_RELAY_SETTING,
        SEND_STATUS_REPORT_SETTINGS_ID
    }

    /// <summary>
    /// This enum provides all the indecies of the parameters of a remote control add-hoc task
    /// </summary>
    public enum eRemoteControlKeys
    {
        /// <summary>
        /// Zero-based positions in the remote control task parameters; CompUserName appears twice
        /// at positions 2 and 7.
        /// </summary>
        ClientName = 0,
        DomainName,
        CompUserName,
        SessionID,
        ComputerIPName,
        Port,
        AdministratorName,
        CompUserNameAgain,
        Encoding,
        GUID,
        Message,
        RTL,
        Confirmation,
        Refuse,
        Info,
        Date,
        SowMore
    }

    public enum eSAEnumerationsError
    {
        /// <summary>
        /// Errors run from 1 up in declaration order, so the last error line above the warnings is
        /// 71.
        /// </summary>
        SAHW_NO_ERR = 0x0000,
        SAHW_ERR_INTERNAL = 0x0001,
        SAHW_ERR_OUT_OF_MEMORY,
        SAHW_ERR_BAD_PARAMS,
        SAHW_ERR_MISSING_SETTINGS,
        SAHW_ERR_UNKNOWN_HW_TYPE,
        SAHW_ERR_CANT_OPEN_KEY,
        SAHW_ERR_CANT_READ_KEY,
        SAHW_ERR_CANT_FIND_DEVICE,
        SAHW_ERR_CANT_FIND_HANDLER,
        SAHW_ERR_CANT_CREATE_DEVICE,
        SAHW_ERR_CANT_CREATE_HANDLER,
        SAHW_ERR_CANT_DESTROY_DEVICE,
        SAHW_ERR_CANT_DESTROY_HANDLER,
        SAHW_ERR_CANT_INIT_HW,
        SAHW_ERR_ALREADY_INITIALIZED,
        SAHW_ERR_INIT_HOT_KEY_PIPE,
        SAHW_ERR_INIT_HOT_KEY_THRED,
        SAHW_ERR_HOT_KEY_CAN_NOT_READ_SUBMIT_URL,
        SAHW_ERR_INIT_CREATE_PROCESS_AS_USER_LIBRARY,
        SAHW_ERR_CREATE_CREATE_PROCESS_AS_USER_FAILED,
        SAHW_ERR_PROCESS_AS_USER_EXIT_WITH_ERROR,
        SAHW_ERR_NO_MACH_CONNECT_SESSION_TO_USER,
        SAHW_ERR_IN_INIT_MESSAGE_PIPE_UTILITY,
        SAHW_ERR_IN_SEND_MESSAGE_THROUGH_PIPE,
        SAHW_ERR_IN_READ_MESSAGE_THROUGH_PIPE,
        SAHW_ERR_REPORT_SESSION_FAILED,
        SAHW_ERR_QUERY_SESSION_ID,
        SAHW_ERR_USER_NAME,
        SAHW_ERR_UNABLETO_PARSE_SESSION_ID,
        SAHW_ERR_INIT_SHORTCUT_UTILITY,
        SAHW_ERR_COMMON_DESKTOP_VALUE_NOT_FOUND_IN_REGISTRY,
        SAHW_ERR_CAN_NOT_CREATE_COMMON_DESKTOP_FOLDER,
        SAHW_ERR_IN_CREATE_SHORTCUT,
        SAHW_ERR_SERVER_REDIRECTING_EXCEPTION,
        SAHW_ERR_REDIRECTING_TARGET_SERVER_OFF_LINE,
        SAHW_ERR_REDIRECTING_SCHEMA_NOT_VALID,
        SAHW_ERR_REDIRECTING_CAN_SET_CONFIG_FILE,
        SAHW_ERR_REDIRECTING_RESRT_FENBEREX_WORKER,
        SAHW_ERR_CREDENTIAL_PROVIDER_DLL_NOT_FOUND,
        SAHW_ERR_IN_INIT_CREDENTIAL_PROVIDER_UTILITY,
        SAHW_ERR_OS_NOT_SUPPORTED,
        SAHW_ERR_IN_INSTALL_CREDENTIAL_PROVIDER,
        SAHW_ERR_IN_UNINSTALL_CREDENTIAL_PROVIDER,
        SAHW_ERR_REGISTRATION_CONFIG_FILE_CHANGE_EVENT,
        SAHW_UPD_PORT_VALUE_NOT_EXISTS,
        SAHW_UPD_PORT_VALUE_NOT_NUMBER,
        SAHW_ERR_REMOTE_CONTROL_GENERAL_PARAMETERS,
        SAHW_ERR_REMOTE_CONTROL_DUPLICATE_PARAMETERS,
        SAHW_ERR_REMOTE_CONTROL_PORT_PARAMETER,
        SAHW_ERR_REMOTE_CONTROL_IP_PARAMETER,
        SAHW_ERR_REMOTE_CONTROL_SSL_PARAMETER,
        SAHW_ERR_REMOTE_CONTROL_CLIENT_NAME_PARAMETER,
        SAHW_ERR_REMOTE_CONTROL_DOMAIN_PARAMETER,
        SAHW_ERR_REMOTE_CONTROL_COMPUTER_USER_NAME_PARAMETER,
        SAHW_ERR_REMOTE_CONTROL_ADMINISTRATOR_USER_NAME_PARAMETER,
        SAHW_ERR_CREATE_UPDATE_FOLDER,
        SAHW_ERR_DOWNLOAD_UPADTE_ZIP_FILE,
        SAHW_ERR_UNZIP_UPADTE_ZIP_FILE,
        SAHW_ERR_CREATE_UPADTE_PROCESS,
        SAHW_ERR_INIT_REAL_TIME_MONITORING_HANDLER,
        SAHW_ERR_INIT_PERFORMANCE_MONITORING_HANDLER,
        SAHW_ERR_SESSION_OVERLOADING_COMMANDS,
        SAHW_ERR_WRONG_AGENT_VERSION_FORMAT,
        SAHW_ERR_INIT_PATCH_MANAGEMENT_INTERFACE,
        SAHW_ERR_INIT_SCHEDULING,
        SAHW_ERR_PATCH_MANAGEMENT_SCAN_INIT,
        SAHW_ERR_PATCH_MANAGEMENT_INIT_RELAY_SERVER,
        SAHW_ERR_PATCH_MANAGEMENT_INIT_REBOOT,
        SAHW_ERR_PATCH_MANAGEMENT_REMEDIATE_INIT,
        SAHW_ERR_PATCH_MANAGEMENT_STOP_RELAY_SERVER,
        SAHW_ERR_PATCH_MANAGEMENT_RELAY_UPDATE_SETTING_SERVER,


        /// <summary>
        /// Follows the errors, giving 72; start then skips two values to 74, and every later member
        /// counts on from there.
        /// </summary>
        SAHW_WARNING_NO_WARNING,
        SAHW_WARNING_HANDLER_START = SAHW_WARNING_NO_WARNING + 2,  // skip one and one more for (-1) because it reserved for 'No Error' case
        SAHW_WARNING_DEVICE_NOT_INSTALL,
        SAHW_WARNING_HANDLER_NOT_INSTALL,
        SAHW_WARNING_HANDLER_NOT_ENABLED,
        SAHW_WARNING_COMMON_DESKTOP_FOLDER_NOT_EXISTS,
        SAHW_WARNING_ERROR_IN_CLEAN_LISTENING_FOLDER_ON_START_UP,
        /// <summary>
        /// Timer errors after the warnings continue the same count, so this is 80; inserting any
        /// member earlier shifts it.
        /// </summary>
        SAHW_ERR_PATCH_MGMT_SCAN_TIMER_FAILED,
        SAHW_ERR_PATCH_MGMT_REMEDIATE_TIMER_FAILED,

        SAHW_ERR_DYMANIC_CONFIGURATION_CHANGE_LOG_LEVE_INIT,
        SAHW_ERR_DYMANIC_CONFIGURATION_CHANGE_LOG_LEVE_VERIFY,
        SAHW_ERR_DYMANIC_CONFIGURATION_CHANGE_LOG_LEVE_APPLY,

        SAHW_ERR_DYMANIC_CONFIGURATION_SHORTCUT_INIT,
        SAHW_ERR_DYMANIC_CONFIGURATION_SHORTCUT_VERIFY,
        SAHW_ERR_DYMANIC_CONFIGURATION_SHORTCUT_APPLY,

        SAHW_ERR_DYMANIC_CONFIGURATION_COMMUNICATION_INIT,
        SAHW_ERR_DYMANIC_CONFIGURATION_COMMUNICATION_VERIFY,
        SAHW_ERR_DYMANIC_CONFIGURATION_COMMUNICATION_APPLY,

        SAHW_ERR_DYMANIC_CONFIGURATION_CREDENTIAL_PROVIDER_INIT,
        SAHW_ERR_DYMANIC_CONFIGURATION_CREDENTIAL_PROVIDER_VERIFY,
        SAHW_ERR_DYMANIC_CONFIGURATION_CREDENTIAL_PROVIDER_APPLY,

        SAHW_ERR_DYMANIC_CONFIGURATION_REMOTE_CONTROL_INIT,
        SAHW_ERR_DYMANIC_CONFIGURATION_REMOTE_CONTROL_VERIFY,
        SAHW_ERR_DYMANIC_CONFIGURATION_REMOTE_CONTROL_APPLY,

        SAHW_ERR_DYMANIC_CONFIGURATION_ANALYSIS_COMMAND,
        SAHW_ERR_DYMANIC_CONFIGURATION_PROTOCOLID_UNSUPPORTED,
        SAHW_ERR_DYMANIC_CONFIGURATION_FAILED_LOAD_AGENT_CONFIG,
        SAHW_ERR_DYMANIC_CONFIGURATION_FAILED_SET_SETTING_ID_IN_CONFIG,
        SAHW_ERR_DYMANIC_CONFIGURATION_FAILED_FLASH_AGENT_CONFIG,
        SAHW_ERR_DYMANIC_CONFIGURATION_FAILED_APPLY_NEW_SETTINGS,
        SAHW_ERR_DYMANIC_CONFIGURATION_COMMUNICATION_ADDRESSES_IDENTICAL,
        SAHW_ERR_TEAM_VIEWER_ATTENDED_INVALID_ADMIN_PRIVILEGES,

        SAHW_ERR_MD5,
        SAHW_WARNING_AUTOMIC_PROPERTY_NOT_FOUND,
        SAHW_WARNING_AUTOMIC_PROPERTY_NOT_HAVE_VALUE,
    };

    /// <summary>
    /// Implicit values; the trailing numbers record each one, and the unnumbered activity log entry
    /// is 48.
    /// </summary>
    public enum eSAHWEventID
    {
        SAHW_HW_CHANGE,                                 // 0
        SAHW_INVENTORY_GENERATION,                      // 1
        SAHW_RT_MONITORING_CHANGED_REQ_INVENTORY,       // 2
        SAHW_MONITORING_PERFORMANCE,                    // 3
        SAHW_STOP_SEND_STATUS_CODE,                     // 4
        SAHW_ENABLE_STATUS_CODE,                        // 5
        SAHW_REMOTE_CONTROL,                            // 6
        SAHW_HOT_KEY_EVENT,                             // 7
        SAHW_BUILD_HOT_KEY_SHORTCUT,                    // 8
        SAHW_DELETE_HOT_KEY_SHORTCUT,                   // 9
        SAHW_RC_START,                                  // 10
        SAHW_RC_STOP,                                   // 11
        SAHW_REPORT_SESSIONS,                           // 12
        SAHW_SESSION_CHANGE_CHECK,                      // 13
        SAHW_QUERY_SESSION_ID,                          // 14
        SAHW_QUERY_USER_NAME_BY_SESSION_ID,             // 15
        SAHW_CHAT,                                      // 16
        SAHW_BROADCAT,                                  // 17
        SAWH_SERVER_REDIRECTING,                        // 18
        SAWH_RDS_REDIRECTING,                           // 19
        SAWH_CREDENTIAL_PROVIDERS,                      // 20
        SAWH_FORCE_APPLY_CREDENTIAL_PROVIDERS,          // 21
        SAHW_DISABLE_AGENT,                             // 22 
        SAHW_REQUEST_HOTKEY_SESSION_ID,                 // 23
        SAHW_AGENT_UPGRADE,                             // 24
        SAHW_UDP_ACCELERATOR,                           // 25
        SAHW_POP_UP_EXIT_EVENT,                         // 26
        SAHW_POLICY_SETTINGS_COMMAND,                   // 27
        SAHW_PATCH_MANAGEMENT_REDIRECT_COMMAND,         // 28
        SAHW_PATCH_MANAGEMENT_RELAY_UPDATE_SETTING_COMMAND,    // 29
        SAHW_PATCH_MANAGEMENT_UPGRADE,                  // 30
        SAHW_PATCH_MANAGEMENT_UPGRADE_GFI_LICENSE,      // 31
        SAHW_GET_SERVER_LOG_ID,                         // 32
        SAHW_PATCH_MANAGEMENT_SEND_STATUS_REMEDIATE_REFRESH_LIST,   // 33
        SAHW_PATCH_MANAGEMENT_RECEIVE_REMEDIATE_LIST,   // 34
        SAHW_PATCH_MANAGEMENT_REPORT,                   // 35
        SAHW_PATCH_MANAGEMENT_SCAN_REPORT,              // 36
        SAHW_PATCH_MANAGEMENT_REMOVE_POLICY_SETTINGS,   // 37
        SAHW_RESET_AGENT_WORKER_EVENT,                  // 38
        SAHW_UNINSTALL_AGENT_EVENT,                     // 39
        SAHW_PROXY_PATCH_MANAGEMENT_STOP,               // 40
        SAHW_PROXY_PATCH_MANAGEMENT_START,              // 41
        SAHW_SET_MESSAGES_BLOCKING_EXECUTE_FLAG_STATE,  // 42
        SAHW_DYNAMIC_CONFIGURATION_MSG_ACCEPTED,        // 43
        SAHW_DYNAMIC_CONFIGURATION_REPORT_ERROR,        // 44
        SAHW_SEND_AGENT_LOG_FILES,          // 45
        SAHW_NO_COMMUNICATION_HANDLING,     // 46
        SAHW_RUN_EXECUTABLE_COMMAND,        // 47
        SAHW_SEND_TO_ACTIVITY_LOG,
        SAHW_SEND_VIDEO_RECORDING_ENABLED,     // 49
        SAHW_SEND_VIDEO_RECORDING_TRANSLATIONS,    // 50
        SAHW_EMBEDDED_SERVICES_STATUS_CODE,	// 51
        SAHW_APPLY_EMBEDDED_SERVICES,       // 52
        SAHW_EMBEDDED_SERVICES_TASK_RESULT, // 53
        SAHW_TEAM_VIEWER_START_SESSION,     // 54
        SAHW_TEAM_VIEWER_START_SESSION_RESULT, // 55
        SAHW_AGENT_STARTUP,                 // 56
        SAHW_TEAM_VIEWER_START_ATTENDED_SESSION, // 57
        SAHW_TEAM_VIEWER_ATTENDED_SESSION_RESULT,   // 58
    };
    public enum eScanResult
    {
        eScanCompletedSuccessfully,	//0
        eScanFailed,				//1
        eScanNeedRetry				//2
    }

    public enum eSelfDestructType
    {
        DoNothing,
        StopService,
        Uninstall
    }

    /// <summary>	
    /// Communication between the server and agent protocol values. These values are rarely changed. Do not change without warning for even one value.
    /// </summary>
    public enum eServerStatusCode
    {
        /// <summary>
        /// Server protocol numbers; each value must match the server exactly.
        /// </summary>
        STATUS_REQUEST_INVETORY = 0,
        STATUS_CAPTURE_SESSION_ID = 100, //under status0

        STATUS_CODE_REGISTER_ACTION = 300,

        STATUS_CODE_REPORT_SESSIONS = 400,

        STATUS_CODE_MONITORING = 600,

        STATUS_CODE_PATCH_MANAGEMENT_GENERAL = 700,
        /// <summary>
        /// 700 + 3 = 703, and the proxy detail below is 704.
        /// </summary>
        STATUS_CODE_PATCH_MANAGEMENT_REFRESH_PATCH_LIST = STATUS_CODE_PATCH_MANAGEMENT_GENERAL + 3,
        STATUS_CODE_PATCH_MANAGEMENT_PROXY_DETAIL = STATUS_CODE_PATCH_MANAGEMENT_GENERAL + 4,

        STATUS_CODE_REPORT_SETTINGS_ID = 800,
        /// <summary>
        /// 800 + 3 = 803.
        /// </summary>
        STATUS_CODE_REPORT_SETTINGS_ID_ERROR = STATUS_CODE_REPORT_SETTINGS_ID + 3,
        STATUS_CODE_REQUEST_EMBEDDED_SERVICES_LIST = 900
    }

    public enum eSessionManagementCommands
    {
        eSendExitCommmandToSessionUtilities,
        eReceivedExitCommmandFromSessionUtilities
    }

    public enum eUpgradeSynchronizationEngine
    {
        STOP_EVENT,
        NEW_UPGREDE_TASK,
        UPGRADE_PROCESS_EXIT_EVENT_OCCURRED,
        UPGRADE_BLOCKING_TIMER_EVENT
    }
}
