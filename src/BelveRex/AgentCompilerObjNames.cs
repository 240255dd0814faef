namespace FenbeRex.BelveRex
{
    /// <summary>
    /// AgentCompilerObjNames Const's
    /// </summary>
    public static class AgentCompilerObjNames
    {
        #region Fields and Properties
        /// <summary>
        /// Compiler name to create Inventory compiler
        /// </summary>
        public const string SA_INVENTORY_COMPILER = "InventoryReq";
        /// <summary>
        /// Compiler name to create Schuduling compiler
        /// </summary>
        public const string SA_DEVICES_CHEDULING_COMPILER = "SchedulingReq";
        /// <summary>
        /// Compiler name to create RT Monitoring compiler
        /// </summary>
        public const string SA_RTMONITORING_COMPILER = "RTMonitoringReq";
        /// <summary>
        /// Compiler name to create Performance Monitoring compiler
        /// </summary>
        public const string SA_PERFORMANCE_MONITORING_COMPILER = "PerformanceMonitoringReq";
        /// <summary>
        /// Compiler name to create Agent Upgrade compiler
        /// </summary>
        public const string SA_AGENT_UPGRADE_COMPILER = "AgentUpgradeReq";
        /// <summary>
        /// Compiler name to create Software compiler
        /// </summary>
        public const string SA_SOFTWARE_COMPILER = "SoftwareReq";
        /// <summary>
        /// Compiler name to create Hardware compiler
        /// </summary>
        public const string SA_HARDWARE_COMPILER = "HardwareReq";
        /// <summary>
        /// Compiler name to create Report Session compiler
        /// </summary>
        public const string SA_REPORT_SESSION_COMPILER = "ReportSessionReq";
        /// <summary>
        /// Compiler name to create Storage compiler
        /// </summary>
        public const string SA_STORAGE_COMPILER = "StorageReq";
        /// <summary>
        /// Compiler name to create Remotecontrol compiler
        /// </summary>
        public const string SA_RC_LAUNCHER_COMPILER = "RcLauncherReq";
        /// <summary>
        /// Compiler name to create Popup compiler
        /// </summary>
        public const string SA_POPUP_LAUNCHER_COMPILER = "PopUpLauncherReq";
        /// <summary>
        /// Compiler name to create Chat Launcher compiler
        /// </summary>
        public const string SA_CHAT_LAUNCHER_COMPILER = "ChatLauncherReq";
        /// <summary>
        /// Compiler name to create Broadcast compiler
        /// </summary>
        public const string SA_BROADCAST_LAUNCHER_COMPILER = "BroadcastReq";
        /// <summary>
        /// Compiler name to create Hot Key compiler
        /// </summary>
        public const string SA_HOT_KEY_COMPILER = "HotKeyReq";
        /// <summary>
        /// Compiler name to create Agent Configuration compiler
        /// </summary>
        public const string SA_AGENT_CONFIGURATION_COMPILER = "AgentConfigurationReq";
        /// <summary>
        /// Compiler name to create Uninstall Agent compiler
        /// </summary>
        public const string SA_UNINSTALL_AGENT_COMPILER = "UninstallAgentReq";
        #endregion
    }
}
