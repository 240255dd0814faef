using System;
using System.Xml.Serialization;
using FenbeRex.ZendaNex.Error;
using System.IO;
using System.Xml;
using System.Reflection;
using FenbeRex.ZendaNex.Configuration.RegistrySettings;
using FenbeRex.ZendaNex.UnmanagedInterface;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
	/// <summary>
	/// This class describes a config file of the agent.
	/// It loads the information of the config file using LoadConf 
	/// method.
	/// This file also contains information about the element that make
	/// the serialization and deserialization
	/// </summary>
	[XmlRoot("AgentConfig")]
	public class AgentConfig
	{
		#region FilePath

		/// <summary>
		/// This method return the file path for the agent config file in a floder called Configuration 
		/// </summary>
		/// <returns>file path</returns>
		public static string GetFilePath()
		{
			// The path is resolved from the executing assembly's folder, not the working
			// directory, so the same file is found however the process was started.
			Log4cplus.DEBUG_LogMessage("Enter");

			// Build agent config file
			string szAgentConfigFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Configuration\\" + "AgentConfigurationFile.xml");

			// The result is only combined, never checked; a missing file surfaces later as a
			// FileStream error in LoadConf or is created by FlushConfig.
			Log4cplus.DEBUG_LogMessage("Leave");

			return szAgentConfigFile;

		}

		#endregion

		#region ElementVariables

		//agent version of the config file that has the following format xx.xx.xxxx
		//the first to are the Agent Main version version A.B.C.D 
		//the last four digit are the build number


		[XmlAttribute("Version")]
		public string Version
		{
			// Serialized as the root element's Version attribute; null is simply omitted by
			// XmlSerializer.
			get
			{
				return m_AgentConfigVersion;
			}
			set
			{
				m_AgentConfigVersion = value;
			}
		}

		/// <summary>
		/// list of devices
		/// </summary>
		[XmlArray("Devices")]
		[XmlArrayItem("Device")]
		public List<DeviceConfig> Devices;

		/// <summary>
		/// list of handler
		/// </summary>
		[XmlArray("Handlers")]
		[XmlArrayItem("Handler")]
		public List<HandlerConfig> Handlers;

		/// <summary>
		/// object with agent setting and agent communication
		/// </summary>
		[XmlElement("AgentCommunicationConfig")]
		public AgentCommunicationConfig m_AgentCommunication;

		#endregion

		#region GlobalVariables

		/// <summary>
		/// Agent configuration version
		/// </summary>
		protected string m_AgentConfigVersion;

		/// <summary>
		/// Gets or sets the name of the global mutex.
		/// This would be shared among processes.
		/// </summary>
		/// <value>The name of the global mutex.</value>
		[NonSerialized]
		protected string m_szGlobalMutexName = String.Empty;
		/// <summary>
		/// Gets or sets the global mutex.
		/// </summary>
		/// <value>The global mutex.</value>
		[NonSerialized]
		protected System.Threading.Mutex m_pGlobalMutex = null;

		/// <summary>
		/// Gets or sets the synchronization object.
		/// </summary>
		/// <value>The synchronization object.</value>
		[NonSerialized]
		protected Object m_pSynchronizationObject = null;

		#endregion

		#region Constructor

		/// <summary>
		/// The class constructor
		/// </summary>
		public AgentConfig()
		{
			// The name uses the Global prefix so the mutex is shared across all sessions on the
			// machine, not only the caller's session.
			Log4cplus.DEBUG_LogMessage("Enter");
			String szErrorStatus = String.Empty;

			try
			{
				//initialize the value of Device to null.
				Devices = null;

				// Every AgentConfig instance in every process must use this same name, or the file
				// lock stops excluding the other writers.
				m_szGlobalMutexName = @"Global\FenbeRexAgentConfigurationFileMutex";

				// This object guards CreateGlobalMutex so two threads of one instance cannot each
				// create a handle.
				m_pSynchronizationObject = new Object();


			}
			catch (Exception e)
			{
				szErrorStatus = String.Format("Error: Exception occurred, System Error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message);
				Log4cplus.ERROR_LogMessage(szErrorStatus);
			}

			Log4cplus.DEBUG_LogMessage("Leave");
		}

		/// <summary>
		/// The class destructor.
		/// </summary>
		~AgentConfig()
		{

			// Runs on the finalizer thread, so only the handle is closed here; the mutex is never
			// held between calls, since Load and Flush release it in their finally blocks.
			Log4cplus.DEBUG_LogMessage("Enter");
			String szErrorStatus = String.Empty;

			try
			{
				if (m_pGlobalMutex != null)
				{
					m_pGlobalMutex.Close();
					m_pGlobalMutex = null;
				}


			}
			catch (Exception e)
			{
				szErrorStatus = String.Format("Error: Exception occurred , System Error Code {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message);
				Log4cplus.ERROR_LogMessage(szErrorStatus);
			}

			Log4cplus.DEBUG_LogMessage("Leave");
		}

		#endregion

		#region LoadMethods

		/// <summary>
		/// This method will load the config file to memory, by deserializing the config 
		/// file.
		/// It assumes that the config file is in the Configuration folder beside the
		/// library of the ZendaNex
		/// </summary>
		/// <returns>An Error Object that report the success or failure of the function</returns>
		public virtual Error.Error LoadConf()
		{
			// Failures are reported through the returned Error object, and exceptions never escape
			// to the caller.
			Log4cplus.DEBUG_LogMessage("Enter");
			Error.Error oOperationError = new Error.Error();
			string szFilePath = string.Empty;

			try
			{
				szFilePath = GetFilePath();

				oOperationError = LoadConf(szFilePath);
				if (oOperationError.Success == false)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Failed to load agent config file: {0}", szFilePath));
				}
			}
			catch (Exception ex)
			{
				oOperationError.SetError(ex);
				Log4cplus.ERROR_LogMessage(oOperationError.BuildErrorReport());
			}

			Log4cplus.DEBUG_LogMessage("Leave");
			return oOperationError;
		}

		/// <summary>
		/// This method will load the config file to memory, by deserializing the config 
		/// file. It assumes that the config file path is transfered to the function 
		/// </summary>
		///<param name = "a_szPath">This is a string that contains a path of the file that need to be
		/// deserialized and be placed into memory </param>
		/// <returns>An Error Object that report the success or failure of the function</returns>
		public Error.Error LoadConf(string a_szPath)
		{
			// Load order: get or create the mutex, wait up to 10 seconds, read, then release in
			// finally. A missing mutex still lets the read go ahead without the lock, but a
			// timeout skips the read.
			Log4cplus.DEBUG_LogMessage("Enter");

			Error.Error oOperationError = new Error.Error();

			string szFilePath = a_szPath;

			FileStream pConfigFile = null;

			AgentConfig TempAgentConfig = null;

			bool bMutexLocked = false;

			bool bMutexTimeout = false;


			try
			{
				// A failed creation is reset to success, so the method degrades to an unlocked
				// read instead of failing.
				if (m_pGlobalMutex == null)
				{
					//now create the global mutex
					oOperationError = CreateGlobalMutex();
					if (oOperationError.Success == false)
					{
						oOperationError.Reset();
						Log4cplus.WARN_LogMessage("Failed to create global mutex");
					}
				}

				//if we have the global mutex lock
				if (m_pGlobalMutex != null)
				{
					Log4cplus.DEBUG_LogMessage("Before trying to lock the mutex");

					// WaitOne(10000) waits 10 seconds; a timeout leaves bMutexLocked false so
					// finally does not release a mutex it does not own.
					if (LockGlobalMutex() == false)
					{
						oOperationError.SetError(0, string.Format("Mutex wait timeout occurred, Failed to load config file {0}", szFilePath));
						Log4cplus.ERROR_LogMessage(oOperationError.BuildErrorReport());
						bMutexTimeout = true;
					}
					else
					{
						Log4cplus.DEBUG_LogMessage("The global mutex is lock and config file is safe for read and write");
						bMutexLocked = true;
					}
				}
				else
				{
					Log4cplus.WARN_LogMessage("The global mutex is not been created, the read of the agent config file may be failed");
				}

				// FileShare.None makes the open fail if any other handle, even one outside this
				// locking scheme, has the file open.
				if (bMutexTimeout == false)
				{
					//create a FileStream object for the configuration file
					using (pConfigFile = new FileStream(szFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
					{



						//declare a serializer that would serialize this object to and from an xml file
						XmlSerializer oSerializer = new XmlSerializer(typeof(AgentConfig));

						// XmlSerializer builds a fresh AgentConfig, which runs the constructor
						// again; only the four data members are copied back so this instance keeps
						// its own mutex and lock object.
						TempAgentConfig = (AgentConfig)oSerializer.Deserialize(pConfigFile);

						// Elements missing from the file come back null and overwrite the current
						// values with null.
						m_AgentCommunication = TempAgentConfig.m_AgentCommunication;
						Devices = TempAgentConfig.Devices;
						Handlers = TempAgentConfig.Handlers;
						Version = TempAgentConfig.Version;

						//close the file
						pConfigFile.Close();
					}
				}


			}
			catch (Exception e)
			{

				//write the error to the string
				//end the new line
				oOperationError.SetError(Marshal.GetLastWin32Error(), String.Format("Failed to deserialize agent config file {0}", szFilePath), e);

				Log4cplus.ERROR_LogMessage(oOperationError.BuildErrorReport());
			}
			finally
			{
				try
				{
					// Release only after a successful WaitOne; releasing an unowned mutex throws
					// ApplicationException.
					if ((m_pGlobalMutex != null) && bMutexLocked)
					{
						Log4cplus.DEBUG_LogMessage("The global mutex is free and another processes can read and write to the config file");

						m_pGlobalMutex.ReleaseMutex();
					}
				}
				catch (Exception e)
				{
					Log4cplus.ERROR_LogMessage(string.Format(
						"Exception occurred when deserialize agent config file {0}, System Error Code {1}, System Description {2}",
						szFilePath, Marshal.GetLastWin32Error(), e.Message));
				}


			}

			Log4cplus.DEBUG_LogMessage("Leave");

			return oOperationError;

		}

		#endregion

		#region FlushMethods

		/// <summary>
		/// This method will flush the contents of the current containing config object to the
		/// disk
		/// </summary>
		/// <returns>An Error Object that report the success or failure of the function</returns>
		public virtual Error.Error FlushConfig()
		{
			// Uses the same default path as LoadConf so both methods lock and touch one file.
			Log4cplus.DEBUG_LogMessage("Enter");

			//do the operation now
			Error.Error oOperationError = new Error.Error();

			string szFilePath = GetFilePath();

			//defer the actual writing to the file to the desired virtual method
			oOperationError = FlushConfig(szFilePath);

			Log4cplus.DEBUG_LogMessage("Leave");

			return oOperationError;

		}

		/// <summary>
		/// This method will flush the contents of the current containing config object 
		/// to disk. It operates on a file path that is transfered to the function instead 
		/// of the default file path that the configuration generate
		/// </summary>
		///<param name = "a_szPath">This is a string that contains a path of the file that need to be
		/// serialized and be placed into the disk </param>
		/// <returns>An Error Object that report the success or failure of the function</returns>
		public Error.Error FlushConfig(string a_szPath)
		{
			// Flush order: write the file under the mutex, copy it to a temp file, release the
			// mutex, then push the temp copy to the registry outside the lock.
			Log4cplus.DEBUG_LogMessage("Enter");

			Error.Error oOperationError = new Error.Error();
			String szFilePath = a_szPath;
			FileStream pConfigFile = null;
			bool bMutexLocked = false;
			bool bMutexTimeout = false;
			String szTempConfigFile = null;

			try
			{
				// GetTempFileName creates an empty file right away; FlushConfigToRegistry deletes
				// it afterwards.
				szTempConfigFile = Path.GetTempFileName();

				// As in LoadConf, a failed creation is cleared so the write still goes ahead
				// unlocked.
				if (m_pGlobalMutex == null)
				{
					//now create the global mutex
					oOperationError = CreateGlobalMutex();
					if (oOperationError.Success == false)
					{
						Log4cplus.WARN_LogMessage("Failed to create global mutex");
						oOperationError.Reset();
					}
				}


				//if we have the global mutex lock
				if (m_pGlobalMutex != null)
				{
					// On a 10 second timeout nothing is written, yet finally still pushes the
					// untouched empty temp file to the registry.
					if (LockGlobalMutex() == false)
					{
						oOperationError.SetError(0, string.Format("Mutex wait timeout occurred , Failed to flush config file {0}", szFilePath));
						Log4cplus.ERROR_LogMessage(oOperationError.BuildErrorReport());
						bMutexTimeout = true;

					}
					else
					{
						Log4cplus.DEBUG_LogMessage(string.Format("The global mutex is lock and config file is safe for read and write"));
						bMutexLocked = true;
					}
				}
				else
				{
					Log4cplus.WARN_LogMessage(string.Format("The global mutex is not been created, the write to the agent config file may be failed"));
				}

				// FileMode.Create truncates any existing file, so a failure during Serialize can
				// leave a partial file.
				if (bMutexTimeout == false)
				{
					//create a FileStream object for the configuration file
					using (pConfigFile = new FileStream(szFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
					{

						//declare a serializer that would serialize this object to and from an xml file
						XmlSerializer oSerializer = new XmlSerializer(typeof(AgentConfig));

						//serialize the current configuration object
						oSerializer.Serialize(pConfigFile, this);

						//close the file
						pConfigFile.Close();
					}

					// The file is copied while the mutex is still held, so the registry step reads
					// a snapshot no other process is modifying.
					System.Threading.Thread.Sleep(500);

					System.IO.File.Copy(szFilePath, szTempConfigFile, true);
				}

			}
			catch (Exception e)
			{
				//write the error to the string //end the new line
				oOperationError.SetError(e);
				Log4cplus.ERROR_LogMessage(oOperationError.BuildErrorReport());
			}
			finally
			{
				try
				{
					if ((m_pGlobalMutex != null) && bMutexLocked)
					{
						Log4cplus.DEBUG_LogMessage(string.Format("The global mutex is free and another processes can read and write to the config file"));

						m_pGlobalMutex.ReleaseMutex();
					}

					// Runs even when the write failed or timed out, and after the mutex is
					// released so the slower registry work does not block other processes.
					FlushConfigToRegistry(szTempConfigFile);
				}
				catch (Exception e)
				{
					Log4cplus.ERROR_LogMessage(string.Format(
						"Error: Exception occurred when serialize agent config file {0}, System Error Code {1}, System Description {2}",
						szFilePath, Marshal.GetLastWin32Error(), e.Message));
				}


			}

			Log4cplus.DEBUG_LogMessage("Leave");

			return oOperationError;

		}

		#endregion

		#region RegistrySupport

		/// <summary>
		/// Writes settings from a temp snapshot to the registry and always tries to delete the
		/// snapshot afterwards; errors are logged and never thrown.
		/// </summary>
		protected void FlushConfigToRegistry(String a_TempConfigFile)
		{
			Log4cplus.DEBUG_LogMessage("Enter");

			ZendaNex.Error.Error oError = new ZendaNex.Error.Error();

			try
			{
				//Use the temporary copy of the config file to write the settings to the registry
				AgentSettingToRegistryUtilities.AgentConfigFileToRegistry(a_TempConfigFile);


			}
			catch (Exception e)
			{
				oError.SetError(e);
				Log4cplus.ERROR_LogMessage(oError.BuildErrorReport());
			}
			finally
			{
				try
				{
					// A null path comes from GetTempFileName failing in FlushConfig; a missing
					// file needs no delete.
					if (a_TempConfigFile != null)
						if (System.IO.File.Exists(a_TempConfigFile))
							System.IO.File.Delete(a_TempConfigFile);
				}
				catch (Exception e)
				{
					oError.SetError(e);
					Log4cplus.ERROR_LogMessage(oError.BuildErrorReport());
				}
			}


			Log4cplus.DEBUG_LogMessage("Leave");
		}

		#endregion

		#region Helper

		/// <summary>
		/// Waits up to 10 seconds for the global mutex. A mutex abandoned by a process that died
		/// holding it is owned by this thread now, so it counts as locked.
		/// </summary>
		/// <returns>true when this thread owns the mutex</returns>
		protected bool LockGlobalMutex()
		{
			try
			{
				return m_pGlobalMutex.WaitOne(BelveRex.ApplicationDefinitions.AGENT_CONFIG_FILE_MUTEX_WAIT_TIME_OUT);
			}
			catch (System.Threading.AbandonedMutexException)
			{
				return true;
			}
		}

		/// <summary>
		/// Creates the global mutex.
		/// </summary>
		/// <returns>An Error Object that report the success or failure of the function</returns>
		protected Error.Error CreateGlobalMutex()
		{
			// Idempotent per instance: the lock and null check make sure only one Mutex handle is
			// ever opened for this object.
			Log4cplus.DEBUG_LogMessage("Enter");

			Error.Error oOperationError = new Error.Error();

			//Create the global mutex
			bool bCreatedNew = false;

			System.Security.AccessControl.MutexAccessRule oMutexAccessRule = null;
			System.Security.AccessControl.MutexSecurity oMutexSecurity = null;

			try
			{
				lock (m_pSynchronizationObject)
				{

					if (m_pGlobalMutex != null)
					{
						Log4cplus.DEBUG_LogMessage("The Global Mutex already initialized");

						return oOperationError;
					}

					// initiallyOwned false: ownership is taken later through WaitOne, so creating
					// the mutex never locks the file.
					m_pGlobalMutex = new System.Threading.Mutex(false, m_szGlobalMutexName, out bCreatedNew);

					// Only the creator sets the ACL; a process that opened an existing mutex
					// leaves the creator's rules as they are.
					if (bCreatedNew == true)
					{
						//Construct the rule the everyone got full control on the mutex
						oMutexAccessRule = new System.Security.AccessControl.MutexAccessRule(
							new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
							System.Security.AccessControl.MutexRights.FullControl,
							System.Security.AccessControl.AccessControlType.Allow);

						//build the security objects and add the security rule
						oMutexSecurity = new System.Security.AccessControl.MutexSecurity();
						// Grants Everyone full control so processes under other accounts can open
						// and wait on the mutex.
						oMutexSecurity.AddAccessRule(oMutexAccessRule);

						//set the access control
						m_pGlobalMutex.SetAccessControl(oMutexSecurity);

						Log4cplus.DEBUG_LogMessage(string.Format("The global mutex  is created {0}", m_szGlobalMutexName));
					}
					else
					{
						Log4cplus.DEBUG_LogMessage(
							string.Format("The global mutex is already created by another process {0}", m_szGlobalMutexName));
					}
				}
			}
			catch (Exception ex)
			{

				oOperationError.SetError(ex);
				Log4cplus.ERROR_LogMessage(oOperationError.BuildErrorReport());

			}


			Log4cplus.DEBUG_LogMessage("Leave");


			return oOperationError;
		}
		#endregion
	}//end of class AgentConfig

}//end of namespace ZendaNex.AgentConfiguration
