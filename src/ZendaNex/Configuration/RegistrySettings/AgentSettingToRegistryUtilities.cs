using System;
using System.Reflection;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.ZendaNex.Error;
using System.IO;
using FenbeRex.ZendaNex.Configuration;
namespace FenbeRex.ZendaNex.Configuration.RegistrySettings
{
    /// <summary>
    /// This class is a CS.Net class that encapsulate SCOM settings such as
    /// Gie-URL, Install src path, install logs, fenberex install path, and maybe more in the future
    /// the class wraps a configuration mng.
    /// </summary>
    public class AgentSettingToRegistryUtilities
    {
        /// <summary>
        /// This method
        /// Read The following settings:
        /// 1. Install path
        /// 2. Cab file path
        /// 3. GIE-URL
        /// 4. Proxy Name
        /// 5. Proxy port
        /// 6. Install s.logs folder path
        /// And store them in AgentConfigurationFile.xml
        /// </summary>
        public static Error.Error RegistryToAgentConfigFile()
        {
           Error.Error oErr = new Error.Error();
           string sAgentConfigFilePath = null;
           SettingsToRegistryWrapper settingMng = null;
           try
           {
              // The file is resolved next to the executing assembly, under its Configuration
              // subfolder, so the path follows wherever the assembly is deployed, not the current
              // directory.
              sAgentConfigFilePath =
                  Path.Combine(
                  Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                  "Configuration\\AgentConfigurationFile.xml");
              using (settingMng = new SettingsToRegistryWrapper())
              {
                 // The wrapper must be initialised before any transfer; when Init fails, its Error
                 // is returned unchanged and nothing is written.
                 oErr = settingMng.Init();
                 if (!oErr.Success)
                 {
                    Log4cplus.ERROR_LogMessage("Failed to init registry wrapper");
                 }
                 else
                 {
                    // Failures come back as the returned Error rather than as exceptions; the
                    // caller must check Success.
                    oErr = settingMng.RegistryToAgentConfigFile(sAgentConfigFilePath);
                    if (!oErr.Success)
                    {
                       Log4cplus.ERROR_LogMessage("Failed to set agent setting from registry to agent config file");
                    }
                    else
                    {
                       settingMng.Dispose();
                    }
                 }
              }
            }
           catch (Exception ex)
           {
              // SetError keeps only the first error, so if oErr already holds a failure from Init
              // or the transfer, the exception is not recorded in it.
              oErr.SetError(ex);
              Log4cplus.ERROR_LogMessage(oErr.BuildErrorReport());
           }
           // Always returns an Error object; exceptions from path resolution or the wrapper never
           // escape this method.
           return oErr;
        }

        /// <summary>
        /// This method Read AgentConfigurationFile.xml, and save those settings:
        ///( See RegistryToAgentConfigFile for more info)
        /// in registry by SA Settings
        /// </summary>
        public static Error.Error AgentConfigFileToRegistry(string a_AgentConfigFilePath)
        {
           Error.Error oErr = new Error.Error();
           SettingsToRegistryWrapper settingMng = null;
          
           try
           {
              // Unlike RegistryToAgentConfigFile, the file path comes from the caller, and an
              // empty or missing path is passed on unchecked.
              using (settingMng = new SettingsToRegistryWrapper())
              {
                 oErr = settingMng.Init();
                 if (!oErr.Success)
                 {
                    Log4cplus.ERROR_LogMessage("Failed to init registry wrapper");
                 }
                 else
                 {
                    // The outcome of the transfer becomes the return value, so a failure here is
                    // what the caller sees.
                    oErr = settingMng.AgentSettingFronConfigToRegistry(a_AgentConfigFilePath);
                    if (!oErr.Success)
                    {
                       Log4cplus.ERROR_LogMessage("Failed to set agent config file setting to registry");
                    }
                    else
                    {
                       settingMng.Dispose();
                    }
                 }
              }
           }
           catch (Exception ex)
           {
              // As in RegistryToAgentConfigFile, an earlier recorded failure is kept and this
              // exception only affects the log.
              oErr.SetError(ex);
              Log4cplus.ERROR_LogMessage(oErr.BuildErrorReport());
           }
           return oErr;
        }
    }
}
