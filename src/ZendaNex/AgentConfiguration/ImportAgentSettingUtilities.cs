/*
 * Copies the agent's configuration into a flat set of caller-owned ref values: account, serial,
 * server URL, proxy, polling interval, log level, first-run and machine-ID flags, shortcut and
 * remote-control settings, feature states and the relay cache folder. ImportAgentSetting reads the
 * simple fields straight from the HTTP and settings sections. It then calls the three protected
 * readers and ConfigurationHelper in a fixed chain, where each step runs only when the previous
 * one returned success. Handler properties are looked up by lower-case names, so every key literal
 * is lowered before the lookup. Each method reports through a returned Error object rather than by
 * throwing, and ref values that a failed step never reached keep whatever the caller passed in.
 */
using System;
using System.Collections.Generic;


using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// Holds only static methods and no fields, so no state is kept between calls; all data comes
    /// from the AgentConfig passed in.
    /// </summary>
    public class ImportAgentSettingUtilities
    {

        /// <summary>
        /// Fills the ref arguments from a_pAgentConfig and returns the first failure it meets, or a
        /// successful Error when the chain completes. After a failure the later ref values are left
        /// as the caller passed them, so callers should check Success before using them. The relay
        /// cache folder is the one optional value: its failure is logged and cleared rather than
        /// returned.
        /// </summary>
        public static FenbeRex.ZendaNex.Error.Error ImportAgentSetting(FenbeRex.ZendaNex.AgentConfiguration.AgentConfig a_pAgentConfig,
                                                                             ref string a_ConfigAcount,
                                                                             ref string a_ConfigSerial,
                                                                             ref string a_ConfigServerURL,
                                                                             ref string a_ConfigProxyServer,
                                                                             ref Int32 a_iProxyPort,
                                                                             ref Int32 a_ConfigHotKey,
                                                                             ref Int32 a_ConfigInterval,
                                                                             ref Int32 a_ConfigLogLevel,
                                                                             ref string a_ConfigSubmitSrshortcut,
                                                                             ref Boolean a_ConfigAllowRemoteControl,
                                                                             ref Boolean a_ConfigAllowSubmitSR,
                                                                             ref Boolean a_ConfigConfirmRC,
                                                                             ref Boolean a_ConfigEnableFenbeRexPS,
                                                                             ref Boolean a_ConfigFirstTime,
                                                                             ref Boolean a_ConfigRandomMachineID,
                                                                             ref string a_IconFileName,
                                                                             ref string a_RelayCacheFolder)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_oError = null;
            NetworkParameters l_oNetworkParametes = null;
            try
                {
                l_oError = new Error.Error();
                // The server URL, proxy address and proxy port all come from this one
                // network-parameters object.
                l_oNetworkParametes = a_pAgentConfig.m_AgentCommunication.m_oAgentHttpConfig.FenbeRexServerNetworkParameters;

                a_ConfigAcount = a_pAgentConfig.m_AgentCommunication.m_oAgentHttpConfig.Account;
                a_ConfigSerial = a_pAgentConfig.m_AgentCommunication.m_oAgentHttpConfig.Serial;
                a_ConfigServerURL = l_oNetworkParametes.URL;
                a_ConfigProxyServer = l_oNetworkParametes.ProxyAddress;
                // The comparison ignores case, so a stored proxy address of "None", "NONE" or
                // "none" means no proxy and is handed back as an empty string; a null address
                // throws here and ends in the catch block.
                if (a_ConfigProxyServer.ToLower() == "None".ToLower())
                    {
                    Log4cplus.WARN_LogMessage(string.Format("The proxy server url has invalid value, Set to empty value"));
                    a_ConfigProxyServer = string.Empty;
                    }

                a_iProxyPort = l_oNetworkParametes.ProxyPort;
                // The cast binds before the division, so the stored polling time is divided by
                // 1000 with integer division: 30000 gives 30 and 1500 gives 1, with the remainder
                // dropped.
                a_ConfigInterval = (Int32)a_pAgentConfig.m_AgentCommunication.m_oAgentHttpConfig.PollingTime /1000;
                a_ConfigLogLevel = a_pAgentConfig.m_AgentCommunication.m_oAgentSettingsConfig.LogLevel;
                // Only the exact upper-case string "Y" sets the first-run flag; "y", "Yes" or an
                // empty value all give false.
                if (a_pAgentConfig.m_AgentCommunication.m_oAgentSettingsConfig.FirstTime == "Y")
                    a_ConfigFirstTime = true;
                else
                    a_ConfigFirstTime = false;

                // Unlike FirstTime, the machine-ID type is matched without regard to case, so
                // "Random" and "RANDOM" both select a random ID.
                if (a_pAgentConfig.m_AgentCommunication.m_oAgentSettingsConfig.m_oMachineIdConfig.type.ToLower() == "random".ToLower())
                    a_ConfigRandomMachineID = true;
                else
                    a_ConfigRandomMachineID = false;



                // The shortcut values are read first; if any of them is missing, the chain stops
                // and the remote-control and feature flags are not touched.
                l_oError = ReadShortcutValues(a_pAgentConfig, ref a_ConfigSubmitSrshortcut, ref a_ConfigHotKey, ref a_IconFileName);
                if (l_oError.Success == false)
                    {
                    Log4cplus.ERROR_LogMessage(string.Format("Failed to read shortcut values"));
                    }
                else
                    {
                    l_oError = ReadRemoteControlValues(a_pAgentConfig, ref a_ConfigConfirmRC);
                    if (l_oError.Success == false)
                        {
                        Log4cplus.ERROR_LogMessage(string.Format("Failed to read remote control values"));
                        }
                    else
                        {
                        // The submit-SR feature is looked up under the name "HotKey" in the
                        // ShortcutHandler section and, only if that lookup fails, again under
                        // "F11"; the second result then decides whether the chain goes on.
                        l_oError = ConfigurationHelper.ReadFeatureState(a_pAgentConfig, "HotKey", "ShortcutHandler", ref a_ConfigAllowSubmitSR);
                        if (l_oError.Success == false)
                            {
                            l_oError = ConfigurationHelper.ReadFeatureState(a_pAgentConfig, "F11", "ShortcutHandler", ref a_ConfigAllowSubmitSR);

                            }

                        if (l_oError.Success == false)
                            {
                            Log4cplus.ERROR_LogMessage(string.Format("Failed to read feature state {0}", "Submit SR"));
                            }
                        else
                            {
                            // Remote control is switched on or off by the RcLauncher feature of
                            // RcLauncherHandler, separately from the ConfirmRc value read earlier.
                            l_oError = ConfigurationHelper.ReadFeatureState(a_pAgentConfig, "RcLauncher", "RcLauncherHandler", ref a_ConfigAllowRemoteControl);
                            if (l_oError.Success == false)
                                {
                                Log4cplus.ERROR_LogMessage(string.Format("Failed to read feature state {0}", "Remote Control"));
                                }
                            else
                                {
                                // The credential providers flag starts as the feature state and,
                                // when true, is replaced by the handler's installed state. The
                                // final value is therefore true only when the feature is enabled
                                // and installedstate is "install"; for example, an enabled feature
                                // with installedstate "uninstall" ends as false.
                                l_oError = ConfigurationHelper.ReadFeatureState(a_pAgentConfig, "CredentialProviders", "CredentialProviderHandler", ref a_ConfigEnableFenbeRexPS);
                                if (l_oError.Success == false)
                                    {
                                    Log4cplus.ERROR_LogMessage(string.Format("Failed to read feature state {0}", "Remote Control"));
                                    }
                                else
                                    {
                                    // The install state is read only when the feature is enabled.
                                    // When it is disabled, l_oError still holds the successful
                                    // feature read, so the check below passes.
                                    if(a_ConfigEnableFenbeRexPS == true)
                                        {
                                        l_oError = ReadCredentialProvidersInstallState(a_pAgentConfig, ref a_ConfigEnableFenbeRexPS);
                                        }

                                    if(l_oError.Success == false)
                                        {
                                        Log4cplus.ERROR_LogMessage(string.Format("Failed to credential providers install state"));
                                        }
                                    else
                                        {
                                        // The relay cache folder is the only value whose absence
                                        // is tolerated. It is read from the
                                        // ProxyPatchManagementHandler section, and on failure the
                                        // folder is set empty and Reset is called, so a missing
                                        // folder is not handed back as the import's failure.
                                        l_oError = ConfigurationHelper.GetPropertiesValue(a_pAgentConfig, "ProxyPatchManagementHandler", "RelayCacheFolder", ref a_RelayCacheFolder);
                                        if (l_oError.Success == false)
                                            {
                                            Log4cplus.ERROR_LogMessage(string.Format("Failed to Get Relay Cach eFolder value"));
                                            a_RelayCacheFolder = string.Empty;
                                            l_oError.Reset(); 
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            catch (Exception e)
                {
                // l_oError is always assigned before any statement that can throw, so it is never
                // null here.
                l_oError.SetError(e);
                // The report built from the exception is logged and the same Error is returned, so
                // a throw anywhere in the chain looks to the caller like any other failed step.
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_oError;
            }

        /// <summary>
        /// Reads the installedstate property of CredentialProviderHandler and sets the flag to true
        /// only when it equals "install" regardless of case: "Install" gives true, while
        /// "uninstall" or an empty value gives false. When the handler or the property is missing,
        /// an error with code 0 is returned and the flag keeps its incoming value, which in
        /// ImportAgentSetting is always true.
        /// </summary>
        protected static Error.Error ReadCredentialProvidersInstallState(AgentConfig a_pAgentConfig, ref Boolean a_ConfigEnableFenbeRexPS)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_oError = null;
            HandlerConfig l_oHandlerConfig = null;
            Dictionary<string, HandlerProperty> l_oProperties = null;

            l_oError = new Error.Error();
            l_oHandlerConfig = ConfigurationHelper.FindHandler("CredentialProviderHandler", a_pAgentConfig);
            if (null == l_oHandlerConfig && l_oHandlerConfig == null)
                {
                l_oError.SetError(0, string.Format("Failed to find Handler {0}", "CredentialProviderHandler"));
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }
            else
                {
                // Only the handler lookup and the presence of the installedstate key decide the
                // Error this method returns.
                ConfigurationHelper.ReadHandlerProperties(ref l_oHandlerConfig, ref l_oProperties);
                if(false == l_oProperties.ContainsKey("installedstate".ToLower()))
                    {
                    l_oError.SetError(0, string.Format("Missing credential providers property {0}", "installedstate"));
                    Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                     
                    }
                else
                    {
                    if (l_oProperties["installedstate".ToLower()].value.ToLower() == "install".ToLower())
                        {
                        a_ConfigEnableFenbeRexPS = true;
                        }
                    else
                        {
                        a_ConfigEnableFenbeRexPS = false; 
                        }
                    }
                }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_oError;
            }

        /// <summary>
        /// Reads ConfirmRc from RcLauncherHandler and upper-cases it before matching, so "y", "Yes"
        /// and "1" give true while "true", "N" or an empty value give false. A failed property read
        /// or a missing key returns an error and leaves a_ConfigConfirmRC unchanged.
        /// </summary>
        protected static Error.Error ReadRemoteControlValues(AgentConfig a_pAgentConfig, ref Boolean a_ConfigConfirmRC)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_oError = null;
            HandlerConfig l_oHandlerConfig = null;
            Dictionary<string, HandlerProperty> l_oProperties = null;
            string l_szUserConfirmRC = null;

            l_oError = new Error.Error();
            l_oHandlerConfig = ConfigurationHelper.FindHandler("RcLauncherHandler", a_pAgentConfig);
            // This Error replaces the one created above and is what the method returns, unless the
            // ConfirmRc key is missing.
            l_oError = ConfigurationHelper.ReadHandlerProperties(ref l_oHandlerConfig, ref l_oProperties);
            if (l_oError.Success == false)
                {
                Log4cplus.ERROR_LogMessage(string.Format("Failed to read remote control properties"));
                }
            else
                {
                if (false == l_oProperties.ContainsKey("ConfirmRc".ToLower()))
                    {
                    l_oError.SetError(0, string.Format("Failed to read ConfirmRC property"));
                    Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                    }
                else
                    {
                    l_szUserConfirmRC = l_oProperties["ConfirmRc".ToLower()].value.ToUpper();
                    if (l_szUserConfirmRC == "Y" || l_szUserConfirmRC == "YES" || l_szUserConfirmRC == "1")
                        {
                        a_ConfigConfirmRC = true; 
                        }
                    else
                        {
                        a_ConfigConfirmRC = false; 
                        }
                    
                    }
                }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_oError;
            }

        /// <summary>
        /// Reads three ShortcutHandler properties in order: shortcutkeyvalue, which must parse as a
        /// 32-bit integer, then submitsrshortcut and iconfilename, both copied as strings. The
        /// first missing or unparsable one ends the method with an error of code 0, and the ref
        /// values after it are not assigned.
        /// </summary>
        protected static Error.Error ReadShortcutValues(AgentConfig a_pAgentConfig,                                                         
                                                        ref string a_ConfigSubmitSrshortcut,
                                                        ref Int32 a_ConfigHotKey,
                                                        ref string a_szIconFileName)
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_oError = null;
            HandlerConfig l_oHandlerConfig = null;
            Dictionary<string, HandlerProperty> l_oProperties = null;


            // The property names are kept in lower case, the same form used for every lookup in
            // this class.
            String szHotKeyValue = "shortcutkeyvalue".ToLower();
            String szSubmitSrshortcut = "submitsrshortcut".ToLower();            
            String szIconFileName = "iconfilename".ToLower();

            l_oError = new Error.Error();
            l_oHandlerConfig = ConfigurationHelper.FindHandler("ShortcutHandler", a_pAgentConfig);
            l_oError = ConfigurationHelper.ReadHandlerProperties(ref l_oHandlerConfig, ref l_oProperties);
            if (l_oError.Success == false)
                {
                Log4cplus.ERROR_LogMessage(string.Format("Failed to read shortcut properties"));
                }
            else if (false == l_oProperties.ContainsKey(szHotKeyValue))
                {
                l_oError.SetError(0, string.Format("Failed can not found Property {0}", szHotKeyValue));
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }
            else if (!Int32.TryParse(l_oProperties[szHotKeyValue].value, out a_ConfigHotKey))
                {
                l_oError.SetError(0, string.Format("hotKey value is not a number {0}", l_oProperties[szHotKeyValue].value));
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }
            else if (false == l_oProperties.ContainsKey(szSubmitSrshortcut))
                {
                l_oError.SetError(0, string.Format("Failed can not found Property {0}", szSubmitSrshortcut));
                Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                }
            else
                {
                // The submit shortcut is stored before the icon name is checked, so a missing
                // iconfilename still returns an error, but with the shortcut already updated.
                a_ConfigSubmitSrshortcut = l_oProperties[szSubmitSrshortcut].value;
                if (false == l_oProperties.ContainsKey(szIconFileName))
                    {
                    l_oError.SetError(0, string.Format("Failed can not found Property {0}", szIconFileName));
                    Log4cplus.ERROR_LogMessage(l_oError.BuildErrorReport());
                    }
                else
                    {
                    a_szIconFileName = l_oProperties[szIconFileName].value;
                    }
                }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_oError;
            }


    }
}
