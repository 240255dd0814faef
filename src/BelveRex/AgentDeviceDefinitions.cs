namespace FenbeRex.BelveRex
{
    /// <summary>
    /// Device status values
    /// </summary>
    public enum AgentDeviceDefinitions
    {
        /// <summary>
        /// The device is active
        /// </summary>
        DEVICE_STATUS_ACTIVE = 0,
        /// <summary>
        /// Agent is installed
        /// </summary>
        DEVICE_STATUS_INSTALLED = 1,
        /// <summary>
        /// Agent is not installed
        /// </summary>
        DEVICE_STATUS_NOT_INSTALLED = 2,
        /// <summary>
        /// The device is not active
        /// </summary>
        DEVICE_STATUS_NOT_ACTIVE = 3
    };
}
