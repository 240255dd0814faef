namespace FenbeRex.BelveRex
{
    /// <summary>
    /// Holds a key values constant definition used in the agent to send and be aware of the file and its kind being sent.
    /// </summary>
    public static class MonitoringKeyDictionary
    {
        ///<summary>
        // CPU Pressure type monitoring logs prefix
        /// CpuPressure.xml file name prefix.
        // </summary>
        public const string PR_ = @"pr_";

        ///<summary>
        // Service type monitoring logs prefix
        /// ServiceOutput name prefix.
        // </summary>
        public const string SER_ = @"ser_";


        ///<summary>
        // Process type monitoring logs prefix
        /// ProcessOutput.xml file prefix.
        // </summary>
        public const string PER_ = @"per_";

        ///<summary>
        // Custom type monitoring logs
        /// Custom_OutputPath.xml file prefix.
        // </summary>
        public const string CUST_  = "cust";


        ///<summary>
        // Network Activity type monitoring logs pre
        /// network_activity_.xml file prefix.
        // </summary>
        public const string NETWORK_ACTIVITY_ = @"network_activity_";


        ///<summary>
        // Computer Updates type monitoring logs pre
        /// Computer Updates is NOT something you should parse file.
        /// you will send whole folder to server as is, and server shall decompress and extract
        /// all files inside it.
        // </summary>
        public const string COMP_UPDATE = "comp_update";

        /// <summary>
        /// Monitoring prefix delim string array
        /// </summary>
        public static string[] m_PrefixDelim =  {   
                                                    MonitoringKeyDictionary.PR_,
                                                    MonitoringKeyDictionary.SER_,
                                                    MonitoringKeyDictionary.PER_,
                                                    MonitoringKeyDictionary.CUST_,
                                                    MonitoringKeyDictionary.NETWORK_ACTIVITY_,
                                                    MonitoringKeyDictionary.COMP_UPDATE
                                                };
    }
}
