/*
 * Message type for patch-management requests exchanged through NamePipeCommunicationWrapper. The
 * request fields are the two operation flags, the scan result path, the relay server address and
 * port, and the internet-download flag; they are set either through Init or through the
 * properties. ResultData nests a second object that holds outcome flags and an error description.
 * Every public property carries an XmlElement name, so these are the elements written when this
 * type is passed to the wrapper's Init.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.UnmanagedInterface.NamePipeDataObject
{
    public class PatchManagementNamePipeDataObject : BaseNamePipeDataObject
    {
        protected bool m_bRunPatchManagementUpdateDefinitions;
        protected bool m_bRunPatchManagementScanMissingPatches;
        protected string m_szTargetScanResultPath;
        protected string m_szPatchManagementRelayServerAddress;
        protected Int32 m_iPatchManagementRelayServerPort;
        /// <summary>
        /// Defaults to true, so a new object keeps internet download enabled, and so does any
        /// object deserialized from XML that lacks the DownloadPatchesFromInternet element. The
        /// other request fields default to false, zero or null.
        /// </summary>
        protected bool m_bDownloadPatchesFromInternet = true;

        /// <summary>
        /// Null until assigned through ResultData; Init leaves it untouched, so a request built
        /// with Init has no result object.
        /// </summary>
        protected PatchManagementNamePipeResultData m_pResultData;

        public PatchManagementNamePipeDataObject()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        ~PatchManagementNamePipeDataObject()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// Copies all six arguments into the fields with no validation, so a null path or address
        /// and any port value, including zero or a negative one, are stored as given. It returns
        /// the Error created at entry, and it leaves ResultData and CurrentStatus unchanged.
        /// </summary>
        public FenbeRex.ZendaNex.Error.Error Init(
            bool a_bRunPatchManagementUpdateDefinitions,
            bool a_bRunPatchManagementScanMissingPatches,
            string a_TargetScanResultPath,
            string a_szPatchManagementRelayServerAddress,
            Int32 a_iPatchManagementRelayServerPort,
            bool a_bDownloadPatchesFromInternet)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            FenbeRex.ZendaNex.Error.Error Err = new FenbeRex.ZendaNex.Error.Error();

            try
            {
                m_bRunPatchManagementUpdateDefinitions = a_bRunPatchManagementUpdateDefinitions;
                m_bRunPatchManagementScanMissingPatches = a_bRunPatchManagementScanMissingPatches;
                m_szTargetScanResultPath = a_TargetScanResultPath;
                m_szPatchManagementRelayServerAddress = a_szPatchManagementRelayServerAddress;
                m_iPatchManagementRelayServerPort = a_iPatchManagementRelayServerPort;
                m_bDownloadPatchesFromInternet = a_bDownloadPatchesFromInternet;
            }
            catch (Exception e)
            {
                Err.SetError(e);
                Log4cplus.ERROR_LogMessage(Err.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return Err;
        }

        [XmlElement("RunPatchManagementUpdateDefinitions")]
        public bool RunPatchManagementUpdateDefinitions
        {
            set { m_bRunPatchManagementUpdateDefinitions = value; }
            get { return m_bRunPatchManagementUpdateDefinitions; }
        }

        [XmlElement("RunPatchManagementScanMissingPatches")]
        public bool RunPatchManagementScanMissingPatches
        {
            set { m_bRunPatchManagementScanMissingPatches = value; }
            get { return m_bRunPatchManagementScanMissingPatches; }
        }

        [XmlElement("TargetScanResultPath")]
        public string TargetScanResultPath
        {
            set { m_szTargetScanResultPath = value; }
            get { return m_szTargetScanResultPath; }
        }

        [XmlElement("PatchManagementRelayServerAddress")]
        public string PatchManagementRelayServerAddress
        {
            set { m_szPatchManagementRelayServerAddress = value; }
            get { return m_szPatchManagementRelayServerAddress; }
        }

        /// <summary>
        /// Stored as a signed 32-bit value and written to XML as given; no range check is made
        /// here.
        /// </summary>
        [XmlElement("PatchManagementRelayServerPort")]
        public Int32 PatchManagementRelayServerPort
        {
            set { m_iPatchManagementRelayServerPort = value; }
            get { return m_iPatchManagementRelayServerPort; }
        }

        [XmlElement("DownloadPatchesFromInternet")]
        public bool DownloadPatchesFromInternet
        {
            set { m_bDownloadPatchesFromInternet = value; }
            get { return m_bDownloadPatchesFromInternet; }
        }

        [XmlElement("ResultData")]
        public PatchManagementNamePipeResultData ResultData
        {
            set { m_pResultData = value; }
            get { return m_pResultData; }
        }
    } // class PatchManagementNamePipeDataObject

    /// <summary>
    /// Outcome part of the message, serialized as the ResultData child element of
    /// PatchManagementNamePipeDataObject. Its three flags default to false and the error
    /// description to null, so an element missing from the XML reads as not succeeded.
    /// </summary>
    public class PatchManagementNamePipeResultData
    {
        protected bool m_bIsPatchManagementUpdateDefinitionsSucceeded;
        protected bool m_bIsPatchManagementScanMissingPatchesSucceeded;
        protected bool m_IsGfiAgentSetToProxy;

        protected string m_szErrorDescription;

        public PatchManagementNamePipeResultData()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        ~PatchManagementNamePipeResultData()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        [XmlElement("IsPatchManagementUpdateDefinitionsSucceeded")]
        public bool IsPatchManagementUpdateDefinitionsSucceeded
        {
            set { m_bIsPatchManagementUpdateDefinitionsSucceeded = value; }
            get { return m_bIsPatchManagementUpdateDefinitionsSucceeded; }
        }

        [XmlElement("IsPatchManagementScanMissingPatchesSucceeded")]
        public bool IsPatchManagementScanMissingPatchesSucceeded
        {
            set { m_bIsPatchManagementScanMissingPatchesSucceeded = value; }
            get { return m_bIsPatchManagementScanMissingPatchesSucceeded; }
        }

        [XmlElement("IsGfiAgentSetToProxy")]
        public bool IsGfiAgentSetToProxy
        {
            set { m_IsGfiAgentSetToProxy = value; }
            get { return m_IsGfiAgentSetToProxy; }
        }

        /// <summary>
        /// Free text, null unless set, carried as is in the ErrorDescription element.
        /// </summary>
        [XmlElement("ErrorDescription")]
        public string ErrorDescription
        {
            set { m_szErrorDescription = value; }
            get { return m_szErrorDescription; }
        }
    } // class PatchManagementNamePipeResultData
} // namespace
