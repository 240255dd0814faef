using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Reflection;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.ZendaNex.Error;
using System.Text;
using FenbeRex.BelveRex;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
	/// <summary>
	/// Two-step engine. AnalysisAgentUpdateModuleParamSchema records the pending enable values in
	/// m_pDevicesDirectory and decides the follow-up action. ApplyDeviceInConfig then writes those
	/// values to the agent config and resets the pending state.
	/// </summary>
	public class FeatureDevicePackManagerEngine
	{
		#region enums
		public enum RequiredAgentActionAfterFeatureChange
		{
			eNoAction = 0,
			eRestartWorker = 1,
			eUnInstallAgent = 2,
			eForceUnInstallAgent = 3,
			eGeneratePackStateFile = 4,
		}
		#endregion

		#region Constants
		protected const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x19;
		protected const string FEATURE_PACK_RECONFIGURER_PACK_MESSAGE = "Agent configuration has been changed. The Agent now functions exclusively as a patch management relay server";
		#endregion

		#region constructors
		public FeatureDevicePackManagerEngine() { }
		#endregion
		
		/// <summary>
		/// The config object from the  worker AgentConfigurationFile.xml
		/// </summary>
		protected AgentConfig		m_pAgentConfig;

		/// <summary>
		/// Mapping between the pack file and devices configuration file 
		/// string == Device Name in configuration File
		/// int == Enable flag in pack file config 
		/// </summary>
		protected Dictionary<string, int>					m_pDevicesDirectory;

		/// <summary>
		/// Indication that agent in uninstall mode
		/// </summary>
		protected bool										m_bUnInstallMode;
		
		/// <summary>
		/// Holder to the agent communication state after the pack s applied 
		/// </summary>
		protected int										m_iAgentCommunicationState;
		
		/// <summary>
		/// flag to for remove classic record from the registry 
		/// </summary>
		protected bool										m_bRemoveClassic;

		/// <summary>
		/// flag to for remove proxy patch management record from the registry 
		/// </summary>
		protected bool										m_bRemoveProxyPatchManagement;
		
		/// <summary>
		/// Agent Configuration path
		/// </summary>
		protected string									m_szAgentConfigPath;
		/// <summary>
		/// Init method 
		/// </summary>
		/// <returns></returns>
		public Error.Error Init(AgentConfig a_pAgentConfig, string a_szAgentInstallationPath)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error.Error	pError = new Error.Error();
			string szLogMessage = string.Empty;

			try
			{
				ManagedToolLib pManagedToolLib = new ManagedToolLib();
				pManagedToolLib.BuildLogInInformationforLog(ref szLogMessage);

				if (!string.IsNullOrEmpty(szLogMessage))
				{
					Log4cplus.INFO_LogMessage(szLogMessage);
				}
				
				// Init must run before any other call, because it creates m_pDevicesDirectory and
				// stores the config that every other method reads.
				m_pAgentConfig = a_pAgentConfig;

				if (!string.IsNullOrEmpty(a_szAgentInstallationPath))
				{
					// For an installation path of C:\Agent this gives
					// C:\Agent\Configuration\AgentConfigurationFile.xml. When the path is empty
					// the field stays null, and flushing falls back to FlushConfig() with no path.
					m_szAgentConfigPath = Path.Combine(a_szAgentInstallationPath, @"Configuration\AgentConfigurationFile.xml");
				}

				m_pDevicesDirectory = new Dictionary<string, int>();
				m_bUnInstallMode = false;
				// The communication state starts at 1. Only an AddClassic operation writes it
				// again, and it writes 1, so the flushed value stays 1 unless this default is
				// changed.
				m_iAgentCommunicationState = 1;
			}
			catch (Exception e)
			{
				pError.SetError(e);
				Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
			}

			Log4cplus.DEBUG_LogMessage("Leave");
			return pError;
		}

		/// <summary>
		/// Analysis the Agent Update Module xml feature pack defined in the xsd schema 
		/// The analysis is conclude the feature in the pack 
		/// </summary>
		/// <param name="a_szInputFilePath">Input file path xml</param>
		/// <param name="a_eOperationNeeded">result out variable for execution operation on the machine</param>
		/// <param name="a_pReportProgressParameters">out variable for the report progress parameters</param>
		/// <returns></returns>
		public bool AnalysisAgentUpdateModuleParamSchema(string a_szInputFilePath, ref RequiredAgentActionAfterFeatureChange a_eOperationNeeded, ref ReportProgressParameters a_pReportProgressParameters)
		{
			Log4cplus.DEBUG_LogMessage("Enter");

			bool bRetval = true;
			FileStream oFileStream = null;
			XmlReader oXmlReader = null;
			XmlSerializer oXmlSerializer = null;
			XmlReaderSettings oXmlReaderSettings = null;
			AgentUpdateParameters oAgentUpdateParameters = null;

			try
			{
				// Deserializes the whole command file, then hands it to BuildDeviceStatus;
				// a_eOperationNeeded keeps whatever value the caller passed in unless some
				// operation in the file changes it.
				Log4cplus.INFO_LogMessage(string.Format("Info: Start to analysis feature pack command file {0}", a_szInputFilePath));
				oXmlReaderSettings = new XmlReaderSettings();
				oXmlReaderSettings.IgnoreComments = true;
				oXmlReaderSettings.IgnoreWhitespace = true;
				
				oXmlSerializer = new XmlSerializer(typeof(AgentUpdateParameters));

				//open the stream for reading
				using (oFileStream = new FileStream(a_szInputFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (oXmlReader = XmlReader.Create(oFileStream, oXmlReaderSettings))
					{
						//deserialize from the file
						oAgentUpdateParameters = (AgentUpdateParameters)oXmlSerializer.Deserialize(oXmlReader);
					}
				}

				//get the report progress url
				a_pReportProgressParameters = oAgentUpdateParameters.ReportProgressURL;
				
				//analysis the device and status in the pack 
				bRetval = BuildDeviceStatus(oAgentUpdateParameters, ref a_eOperationNeeded);
				if (!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to build device status"));
					bRetval = false;
					goto EXIT_POINT;
				}

				Log4cplus.INFO_LogMessage(string.Format("Info: **********> Analysis feature pack result of command file {0} is {1}", a_szInputFilePath, Enum.GetName(typeof(RequiredAgentActionAfterFeatureChange), a_eOperationNeeded)));
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
		
			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Apply the device in the agent config file 
		/// </summary>
		/// <param name="a_eOperationNeeded">operation needed after the feature change</param>
		/// <param name="a_pReportProgressParameters">report progress parameters</param>
		/// <returns>true success false otherwise</returns>
		public bool ApplyDeviceInConfig(RequiredAgentActionAfterFeatureChange a_eOperationNeeded, ReportProgressParameters a_pReportProgressParameters)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
		
			Error.Error pError = new Error.Error();
			bool bRetval = true;
			Dictionary<string, DeviceConfig>	oAllDeviceList = null;
			
			try
			{
				Log4cplus.INFO_LogMessage(string.Format("Info: Feature Pack, Apply pack on agent config file"));

				//build hash table from the configuration file 
				ConfigurationHelper.GetDevicesConfig(ConfigurationHelper.eBuildDevicesListOptions.eAllDevices, m_pAgentConfig, ref oAllDeviceList);
				
				//loop over the directories and apply them in the config file 
				foreach (string szKey in m_pDevicesDirectory.Keys)
				{
					// Pending names that are missing from the config are skipped with a warning,
					// and the loop continues.
					bRetval = oAllDeviceList.ContainsKey(szKey);
					if (!bRetval)
					{
						Log4cplus.WARN_LogMessage(string.Format("Warning: Feature Pack, The device name not found in the config file {0}", szKey));
						bRetval = true;
						continue;
					}
					
					oAllDeviceList[szKey].Enable = m_pDevicesDirectory[szKey];
				}

				//clean the last scan result 
				bRetval = CleanLastScanResultFile(oAllDeviceList);
				if (!bRetval)
				{
					Log4cplus.WARN_LogMessage(string.Format("Warning: Failed to delete the last scan result file"));
					bRetval = true;
					//don't check the return value not a failure 
				}

				//set the agent communication state 
				m_pAgentConfig.m_AgentCommunication.m_oAgentHttpConfig.Enable = m_iAgentCommunicationState;
				m_pAgentConfig.m_AgentCommunication.m_oAgentSettingsConfig.FirstTime = "Y";

				//flush the configuration changes on the file
				if (string.IsNullOrEmpty(m_szAgentConfigPath))
				{
					pError = m_pAgentConfig.FlushConfig();
				}
				else
				{
					pError = m_pAgentConfig.FlushConfig(m_szAgentConfigPath);
				}

				if (!pError.Success)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Failed to flush config"));
					bRetval = false;
					goto EXIT_POINT;
				}

				//in case of restart worker operation need to remove clasic or remove proxy patch management 
				if (a_eOperationNeeded == RequiredAgentActionAfterFeatureChange.eRestartWorker)
				{
					bRetval = RemoveAgentVisualRegistration(a_pReportProgressParameters);
					if (!bRetval)
					{
						Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Failed to delete agent stuff"));
						bRetval = false;
					}
				}
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}

			EXIT_POINT:
			m_pDevicesDirectory.Clear();
			m_bUnInstallMode = false;
			m_iAgentCommunicationState = 1;
			m_bRemoveProxyPatchManagement = false;
			m_bRemoveClassic = false;

			Log4cplus.DEBUG_LogMessage("Leave");
			return bRetval;
		}

		/// <summary>
		/// Analysis the agent update parametrs object 
		/// </summary>
		/// <param name="a_pAgentUpdateParameters">Agent featue pack object</param>
		/// <param name="a_eRequiredAgentActionAfterFeatureChange">update the agent required operation for nex un</param>
		/// <returns></returns>
		public bool BuildDeviceStatus(AgentUpdateParameters a_pAgentUpdateParameters, ref RequiredAgentActionAfterFeatureChange a_eRequiredAgentActionAfterFeatureChange)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool bRetval = true;
			
			try
			{	
				// Operations run in file order, and each one overwrites the required action, so
				// the last operation decides it. For example, AddClassic followed by an empty Item
				// list ends with eNoAction.
				foreach (AgentTypes eAgentTypes in a_pAgentUpdateParameters.RequiredAgentOperation)
				{
					//in case of item need to gather to data from the items feature pack object other wise skip it 
					switch (eAgentTypes.SelectFeatureOperation)
					{
						case AgentTypesSelectFeatureOperation.AddClassic:
							bRetval = UpdateNewDevicesInAgentConfig(ConfigurationHelper.eBuildDevicesListOptions.eClassicDevices, 1);	
							a_eRequiredAgentActionAfterFeatureChange = RequiredAgentActionAfterFeatureChange.eRestartWorker;
							// The remove flags are also last-one-wins: RemoveClassic then
							// AddClassic leaves m_bRemoveClassic false, and no shortcuts or
							// registry entries are removed.
							m_bRemoveClassic = false;
							break;
						case AgentTypesSelectFeatureOperation.RemoveClassic:
							bRetval = UpdateNewDevicesInAgentConfig(ConfigurationHelper.eBuildDevicesListOptions.eClassicDevices, 0);	
							a_eRequiredAgentActionAfterFeatureChange = RequiredAgentActionAfterFeatureChange.eRestartWorker;
							m_bRemoveClassic = true;
							break;
						case AgentTypesSelectFeatureOperation.AddPGFI:
							bRetval = UpdateNewDevicesInAgentConfig(ConfigurationHelper.eBuildDevicesListOptions.eProxyPatchManagement, 1);	
							a_eRequiredAgentActionAfterFeatureChange = RequiredAgentActionAfterFeatureChange.eRestartWorker;
							m_bRemoveProxyPatchManagement = false;
							break;
						case AgentTypesSelectFeatureOperation.RemovePGFI:
							bRetval = UpdateNewDevicesInAgentConfig(ConfigurationHelper.eBuildDevicesListOptions.eProxyPatchManagement, 0);		
							a_eRequiredAgentActionAfterFeatureChange = RequiredAgentActionAfterFeatureChange.eRestartWorker;
							m_bRemoveProxyPatchManagement = true;
							break;
						case AgentTypesSelectFeatureOperation.ForceUninstall:
							//disable all the devices
							bRetval = UpdateNewDevicesInAgentConfig(ConfigurationHelper.eBuildDevicesListOptions.eAllDevices, 0);	
							
							a_eRequiredAgentActionAfterFeatureChange = RequiredAgentActionAfterFeatureChange.eForceUnInstallAgent;
							break;
						case AgentTypesSelectFeatureOperation.Item:
							// Item sets each listed device that the agent knows to the Enable value
							// given in the pack.
							bRetval = UpdateNewDevicesInAgentConfig(a_pAgentUpdateParameters.FeaturesPack, ref a_eRequiredAgentActionAfterFeatureChange);
							break;
					}

					// The first failing operation stops the loop, but the checks below still run
					// on the action chosen so far.
					if (!bRetval)
					{
						Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Failed perform operation {0}", Enum.GetName(typeof(AgentTypesSelectFeatureOperation), eAgentTypes.SelectFeatureOperation)));
						break;
					}
				}

				//in case of force uninstall no need to continue to the following steps
				if (a_eRequiredAgentActionAfterFeatureChange == RequiredAgentActionAfterFeatureChange.eForceUnInstallAgent)
				{
					goto EXIT_POINT;
				}

				//check if need to generate  pack state file 
				if (a_pAgentUpdateParameters.GeneratePackStateFile == 1)
				{
						a_eRequiredAgentActionAfterFeatureChange = RequiredAgentActionAfterFeatureChange.eGeneratePackStateFile;
						Log4cplus.INFO_LogMessage(string.Format("Info: Received command to generate pack state file"));
				
						goto EXIT_POINT;
				}
				
				//in any other case 
				if (a_pAgentUpdateParameters.Uninstall == 0)
				{
					//no need to uninstall the agent 
					goto EXIT_POINT;
				}

				//check if need to uninstall the agent 
				bRetval = IsNeedToUnInstallAgent(ref a_eRequiredAgentActionAfterFeatureChange);
				if (!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Failed to check if need to uninstall the agent"));
					bRetval = false;
				}
			}
		
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}

			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Update new directories in the agent config
		/// </summary>
		/// <param name="a_eBuildDevicesListOptions">type of operation</param>
		/// <param name="a_iEnableValue">new value for the  feature 0\1</param>
		/// <returns></returns>
		protected bool UpdateNewDevicesInAgentConfig(ConfigurationHelper.eBuildDevicesListOptions a_eBuildDevicesListOptions, int a_iEnableValue)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool bRetval = true;
			Dictionary<string, DeviceConfig> oDevicesConfig = null;
			StringBuilder	szLogMsg = null;
			
			try
			{
				Log4cplus.INFO_LogMessage(string.Format("Info: Feature Pack, Update pack on Agent configuration:\r\nPack Type {0}\r\nUpdate Value: {1}", Enum.GetName(typeof(ConfigurationHelper.eBuildDevicesListOptions), a_eBuildDevicesListOptions), a_iEnableValue));
				
				ConfigurationHelper.GetDevicesConfig(a_eBuildDevicesListOptions, m_pAgentConfig, ref oDevicesConfig);
				//now we need to update the agent config and the current object 

				szLogMsg = new StringBuilder();
				foreach (DeviceConfig oDeviceConfig in oDevicesConfig.Values)
				{
					if (oDeviceConfig == null)
					{
						Log4cplus.WARN_LogMessage(string.Format("Warning: Feature Pack,  device config are null"));
						continue;
					}
					
					// A later operation on the same device overwrites the earlier pending value;
					// it does not add a second entry.
					bRetval = m_pDevicesDirectory.ContainsKey(oDeviceConfig.Name);
					if (!bRetval)
					{
						m_pDevicesDirectory.Add(oDeviceConfig.Name, a_iEnableValue); 
						bRetval = true;
					} 
					else
					{
						//just set the new value 
						m_pDevicesDirectory[oDeviceConfig.Name] = a_iEnableValue;
					}

					szLogMsg.AppendLine(string.Format("Device Name: {0}, new state {1}", oDeviceConfig.Name, a_iEnableValue));
				}

				Log4cplus.INFO_LogMessage(string.Format("Info: Feature Pack, Device that been apply with new values:\r\n {0}", szLogMsg.ToString()));
				
				//only the classic devices change the communication flag of the agent config
				if (a_eBuildDevicesListOptions != ConfigurationHelper.eBuildDevicesListOptions.eClassicDevices)
				{
					//no need in special operation skip it
					goto EXIT_POINT;
				}

				//enable the communication flag only when the device value is 1. in case of this value is not 1 we don't need to do any change
				if (a_iEnableValue == 1)
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: Enable agent communication flag"));
					m_iAgentCommunicationState = a_iEnableValue;
				}
				else
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: Not need to disable agent communication flag"));
				}

			}
			catch (Exception e)
			{

				Log4cplus.ERROR_LogMessage(string.Format("Error:  Feature Pack, Exception Occurred Error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
			
			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Update new data in the agent config according to the new data from the feature pack
		/// </summary>
		/// <param name="a_pFeaturesPack">new features pack</param>
		/// <param name="a_eRequiredAgentActionAfterFeatureChange">the required operation after feature change</param>
		/// <returns></returns>
		protected bool UpdateNewDevicesInAgentConfig(AgentUpdateParametersDevice[] a_pFeaturesPack, ref RequiredAgentActionAfterFeatureChange a_eRequiredAgentActionAfterFeatureChange)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool bRetval = true;
			Dictionary<string, DeviceConfig>	pDevicesDir = null;
			
			try
			{
				Log4cplus.INFO_LogMessage(string.Format("Info: Feature Pack, update pack engine  dictionary with new values"));
				
				//no need to to anything 
				if (a_pFeaturesPack == null || a_pFeaturesPack.Length == 0)
				{
					a_eRequiredAgentActionAfterFeatureChange = RequiredAgentActionAfterFeatureChange.eNoAction;
					goto EXIT_POINT;
				}

				//get all the devices in the configuration 
				ConfigurationHelper.GetDevicesConfig(ConfigurationHelper.eBuildDevicesListOptions.eAllDevices, m_pAgentConfig, ref pDevicesDir);

				//loop over the feature pack and check if we support this type of 
				foreach (AgentUpdateParametersDevice	pAgentUpdateParametersDevice in a_pFeaturesPack)
				{
					//check if this type support in the agent device support
					if (!pDevicesDir.ContainsKey(pAgentUpdateParametersDevice.Name))
					{
						Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Unknown device name in agent update parameters device list {0}", pAgentUpdateParametersDevice.Name));
						continue;
					}
					
					//get the device in the device page
					if (pDevicesDir[pAgentUpdateParametersDevice.Name] == null)
					{
						Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Device object is null {0}", pAgentUpdateParametersDevice.Name));
						continue;
					}

					// The pack's Enable value replaces the group value set by the preceding Add or
					// Remove operation.
					m_pDevicesDirectory[pAgentUpdateParametersDevice.Name] = pAgentUpdateParametersDevice.Enable;
				}
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
			
			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Check if there at least one enabled device in the pack device list
		/// </summary>
		/// <param name="a_eDevicePackType">device feature type</param>
		/// <param name="a_bIsClassicDeviceEnable">true in case that enable exists false other wise</param>
		/// <returns>The error object This method provide information who to handle Error object</returns>
		public Error.Error CheckIfAtLeastOneEnabledDeviceInFeaturePack(ConfigurationHelper.eBuildDevicesListOptions a_eDevicePackType, ref bool a_bIsClassicDeviceEnable)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error.Error pError = new Error.Error();
			Dictionary<string, DeviceConfig>	pDevicesConfigDir = null;
			
			//set that no enable exists on the device of the given type 
			a_bIsClassicDeviceEnable = false;

			try
			{
				//build hash table of all the devices and their configurations
				ConfigurationHelper.GetDevicesConfig(a_eDevicePackType, m_pAgentConfig, ref pDevicesConfigDir);

				//loop over the devices in the configuration that were updated by teh pack file 
				foreach (DeviceConfig oDeviceConfig in pDevicesConfigDir.Values)
				{
					if (oDeviceConfig == null)
					{
						Log4cplus.WARN_LogMessage("device config is null");
						continue;
					}

					//check first in the updated dictionary
					if (m_pDevicesDirectory.ContainsKey(oDeviceConfig.Name))
					{
						if (m_pDevicesDirectory[oDeviceConfig.Name] == 1)
						{
							//found enabled item don't need to continue to search
							a_bIsClassicDeviceEnable = true;
							break;
						}
					}
					else	//not found in the updated directory 
					{
						//check the actual device enable value 
						if (oDeviceConfig.Enable == 1)
						{
							//found enabled item don't need to continue to search
							a_bIsClassicDeviceEnable = true;
							break;
						}		
					}
				}

				// This runs even when an enabled device was found above. It can reset
				// a_bIsClassicDeviceEnable to false, so the uninstall decision depends on its
				// result.
				pError = FixClassicDevices(a_eDevicePackType, pDevicesConfigDir, ref a_bIsClassicDeviceEnable);
				if (!pError.Success)
				{
					Log4cplus.ERROR_LogMessage("Failed to fix classic devices bug");
				}
			}
			catch (Exception e)
			{
				pError.SetError(e);
				Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
			}

			Log4cplus.DEBUG_LogMessage("Leave");
			return pError;
		}

		/// <summary>
		/// Check if there no need to uninstall the agent from the machine 
		/// </summary>
		/// <param name="a_eOperationNeeded">operation needed</param>
		/// <returns></returns>
		protected bool IsNeedToUnInstallAgent(ref RequiredAgentActionAfterFeatureChange a_eOperationNeeded)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error.Error pError = new Error.Error();
			bool bRetval = true;
			bool bProxyPatchManagment = false;	//flag to indication to keep agent work or not
			bool bIsClassicDeviceEnable = false;
			
			try
			{
				//check if the classic in enable 
				bRetval = CheckIfAtLeastOneEnabledDeviceInFeaturePack(ConfigurationHelper.eBuildDevicesListOptions.eClassicDevices, ref bIsClassicDeviceEnable).Success;
				if (!bRetval)
				{
					Log4cplus.ERROR_LogMessage("Failed to detect if Classic mode Enable");
					bRetval = false;
					goto EXIT_POINT;
				}

				if (bIsClassicDeviceEnable)
				{
					Log4cplus.INFO_LogMessage(string.Format("Feature Pack, Info: Classic mode enable no need to uninstall the  agent"));
					goto EXIT_POINT;
				}

				bRetval = CheckIfAtLeastOneEnabledDeviceInFeaturePack(ConfigurationHelper.eBuildDevicesListOptions.eProxyPatchManagement, ref bProxyPatchManagment).Success;
				if (!bRetval)
				{
					bRetval = false;
					Log4cplus.ERROR_LogMessage("Failed to detect if proxy patch device enable");
					goto EXIT_POINT;
				}

				if (bProxyPatchManagment)
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: proxy patch enable no need to uninstall the  agent"));
					goto EXIT_POINT;
				}
				
				//if got here nothing is enable on the machine need to uninstall the agent 
				Log4cplus.INFO_LogMessage(string.Format("Feature Pack, Info: No enable mode for agent found, Agent will begin to uninstall itself"));
				a_eOperationNeeded = RequiredAgentActionAfterFeatureChange.eUnInstallAgent;
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
			
			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Remove agent visual registration
		/// </summary>
		/// <returns>Return true on success, false otherwise</returns>
		protected bool RemoveAgentVisualRegistration(ReportProgressParameters a_pReportProgressParameters)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool				bRetval = true;
			SendSnmpErrorLogHelper pSendSnmpErrorLogHelper = null;
			string				szReportLogMessage = null;

		
			try
			{
				pSendSnmpErrorLogHelper = new SendSnmpErrorLogHelper();

				if (m_bRemoveClassic)
				{
					szReportLogMessage = FEATURE_PACK_RECONFIGURER_PACK_MESSAGE;
					
					//report the change to the server, a failure here is not fatal
					bRetval = pSendSnmpErrorLogHelper.SendLogToServerSnmpServlet(szReportLogMessage, a_pReportProgressParameters);
					if (!bRetval)
					{
						Log4cplus.WARN_LogMessage(string.Format("Warning: Feature Pack, Failed send log to server snmp servlet"));
						bRetval = true;
					}
				
					//clear classic the visual interface
					bRetval = RemoveAgentClassicModeRecord();	
				}

				
				if (m_bRemoveProxyPatchManagement)
				{
					//report the change to the server, a failure here is not fatal
					szReportLogMessage = FEATURE_PACK_RECONFIGURER_PACK_MESSAGE;
					if (!pSendSnmpErrorLogHelper.SendLogToServerSnmpServlet(szReportLogMessage, a_pReportProgressParameters))
					{
						Log4cplus.WARN_LogMessage(string.Format("Warning: Feature Pack, Failed send log to server snmp servlet"));
					}
				
					//a failed classic removal above stays a failure
					bRetval = RemoveAgentProxyPatchManagementRecord() && bRetval;
				}

				// Only the in-memory config is changed here. Nothing in this method writes it to
				// the file, so the value set here is not written by ApplyDeviceInConfig's earlier
				// flush.
				m_pAgentConfig.m_AgentCommunication.m_oAgentSettingsConfig.FirstTime = "Y";
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Error: Feature Pack, Exception Occurred error Code {0}, System Description {1}",
							Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
		
			Log4cplus.DEBUG_LogMessage("Leave");
			return bRetval; 
		}

		/// <summary>
		/// Remove agent classic mode visual registration
		/// </summary>
		/// <returns></returns>
		public bool RemoveAgentClassicModeRecord()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool		bRetval = true;
			string		szShortcutFileName = null;
			
			try
			{	
				// When no shortcut name is available, the icon and Start Menu steps are skipped,
				// but the uninstall registry entries are still removed.
				bRetval = GetShortcutFileName(m_pAgentConfig, ref szShortcutFileName);
				if (!bRetval)
				{
					Log4cplus.WARN_LogMessage(string.Format("Warning: Failed to get shortcut file name"));
					bRetval = true;

				}
				else
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: Removing Agent Classic visual registration from the machine: Icon {0}\r\n", szShortcutFileName));
					bRetval = DeleteIcon(szShortcutFileName);
					if (!bRetval)
					{
						Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to delete icon {0}", szShortcutFileName));
						// A failure to delete the desktop icon skips both the Start Menu cleanup
						// and the registry cleanup.
						goto EXIT_POINT;
					}

					bRetval = DeleteStartMenuShortcut(szShortcutFileName);
					if (!bRetval)
					{
						Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to delete Start Menu Shortcut"));
						goto EXIT_POINT;
					}
				}
			
				Log4cplus.INFO_LogMessage(string.Format("Info: Feature Pack, Removing agent classic visual registration from the machine: Add Remove programs recode"));
				bRetval = DeleteClassicAgentFromUnInstallRegistry();
				if (!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Failed to delete classic agent from uninstall registry"));
				}
			}
			catch (Exception e) 
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception: Occurred error Code {0}, System Description {1}", 
							Marshal.GetLastWin32Error(), 
							e.Message));
				bRetval = false; 
			}
			
			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Get the shorcut file name from the configuration file 
		/// </summary>
		/// <param name="a_pAgentConfig">agent config file</param>
		/// <param name="a_szShortcutFileName">out value</param>
		/// <returns>true success false otherwise</returns>
		protected bool GetShortcutFileName(AgentConfig a_pAgentConfig, ref string a_szShortcutFileName)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error.Error pError = new Error.Error();
			bool bRetval = true;
			
			try
			{
				// Reads the submitsrshortcut property of ShortcutHandler from the agent config.
				bRetval = ConfigurationHelper.GetPropertiesValue(a_pAgentConfig, "ShortcutHandler", "submitsrshortcut", ref a_szShortcutFileName).Success;
				if (!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Failed to get propertie value {0} from Handler {1}", "submitsrshortcut", "ShortcutHandler"));
					bRetval = false;
					goto EXIT_POINT;
				}

				bRetval = string.IsNullOrEmpty(a_szShortcutFileName);
				if (!bRetval)
				{
					// The property holds the name without an extension; for example, "Agent"
					// becomes "Agent.lnk".
					a_szShortcutFileName = a_szShortcutFileName + ".lnk";
					bRetval = true;
					goto EXIT_POINT;
				}
				
				a_szShortcutFileName = "FenbeRex.lnk";
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception occurred ,System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				a_szShortcutFileName = "Fenberex.lnk";
			}

			EXIT_POINT:
				if (string.IsNullOrEmpty(a_szShortcutFileName))
				{
					a_szShortcutFileName = "Fenberex.lnk";
				}
			
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Function will remove the shortcut from the common desktop if any
		/// </summary>
		/// <param name="a_szSubmitSRShortcut">shortcut file name</param>
		/// <returns></returns>
		protected bool DeleteIcon(string a_szSubmitSRShortcut)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			StringBuilder sbCommanPath = new StringBuilder(1024);
			string szDesktopShortcutPath = null;
			bool bRetval = true;

			try
			{
				bRetval = string.IsNullOrEmpty(a_szSubmitSRShortcut);
				if (bRetval)
				{
					Log4cplus.WARN_LogMessage(string.Format("Feature Pack, Warning: no value for shortcut file name"));
					goto EXIT_POINT;
				}
				
				bRetval = true;
				// The return value of SHGetFolderPath is not checked. If the call fails and the
				// buffer stays empty, the combined path is just the file name.
				ExternCalls.SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, sbCommanPath);
				szDesktopShortcutPath = Path.Combine(sbCommanPath.ToString(), a_szSubmitSRShortcut);

				if (File.Exists(szDesktopShortcutPath))
				{
					File.Delete(szDesktopShortcutPath);
				}
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception occurred ,System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
		
			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Delete the star menu shortcut 
		/// </summary>
		/// <param name="a_szSubmitSRShortcut">shortcut file name</param>
		public bool DeleteStartMenuShortcut(string a_szSubmitSRShortcut)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool bRetval = true;
			string szProfilesDirectory = null;
			RegistryKey pProfileListKey = null;

			try 
			{ 
				bRetval = string.IsNullOrEmpty(a_szSubmitSRShortcut);
				if (bRetval)
				{
					Log4cplus.WARN_LogMessage(string.Format("Feature Pack, Warning: no value for shortcut file name"));
				}
				else
				{
					bRetval = true;
					// ProfilesDirectory under ProfileList is the parent folder of all local user
					// profiles. Each profile's Start Menu is checked for the same shortcut file
					// name.
					using (pProfileListKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList"))
					{
						if (pProfileListKey == null)
						{
							goto EXIT_POINT;
						}
					
						szProfilesDirectory = (string)pProfileListKey.GetValue("ProfilesDirectory", string.Empty);
					}

					Log4cplus.INFO_LogMessage(string.Format("Info: Profiles Directory path: {0}", szProfilesDirectory));
					// get list of the profile directories 
					foreach (string szProfileSubDirectory in Directory.GetDirectories(szProfilesDirectory, "*.*", SearchOption.TopDirectoryOnly))
					{
						//build up the path for the submit service request shortcut path
						string szPath = Path.Combine(szProfilesDirectory, szProfileSubDirectory);
						szPath = Path.Combine(szPath, @"AppData\Roaming\Microsoft\Windows\Start Menu\Programs");
						szPath = Path.Combine(szPath, a_szSubmitSRShortcut);

						if (File.Exists(szPath))
						{
							Log4cplus.INFO_LogMessage(string.Format("Info: Delete File {0}", szPath));
							File.Delete(szPath);
						}
					}
				}
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception occurred ,System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
		
			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// Delete the Visual Add Remove entry from the registry
		/// </summary>
		public bool DeleteClassicAgentFromUnInstallRegistry()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool bRetval = true;
			DeleteRegistryUtilities pDeleteRegistry = null;
			
			try
			{	
				pDeleteRegistry = new DeleteRegistryUtilities();

				//delete from 32 register.
				bRetval = pDeleteRegistry.DeleteRegKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC5E1D1D-6D3F-4844-A937-567D589F655E}", true);
				if(!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to delete Agent path {0} ,32 Registry path", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC5E1D1D-6D3F-4844-A937-567D589F655E}"));
				}
				
				
				bRetval = pDeleteRegistry.DeleteRegKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\FenbeRex_is1", true);
				if(!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to delete Agent path {0} 32 Registry path ", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\FenbeRex_is1"));
				}
				
				// Keys are passed exactly as written; the second argument selects the registry
				// view named in each log message.
				bRetval = pDeleteRegistry.DeleteRegKey(@"SOFTWARE\Classes\Installer\Products\D1D1E5CFF3D644849A7365D785F956E5", false);
				if(!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to delete Agent path {0} 64 Registry path", @"SOFTWARE\Classes\Installer\Products\D1D1E5CFF3D644849A7365D785F956E5"));
				}

				bRetval = pDeleteRegistry.DeleteRegKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC5E1D1D-6D3F-4844-A937-567D589F655E}", false);
				if(!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to delete Agent path {0} 64 Registry path", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC5E1D1D-6D3F-4844-A937-567D589F655E}"));
				}

				bRetval = RemoveInstallerUserDateFromRegistry(pDeleteRegistry);
				if (!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to remove installer user date from registry", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC5E1D1D-6D3F-4844-A937-567D589F655E}"));
				}
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
		
			Log4cplus.DEBUG_LogMessage("Leave");
			return bRetval;
		}
		
	    /// <summary>
        /// Delete the registry for proxy patch management
        /// </summary>
        public  bool RemoveAgentProxyPatchManagementRecord()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
			bool bRetval = true;
			
			try
			{
				DeleteRegistryUtilities pDeleteRegistry = new DeleteRegistryUtilities();
				// Both registry views are tried; the result of the 32-bit attempt alone is
				// returned.
				bRetval = pDeleteRegistry.DeleteRegKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F31DE85-62C5-4ACF-BA7C-E497827A4AB5}", false);
				if(!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Failed to delete Agent path {0} ,64 Registry path", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F31DE85-62C5-4ACF-BA7C-E497827A4AB5}"));
				}
				
				bRetval = pDeleteRegistry.DeleteRegKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F31DE85-62C5-4ACF-BA7C-E497827A4AB5}", true);
				if(!bRetval)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Error: Failed to delete Agent path {0} ,32 Registry path", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F31DE85-62C5-4ACF-BA7C-E497827A4AB5}"));
				}	
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Feature Pack, Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
			
            Log4cplus.DEBUG_LogMessage("Leave");
            return bRetval;
        }

		/// <summary>
		/// Clean the last scan result file that could generate wrong data for the next scan in case that PatchManagementUtility module don't enable
		/// </summary>
		/// <param name="a_pAllDeviceList">all device list from configuration file</param>
		/// <returns>true success false otherwise</returns>
		protected bool CleanLastScanResultFile(Dictionary<string, DeviceConfig>	a_pAllDeviceList)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool		bRetval = true;
			string		szInstllationPath = string.Empty;
			string		szScanResultPath = string.Empty;

			try
			{
				// Without a PatchManagement device in the config there is no scan result to clear,
				// and this counts as success.
				bRetval = a_pAllDeviceList.ContainsKey("PatchManagement");
				if (!bRetval)
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: The device {0} not exists not need to delete the last scan result file", "PatchManagement"));
					bRetval = true;
					goto EXIT_POINT;
				}

				if (a_pAllDeviceList["PatchManagement"].Enable == 1)
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: The device {0} Enable not need to delete the last scan result file", "PatchManagement"));
					bRetval = true;
					goto EXIT_POINT;
				}

				bRetval = string.IsNullOrEmpty(m_szAgentConfigPath);
				if (!bRetval)
				{
					szInstllationPath = Path.GetDirectoryName(m_szAgentConfigPath);
					// For a config path of C:\Agent\Configuration\AgentConfigurationFile.xml this
					// gives C:\Agent\Configuration\..\, which points back to C:\Agent.
					szInstllationPath = Path.Combine(szInstllationPath, "..\\");
				}
				else
				{
					// Without a config path, the folder of the executing assembly is used as the
					// installation folder.
					szInstllationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				}
				
				szScanResultPath = Path.Combine(szInstllationPath, @"PatchManagementUtility\LastFenbeRexSchemaScanResult.xml");

				bRetval = File.Exists(szScanResultPath);
				if (!bRetval)
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: The Last scan result file not exists in the path {0}", szScanResultPath));
					bRetval = true;
					goto EXIT_POINT;
				}

				bRetval = true;
				// A delete failure raises here and returns false; ApplyDeviceInConfig only logs
				// that as a warning.
				File.Delete(szScanResultPath);
				Log4cplus.INFO_LogMessage(string.Format("Info: The Last scan result file deleted {0}", szScanResultPath));
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}

			EXIT_POINT:
				Log4cplus.DEBUG_LogMessage("Leave");
				return bRetval;
		}

		/// <summary>
		/// The classic pack in some cases could broke the agent configuration because the DynamicConfiguration / SendAgentLogFiles devices stay enabled while the Inventory device is disabled
		/// This cause the agent to un-install it self 
		/// </summary>
		/// <param name="a_eDevicePackType">device pack type</param>
		/// <param name="a_pClassicDevicesDirectory">classic device directory</param>
		/// <param name="a_bIsClassicDeviceEnable">out variable in case that true classic devices are enable else false</param>
		/// <returns></returns>
		protected Error.Error FixClassicDevices(ConfigurationHelper.eBuildDevicesListOptions a_eDevicePackType, Dictionary<string, DeviceConfig> a_pClassicDevicesDirectory, ref bool a_bIsClassicDeviceEnable)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error.Error pError = new Error.Error();
			DeviceConfig	pDeviceConfigDynamicConfiguration = null;
			DeviceConfig	pDeviceConfigSendAgentLogFiles = null;
			int				iInventoryEnable = 0;
			int				iDynamicConfigurationEnable = 0;
			int				iSendAgentLogFilesEnable = 0;
			
			try
			{
				//when Inventory is disabled while DynamicConfiguration and SendAgentLogFiles are still enabled, 
				//DynamicConfiguration and SendAgentLogFiles should be set as disable 
				if (a_eDevicePackType == ConfigurationHelper.eBuildDevicesListOptions.eClassicDevices)
				{
					//get the two devices 
					if (a_pClassicDevicesDirectory.ContainsKey("Inventory") && a_pClassicDevicesDirectory.ContainsKey("DynamicConfiguration") && a_pClassicDevicesDirectory.ContainsKey("SendAgentLogFiles"))
					{
						pDeviceConfigDynamicConfiguration = a_pClassicDevicesDirectory["DynamicConfiguration"];
						pDeviceConfigSendAgentLogFiles = a_pClassicDevicesDirectory["SendAgentLogFiles"];

						//a pending value of the pack replaces the value in the configuration file
						iInventoryEnable = m_pDevicesDirectory.ContainsKey("Inventory") ? m_pDevicesDirectory["Inventory"] : a_pClassicDevicesDirectory["Inventory"].Enable;
						iDynamicConfigurationEnable = m_pDevicesDirectory.ContainsKey("DynamicConfiguration") ? m_pDevicesDirectory["DynamicConfiguration"] : pDeviceConfigDynamicConfiguration.Enable;
						iSendAgentLogFilesEnable = m_pDevicesDirectory.ContainsKey("SendAgentLogFiles") ? m_pDevicesDirectory["SendAgentLogFiles"] : pDeviceConfigSendAgentLogFiles.Enable;

						//inventory is disable, in the configuration file and after the pack
						if (a_pClassicDevicesDirectory["Inventory"].Enable == 0 && pDeviceConfigDynamicConfiguration.Enable == 1 && pDeviceConfigSendAgentLogFiles.Enable == 1 &&
							iInventoryEnable == 0 && iDynamicConfigurationEnable == 1 && iSendAgentLogFilesEnable == 1)
						{
							//fix the configuration file 
							pDeviceConfigDynamicConfiguration.Enable = 0;
							pDeviceConfigSendAgentLogFiles.Enable = 0;
							// Flushes at once to the same file as ApplyDeviceInConfig, separately
							// from its flush. Its returned Error is not checked.
							if (string.IsNullOrEmpty(m_szAgentConfigPath))
							{
								m_pAgentConfig.FlushConfig();
							}
							else
							{
								m_pAgentConfig.FlushConfig(m_szAgentConfigPath);
							}
							// With these two devices disabled, classic mode counts as off even if
							// another device was found enabled earlier.
							a_bIsClassicDeviceEnable = false;
						}
					}
				}
			}
			catch (Exception e)
			{
				pError.SetError(e);
				Log4cplus.ERROR_LogMessage(pError.BuildErrorReport());
			}

			Log4cplus.DEBUG_LogMessage("Leave");
			return pError;
		}
		#region RemoveUserDataFromRegistryFunctionPort
		/// <summary>
		/// Duplicated installer packages registered per user can make the uninstallation process fail.
		/// For each user SID under SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData:
		/// 1. Delete the product key D1D1E5CFF3D644849A7365D785F956E5 under Products.
		/// 2. Delete every key under Components that holds a value or a sub key named D1D1E5CFF3D644849A7365D785F956E5.
		/// </summary>
		/// <returns>true success false otherwise</returns>
		public bool RemoveInstallerUserDateFromRegistry(DeleteRegistryUtilities a_pDeleteRegistryUtilities)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool					bRetval = true;
			RegistryKey				pInstallerUserDataKey = null;
			string[]				pInstallerUserDataSubKeyNames = null;
			
			try
			{
				// Reads the per-user installer data under HKLM. A missing UserData key throws
				// below, and the method returns false without visiting any SID.
				using (pInstallerUserDataKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData", false))
				{
					//get all the stamps in the sub key page
					pInstallerUserDataSubKeyNames = pInstallerUserDataKey.GetSubKeyNames();
				}

				pInstallerUserDataKey.Close();
			
				//loop over all the sub user sids
				foreach (string szUserSID in pInstallerUserDataSubKeyNames)
				{	
					//start to  work with the product directory 
					DeleteProductsRegistration(szUserSID, a_pDeleteRegistryUtilities);
					
					//continue to operate on the components directory
					DeleteComponentsRegistration(szUserSID, a_pDeleteRegistryUtilities);
				}
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
		
			Log4cplus.DEBUG_LogMessage("Leave");
			return bRetval;
		}

		/// <summary>
		/// Delete the products page 
		/// </summary>
		/// <param name="a_UserSID">user reg page SID</param>
		/// <returns>true success false otherwise</returns>
		protected bool DeleteProductsRegistration(string a_UserSID, DeleteRegistryUtilities a_pDeleteRegistryUtilities)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool					bRetval = true;
			string					szProductKeyPath = null;
			
			try
			{
				szProductKeyPath = string.Format("{0}\\{1}\\Products\\{2}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData", a_UserSID, @"D1D1E5CFF3D644849A7365D785F956E5");
				// The DeleteRegKey result is not checked; the method returns false only on an
				// exception.
				a_pDeleteRegistryUtilities.DeleteRegKey(szProductKeyPath, false);
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
		
			Log4cplus.DEBUG_LogMessage("Leave");
			return bRetval;
		}
		
		/// <summary>
		/// Delete the components page for a given user 
		/// </summary>
		/// <param name="a_UserSID">user reg page SID</param>
		/// <returns>true success false otherwise</returns>
		protected bool DeleteComponentsRegistration(string a_UserSID, DeleteRegistryUtilities a_pDeleteRegistryUtilities)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			bool					bRetval = true;
			string					szComponentsKeyPath = null;
			string[]				pComponentSubKeyNames = null;

			
			try
			{
				szComponentsKeyPath = string.Format("{0}\\{1}\\Components", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData", a_UserSID);
				// Opened with FullControl rights; if the key cannot be opened, the exception ends
				// the scan for this SID only.
				using (RegistryKey pComponentsKey = Registry.LocalMachine.OpenSubKey(szComponentsKeyPath, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.FullControl))
				{
					pComponentSubKeyNames = pComponentsKey.GetSubKeyNames();
				}
				
				//loop over each one of the component sub key to find it there is a devices that is pack the package or maybe it key was deleted 
				foreach (string szComponentSubKeyName in pComponentSubKeyNames)
				{
					bool bComponentHadAgentDataInIt = false;
					string szFullComponentSubKeyPath = null;
					
					szFullComponentSubKeyPath = string.Format("{0}\\{1}\\Components\\{2}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData", a_UserSID, szComponentSubKeyName);
					using (RegistryKey pComponentSubKey = Registry.LocalMachine.OpenSubKey(szFullComponentSubKeyPath, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.FullControl))
					{
						try
						{
							if (pComponentSubKey == null)
							{
								// A component key that cannot be opened is skipped; continue
								// passes through the finally, where the flag is still false.
								continue;
							}
							
							//travel over the register to find the value on the service
							if (pComponentSubKey.GetValue("D1D1E5CFF3D644849A7365D785F956E5", null) != null)
							{
								//we found the string for this package need to remove this part from the register 
								bComponentHadAgentDataInIt = true;
							}
							
							// A component is marked when it holds either a value or a subkey with
							// the product key name; checking the value first avoids enumerating
							// the subkeys.
							if (!bComponentHadAgentDataInIt)
							{
								//travel to the folders to find the string for this component
								foreach (string szFolderName in pComponentSubKey.GetSubKeyNames())
								{
									//this is our key we need to remove from the registry
									if (szFolderName == "D1D1E5CFF3D644849A7365D785F956E5")
									{
										bComponentHadAgentDataInIt = true;
										break;
									}
								}
							}
						}
						catch (Exception e)
						{
							Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
							// A read failure clears the flag, so a component is never deleted
							// unless the product name was actually found.
							bComponentHadAgentDataInIt = false;
						}
						finally
						{
							//in case that we found the data in the RegistryKey that need to be removed 
							if (bComponentHadAgentDataInIt)
							{
								//remove the sub keys from the register
								a_pDeleteRegistryUtilities.DeleteRegKey(szFullComponentSubKeyPath, false);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
				bRetval = false;
			}
		
			Log4cplus.DEBUG_LogMessage("Leave");
			return bRetval;
		}
		#endregion
	}
}
