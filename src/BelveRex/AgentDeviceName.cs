/*
 * Groups string constants into holder classes: agent device (feature) names, device status words
 * and a handler reference key, property keys for device handlers, and the names of server
 * endpoints. The classes hold only public const fields, with no state, methods or instances, so no
 * call order or shared data is involved. Since C# copies const values into each compiled caller,
 * changing a value here also requires rebuilding any other assembly that reads it, or that
 * assembly keeps the old text.
 */
namespace FenbeRex.BelveRex {
    /// <summary>
    /// Each value is the literal device name text, and the casing varies ("RcLauncher",
    /// "BroadCastLauncher", "RDSRedirecting"). Renaming a constant is harmless, but editing the
    /// quoted text changes the name that is written or compared wherever the constant is used.
    /// </summary>
    public class AgentDeviceName {
        public const string SA_INVENTORY_DEVICE = "Inventory";
        public const string SA_DEVICES_SCHEDULING = "DeviceScheduling";
        public const string SA_DEVICES_RTMONITORING = "RTMonitoring";
        public const string SA_PERFORMANCE_MONITORING = "PerformanceMonitoring";
        public const string SA_DEVICE_AGENT_UPGRADE = "AgentUpgrade";
        public const string SA_DEVICES_REMOTE_CONTROL = "RcLauncher";
        public const string SA_DEVICES_CHAT_LAUNCHER = "ChatLauncher";
        public const string SA_DEVICES_BROADCAST_LAUNCHER = "BroadCastLauncher";
        public const string SA_REPORT_SESSIONS_DEVICE = "ReportSessions";
        public const string SA_DEVICES_HOT_KEY = "HotKey";
        public const string SA_DEVICES_SERVER_REDIRECTING = "ServerRedirecting";
        public const string SA_DEVICES_RDS_REDIRECTING = "RDSRedirecting";
        public const string SA_DEVICES_CREDENTIAL_PROVIDERS = "CredentialProviders";
        public const string SA_DEVICES_DISABLE_AGENT = "DisableAgent";
        public const string SA_DEVICES_PATCH_MANAGEMENT = "PatchManagement";
        public const string SA_DEVICES_DYNAMIC_CONFIGURATION = "DynamicConfiguration";
        public const string SA_DEVICES_SEND_AGENT_LOG_FILES = "SendAgentLogFiles";
        public const string SA_DEVICES_SELF_DESTRUCT = "SelfDestruct";
        public const string SA_DEVICES_RUN_EXECUTABLE_COMMAND = "RunExecutableCommand";
        public const string SA_DEVICES_EMBEDDED_SERVICES = "EmbeddedServices";
        public const string SA_DEVICES_TEAM_VIEWER = "TeamViewer";
        public const string SA_AGENT_STARTUP_DEVICE = "AgentStartup";
    }

    /// <summary>
    /// This single device name is declared outside AgentDeviceName, so code that refers only to
    /// AgentDeviceName's constants does not include it.
    /// </summary>
    public class ProxyPatchManagementDeviceNames {
        public const string SA_PROXY_PATCH_MANAGEMENT = "ProxyPatchManagement";
    }

    /// <summary>
    /// The only constant here is another device name kept outside AgentDeviceName; the class itself
    /// has no other members.
    /// </summary>
    public class NonRemovableDeviceNames {
        public const string SA_PACK_MANAGEMENT = "PackManagement";
    }

    /// <summary>
    /// Status is expressed as the lowercase words "enabled" and "disabled" rather than as a number,
    /// and HANDLER_REFERENCE follows the same all-lowercase form.
    /// </summary>
    public class AgentDeviceDefinitionsStr {
        public const string DEVICE_STATUS_ENABLED = "enabled";
        public const string DEVICE_STATUS_DISABLED = "disabled";
        public const string HANDLER_REFERENCE = "handlerreference";
    }

    /// <summary>
    /// Each constant is the name of a property key, not its value. For example,
    /// PROPERTY_NAME_PATCH_MANAGEMENT_LAST_SCAN_TIME holds the text "LastPatchScanTime", not a
    /// time. The patch-management keys use Pascal-style casing.
    /// </summary>
    public class AgentHandlerPropertyDefinitions {
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_ENCRYPTED_LICENSE = "EncryptedLicense";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_GFI_VERSION = "GFIVersion";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_GFI_BUILD = "GFIBuild";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_PERFORM_GFI_UPGRADE = "PerformGfiUpgrade";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_IGNORE_BUILD_IN_UPGRADE_GFI = "IgnoreBuildValueInUpgrade";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_RELAY_CACHE_FOLDER = "RelayCacheFolder";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_RELAY_PORT = "RelayPort";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_LAST_SCAN_TIME = "LastPatchScanTime";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_LAST_REMEDIATE_TIME = "LastRemediateTime";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_LAST_SCHEDULED_SCAN_TIME = "LastScheduleScanTime";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_LAST_SCHEDULED_REMEDIATE_TIME = "LastScheduleRemediateTime";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_CLEAN_LAST_FENBEREX_SCAN_SCHEMA_FILE = "CleanLastFenbeRexScanSchema";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_DISABLE_REBOOT = "DisableReboot";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_DISABLE_REMEDIATE = "DisableRemediate";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_GFI_INSTALLATION_PATH = "GfiInstallationPath";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_AGENT_INSTALL_PATH = "PatchManagementAgentInstallPath";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_SCHEDULED_POLICY_ID = "ScheduledPolicyId";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_GFI_VERBOSE_LOG_REGISTRY = "GFIVerboseLogRegistry";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_MIN_TIME_BETWEEN_UPGRADE_COMMANDS_SEC = "MinTimeBetweenUpgradeCommandsSec";
        public const string PROPERTY_NAME_PATCH_MANAGEMENT_ENABLE_UPDATE_PATCH_MANAGEMENT_AGENT_NAME = "EnableUpdatePatchManagementAgent";

        /// <summary>
        /// These three keys are entirely lowercase, unlike the patch-management keys above, so any
        /// lookup must use exactly this spelling.
        /// </summary>
        public const string PROPERTY_NAME_ICON_FILE_NAME = "iconfilename";
        public const string PROPERTY_NAME_SHORTCUT_KEY_VALUE = "shortcutkeyvalue";
        public const string PROPERTY_NAME_REFRESH_ICONS = "refreshicons";

        /// <summary>
        /// The constant name says install status, but the key text is "installedstate". Callers use
        /// the text, not the constant name.
        /// </summary>
        public const string PROPERTY_NAME_CREDENTIAL_PROVIDERS_INSTALL_STATUS = "installedstate";
        public const string PROPERTY_NAME_HOTKEY_SUBMIT_URL = "SubmitURL";
        public const string PROPERTY_NAME_SUBMIT_SR_SHORTCUT = "submitsrshortcut";

        public const string PROPERTY_NAME_RANDOM_MACHIME_ID = "random";

        /// <summary>
        /// From here to the end of the class, constants use the prefix PROPERTIE_NAME_ instead of
        /// PROPERTY_NAME_. A search by the PROPERTY_NAME_ prefix alone will miss these six keys.
        /// </summary>
        public const string PROPERTIE_NAME_AUTOMATIC_UNINSTALL_TYPE = "AutomaticUninstallType";
        public const string PROPERTIE_NAME_AUTOMATIC_UNINSTALL_THRES_HOLD = "AutomaticUninstallThreshold";

        public const string PROPERTIE_NAME_LAST_OFFLINE_DATE = "LastOfflineDate";
        public const string PROPERTIE_NAME_OFF_LINE_COUNTER = "OfflineCounter";


        public const string PROPERTIE_NAME_LICENCE_CHECK_INTERVAL = "LicenceCheckInterval";
        public const string PROPERTIE_NAME_SEND_STATUS_INTERVAL = "SendStatusInterval";
    }

    /// <summary>
    /// Most values are bare endpoint names with no slashes. Two end in ".jsp", and casing is mixed
    /// ("getPgfiData", "relayPatchManagementSettings"), so each must be used exactly as written.
    /// </summary>
    public class ServletListDefinition {
        public const string REPORT_SESSIONS_SERVLET = "reportsessions";
        public const string AGENT_MESSAGE_SERVLET = "agentmsg";
        public const string AGENT_ENTRY_SERVLET = "agententry";
        public const string DEPLOY_LOGIN_SERVLET = "deploylogin";
        public const string REMOTE_ACCESS_JSP_SERVLET = "RemoteAccess.jsp";
        public const string MONITOR_AGENT_SERVLET = "monitoragent";
        public const string SCREEN_CAPTURE_SERVLET = "postscreencapture";
        public const string LOGIN_SERVLET = "Login.jsp";
        public const string PATCH_MANAGENET_PATCH_SERVLET = "patchentry";
        public const string PATCH_MANAGENET_INFO_SERVLET = "patchinfo";
        public const string PATCH_MANAGENET_RELAY_SETTING_SERVLET = "relayPatchManagementSettings";
        public const string SERVER_LOG_SERVLET = "snmperrorlog";
        public const string GET_PGFI_DATA_INFO_SERVLET = "getPgfiData";
        public const string GET_AGENT_LOG_FILES_SERVLET = "getAgentLogFile";
        public const string ACTIVITY_LOG_ENTRY_SERVLET = "activityLogEntry";
        public const string GENERATE_ASSET_ID_SERVLET = "generateAssetId";
        public const string IS_FEATURE_ENABLED_SERVLET = "isFeatureEnabled";
        /// <summary>
        /// Unlike every other value in this class, this one is a rooted path that starts with "/"
        /// and has several segments. Code that builds URLs from these constants has to handle this
        /// leading slash differently from the bare names.
        /// </summary>
        public const string TRANSLATIONS = "/api/v1/rb";
        public const string VIDEO_RECORDING_UPLOAD_SERVLET = "postvideorecording";
        public const string EMBEDDED_SERVICES_TASK_RESULT_SERVLET = "addonsConsume";
    }
}
