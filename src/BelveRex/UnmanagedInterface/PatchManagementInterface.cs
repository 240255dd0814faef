using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;
using FenbeRex.ZendaNex;
using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.UnmanagedInterface;
using System.Diagnostics;
using FenbeRex.ZendaNex.AgentConfiguration;
using System.Threading;

namespace FenbeRex.BelveRex.UnmanagedInterface
{
	/// <summary>
	/// This class provide managed interface to access GFI patch Management unmanaged functionality
	/// </summary>
	public class PatchManagementInterface : IDisposable
	{
		#region Private Members

		protected CreateInstanceDelegate m_pCreateInstanceFunc;
		protected FreeInstanceDelegate m_pFreeInstanceFunc;
		protected ValidatePatchManagementInstallationStateDelegate m_pValidatePatchManagementInstallationStateFunc;
		protected UpdateGFIDefinitionsDelegate m_pUpdateAgentGgiDefinitions;
		protected AutoResetEvent m_pInstallPatchManagementProcessExitEvent;
		protected SetNewPatchManagementLicenseDelegate m_pSetNewPatchManagementLicenseFunc;
		protected SetRelayServerDelegate m_pSetRelayServerFunc;
		protected ResetRelayServerToDefaultDelegate m_pResetRelayServerToDefaultFunc;
		protected EnableAgentAsRelayServerDelegate m_pEnableAgentAsRelayServerFunc;
		protected DisableAgentAsRelayServerDelegate m_pDisableAgentAsRelayServerFunc;
		protected GetRelayServerStateDelegate m_pGetRelayServerStateFunc;
		protected GetAgentVersionAndBuildDelegate m_pGetAgentVersionAndBuildFunc;
		protected ScanForPatchDelegate m_pScanForPatchFunc;
		protected StopScanDelegate m_pStopScanFunc;
		protected InstallPatchDelegate m_pInstallPatchFunc;
		protected GetAgentInstallationPathDelegate m_pGetAgentInstallationPathFunc;
		protected FreeMemoryResourcesDelegate m_pFreeMemoryResourcesFunc;
		protected bool m_bIsBeenInitialize;
		protected IntPtr m_pPatchManagementInstance = IntPtr.Zero;
		protected IntPtr m_pUnmangedUtilitiesInstance = IntPtr.Zero;
		/// <summary>
		/// Use this object to lock threads access to gfi patch management class object 
		/// </summary>
		protected object m_GfiAccessLock = new object();

		#endregion
		#region Constructors / Destructor

		/// <summary>
		/// Basic constructor
		/// </summary>
		public PatchManagementInterface()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			try
			{
				// This event is signalled only by the msiexec Exited callback. If creation throws,
				// the exception is only logged and the field stays null. Install and upgrade then
				// fail when they build their wait arrays.
				m_pInstallPatchManagementProcessExitEvent = new AutoResetEvent(false);
			}
			catch (Exception ex)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
			}
			Log4cplus.DEBUG_LogMessage("Leave");
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~PatchManagementInterface()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			// The finalizer calls the same Dispose, so native resources are still released when
			// the caller never disposes.
			Dispose();
			Log4cplus.DEBUG_LogMessage("Leave");
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Initialize patch management wrapper class, load dll and initialize forign function object
		/// </summary>
		/// <returns>
		/// Return error object - contain information is case of Init failure</returns>
		/// <param name="a_szPatchManagementMsiInstallionPath">(in) patch management msi file path to install</param>
		/// <param name="a_szTargetInstallionPath">(in) patch management target installtion folder</param>
		/// <param name="a_bEnableGfiLog">(in) if need to enable gfi log</param>
		/// <param name="a_pStopEvent">(in) Event to waitf for stop command from use for long operation like intallation</param>
		/// <param name="a_szPatchManagementLicense">(out) The patch management license string</param>
		public Error Init(string a_szPatchManagementMsiInstallionPath, string a_szTargetInstallionPath, bool a_bEnableGfiLog, AutoResetEvent a_pStopEvent,
			ref string a_szPatchManagementLicense)
		{
			Error error = new Error();
			Log4cplus.DEBUG_LogMessage("Enter");
			try
			{
				// Once an instance has been created, a second Init does nothing. It does not
				// re-read the license into the ref parameter, so the caller's value is left
				// unchanged.
				if (m_bIsBeenInitialize == true)
				{
					Log4cplus.DEBUG_LogMessage("The object already initialize");
					goto EXIT_POINT;
				}
				//first install the patch management msi , only after patch management is installed we can read the patch management license from wmi.
				error = InstallPatchManagement(a_szPatchManagementMsiInstallionPath, a_szTargetInstallionPath, a_bEnableGfiLog, a_pStopEvent);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to install patch management");
					goto EXIT_POINT;
				}

				// This reads the license and loads the native library but does not create the
				// native instance. CreatePatchManagementInstance must still be called before any
				// call gated on m_bIsBeenInitialize will succeed.
				error = PreparePatchManagementUnmanagedComponent(ref a_szPatchManagementLicense);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to prepare patch management unmanaged component");
					goto EXIT_POINT;
				}

			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will validate that the patch management have been install and 
		/// it is in valid installation state (like registry entries , valid license)
		/// </summary>
		/// <param name="a_bGfiPatchManagementInstalled">
		/// (out) if true that patch management installiion exists
		/// </param>
		/// <returns>
		/// Returen error object
		/// </returns>
		public Error ValidatePatchManagementInstallation(ref bool a_bGfiPatchManagementInstalled)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			try
			{
				// The native library is looked up beside this assembly.
				error = ValidatePatchManagementInstallation(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
					ref a_bGfiPatchManagementInstalled);
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will validate that the patch management have been install and 
		/// it is in valid installation state (like registry entries , valid license)
		/// </summary>
		/// <param name="a_szAgentInstallPath">
		/// (in) Path of agent installed
		/// </param>
		/// <param name="a_bGfiPatchManagementInstalled">
		/// (out) if true that patch management installiion exists
		/// </param>
		/// <returns>
		/// Returen error object
		/// </returns>
		public Error ValidatePatchManagementInstallation(string a_AgentInstallPath, ref bool a_bGfiPatchManagementInstalled)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			string szLicnseStrign = null;
			try
			{
				error = PreparePatchManagementUnmanagedComponent(a_AgentInstallPath, ref szLicnseStrign);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to prepare patch management unmanaged component");
					goto EXIT_POINT;
				}

				// This needs only the loaded library, not a created instance, because the validate
				// export takes no instance handle.
				error = VerifyPatchManagementInstance(ref a_bGfiPatchManagementInstalled);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to prepare patch management unmanaged component");
					goto EXIT_POINT;
				}

			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will read patch management license from agent configuration file and then
		/// create patch management GFI object
		/// </summary>
		/// <returns>
		/// Return error object
		/// </returns>
		/// <param name="a_szPatchManagementLicense">
		/// patch management license
		/// </param>
		public Error PreparePatchManagementUnmanagedComponent(ref string a_szPatchManagementLicense)
		{
			Error error = new Error();

			Log4cplus.DEBUG_LogMessage("Enter");
			try
			{
				error = PreparePatchManagementUnmanagedComponent(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
					ref a_szPatchManagementLicense);
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}


		/// <summary>
		/// This function will read patch management license from agent configuration file and then
		/// create patch management GFI object
		/// </summary>
		/// <returns>
		/// Return error object
		/// </returns>
		/// <param name="a_AgentInstallPath">
		/// Install agent path
		/// </param>
		/// <param name="a_szPatchManagementLicense">
		/// patch management license
		/// </param>
		public Error PreparePatchManagementUnmanagedComponent(string a_AgentInstallPath, ref string a_szPatchManagementLicense)
		{
			Error error = new Error();

			Log4cplus.DEBUG_LogMessage("Enter");
			try
			{
				error = ReadPatchManagementLicense(ref a_szPatchManagementLicense);

                if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to read patch management license");
					goto EXIT_POINT;
				}

				error = InitUnmangedUtilities(a_AgentInstallPath);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to initialize unmanaged utilities");
					goto EXIT_POINT;
				}

			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}


		/// <summary>
		/// Load gfi patch management unmanaged dll and initialize dll functions object
		/// </summary>
		/// <returns>
		/// Return operation status 
		/// </returns>
		/// <param name="a_AgentInstallPath">
		/// Install agent path
		/// </param>
		protected Error InitUnmangedUtilities(string a_AgentInstallPath)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			string szUnmangedUtilitiesPath = null;
			IntPtr pProcAddress = IntPtr.Zero;
			try
			{
				// A second call keeps the library already loaded and its bound delegates, even if
				// a different install path is passed.
				if (m_pUnmangedUtilitiesInstance != IntPtr.Zero)
				{
					Log4cplus.DEBUG_LogMessage("Unmanaged utilities library was already initialized");
					goto EXIT_POINT;
				}

				szUnmangedUtilitiesPath = System.IO.Path.Combine(a_AgentInstallPath, "FenbeRexUnmangedUtilities.dll");

				//load unmanaged dll
				m_pUnmangedUtilitiesInstance = ExternCalls.LoadLibrary(szUnmangedUtilitiesPath);
				if (m_pUnmangedUtilitiesInstance == IntPtr.Zero)
				{
					error.SetError((int)ExternCalls.GetLastError(), string.Format("Failed to load {0} library", szUnmangedUtilitiesPath));
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				//init unmanaged functions
				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "CreateInstancePM");
				m_pCreateInstanceFunc = (CreateInstanceDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(CreateInstanceDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "FreeInstancePM");
				m_pFreeInstanceFunc = (FreeInstanceDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(FreeInstanceDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "UpdateGFIAgentDefinitionsPM");
				m_pUpdateAgentGgiDefinitions = (UpdateGFIDefinitionsDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(UpdateGFIDefinitionsDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "SetRelayServerPM");
				m_pSetRelayServerFunc = (SetRelayServerDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(SetRelayServerDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "ResetRelayServerToDefaultPM");
				m_pResetRelayServerToDefaultFunc = (ResetRelayServerToDefaultDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(ResetRelayServerToDefaultDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "EnableAgentAsRelayServerPM");
				m_pEnableAgentAsRelayServerFunc = (EnableAgentAsRelayServerDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(EnableAgentAsRelayServerDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "DisableAgentAsRelayServerPM");
				m_pDisableAgentAsRelayServerFunc = (DisableAgentAsRelayServerDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(DisableAgentAsRelayServerDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "GetRelayServerStatePM");
				m_pGetRelayServerStateFunc = (GetRelayServerStateDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(GetRelayServerStateDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "GetAgentVersionAndBuildPM");
				m_pGetAgentVersionAndBuildFunc = (GetAgentVersionAndBuildDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(GetAgentVersionAndBuildDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "ScanForPatchPM");
				m_pScanForPatchFunc = (ScanForPatchDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(ScanForPatchDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "StopScanPM");
				m_pStopScanFunc = (StopScanDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(StopScanDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "InstallPatchPM");
				m_pInstallPatchFunc = (InstallPatchDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(InstallPatchDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "GetAgentInstallationPathPM");
				m_pGetAgentInstallationPathFunc = (GetAgentInstallationPathDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(GetAgentInstallationPathDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "FreeMemoryResourcesPM");
				m_pFreeMemoryResourcesFunc = (FreeMemoryResourcesDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(FreeMemoryResourcesDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "ValidatePatchManagementInstallationStatePM");
				m_pValidatePatchManagementInstallationStateFunc = (ValidatePatchManagementInstallationStateDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(ValidatePatchManagementInstallationStateDelegate));

				pProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "SetNewPatchManagementLicensePM");
				m_pSetNewPatchManagementLicenseFunc = (SetNewPatchManagementLicenseDelegate)Marshal.GetDelegateForFunctionPointer(pProcAddress, typeof(SetNewPatchManagementLicenseDelegate));
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// Install GFI patch management msi file
		/// </summary>
		/// <returns>
		/// Return error object , if operation success the error object is empty
		/// </returns>
		/// <param name="ga_szPatchManagementMsiInstallionPath">
		/// Path were the GFI msi file exists
		/// </param>
		/// <param name="ga_szPatchManagementTatgetInstallionPath">
		/// Target installation path
		/// </param>
		/// <param name="a_bEnableGfiLog">(in) if need to enable gfi log</param>
		/// <param name="a_pStopEvent">(in) Event to waitf for stop command from use for long operation like intallation</param>
		public Error InstallPatchManagement(string a_szPatchManagementMsiInstallionPath, string a_szTargetInstallionPath, bool a_bEnableGfiLog,
			AutoResetEvent a_pStopEvent)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			Process subProcess = null;
			ProcessStartInfo procInfo = null;
			string szMsiInstallationArgument = null;
			string szInstallationLogsFilePath = null;
			WaitHandle[] waitHandles = null;
			int notifedEvent = 0;
			try
			{
				//for cuncurent access to un initializd object
				lock (m_GfiAccessLock)
				{
					//Build Logs file path
					error = BuildInstallationLogsFilePath(ref szInstallationLogsFilePath);
					if (error.Success == false)
					{
						error.Reset();
						Log4cplus.WARN_LogMessage(string.Format("Warning: Failed to build installation logs file path"));
						szInstallationLogsFilePath = null;
					}

					// The msiexec arguments are /i with the package path, /qn for a silent run
					// with no UI, and the target folder passed as a public property. A verbose log
					// is added only when a log path could be built.
					szMsiInstallationArgument = string.Format(@"/i""{0}"" /qn  GFI_INSTALLDIR=""{1}"" GFIINSTALLID=""{2}""", a_szPatchManagementMsiInstallionPath,
						a_szTargetInstallionPath, "FenbeRex");
					if (string.IsNullOrEmpty(szInstallationLogsFilePath) == false)
					{
						szMsiInstallationArgument += string.Format(@" /L*v ""{0}""", szInstallationLogsFilePath);
					}
					Log4cplus.INFO_LogMessage(string.Format("Info: Start to install patch management msi file {0} {1}\nTarget Installion Path {2}", a_szPatchManagementMsiInstallionPath, szMsiInstallationArgument,
						a_szTargetInstallionPath));
					procInfo = new ProcessStartInfo("msiexec.exe");
					procInfo.CreateNoWindow = true;
					procInfo.UseShellExecute = true;
					procInfo.Arguments = szMsiInstallationArgument;

					// The order of the handles decides which event wins. WaitAny returns the
					// lowest signalled index, so a stop request takes priority over a finished
					// install.
					waitHandles = new WaitHandle[] { a_pStopEvent, m_pInstallPatchManagementProcessExitEvent };

					using (subProcess = new Process())
					{
						subProcess.StartInfo = procInfo;
						// EnableRaisingEvents must be set before Start. Without it Exited never
						// fires, the exit event stays unsignalled, and every install ends in the
						// 10 minute timeout.
						subProcess.EnableRaisingEvents = true;
						subProcess.Exited += new EventHandler(InstallGFIPatchManagementExitCallBack);
						// With UseShellExecute set to true, Start returns false only when no new
						// process was started. In that case the error code comes from the last
						// Win32 error.
						if (subProcess.Start() == false)
						{
							error.SetError(Marshal.GetLastWin32Error(), string.Format("Failed to create process:  {0} {1}", procInfo.FileName, procInfo.Arguments));
							Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
							goto EXIT_POINT;
						}

						//Wait for process to exit
						notifedEvent = WaitHandle.WaitAny(waitHandles, PatchManagementDefinitions.PATCH_MANAGEMENT_INSTALL_TIME_OUT);
						switch (notifedEvent)
						{
							case 0:
								// On stop or timeout the msiexec process is not killed. Leaving
								// the using block only disposes the Process handle, and the
								// installer keeps running.
								error.SetError(0, "Stop event occurred");
								goto EXIT_POINT;
							case 1:
								Log4cplus.Persistent_LogMessage(string.Format("Info: Finish to install patch management msi file"));
								//Enable Gfi log
								if (a_bEnableGfiLog == false)
								{
									Log4cplus.INFO_LogMessage(string.Format("No need To enable gfi log"));
                                    break;
								}
								EnableGfiLog();
								break;
							default:
								error.SetError(0, "Timeout when try to install  patch management");
								Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
								goto EXIT_POINT;
						}
					}
				}
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}


        /// <summary>
        /// Upgrades the patch management.
        /// </summary>
        /// <param name="a_szTargetInstallionPath">The a_sz target installion path.</param>
        /// <param name="a_pStopEvent">The a_p stop event.</param>
        /// <param name="a_bEnableGfiLog">if set to <c>true</c> [a_b enable gfi log].</param>
        /// <returns>upgrade status</returns>
        public Error UpgradePatchManagement(string a_szTargetInstallionPath, AutoResetEvent a_pStopEvent, bool a_bEnableGfiLog)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			Process subProcess = null;
			ProcessStartInfo procInfo = null;
			string szMsiInstallationArgument = null;
			string szInstallationLogsFilePath = null;
			WaitHandle[] waitHandles = null;
			int notifedEvent = 0;
			try
			{
				//for cuncurent access to un initializd object
				lock (m_GfiAccessLock)
				{
					//Build Logs file path
					error = BuildInstallationLogsFilePath(ref szInstallationLogsFilePath);
					if (error.Success == false)
					{
						Log4cplus.WARN_LogMessage(string.Format("Failed to build installation logs file path {0}", szInstallationLogsFilePath));
						szInstallationLogsFilePath = null;
						error.Reset();
					}

					// This argument string passes a_szTargetInstallionPath to /i and the install ID
					// as GFIINSTALLID, as the install does. REINSTALLMODE=vamus with REINSTALL=ALL
					// makes Windows Installer recache the package and reinstall every feature.
					// /norestart suppresses a reboot.
					szMsiInstallationArgument = string.Format(@"/i ""{0}"" /qn  GFIINSTALLID=""{1}"" /norestart REINSTALLMODE=vamus REINSTALL=ALL", a_szTargetInstallionPath, "FenbeRex");
					if (string.IsNullOrEmpty(szInstallationLogsFilePath) == false)
					{
						szMsiInstallationArgument += string.Format(@" /L*v ""{0}""", szInstallationLogsFilePath);
					}
					Log4cplus.INFO_LogMessage(string.Format("Start to Upgrade patch management msi file {0} {1} \r\n", a_szTargetInstallionPath, 
						szMsiInstallationArgument));
					procInfo = new ProcessStartInfo("msiexec.exe");
					procInfo.CreateNoWindow = true;
					procInfo.UseShellExecute = true;
					procInfo.Arguments = szMsiInstallationArgument;

					waitHandles = new WaitHandle[] { a_pStopEvent, m_pInstallPatchManagementProcessExitEvent };

					using (subProcess = new Process())
					{
						subProcess.StartInfo = procInfo;
						subProcess.EnableRaisingEvents = true;
						subProcess.Exited += new EventHandler(InstallGFIPatchManagementExitCallBack);
						if (subProcess.Start() == false)
						{
							error.SetError(0, string.Format("Error: Failed to create process:  {0} {1}", 
								procInfo.FileName, procInfo.Arguments));
							Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
							goto EXIT_POINT;
						}

						//Wait for process to exit
						notifedEvent = WaitHandle.WaitAny(waitHandles, PatchManagementDefinitions.PATCH_MANAGEMENT_INSTALL_TIME_OUT);
						switch (notifedEvent)
						{
							case 0:
								error.SetError(0, "Stop event occurred");
								Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
								goto EXIT_POINT;
							case 1:
								Log4cplus.INFO_LogMessage(string.Format("Finish to upgrade patch management msi file"));
								//Enable Gfi log
								if (a_bEnableGfiLog == true)
								{
									EnableGfiLog();
								}
								break;
							default:
								error.SetError(0, "Timeout when try to upgrade patch management");
								Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
								goto EXIT_POINT;
						}
					}
				}
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function handle the patch management install process exit notification 
		/// </summary>
		/// <returns>
		/// void
		/// </returns>
		/// <param name="sender">
		/// (in) not used.
		/// </param>
		/// <param name="e">
		/// (in) not used.
		/// </param>
		protected void InstallGFIPatchManagementExitCallBack(object sender, EventArgs e)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			try
			{
				Log4cplus.INFO_LogMessage("The installation of patch management have been completed, Raise event for completion");
				// The event is an AutoResetEvent shared by install and upgrade. One Set releases
				// one WaitAny and then resets. The lock held by install and upgrade keeps two
				// msiexec runs from racing on the same event.
				m_pInstallPatchManagementProcessExitEvent.Set();
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
			Log4cplus.DEBUG_LogMessage("Leave");
		}


		/// <summary>
		/// Uninstall gfi patch management 
		/// </summary>
		/// <returns>
		/// uninstall status
		/// </returns>
		/// <param name="a_szPatchManagementMsiPath">patch management msi file path</param>
		public Error UnInstallPatchManagement(string a_szPatchManagementMsiPath)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			const string szGfiProductId = "{A0707C59-4B32-48B8-94ED-73BB68E1C569}";
			Error error = new Error();
			Process subProcess = null;
			string szUninstallArgument = null;
			bool bDelteMsi = false;
			string szInstallationLogsFilePath = null;
			try
			{
				//for cuncurent access to un initializd object
				lock (m_GfiAccessLock)
				{
					Log4cplus.INFO_LogMessage(string.Format("Start to unInstall patch management msi file {0}", a_szPatchManagementMsiPath));
					// a_szPatchManagementMsiPath may be either a file path or the product code.
					// Only a real file that exists is marked for deletion after the uninstall.
					if (a_szPatchManagementMsiPath == szGfiProductId)
					{
						Log4cplus.INFO_LogMessage(string.Format("Uninstalling the Patch Management using gfi product guid {0}", a_szPatchManagementMsiPath));
						bDelteMsi = false;
					}
					else if (File.Exists(a_szPatchManagementMsiPath) == false)
					{
						Log4cplus.WARN_LogMessage(string.Format("Msi file not found {0}, using gfi product guid as default {1}", a_szPatchManagementMsiPath, szGfiProductId));
						a_szPatchManagementMsiPath = szGfiProductId;
						bDelteMsi = false;
					}
					else
					{
						//determine if to delete the msi file
						bDelteMsi = true;
					}

					//Build Logs file path
					error = BuildInstallationLogsFilePath(ref szInstallationLogsFilePath);
					if (error.Success == false)
					{
						Log4cplus.WARN_LogMessage(string.Format("Failed to build installation logs file path"));
						szInstallationLogsFilePath = null;
						error.Reset();
					}

					// The /x argument always uses the product code, whichever form the parameter
					// took. The parameter only decides whether a file gets deleted afterwards.
					szUninstallArgument = string.Format(@"/x""{0}"" /qn GFIINSTALLID=""{1}""", szGfiProductId, "FenbeRex");
					if (string.IsNullOrEmpty(szInstallationLogsFilePath) == false)
					{
						szUninstallArgument += string.Format(@" /L*v ""{0}""", szInstallationLogsFilePath);
					}
					subProcess = Process.Start(new ProcessStartInfo("msiexec.exe")
					{
						CreateNoWindow = true,
						UseShellExecute = true,
						Arguments = szUninstallArgument
					});
					using (subProcess)
					{
						//Wait for proccess to end
						if (subProcess.WaitForExit(600000) == false)
						{
							error.SetError(0, "Timeout when try to uninstall  patch management");
							Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
							goto EXIT_POINT;
						}
					}
					Log4cplus.INFO_LogMessage("Finish to uninstall patch management msi file");

					if (bDelteMsi == true)
					{
						Log4cplus.INFO_LogMessage(string.Format("Delete GFI msi file {0}", a_szPatchManagementMsiPath));
						File.Delete(a_szPatchManagementMsiPath);
					}

					//No need to free resource in the managed object
					Dispose();
				}
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}


		/// <summary>
		/// This function will create GFI patch management object
		/// </summary>
		/// <returns>
		/// operation status
		/// </returns>
		/// <param name="a_szPatchManagementLicense">
		/// patch management license
		/// </param>
		/// <param name="a_SetLicense">
		/// (in) if need to Set patch management license
		/// </param>
		public Error CreatePatchManagementInstance(string a_szPatchManagementLicense, bool a_SetLicense)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			int iGfiSetLicenseValue = 0;
			IntPtr pszPatchManagementLicense = IntPtr.Zero;
			try
			{
				if (m_pPatchManagementInstance != IntPtr.Zero)
				{
					Log4cplus.DEBUG_LogMessage("The com object already Created");
					goto EXIT_POINT;
				}
				//Create unmangaed patcah management object
				pszPatchManagementLicense = Marshal.StringToCoTaskMemUni(a_szPatchManagementLicense);
				if (a_SetLicense == true)
				{
					// The native side takes 1 or 0 in place of a bool.
					iGfiSetLicenseValue = 1;
				}
				// The native function returns zero on failure. On success it writes the instance
				// handle into the field. A nonzero handle is what makes later calls skip creation
				// at the check above.
				if (m_pCreateInstanceFunc(pszPatchManagementLicense, ref m_pPatchManagementInstance, iGfiSetLicenseValue) == 0)
				{
					error.SetError(0, "Failed to create patch management instance");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}
				Log4cplus.DEBUG_LogMessage("Patch Management com instance successfully created");
				// This flag is the gate checked by every public native call. It is set only here,
				// after a handle has been obtained, and cleared only by Dispose.
				m_bIsBeenInitialize = true;
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
			finally
			{
				//Free license code task mem
				try
				{
					if (pszPatchManagementLicense != IntPtr.Zero)
					{
						Marshal.FreeCoTaskMem(pszPatchManagementLicense);
						pszPatchManagementLicense = IntPtr.Zero;
					}
				}
				catch (Exception ex)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
				}
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will validate that the patch management have been install and 
		/// it is in valid installation state (like registry entries , valid license)
		/// </summary>
		/// <returns>
		/// Return error object
		/// </returns>
		/// <param name="a_bGfiPatchManagementInstalled">
		/// (out) if true that patch management installiion exists
		/// </param>
		protected Error VerifyPatchManagementInstance(ref bool a_bGfiPatchManagementInstalled)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			int iKeyExists = 0;
			try
			{
				// The return value reports whether the check itself succeeded. iKeyExists carries
				// the answer: zero means not installed and any other value means installed.
				if (m_pValidatePatchManagementInstallationStateFunc.Invoke(ref iKeyExists) == 0)
				{
					error.SetError(0, "Failed to validate patch management installation state");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					a_bGfiPatchManagementInstalled = false;
					goto EXIT_POINT;
				}
				if (iKeyExists == 0)
				{
					a_bGfiPatchManagementInstalled = false;
				}
				else
				{
					a_bGfiPatchManagementInstalled = true;
				}

			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}

		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// Instruct the Agent to Update GFI agent definitions
		/// </summary>
		/// <returns>
		/// Opertion status
		/// </returns>
		public Error GFIUpdateAgentDefinition()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			Stopwatch elapsedTime = null;
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				elapsedTime = new Stopwatch();
				elapsedTime.Start();
				// Definition update timing is logged only on success. A failure returns before the
				// stopwatch is stopped.
				if (m_pUpdateAgentGgiDefinitions(m_pPatchManagementInstance) == 0)
				{
					error.SetError(0, "Failed to update agent GFI definitions");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}
				elapsedTime.Stop();
				TimeSpan ts = elapsedTime.Elapsed;
				Log4cplus.Persistent_LogMessage(String.Format("Update agent definition elapsed time  {0:00}:{1:00}:{2:00}.{3:00}",
						ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10));
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}


		/// <summary>
		/// Read patch management licens from the agent config file
		/// </summary>
		/// <returns>
		/// Operaton status
		/// </returns>
		protected Error ReadPatchManagementLicense(ref string a_szPatchManagementLicense)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			string szEncryptedPatchManagementLicense = null;
			try
			{
				//get the patch management license from config file
                error = ConfigurationHelper.GetPropertiesValue(CSingleton<AgentConfig>.CreateInstance(), "PatchManagementHandler",
					"EncryptedLicense", ref szEncryptedPatchManagementLicense);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to get propertie from config file {0}", "EncryptedLicense"));
					goto EXIT_POINT;
				}

				// An empty or missing config value is a failure. Decryption is never attempted on
				// an empty string.
				if (string.IsNullOrEmpty(szEncryptedPatchManagementLicense) == true)
				{
					error.SetError(0, "Agent config file not have patch management license");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}
				EncryptionUtilities encryptionUtilities = new EncryptionUtilities();
				error = encryptionUtilities.DecryptString(szEncryptedPatchManagementLicense, ref a_szPatchManagementLicense);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to decrypt patch management license");
					goto EXIT_POINT;
				}

				// A value that decrypts to an empty string is also treated as having no license.
				if (string.IsNullOrEmpty(a_szPatchManagementLicense) == true)
				{
					error.SetError(0, "The agent not have patch management license");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
				}
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// Set Patch management version value in the configuration file
		/// </summary>
		/// <returns>
		/// Operatin status
		/// </returns>
		public Error SetGFIAgentVersionInConfig()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			AgentConfig agentConfig = null;
			string szGFIVersion = null;
			string szGFIBuild = null;
			try
			{
				agentConfig = CSingleton<AgentConfig>.CreateInstance();
				//Check if the patch management config sectio under the GfiPatchManagement handler contain version and build values
				error = ConfigurationHelper.GetPropertiesValue(agentConfig, "PatchManagementHandler",
					"GFIVersion", ref szGFIVersion);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Failed to get properties value {0}", "GFIVersion"));
					goto EXIT_POINT;
				}
				error = ConfigurationHelper.GetPropertiesValue(agentConfig, "PatchManagementHandler",
					"GFIBuild", ref szGFIBuild);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Failed to get properties value {0}", "GFIBuild"));
					goto EXIT_POINT;
				}

				//If the version and build value exist and not contain empty string, the future GFI object will get it from here, so no need to get it from the informations.xml file , become 
				//the main agent module don't have this file
				if (string.IsNullOrEmpty(szGFIVersion) == false && string.IsNullOrEmpty(szGFIBuild) == false)
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: Patch Management version = {0}, Build {1}", szGFIVersion, szGFIBuild));
					goto EXIT_POINT;
				}

				//Log Entry
				Log4cplus.INFO_LogMessage(string.Format("Config file not include the patch management version or build"));
				//Get the Version and build information exist and write it to file
				error = GetPatchManagementVersionAndBuild(ref szGFIVersion, ref szGFIBuild);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to get patch management version and build");
					goto EXIT_POINT;
				}

				error = ConfigurationHelper.SetPropertiesValues(agentConfig, "PatchManagementHandler",
					"GFIVersion", szGFIVersion);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Failed to Set Properties Values {0}, {1}", "GFIVersion", szGFIVersion));
					goto EXIT_POINT;
				}

				error = ConfigurationHelper.SetPropertiesValues(agentConfig, "PatchManagementHandler",
					"GFIBuild", szGFIBuild);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Failed to Set Properties Values {0}, {1}", "GFIBuild", szGFIBuild));
					goto EXIT_POINT;
				}
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// Build installation log file path
		/// </summary>
		/// <returns>
		/// operation status
		/// </returns>
		/// <param name="a_szInstallationLogsFilePath">
		/// Patch management installation log file path
		/// </param>
		protected Error BuildInstallationLogsFilePath(ref string a_szInstallationLogsFilePath)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			string szExecutingFileDirectory = null;
			FileInfo fileInfo = null;
			long lLogFileSize = 0;
			try
			{
				//Application path
				szExecutingFileDirectory = (System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
				// The log goes under a logs folder beside the executing assembly. The path is
				// returned even when the file does not exist yet, so msiexec creates it.
				a_szInstallationLogsFilePath = System.IO.Path.Combine(szExecutingFileDirectory, @"logs\PatchManagementInstallationLog.txt");
				//delete the log file if it to big , Prevent patch management installation logs to grow infinity
				if (File.Exists(a_szInstallationLogsFilePath) == false)
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: Patch Management installation log file not exists"));
					goto EXIT_POINT;
				}

				fileInfo = new FileInfo(a_szInstallationLogsFilePath);
				lLogFileSize = fileInfo.Length;
				// 5242880 bytes is 5 MiB. Below this size msiexec keeps writing to the same
				// verbose log across runs. At or above it the file is deleted so the next run
				// starts it fresh.
				if (lLogFileSize < PatchManagementDefinitions.PATCH_MANAGEMENT_MAX_INSTALLATION_LOG_FILE_SIZE)
				{
					Log4cplus.INFO_LogMessage(string.Format("Info: Patch Management installation file size  {0} , no need to delete it", lLogFileSize));
					goto EXIT_POINT;
				}

				Log4cplus.INFO_LogMessage(string.Format("Info: Patch Management installation file size is to big {0} , need to delete it", lLogFileSize));
				try
				{
					File.Delete(a_szInstallationLogsFilePath);
				}
				catch (Exception ex)
				{
					// A failed delete is reported as an error. Callers treat this as "no log
					// path": they clear the path and run msiexec without logging.
					error.SetError(Marshal.GetLastWin32Error(), string.Format("Failed to delete file {0}", a_szInstallationLogsFilePath), ex);
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
				}
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}
		/// <summary>
		/// Enable Gfi log file creation for debugging
		/// </summary>
		protected void EnableGfiLog()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			//Sometimes GFI claim that log file is empty, that's why the following had been added
			// after consulting with Gfi soetware, the following was suggested to be done :
			const string GfiRegistryPath = @"SOFTWARE\GFI\LNSS11\Config";
			Error error = new Error();
			RegistryKey GfiRegistryKey = null;

			try
			{
				Log4cplus.INFO_LogMessage(string.Format("Info: Enable GFI log"));
				// On a 64-bit OS the key is opened through a helper that handles the Wow64
				// registry view. On 32-bit the HKLM key is opened writable. If the key is missing,
				// the method returns without setting anything.
				if (Wow64Utilities.IsRuningIn64OS() == true)
				{
					Log4cplus.DEBUG_LogMessage(string.Format("Running Under 64 bit os platform, open registry path {0}", GfiRegistryPath));
					//Read installion location
					error = ExternalCallRegistry.OpenRegistryWow(GfiRegistryPath, ref GfiRegistryKey);
					if (error.Success == false)
					{
						Log4cplus.WARN_LogMessage(string.Format("Failed to open registry key {0} Under Wow64 ", GfiRegistryPath));
						goto EXIT_POINT;
					}
				}
				else
				{
					Log4cplus.DEBUG_LogMessage(string.Format("Running Under 32 bit os platform, open registry path {0}", GfiRegistryPath));
					//Read installion location
					GfiRegistryKey = Registry.LocalMachine.OpenSubKey(GfiRegistryPath, true);
					if (GfiRegistryKey == null)
					{
						Log4cplus.WARN_LogMessage(string.Format("Failed to open registry key {0} Under Wow64", GfiRegistryPath));
						goto EXIT_POINT;
					}
				}
				// here because we  successfully open the  key , now we can set its value
				Log4cplus.DEBUG_LogMessage(string.Format("Setting GFI Key {0} - to value {1}","Debug",1));
				// Debug is set to 1 as a DWORD and multifilebackupcount to 10 as a DWORD. Failures
				// here are only logged as warnings and never fail the install.
				GfiRegistryKey.SetValue("Debug", 1, RegistryValueKind.DWord);
				Log4cplus.INFO_LogMessage(string.Format("Setting GFI Key {0} - to value {1}", "multifilebackupcount", 10));
				GfiRegistryKey.SetValue("multifilebackupcount", 10, RegistryValueKind.DWord);
				GfiRegistryKey.Close();
			EXIT_POINT:
				{

				}
			}
			catch (Exception ex)
			{
				Log4cplus.WARN_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
			}
			Log4cplus.DEBUG_LogMessage("Leave");
		}
		#endregion


		/// <summary>
		/// Configure relay server values
		/// </summary>
		/// <param name="a_szRelayServerAddress">(in) relay server address</param>
		/// <param name="a_iRelayServerPort">(in) relay server port</param>
		/// <param name="a_bDownloadPatchesFromInternet">(in) If to patches from internet </param>
		/// <param name="a_bIsGfiAgentSetToProxy">(in,out) return information if we successfully set the agent proxy</param>
		/// <returns></returns>
		public Error SetRelayServerValues(string a_szRelayServerAddress, int a_iRelayServerPort, bool a_bDownloadPatchesFromInternet, ref bool a_bIsGfiAgentSetToProxy)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			FeatureDevicePackManagerEngine cDevicePackEngine = null;
			bool bFoundProxyPatchManagementDeviceEnable = false;
			AgentConfig cAgentConfig = null;
			bool bIsServerAvailable = false;
			try
			{
				cAgentConfig = CSingleton<AgentConfig>.CreateInstance();

				//A : Check if the proxy patch management device is enable
				cDevicePackEngine = new FeatureDevicePackManagerEngine();
				//Init is Do not throw exception because of timeout , 
				//So no need to manage timeout
				error = cDevicePackEngine.Init(cAgentConfig, null);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to init pack device management engine");
					goto EXIT_POINT;
				}

				//Check If the device enable
				error = cDevicePackEngine.CheckIfAtLeastOneEnabledDeviceInFeaturePack(ConfigurationHelper.eBuildDevicesListOptions.eProxyPatchManagement,
					ref bFoundProxyPatchManagementDeviceEnable);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to check if proxy patch management device enable");
					goto EXIT_POINT;
				}

				//If the proxy patch management enable , the patch management should not address patches relevat opertiaon to the 
				//proxy patch management
				if (bFoundProxyPatchManagementDeviceEnable == true)
				{
					a_bIsGfiAgentSetToProxy = false;
					Log4cplus.INFO_LogMessage("The patch management will not be addressed to proxy patch management since the proxy patch management is enabled on the same machin");
					goto EXIT_POINT;
				}

				//B : Examine if the patch management proxy is available
				//If set a description , we will use it and not access the internet
				if (string.IsNullOrEmpty(a_szRelayServerAddress) == false)
				{
					ExamineProxyAvailabilityHelper cExamineProxyAvailabilityHelper = new ExamineProxyAvailabilityHelper();
					error = cExamineProxyAvailabilityHelper.ExamineProxyAvailability(a_szRelayServerAddress, a_iRelayServerPort,
						"FenbeRex", "<proxy-access-password>",
						"http://software.gfi.com/lnsupdate/index.txt", ref bIsServerAvailable);
					// A failed availability probe is treated as "server not available" and is not
					// treated as an error. The error is reset so the fallback logic below still
					// runs.
					if (error.Success == false)
					{
						Log4cplus.ERROR_LogMessage("Failed to examine proxy availability");
						bIsServerAvailable = false;
						error.Reset();
					}

					//Log Proxy availability
					if (bIsServerAvailable == false)
					{
						Log4cplus.Persistent_LogMessage("The Agent was configure to use patch management \"relay server\" , Since it's not available, addressing patch management to cloud server");
					}
					else
					{
						Log4cplus.Persistent_LogMessage("The patch management proxy server available and ready to use");
					}

				}
				else
				{
					//Check if there not configured relay server Also the agent can't access the internet, in this case generat an error and not addressing
					//patch management to the relay server
					if (a_bDownloadPatchesFromInternet == false)
					{
						error.SetError(0, "The Patch Management proxy server is not defined but since the agent not authorized to access internet resources The Agent can not perform the patch management operation");
						Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
						goto EXIT_POINT;
					}
				}

				//If the server is not available but we can access the internet , inform the user that he should work with the internet mode
				if (bIsServerAvailable == false && a_bDownloadPatchesFromInternet == false)
				{
					Log4cplus.Persistent_LogMessage("The Patch Management proxy server is not available but since the agent not authorized to access internet resources The Agent will use the patch Management proxy server, it may cause a failure");
					bIsServerAvailable = true;
				}

				// The flag is true in two cases: the relay answered, or the block above forced it
				// because the internet is not allowed.
				if (bIsServerAvailable == true)
				{
					error = SetRelayServer(a_szRelayServerAddress, a_iRelayServerPort);
					if (error.Success == false)
					{
						Log4cplus.ERROR_LogMessage("Failed to set GFI relay server");
					}
					else
					{
						a_bIsGfiAgentSetToProxy = true;
						Log4cplus.INFO_LogMessage(string.Format("Info: The GFI agent relay server is address to \"relay server\" {0} Port {1}", a_szRelayServerAddress, a_iRelayServerPort));
						goto EXIT_POINT;
					}
				}

				//Server is not available set the server to cloud server
				a_bIsGfiAgentSetToProxy = false;
				error = ResetRelayServerToDefault();
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to reset relay server to default");
					goto EXIT_POINT;
				}
				// log new relay server state
				Log4cplus.INFO_LogMessage("The GFI agent relay server is address to cloud");
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will address the relay server configuration
		/// </summary>
		/// <param name="a_szRelayServerAddress">
		/// relay server address
		/// </param>
		/// <param name="a_iRelayServerPort">
		/// relay server port
		/// </param>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error SetRelayServer(string a_szRelayServerAddress, int a_iRelayServerPort)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			IntPtr pszRelayServerAdd = IntPtr.Zero;
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				pszRelayServerAdd = Marshal.StringToCoTaskMemUni(a_szRelayServerAddress);
				if (m_pSetRelayServerFunc(m_pPatchManagementInstance, pszRelayServerAdd, a_iRelayServerPort) == 0)
				{
					error.SetError(0, string.Format("Failed to set relay server {0}:{1}", a_szRelayServerAddress, a_iRelayServerPort));
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}
				Log4cplus.INFO_LogMessage(string.Format("Set patch management relay server  to address {0}\nport {1}", a_szRelayServerAddress, a_iRelayServerPort));
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
			finally
			{
				try
				{
					if (pszRelayServerAdd != IntPtr.Zero)
					{
						Marshal.FreeCoTaskMem(pszRelayServerAdd);
						pszRelayServerAdd = IntPtr.Zero;
					}
				}
				catch (Exception ex)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
				}
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}


		/// <summary>
		/// This function will Reset the relay server to default value
		/// </summary>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error ResetRelayServerToDefault()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				if (m_pResetRelayServerToDefaultFunc(m_pPatchManagementInstance) == 0)
				{
					error.SetError(0, "Failed to reset relay server to default");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}
				Log4cplus.INFO_LogMessage("Set the patch management agent back to server to gfi cloud server");
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will Enable the agent to function as a realy server
		/// </summary>
		/// <param name="a_szRelayCacheFolder">
		/// The local folder to use as cache
		/// </param>
		/// <param name="a_iPort">The port number we will use to listen
		/// The port number we will use to listen
		/// </param>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error EnableAgentAsRelayServer(string a_szRelayCacheFolder, int a_iPort)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			IntPtr pszRelayCacheFolder = IntPtr.Zero;
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				pszRelayCacheFolder = Marshal.StringToCoTaskMemUni(a_szRelayCacheFolder);
				if (m_pEnableAgentAsRelayServerFunc(m_pPatchManagementInstance, pszRelayCacheFolder, a_iPort) == 0)
				{
					error.SetError(0, "Failed to enable agent as relay server");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}
				Log4cplus.Persistent_LogMessage(string.Format("Patch management relay server enable successfully, listener on port {0} ,cache folder {1}",
					a_iPort, a_szRelayCacheFolder));
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
			finally
			{
				try
				{
					if (pszRelayCacheFolder != IntPtr.Zero)
					{
						Marshal.FreeCoTaskMem(pszRelayCacheFolder);
						pszRelayCacheFolder = IntPtr.Zero;
					}
				}
				catch (Exception ex)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
				}
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will Disable the agent from functioning as a realy server
		/// </summary>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error DisableAgentAsRelayServer()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't already initialized, will not uninitialized again");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				if (m_pDisableAgentAsRelayServerFunc(m_pPatchManagementInstance) == 0)
				{
					error.SetError(0, "disable agent as relay server");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				Log4cplus.INFO_LogMessage("relay server disable successfully");
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will Get the relay server current state
		/// </summary>
		/// <param name="a_eRelayServerState">
		/// (out) return the relay server current state
		/// </param>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error GetRelayServerState(ref eRelayServerState a_eRelayServerState)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			int iRelayServerState = 0;
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				// The native call returns zero on failure. On failure the out state is left
				// untouched and keeps whatever the caller passed in.
				if (m_pGetRelayServerStateFunc(m_pPatchManagementInstance, ref iRelayServerState) == 0)
				{
					error.SetError(0, "Failed to get relay server state");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				// The integer from the native side is cast straight to the enum without a range
				// check. A value above 3 becomes an unnamed eRelayServerState value.
				a_eRelayServerState = (eRelayServerState)iRelayServerState;
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will Get the patch management version ans build
		/// </summary>
		/// <param name="a_szVersion">
		/// (out) Agent version
		/// </param>
		/// <param name="a_szBuild">
		/// (out) Agent build
		/// </param>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error GetPatchManagementVersionAndBuild(ref string a_szVersion, ref string a_szBuild)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			IntPtr pszVersion = IntPtr.Zero;
			IntPtr pszBuild = IntPtr.Zero;
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				//Get Version and Build
				if (m_pGetAgentVersionAndBuildFunc(m_pPatchManagementInstance, ref pszVersion, ref pszBuild) == 0)
				{
					error.SetError(0, "Failed to get patch management version and build");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				//translate the agent Version and build representation
				a_szVersion = Marshal.PtrToStringUni(pszVersion);
				a_szBuild = Marshal.PtrToStringUni(pszBuild);
				Log4cplus.Persistent_LogMessage(string.Format("Info: Currently installed Patch management version {0}, Build {1}", a_szVersion, a_szBuild));
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		// This cleanup sits after the label, so it also runs on the early exits. Both pointers
		// start at zero, so nothing is freed when the native call was never made.
		EXIT_POINT:
			try
			{
				//free memory allocated by the unmanaged code
				if (pszVersion != IntPtr.Zero)
				{
					// These strings were allocated by the native side and must go back through its
					// own free function, not through Marshal.FreeCoTaskMem.
					m_pFreeMemoryResourcesFunc(m_pPatchManagementInstance, pszVersion);
					pszVersion = IntPtr.Zero;
				}
				if (pszBuild != IntPtr.Zero)
				{
					m_pFreeMemoryResourcesFunc(m_pPatchManagementInstance, pszBuild);
					pszBuild = IntPtr.Zero;
				}
			}
			catch (Exception ex)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
			}
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// Instruct The GFI Agent to perform scan for patch
		/// </summary>
		/// <param name="a_szResultFilePath">
		/// (in) The patch management object should save the scan result in this xml file path
		/// </param>
		/// <param name="a_szResultScanXML">
		/// (out) Return the scan result XML 
		/// </param>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error ScanForPatch(string a_szResultFilePath, ref string a_szResultScanXML)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			IntPtr pszResultFilePath = IntPtr.Zero;
			IntPtr pszResultScanXML = IntPtr.Zero;
			Stopwatch stopWatch = null;
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				pszResultFilePath = Marshal.StringToCoTaskMemUni(a_szResultFilePath);
				Log4cplus.Persistent_LogMessage(string.Format("Start to scan for missing patch"));
				stopWatch = new Stopwatch();
				stopWatch.Start();
				if (m_pScanForPatchFunc(m_pPatchManagementInstance, pszResultFilePath, ref pszResultScanXML) == 0)
				{
					error.SetError(0, "Failed scan for patch");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}
				// A zero result pointer after success leaves the caller's string unchanged.
				if (pszResultScanXML != IntPtr.Zero) a_szResultScanXML = Marshal.PtrToStringUni(pszResultScanXML);
				stopWatch.Stop();
				TimeSpan time = stopWatch.Elapsed;
				Log4cplus.Persistent_LogMessage(String.Format("missing patch scan operation elapsed time  {0:00}:{1:00}:{2:00}.{3:00}",
											time.Hours, time.Minutes, time.Seconds, time.Milliseconds / 10));
				// Both the success path and the catch jump past the finally to the shared exit.
				// The finally still runs on the way out.
				goto EXIT_POINT;

			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
				goto EXIT_POINT;
			}
			finally
			{
				//free memory allocated by the unmanaged code
				try
				{
					// The result buffer comes from the native side and is handed back to the
					// native free function. The path string was allocated here and is released
					// with FreeCoTaskMem.
					if (pszResultScanXML != IntPtr.Zero)
					{
						m_pFreeMemoryResourcesFunc(m_pPatchManagementInstance, pszResultScanXML);
						pszResultScanXML = IntPtr.Zero;
					}
					if (pszResultFilePath != IntPtr.Zero)
					{
						Marshal.FreeCoTaskMem(pszResultFilePath);
						pszResultFilePath = IntPtr.Zero;
					}
				}
				catch (Exception ex)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
				}
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// Instruct The GFI Agent to stop scan for patch
		/// </summary>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error StopScan()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			try
			{
				//Lock 
				lock (m_GfiAccessLock)
				{
					//check if initialized
					if (m_bIsBeenInitialize == false)
					{
						error.SetError(0, "GFI interface isn't initialized");
						Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
						goto EXIT_POINT;
					}

					Log4cplus.INFO_LogMessage("Sending stop scan command to GFI agent");
					//Issue a stop scan command
					if (m_pStopScanFunc(m_pPatchManagementInstance) == 0)
					{
						error.SetError(0, "Failed to stop scan");
						Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					}
				}
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}


		/// <summary>
		/// Get Agent Installation Path
		/// </summary>
		/// <param name="a_szInstallationPath">
		/// (out) Return current installation path for patch management
		/// </param>
		/// <param name="a_szGetAgentSignationPath">
		/// (out) Return current signation path for patch management
		/// </param>
		/// <returns>
		/// Operatin status
		/// </returns>
		public Error GetAgentInstallationPath(ref string a_szAgentInstallationPath, ref string a_azGetAgentSignaturesPath)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			IntPtr pszAgentInstallationPath = IntPtr.Zero;
			IntPtr pszGetAgentSignaturesPath = IntPtr.Zero;
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				if (m_pGetAgentInstallationPathFunc(m_pPatchManagementInstance, ref pszAgentInstallationPath,
					ref pszGetAgentSignaturesPath) == 0)
				{
					error.SetError(0, "Failed to get agent installation path");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				if (pszAgentInstallationPath != IntPtr.Zero) a_szAgentInstallationPath = Marshal.PtrToStringUni(pszAgentInstallationPath);
				if (pszGetAgentSignaturesPath != IntPtr.Zero) a_azGetAgentSignaturesPath = Marshal.PtrToStringUni(pszGetAgentSignaturesPath);
				//free alloc memory
				if (pszAgentInstallationPath != IntPtr.Zero)
				{
					m_pFreeMemoryResourcesFunc(m_pPatchManagementInstance, pszAgentInstallationPath);
					pszAgentInstallationPath = IntPtr.Zero;
				}
				if (pszGetAgentSignaturesPath != IntPtr.Zero)
				{
					m_pFreeMemoryResourcesFunc(m_pPatchManagementInstance, pszGetAgentSignaturesPath);
					pszGetAgentSignaturesPath = IntPtr.Zero;
				}
				Log4cplus.INFO_LogMessage(string.Format("Patch management data  folder path {0}", a_szAgentInstallationPath));

				goto EXIT_POINT;

			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
				goto EXIT_POINT;
			}
			finally
			{
				//free memory allocated by the unmanaged code
				try
				{
					if (pszAgentInstallationPath != IntPtr.Zero)
					{
						m_pFreeMemoryResourcesFunc(m_pPatchManagementInstance, pszAgentInstallationPath);
						pszAgentInstallationPath = IntPtr.Zero;
					}
					if (pszGetAgentSignaturesPath != IntPtr.Zero)
					{
						m_pFreeMemoryResourcesFunc(m_pPatchManagementInstance, pszGetAgentSignaturesPath);
						pszGetAgentSignaturesPath = IntPtr.Zero;
					}
				}
				catch (Exception ex)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
				}
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will install a single patch 
		/// </summary>
		/// <param name="a_szFileDigest">
		/// Patch file digest ID
		/// </param>
		/// <param name="a_eIsPatchRequiredReboot">
		/// (out) return information if patch required reboot for installation
		/// </param>
		/// <returns>
		/// opertion status
		/// </returns>
		public Error InstallPatch(string a_szFileDigest, ref ePatchState a_ePatchState)
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			int iPatchState = 0;
			IntPtr pszFileDigest = IntPtr.Zero;
			try
			{
				//check if initialized
				if (m_bIsBeenInitialize == false)
				{
					error.SetError(0, "GFI interface isn't initialized");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}

				pszFileDigest = Marshal.StringToCoTaskMemUni(a_szFileDigest);
				if (m_pInstallPatchFunc(m_pPatchManagementInstance, pszFileDigest, ref iPatchState) == 0)
				{
					error.SetError(0, string.Format("Failed to install patch {0}", a_szFileDigest));
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
					goto EXIT_POINT;
				}
				// The cast is unchecked, so the native side must keep the ePatchState numbering: 0
				// means success and 6 means success with a reboot required. Adding or reordering
				// enum members changes how every returned state is read.
				a_ePatchState = (ePatchState)iPatchState;
			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
				goto EXIT_POINT;
			}
			finally
			{
				//free memeory allocted
				try
				{
					if (pszFileDigest != IntPtr.Zero)
					{
						Marshal.FreeCoTaskMem(pszFileDigest);
						pszFileDigest = IntPtr.Zero;
					}
				}
				catch (Exception ex)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
				}
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function will Set new patch management license in case license file modified
		/// </summary>
		/// <returns>
		/// Operaton status
		/// </returns>
		public Error SetNewPatchManagementLicense()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			Error error = new Error();
			string szLicenseString = null;
			IntPtr pszLicenseString = IntPtr.Zero;
			try
			{
				// The license is re-read and decrypted from the config on each call. Nothing is
				// cached from Init.
				error = ReadPatchManagementLicense(ref szLicenseString);
				if (error.Success == false)
				{
					Log4cplus.ERROR_LogMessage("Failed to read patch management license");
					goto EXIT_POINT;
				}

				pszLicenseString = Marshal.StringToCoTaskMemUni(szLicenseString);
				// This call is not gated on m_bIsBeenInitialize. It relies on the library having
				// been loaded and an instance created.
				if (m_pSetNewPatchManagementLicenseFunc(m_pPatchManagementInstance, pszLicenseString) == 0)
				{
					error.SetError(0, "Failed to set new patch management license");
					Log4cplus.ERROR_LogMessage(error.BuildErrorReport());
				}

				goto EXIT_POINT;

			}
			catch (Exception ex)
			{
				error.SetError(ex);
				Log4cplus.ERROR_LogMessage(error.BuildErrorReport());

				goto EXIT_POINT;
			}
			finally
			{
				try
				{
					//Ctl task Mem
					if (pszLicenseString != IntPtr.Zero)
					{
						Marshal.FreeCoTaskMem(pszLicenseString);
						pszLicenseString = IntPtr.Zero;
					}
				}
				catch (Exception ex)
				{
					Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
				}
			}
		EXIT_POINT:
			Log4cplus.DEBUG_LogMessage("Leave");
			return error;
		}

		/// <summary>
		/// This function call the unmanaged class destructor
		/// And un load patch management dll
		/// </summary>
		public void Dispose()
		{
			Log4cplus.DEBUG_LogMessage("Enter");
			//No need to lock the code that use's the  resource because the destructor of this class can only be 
			//activated when this object isn't used 
			try
			{
				// The native instance is released before the library is unloaded. Once FreeLibrary
				// runs, the delegates point into unmapped code. Zeroing each handle makes repeated
				// calls from uninstall, Dispose and the finalizer harmless.
				if (m_pPatchManagementInstance != IntPtr.Zero)
				{
					m_pFreeInstanceFunc(m_pPatchManagementInstance);
					m_pPatchManagementInstance = IntPtr.Zero;
				}
				if (m_pUnmangedUtilitiesInstance != IntPtr.Zero)
				{
					ExternCalls.FreeLibrary(m_pUnmangedUtilitiesInstance);
					m_pUnmangedUtilitiesInstance = IntPtr.Zero;
				}
				m_bIsBeenInitialize = false;
			}
			catch (Exception ex)
			{
				Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message));
			}
			Log4cplus.DEBUG_LogMessage("Leave");
		}

		#region Data Members

		/// <summary>
		/// Operatin status , Used when need to get patch installation status
		/// </summary>
		public enum ePatchState
		{
			// Success
			eREMEDIATION_SUCCESS = 0,
			// Installation path,paramater in the current siganture xml is not null, configuration error
			eREMEDIATION_INVALIDINPUT,
			// Probably the definitions was updated while the agen't was running, need to update agent's defintions
			eREMEDIATION_DIGESTNOTFOUND,
			// Db Error
			eREMEDIATION_DBFAILURE,
			// Programm failure
			eREMEDIATION_EXCEPTION,
			// Error in serve
			eREMEDIATION_DEPLOYMENTERROR,
			// Successfull and reboot required
			eREMEDIATION_SUCCESS_REBOOT_REQUIRED,
		};

		/// <summary>
		/// Thism enum define the relay server current state
		/// </summary>
		public enum eRelayServerState
		{
			//Unavailable
			eUnknown = 0,
			//Status: Service is not installed (no license or no config file)
			eNotInstalled,
			//Status: Service is installed, but not running
			eStopped,
			//Status: Service is installed and started
			eRunning,
		};

		//Call the unmanaged function CreateInstance , 
		//0 will be return if fail
		//ULONG PMAPI_CreateInstance(const wchar_t* szLicense , PMHANDLE* phPatchManagementInstance)
		protected delegate Int32 CreateInstanceDelegate(IntPtr a_pPatchManagementLicense, ref IntPtr a_PatchManagementObject, Int32 a_SetLicense);
		protected delegate Int32 DisableAgentAsRelayServerDelegate(IntPtr a_pPatchManagementInstance);
		protected delegate Int32 EnableAgentAsRelayServerDelegate(IntPtr a_pPatchManagementInstance, IntPtr a_szRelayCacheFolder, Int32 a_iPort);
		//0 will be return if fail
		//ULONG PMAPI_FreeInstance(PMHANDLE* phPatchManagementInstance)
		protected delegate Int32 FreeInstanceDelegate(IntPtr a_PatchManagementObject);
		protected delegate Int32 FreeMemoryResourcesDelegate(IntPtr a_pPatchManagementInstance, IntPtr a_pBuffer);
		protected delegate Int32 GetAgentInstallationPathDelegate(IntPtr a_pPatchManagementInstance, ref IntPtr a_pGetAgentInstallation, ref IntPtr a_pGetAgentSignaturesPath);
		protected delegate Int32 GetAgentVersionAndBuildDelegate(IntPtr a_pPatchManagementInstance, ref IntPtr a_szAgentVersion, ref IntPtr a_szAgentBuild);
		protected delegate Int32 GetRelayServerStateDelegate(IntPtr a_pPatchManagementInstance, ref Int32 a_iRelayServerState);
		protected delegate Int32 InstallPatchDelegate(IntPtr a_pPatchManagementInstance, IntPtr a_szPatchID, ref Int32 a_iPatchState);
		protected delegate Int32 ResetRelayServerToDefaultDelegate(IntPtr a_pPatchManagementInstance);
		protected delegate Int32 ScanForPatchDelegate(IntPtr a_pPatchManagementInstance, IntPtr a_szResultFilePath, ref IntPtr a_szResultScanXML);
		protected delegate Int32 SetNewPatchManagementLicenseDelegate(IntPtr a_PatchManagementObject, IntPtr a_pPatchManagementLicense);
		protected delegate Int32 SetRelayServerDelegate(IntPtr a_pPatchManagementInstance, IntPtr a_szRelayServerAddress, Int32 a_iRelayServerPort);
		protected delegate Int32 StopScanDelegate(IntPtr a_pPatchManagementInstance);
		//0 will be return if fail
		//BOOLEAN PMAPI_UpdateGFIAgentDefinitions(PMHANDLE hPatchManagementInstance)
		protected delegate Int32 UpdateGFIDefinitionsDelegate(IntPtr a_PatchManagementObject);
		/// <summary>
		/// This is the only export that takes no instance handle, so it can be called right after
		/// the library loads.
		/// </summary>
		protected delegate Int32 ValidatePatchManagementInstallationStateDelegate(ref Int32 a_iGfiPatchManagementInstalled);
		#endregion
	}
}
