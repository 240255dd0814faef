namespace FenbeRex.BelveRex
{
    /// <summary>
    /// The static string that describes all Handler instances that should be contained
    /// </summary>
    public static class AgentHandlerName
    {
        #region Fields and Properties
        /// <summary>
        /// Instance name for InventoryHandler instance
        /// </summary>
        public const string SA_INVENTORY_HANDLER = "InventoryHandler";
        /// <summary>
        /// Instance name for AgentUpgradeHandler instance
        /// </summary>
        public const string SA_AGENT_UPGRADE_HANDLER = "AgentUpgradeHandler";
        /// <summary>
        /// Instance name for CrdentialProviderHandler instance
        /// </summary>
        public const string SA_CREDENTIALPROVIDER_HANDLER = "CredentialProviderHandler";
        /// <summary>
        /// Instance name for RTMonitoringHandler instance
        /// </summary>
        public const string SA_RT_MONITORING_HANDLER = "RTMonitoringHandler";
        /// <summary>
        /// Instance name for PerformanceMonitoringHandler instance
        /// </summary>
        public const string SA_PERFORMANCE_MONITORING_HANDLER = "PerformanceMonitoringHandler";
        /// <summary>
        /// Instance name for SoftwareHandler instance
        /// </summary>
        public const string SA_SOFTWARE_HANDLER = "SoftwareHandler";
        /// <summary>
        /// Instance name for HardwareHandler instance
        /// </summary>
        public const string SA_HARDWARE_HANDLER = "HardwareHandler";
        /// <summary>
        /// Instance name for StorageHandler instance
        /// </summary>
        public const string SA_STORAGE_HANDLER = "StorageHandler";
        /// <summary>
        /// Instance name for RcLauncherHandler instance
        /// </summary>
        public const string SA_REMOTE_CONTROL_HANDLER = "RcLauncherHandler";
        /// <summary>
        /// Instance name for UDPAccelerationHandler instance
        /// </summary>
        public const string SA_UDP_ACCELERATION_HANDLER = "UDPAccelerationHandler";
        /// <summary>
        /// Instance name for ReportSessionsHandler instance
        /// </summary>
        public const string SA_REPORT_SESSIONS_HANDLER = "ReportSessionsHandler";
        /// <summary>
        /// Instance name for PopUpLauncherHandler instance
        /// </summary>
        public const string SA_BROADCAST_LAUNCHER_HANDLER = "PopUpLauncherHandler";
        /// <summary>
        /// Instance name for ChatlauncherHandler instance
        /// </summary>
        public const string SA_CHAT_LAUNCHER_HANDLER = "ChatlauncherHandler";
        /// <summary>
        /// Instance name for HotKeyHandler instance
        /// </summary>
        public const string SA_HOT_KEY_HANDLER = "HotKeyHandler";
        /// <summary>
        /// Instance name for PipeServerHandler instance
        /// </summary>
        public const string SA_PIPE_SERVER_HANDLER = "PipeServerHandler";
        /// <summary>
        /// Instance name for OpenWebBrowserHandler instance
        /// </summary>
        public const string SA_OPEN_WEB_BROWSER_HANDLER = "OpenWebBrowserHandler";
        /// <summary>
        /// Instance name for ProcessListHandler instance
        /// </summary>
        public const string SA_PROCESS_LIST_HANDLER = "ProcessListHandler";
        /// <summary>
        /// Instance name for CPUMonitoringHandler instance
        /// </summary>
        public const string SA_CPU_HANDLER = "CPUMonitoringHandler";
        /// <summary>
        /// Instance name for NetworkUsageHandler instance
        /// </summary>
        public const string SA_NETWORK_USAGE_HANDLER = "NetworkUsage";
        /// <summary>
        /// Instance name for FreeMemoryHandler instance
        /// </summary>
        public const string SA_FREE_MEMORY_HANDLER = "FreeMemoryHandler";
        /// <summary>
        /// Instance name for MemoryRatioHandler instance
        /// </summary>
        public const string SA_MEMORY_RATIO_HANDLER = "MemoryRatioHandler";
        /// <summary>
        /// Instance name for HDUseDiskSpaceHandler instance
        /// </summary>
        public const string SA_HD_USE_DISK_SPACE_HANDLER = "HDUseDiskSpaceHandler";
        /// <summary>
        /// Instance name for StartUpServicesHandler instance
        /// </summary>
        public const string SA_STARTUP_SERVICES_HANDLER = "StartUpServicesHandler";
        /// <summary>
        /// Instance name for ProcessMonitorHandler instance
        /// </summary>
        public const string SA_PROCESS_MONITOR_HANDLER = "ProcessMonitorHandler";
        /// <summary>
        /// Instance name for ScriptsHandler instance
        /// </summary>
        public const string SA_SCRIPTS_HANDLER = "ScriptsHandler";
        /// <summary>
        /// Instance name for RegistryKeysHandler instance
        /// </summary>
        public const string SA_REGISTRY_KEYS_HANDLER = "RegistryKeysHandler";
        /// <summary>
        /// Instance name for ServerRedirectingHandler instance
        /// </summary>
        public const string SA_SERVER_REDIRECTING_HANDLER = "ServerRedirectingHandler";
        /// <summary>
        /// Instance name for RDSRedirectingHandler instance
        /// </summary>
        public const string SA_RDS_REDIRECTING_HANDLER = "RDSRedirectingHandler";
        /// <summary>
        /// Instance name for ShortcutHandler instance
        /// </summary>
        public const string SA_SHORTCUT_HANDLER = "ShortcutHandler";
        /// <summary>
        /// Instance name for DisableAgentHandler instance
        /// </summary>
        public const string SA_DISABLE_AGENT_HANDLER = "DisableAgentHandler";
        /// <summary>
        /// Instance name for PatchManagementHandler instance
        /// </summary>
        public const string SA_PATCH_MANAGEMENT_HANDLER = "PatchManagementHandler";
        /// <summary>
        /// Instance name for FeaturePackManagerHandler instance
        /// </summary>
        public const string SA_FEATURE_PACK_MANAGER_HANDLER = "FeaturePackManagerHandler";
        /// <summary>
        /// Instance name for ProxyPatchManagementHandler instance
        /// </summary>
        public const string SA_PROXY_PATCH_MANAGEMENT_HANDLER = "ProxyPatchManagementHandler";
        /// <summary>
        /// Instance name for DynamicConfigurationHandler instance
        /// </summary>
        public const string SA_DYNAMIC_CONFIGURATION_HANDLER = "DynamicConfigurationHandler";
        /// <summary>
        /// Instance name for SendAgentLogFilesHandler instance
        /// </summary>
        public const string SA_SEND_AGENT_LOG_FILES_HANDLER = "SendAgentLogFilesHandler";
        /// <summary>
        /// Instance name for SchedulerTimersHandler instance
        /// </summary>
        public const string SA_SCHEDULER_TIMERS_HANDLER = "SchedulerTimersHandler";
        /// <summary>
        /// Instance name for SelfDestructHandler instance
        /// </summary>
        public const string SA_SELF_DESCTRUCT_HANDLER = "SelfDestructHandler";
        /// <summary>
        /// Instance name for RunExecutableCommandHandler instance
        /// </summary>
        public const string SA_RUN_EXECUTABLE_COMMAND_HANDLER = "RunExecutableCommandHandler";
        /// <summary>
        /// Instance for EmbeddedServicesHandler instance
        /// </summary>
        public const string SA_EMBEDDED_SERVICES_HANDLER = "EmbeddedServicesHandler";
        /// <summary>
        /// Instance for TeamViewerHandler instance
        /// </summary>
        public const string SA_TEAM_VIEWER_HANDLER = "TeamViewerHandler";
        /// <summary>
        /// Instance for AgentStartupHandler instance
        /// </summary>
        public const string SA_AGENT_STARTUP_HANDLER = "AgentStartupHandler";
        #endregion
    }
}
