using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.ZendaNex.Error;
//PRQA S 3300 EOF
namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// This class contain all manner method that allow to use with the agent configuration file
    /// </summary>
    public class ConfigurationHelper
    {
        /// <summary>
        /// Find handler by name
        /// </summary>
        /// <param name="a_HandlerName">handler name</param>
        /// <param name="a_oAgentConfig">the instance of agent config read from file</param>
        /// <returns>In case of success the method returns an instance of found handler, otherwise return null value</returns>
        public static HandlerConfig FindHandler(string a_HandlerName, AgentConfig a_oAgentConfig)
        {
            // Returns the first handler whose Name equals the given name exactly, using a
            // case-sensitive ordinal compare, so a name that differs only in case is not found. A
            // missing handler is logged and reported as null, never as an exception.
            HandlerConfig _oRetHandler = null;
            try
            {
                Log4cplus.DEBUG_LogMessage("Enter");
                // A null a_oAgentConfig or a null Handlers list throws here and lands in the catch
                // below, so the caller still gets null back.
                foreach (HandlerConfig _oLoopHandler in a_oAgentConfig.Handlers)
                {
                    if (_oLoopHandler.Name == a_HandlerName)
                    {
                        _oRetHandler = _oLoopHandler;
                        break;
                    }
                }
                if (_oRetHandler == null)
                {
                    Log4cplus.ERROR_LogMessage(String.Format("Can not Found Handler {0}", a_HandlerName));
                }

            }

            catch (Exception _oException)
            {
                // Any exception, including one from a null config, turns into a null result.
                // Callers cannot tell "not found" apart from "config broken".
                Log4cplus.ERROR_LogMessage(String.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), _oException.Message));
                _oRetHandler = null;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _oRetHandler;
        }
        /// <summary>
        /// Read handler properties from a given handler. Upon successfully execution all properties arre actually writes inside
        /// pHandlerPropertiesList
        /// </summary>
        /// <param name="pHandlerConfig">an instance of handler config</param>
        /// <param name="pHandlerPropertiesList">this parameter should be null, it will be allocated inside the function</param>
        /// <returns>the result of the operation</returns>
        public static Error.Error ReadHandlerProperties(ref HandlerConfig pHandlerConfig, ref Dictionary<string, HandlerProperty> pHandlerPropertiesList)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = null;
            try
            {
                _Error = new Error.Error();
                // The incoming dictionary is always replaced, never merged into, so whatever the
                // caller passed through the ref parameter is dropped.
                pHandlerPropertiesList = null;//allocated a new 1. in case of getting a list dealocate 2. make sure that null isn't sent
                pHandlerPropertiesList = new Dictionary<string, HandlerProperty>();
                // The list is copied to an array first, so the loop walks over a snapshot and not
                // over the live list.
                HandlerProperty [] _HandlerPropertyList = pHandlerConfig.HandlerPropertyList.ToArray();

                foreach (HandlerProperty _iteratorHandlerProperty in _HandlerPropertyList)
                {
                    // Keys are lower-cased, so property lookups through this dictionary ignore
                    // case. When two properties differ only in case, the first one in the list
                    // wins and the later ones are only logged.
                    if (!pHandlerPropertiesList.ContainsKey(_iteratorHandlerProperty.Name.ToLower()))
                    {
                        // The stored value is the same HandlerProperty object held in the
                        // handler's list. Changing its value through the dictionary therefore
                        // changes the configuration itself, and the setters below depend on this.
                        pHandlerPropertiesList.Add(_iteratorHandlerProperty.Name.ToLower(), _iteratorHandlerProperty);
                    }
                    else
                    {
                        // A duplicate is a warning only. The operation still reports success and
                        // keeps the earlier entry.
                        Log4cplus.WARN_LogMessage("An internal error has been occurred check Handler properties hint:duplicate properties");
                    }
                }

            }
            catch (Exception _oException)
            {
                // _Error is created inside the try. If an exception were thrown before that,
                // _Error would still be null here.
                _Error.SetError(_oException);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        /// This function return the a Feature state (enable or disable)
        /// </summary>
        /// <param name="a_pAgentConfig">the agent configuration</param>
        /// <param name="a_szDeviceName">Name of feature</param>
        /// <param name="a_szHandlerName">Name of handler</param>
        /// <param name="a_FeatureStateValue"> return "true" if feature is enable, else "false"</param>
        /// <returns>the result of the operation</returns>
        public static Error.Error ReadFeatureState(AgentConfig a_pAgentConfig, string a_szDeviceName, string a_szHandlerName, ref bool a_FeatureStateValue)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = null;
            DeviceConfig _DeviceConfig = null;
            HandlerConfig _HandlerConfig = null;

            _Error = new Error.Error();
            // The output defaults to false, so every error path below leaves the feature reported
            // as disabled.
            a_FeatureStateValue = false;
            //find device config
            foreach (DeviceConfig _iteratorDeviceConfig in a_pAgentConfig.Devices)
            {
                // Device names are compared ignoring case, unlike FindHandler. A null device name,
                // or a null a_szDeviceName, throws, and this method has no catch.
                if (_iteratorDeviceConfig.Name.ToLower() == a_szDeviceName.ToLower())
                {
                    _DeviceConfig = _iteratorDeviceConfig;
                    break;
                }
            }
            //could not find device
            if (_DeviceConfig == null)
            {
                _Error.SetError(0, String.Format("Failed to find device {0}", a_szDeviceName));
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            else
            {
                // A feature counts as enabled only when both the device and the named handler have
                // a non-zero Enable value. A device set to 0 decides the result without looking up
                // the handler.
                if (_DeviceConfig.Enable == 0)
                {
                    a_FeatureStateValue = false;
                }
                else
                {
                    // A missing handler is an error, and the feature stays reported as
                    // disabled.
                    _HandlerConfig = FindHandler(a_szHandlerName, a_pAgentConfig);
                    if (_HandlerConfig == null)
                    {
                        _Error.SetError(0, String.Format("Failed to find Handler {0}", a_szHandlerName));
                        Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());

                    }
                    else
                    {
                        a_FeatureStateValue = true;
                        if (_HandlerConfig.Enable == 0)
                        {
                            a_FeatureStateValue = false;
                        }
                    }
                }
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        #region GetDevicesConfig
        /// <summary>    
        /// an enumerator that direct the GetDevicesConfig how to built the devices configuration directory
        /// </summary>
        public enum eBuildDevicesListOptions
        {
            /// <summary>
            /// Each value selects which BelveRex name types seed the directory keys. See
            /// BuildDevicesDirectory.
            /// </summary>
            eClassicDevices,//build devices directory contain all configured and un-configured devices defined in BelveRex.AgentDeviceName
            eProxyPatchManagement, //build devices directory contain all configured and un-configured devices defined in BelveRex.ProxyPatchManagementDeviceNames
            eAllDevices //build devices directory contain all configured and un-configured devices defined in BelveRex.AgentDeviceName, BelveRex.ProxyPatchManagementDeviceNames and BelveRex.NonRemovableDeviceNames
        }

        /// <summary>
        ///  This function Get Devices Configuration
        /// </summary>
        /// <param name="a_eDevicesListOption">Devices list configuration</param>
        /// <param name="a_pAgentConfig">The Agent configuration</param>
        /// <param name="a_pClassicDevicesDirectory">The devices configuration list</param>
        public static void GetDevicesConfig(eBuildDevicesListOptions a_eDevicesListOption, AgentConfig a_pAgentConfig, ref Dictionary<string, DeviceConfig> a_pClassicDevicesDirectory)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            // A dictionary passed in by the caller is added to, not cleared, so keys left from
            // earlier calls stay in it.
            if (a_pClassicDevicesDirectory == null)
            {
                a_pClassicDevicesDirectory = new Dictionary<string, DeviceConfig>();
            }
            // An option outside the three cases adds nothing and leaves the dictionary as it was,
            // or empty.
            switch (a_eDevicesListOption)
            {
                case eBuildDevicesListOptions.eClassicDevices:
                    BuildDevicesDirectory<BelveRex.AgentDeviceName>(a_pAgentConfig, a_pClassicDevicesDirectory);
                    break;
                case eBuildDevicesListOptions.eProxyPatchManagement:
                    BuildDevicesDirectory<BelveRex.ProxyPatchManagementDeviceNames>(a_pAgentConfig, a_pClassicDevicesDirectory);
                    break;
                // Three passes fill one dictionary. A name shared by several lists is kept once,
                // and the config entry it ends up with is the same whatever the order.
                case eBuildDevicesListOptions.eAllDevices:
                    BuildDevicesDirectory<BelveRex.AgentDeviceName>(a_pAgentConfig, a_pClassicDevicesDirectory);
                    BuildDevicesDirectory<BelveRex.ProxyPatchManagementDeviceNames>(a_pAgentConfig, a_pClassicDevicesDirectory);
                    BuildDevicesDirectory<BelveRex.NonRemovableDeviceNames>(a_pAgentConfig, a_pClassicDevicesDirectory);
                    break;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// This function build Devices Directory
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="a_pAgentConfig">The Agent configuration</param>
        /// <param name="a_pDevicesDirectory">The devices configuration list</param>
         protected static void BuildDevicesDirectory<T>(AgentConfig a_pAgentConfig,
                                              Dictionary<string, DeviceConfig> a_pDevicesDirectory)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            // T is read by reflection. Every public field, static or instance, is taken as a
            // device name, and GetValue(null) works only for static fields or constants. A public
            // instance field on T would throw here.
            Type _Enumeration = typeof(T);
            foreach (FieldInfo _oDeviceNameField in _Enumeration.GetFields())
            {
                // The key is the field's value, not the field's name. For example, a constant Foo
                // = "Bar" adds the key "Bar".
                string _szAgentDeviceName = _oDeviceNameField.GetValue(null).ToString();
                if (!a_pDevicesDirectory.ContainsKey(_szAgentDeviceName))
                {
                    // Every known name gets a key with a null value first, so the result also
                    // lists devices that are missing from the config file. Callers must expect
                    // null values.
                    a_pDevicesDirectory.Add(_szAgentDeviceName, null);
                }
            }

            foreach (DeviceConfig _LoopAgentDeviceConfig in a_pAgentConfig.Devices)
            {
                // Matching here is exact and case-sensitive, unlike ReadFeatureState. Config
                // devices whose names are not in T are ignored, and when two config devices share
                // a name, the last one wins.
                if (a_pDevicesDirectory.ContainsKey(_LoopAgentDeviceConfig.Name))//checking that the handled keys are the keys defined in agent config
                {
                    a_pDevicesDirectory[_LoopAgentDeviceConfig.Name] = _LoopAgentDeviceConfig;
                }
            }
            Log4cplus.DEBUG_LogMessage("Leave");
        }
        #endregion

        /// <summary>
        /// This function set properties values
        /// </summary>
        /// <param name="a_pAgentConfig">The Agent configuration</param>
        /// <param name="a_szHandlerName">handler name</param>
        /// <param name="a_szKeyName">handler Key Name</param>
        /// <param name="a_szValue">property value</param>
        /// <returns>the result of the operation</returns>
        public static Error.Error SetPropertiesValues(AgentConfig a_pAgentConfig, string a_szHandlerName, string a_szKeyName, string a_szValue)
        {
            // This overload writes through FlushConfig() with no path. The other overload passes
            // an explicit file path instead.
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = new Error.Error();
            HandlerConfig _HandlerConfig = null;
            Dictionary<string, HandlerProperty> _DirectoryOfProperties = null;
            HandlerProperty _oPropertyToSet = null;
            try
            {
                //Reading handler by name                
                _HandlerConfig = FindHandler(a_szHandlerName, a_pAgentConfig);
                if (_HandlerConfig == null)
                {
                    _Error.SetError(0, String.Format("Failed to find handler {0}", a_szHandlerName));
                    Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
                }
                else
                {
                    // The properties are read again on every call, so a new property added by an
                    // earlier call is found on the next call and not added twice.
                    _Error = ReadHandlerProperties(ref _HandlerConfig, ref _DirectoryOfProperties);
                    if (!_Error.Success)
                    {
                        // The handler name in this message is fixed to "PatchManagementHandler",
                        // whatever handler was actually asked for.
                        Log4cplus.ERROR_LogMessage(String.Format("Failed to read handler properties {0}", "PatchManagementHandler"));
                    }
                    else
                    {
                        // Property lookup ignores case. An existing property keeps its stored
                        // spelling, and a new one keeps the caller's spelling.
                        if (_DirectoryOfProperties.ContainsKey(a_szKeyName.ToLower()))
                        {
                            _oPropertyToSet = _DirectoryOfProperties[a_szKeyName.ToLower()];
                        }
                        else
                        {
                            _oPropertyToSet = new HandlerProperty();
                            _oPropertyToSet.Name = a_szKeyName;
                            // A missing key is created and appended to the handler's live list, so
                            // setting a value also adds the property to the file.
                            _HandlerConfig.HandlerPropertyList.Add(_oPropertyToSet);
                        }
                        // The value is set on the shared HandlerProperty object, so the change is
                        // in memory before the flush. If the flush fails, the in-memory config
                        // still keeps the new value.
                        _oPropertyToSet.value = a_szValue;
                        // Every single property write is flushed to storage. Callers that set
                        // several values cause one flush for each value.
                        _Error = a_pAgentConfig.FlushConfig();
                        if (!_Error.Success)
                        {
                            Log4cplus.ERROR_LogMessage(String.Format("Error: failed to flush config file"));
                        }
                    }
                }
            }

            catch (Exception _Execption)
            {
                _Error.SetError(_Execption);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        ///  This function set properties values
        /// </summary>
        /// <param name="a_pAgentConfig">The Agent configuration</param>
        /// <param name="a_azAgentConfigPath">Path to configuration file</param>
        /// <param name="a_szHandlerName">The handler name</param>
        /// <param name="a_szKeyName">handler Key Name</param>
        /// <param name="a_szValue">property value</param>
        /// <returns>the result of the operation</returns>
        public static Error.Error SetPropertiesValues(AgentConfig a_pAgentConfig, string a_azAgentConfigPath, string a_szHandlerName, string a_szKeyName, string a_szValue)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = null;
            HandlerConfig _HandlerConfig = null;
            Dictionary<string, HandlerProperty> _DirectoryOfProperties = null;
            HandlerProperty _oPropertyToSet = null;
            try
            {
                _Error = new Error.Error();
                //Reading handler by name                
                _HandlerConfig = FindHandler(a_szHandlerName, a_pAgentConfig);
                if (_HandlerConfig == null)
                {
                    // Unlike the other overload, this one reports a specific error code when the
                    // handler is missing, not 0.
                    _Error.SetError(BelveRex.eSAEnumerationsError.SAHW_ERR_CANT_FIND_HANDLER, String.Format("Failed to find handler {0}", a_szHandlerName));
                    Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
                }
                else
                {
                    _Error = ReadHandlerProperties(ref _HandlerConfig, ref _DirectoryOfProperties);
                    if (!_Error.Success)
                    {
                        Log4cplus.ERROR_LogMessage(String.Format("Failed to read handler properties {0}", "PatchManagementHandler"));
                    }
                    else
                    {
                        if (_DirectoryOfProperties.ContainsKey(a_szKeyName.ToLower()))
                        {
                            _oPropertyToSet = _DirectoryOfProperties[a_szKeyName.ToLower()];
                        }
                        else
                        {
                            _oPropertyToSet = new HandlerProperty();
                            _oPropertyToSet.Name = a_szKeyName;
                            _HandlerConfig.HandlerPropertyList.Add(_oPropertyToSet);
                        }
                        //PRQA S 3200 1
                        _oPropertyToSet.value = a_szValue;
                        // The flush goes to the given path, so the same in-memory config can be
                        // written to a file other than its own.
                        _Error = a_pAgentConfig.FlushConfig(a_azAgentConfigPath);
                        if (!_Error.Success)
                        {
                            Log4cplus.ERROR_LogMessage("Failed to flush config file");
                        }
                    }
                }
            }

            catch (Exception _Execption)
            {
                // _Error is created inside the try, so an exception thrown before that would
                // leave it null here.
                _Error.SetError(_Execption);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        /// This function get handler key value
        /// </summary>
        /// <param name="a_pAgentConfig">The Agent configuration</param>
        /// <param name="a_szHandlerName">The handler name</param>
        /// <param name="a_szKeyName">handler Key Name</param>
        /// <param name="a_szValue">handler property value</param>
        /// <returns>the result of the operation</returns>
        public static Error.Error GetPropertiesValue(AgentConfig a_pAgentConfig,
                                                    string a_szHandlerName,
                                                    string a_szKeyName,
                                                    ref string a_szValue)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = new Error.Error();
            HandlerConfig _HandlerConfig = null;
            Dictionary<string, HandlerProperty> _DirectoryOfProperties = null;
            HandlerProperty _oProperty = null;
            try
            {
                _HandlerConfig = FindHandler(a_szHandlerName, a_pAgentConfig);
                if (_HandlerConfig == null)
                {
                    _Error.SetError(0, String.Format("Failed to find handler {0}", a_szHandlerName));
                    Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
                }
                else
                {
                    _Error = ReadHandlerProperties(ref _HandlerConfig, ref _DirectoryOfProperties);
                    if (!_Error.Success)
                    {
                        Log4cplus.ERROR_LogMessage(String.Format("Failed to read handler properties {0}", "PatchManagementHandler"));
                    }
                    else
                    {
                        // A missing property is not an error. It returns success with a null
                        // value, and callers must treat null as "not set".
                        if (_DirectoryOfProperties.ContainsKey(a_szKeyName.ToLower()))
                        {
                            _oProperty = _DirectoryOfProperties[a_szKeyName.ToLower()];
                            a_szValue = _oProperty.value;
                        }
                        else
                        {
                            a_szValue = null;
                        }
                    }
                }
            }

            catch (Exception _Execption)
            {
                _Error.SetError(_Execption);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        /// This function checks if the received property value is numeric and returns the numeric value
        /// </summary>
        /// <param name="a_pAgentConfig">The Agent configuration</param>
        /// <param name="a_szHandlerName">handler name</param>
        /// <param name="a_szKeyName">Key key Nname</param>
        /// <param name="a_iDefaultValue">default value</param>
        /// <returns>an integer type</returns>
        public static int GetPropertiesValueAsNumber(AgentConfig a_pAgentConfig, string a_szHandlerName,
                            string a_szKeyName, int a_iDefaultValue)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            int _iNumberProperty = 0;
            string _szvalue = null;
            Error.Error _Error = new Error.Error();

            try
            {
                // The whole result decides the fallback. A missing handler, a missing key or an
                // unparsable value all give a_iDefaultValue.
                _Error = GetPropertiesValue(a_pAgentConfig, a_szHandlerName, a_szKeyName, ref _szvalue);
                if (!_Error.Success)
                {
                    // This warning text talks about an upgrade interval whatever property was
                    // asked for, so don't use it to identify the setting.
                    Log4cplus.WARN_LogMessage(String.Format("Failed to get properties value:  handler {0}, property {1}\nUsing default value for overloading upgrade interval {2} seconds", a_szHandlerName, a_szKeyName, a_iDefaultValue));
                    _Error.Reset();
                    _iNumberProperty = a_iDefaultValue;
                }
                else
                {
                    // A missing key gives a null _szvalue, and Int32.Parse then throws. That lands
                    // in the catch and returns the default, with a warning logged. Parsing uses
                    // the current culture.
                    _iNumberProperty = Int32.Parse(_szvalue);
                }
            }
            catch (Exception _oException)
            {
                // Values such as "abc", or anything past Int32.MaxValue like "3000000000", end up
                // here and give the default.
                _iNumberProperty = a_iDefaultValue;
                Log4cplus.WARN_LogMessage(String.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), _oException.Message));
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _iNumberProperty;
        }

        /// <summary>
        /// This function checks if notification should be sent to Action Center 
        /// </summary>
        /// <param name="a_pAgentConfig">The Agent configuration</param>
        /// <returns>true or false</returns>
        public static bool IsEnableActionCenterNotification(AgentConfig a_pAgentConfig)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            // The starting value of true is always overwritten. Notifications are on only when the
            // setting equals "Y" ignoring case. Empty, missing or any other value means off.
            bool _retValue = true;

            try
            {
                // A null m_AgentCommunication or m_oAgentSettingsConfig throws, and the catch
                // below turns that into false.
                if (string.IsNullOrEmpty(a_pAgentConfig.m_AgentCommunication.m_oAgentSettingsConfig.EnableActionCenterNotification))
                {
                    _retValue = false;
                }
                else
                {
                    // ToUpper uses the current culture. Only a single "Y" or "y" counts, so "Yes"
                    // or "1" turn notifications off.
                    if (a_pAgentConfig.m_AgentCommunication.m_oAgentSettingsConfig.EnableActionCenterNotification.ToUpper() != "Y")
                    {
                        _retValue = false;
                    }
                    else
                    {
                        _retValue = true;
                    }
                }
            }
            catch (Exception _oException)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Error: Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), _oException.Message));
                _retValue = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return _retValue;
        }

        /// <summary>
        /// This function get the time indicating by the field a_szRequiredConfigurationName
        /// </summary>
        /// <param name="a_bOperationTimeHasIndicated">in case the content of the field desired is valid
        /// true will return</param>
        /// <param name="a_szRequiredConfigurationName">the configuration name which the operation time that is actually reqruied</param>
        /// <param name="dtReadTimeField">the value of the field a_szRequiredConfigurationName</param>
        /// <returns>the result of the operation</returns>
        public static Error.Error ReadTimeFormatFromConfiguration(ref bool a_bOperationTimeHasIndicated, String a_szRequiredConfigurationName, ref DateTime dtReadTimeField)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = new Error.Error();
            string _TimeConfigField = null;

            try
            {
                // This always reads from the AgentConfig singleton and the
                // "PatchManagementHandler" handler, not from a config passed by the caller.
                _Error = GetPropertiesValue(BelveRex.CSingleton<AgentConfig>.CreateInstance(),
                                            "PatchManagementHandler",
                                            a_szRequiredConfigurationName,
                                            ref _TimeConfigField);
                if (!_Error.Success)
                {
                    Log4cplus.ERROR_LogMessage(String.Format("Failed to get properties value for field {0}", a_szRequiredConfigurationName));
                    a_bOperationTimeHasIndicated = false;
                }
                else if (String.IsNullOrEmpty(_TimeConfigField))
                {
                    Log4cplus.WARN_LogMessage(String.Format("The value accepted for field = {0} is null", a_szRequiredConfigurationName));
                    a_bOperationTimeHasIndicated = false;
                }
                else if (!DateTime.TryParse(_TimeConfigField, out dtReadTimeField))
                {
                    _Error.SetError(0, String.Format("Unable to parse = {0}", _TimeConfigField));
                    Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
                    a_bOperationTimeHasIndicated = false;
                }
                else
                {
                    a_bOperationTimeHasIndicated = true;
                }
            }
            catch (Exception _oException)
            {
                // After an exception the flag keeps whatever value the caller passed in, because
                // no branch above has set it yet.
                _Error.SetError(_oException);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        /// Creates the string which present the current time operation, and keep it in the configuration file
        /// </summary>
        /// <param name="a_ePatchMgmtOperationType">the type of the operation</param>
        /// <param name="dtCycleStartTime">the needed related time</param>
        /// <returns>the result of the operation</returns>
        public static Error.Error SaveStartDateTimeOfCurrentOperation(BelveRex.ePatchMgmtOperationType a_ePatchMgmtOperationType, DateTime dtCycleStartTime)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = new Error.Error();
            // Any operation type other than scan or remediate keeps the empty name.
            // SetPropertiesValues then creates or overwrites a property with an empty name.
            string _LastScheduleTimeConfigurationName = string.Empty;
            try
            {
                AgentConfig _Config = BelveRex.CSingleton<AgentConfig>.CreateInstance();
                // The date and time are written using the current culture, short date and long
                // time, for example "3/5/2024 2:07:09 PM" in en-US. Milliseconds are dropped, and
                // no time zone is stored.
                string _szDateTimeStringFormat = String.Format("{0} {1}", dtCycleStartTime.ToShortDateString(), dtCycleStartTime.ToLongTimeString());
                if (BelveRex.ePatchMgmtOperationType.PATCH_MGMT_SCAN_OPERATION == a_ePatchMgmtOperationType)
                {
                    _LastScheduleTimeConfigurationName = "LastScheduleScanTime";
                }
                else if (BelveRex.ePatchMgmtOperationType.PATCH_MGMT_REMEDIATE_OPERATION == a_ePatchMgmtOperationType)
                {
                    _LastScheduleTimeConfigurationName = "LastScheduleRemediateTime";
                }
                // The singleton config is flushed through the path-less overload.
                _Error = SetPropertiesValues(_Config, "PatchManagementHandler", _LastScheduleTimeConfigurationName, _szDateTimeStringFormat);
                if (!_Error.Success)
                {
                    // A failure is logged at INFO level and the failed Error is still returned.
                    Log4cplus.INFO_LogMessage(string.Format("Failed to set properties values {0} - {1}",
                        a_ePatchMgmtOperationType, _szDateTimeStringFormat));
                }
                else
                {
                    Log4cplus.INFO_LogMessage(string.Format("Updating agent config element \"{0}\" for timer {1}, last cycle time: {2} ",
                            _LastScheduleTimeConfigurationName, a_ePatchMgmtOperationType, _szDateTimeStringFormat));
                }
            }
            catch (Exception _oException)
            {
                _Error.SetError(_oException);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        /// Convert Boolen Value to string
        /// </summary>
        /// <param name="a_Value">Param Value</param>
        /// <returns>value of the converted string</returns>
        /// <remarks>In things like this ConvertBoolenValune we want to present that the value in the
        /// configuration file like this "<ConfigName>1</ConfigName> or <ConfigName>0< /ConfigName>",
        /// but in fact we need the boolean value true ir false</remarks>
        public static string ConvertBoolenValue(bool a_Value)
        {
            // Booleans are stored as "1" or "0" to match the numeric Enable style of the config
            // file.
            string _szReturnedValue = "";
            if (a_Value)
            {
                _szReturnedValue = "1";
            }
            else
            {
                _szReturnedValue = "0";
            }
            return _szReturnedValue;
        }

        /// <summary>
        ///  Get Device configuration 
        /// </summary>
        /// <param name="a_pAgentConfig">Configuration of the device</param>
        /// <param name="a_DevicName">Device name</param>
        /// <param name="a_DeviceConfig">The configuration of the device</param>
        /// <returns>Return Error</returns>
        public static Error.Error GetDevicConfig(AgentConfig a_pAgentConfig, string a_DevicName, ref DeviceConfig a_DeviceConfig)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = new Error.Error();
            Dictionary<string, DeviceConfig> _ClassicDevicesList = null;
            try
            {
                // Only AgentDeviceName names are looked up, so proxy or non-removable devices
                // always get "not found" here.
                _ClassicDevicesList = new Dictionary<string, DeviceConfig>();
                BuildDevicesDirectory<BelveRex.AgentDeviceName>(a_pAgentConfig, _ClassicDevicesList);
                // This check passes for a known name even when the config file has no such device.
                // In that case a_DeviceConfig is set to null and success is returned.
                if (!(_ClassicDevicesList.ContainsKey(a_DevicName)))
                {
                    _Error.SetError(0, String.Format("Can not find Devic {0}, in the agent config file", a_DevicName));
                    Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
                }
                else
                {
                    a_DeviceConfig = _ClassicDevicesList[a_DevicName];
                }
            }
            catch (Exception _oException)
            {
                _Error.SetError(_oException);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        /// Set Enabled \ Disabled status on Device
        /// </summary>
        /// <param name="a_AgentConfig">Agent Configuration</param>
        /// <param name="a_DeviceConfig">Device Configuration</param>
        /// <param name="a_Status">Disabled is 0</param>
        /// <returns>Return Error</returns>
        public static Error.Error SetEnabledStatusOnDevice(AgentConfig a_AgentConfig, DeviceConfig a_DeviceConfig, int a_Status)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = new Error.Error();
            try
            {
                // In-memory change only. Nothing is flushed here, so the caller has to save the
                // config to keep the status.
                a_DeviceConfig.Enable = a_Status;
                if (a_DeviceConfig.DeviceHandlerList != null)
                {
                    foreach (DeviceHandlerConfig _DeviceHHandlerConfig in a_DeviceConfig.DeviceHandlerList)
                    {
                        // The status is written to both the device's handler reference and the
                        // top-level handler with the same name. If either one is left out, the two
                        // Enable values would disagree, which ReadFeatureState and
                        // GetHandlersEnableStatus would both see.
                        _DeviceHHandlerConfig.Enable = a_Status;
                        HandlerConfig _HandlerrConfig = null;
                        // A device handler that has no top-level handler of the same name is
                        // skipped without any log.
                        _HandlerrConfig = FindHandler(_DeviceHHandlerConfig.Name, a_AgentConfig);
                        if (_HandlerrConfig != null)
                        {
                            _HandlerrConfig.Enable = a_Status;
                        }
                    }
                }

            }
            catch (Exception _oException)
            {
                _Error.SetError(_oException);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        /// Get handlers enabled status 
        /// </summary>
        /// <param name="a_AgentConfig">Agent Configuration</param>
        /// <param name="a_DeviceConfig">Device Configuration</param>
        /// <param name="a_EnableStatusToCheck">The status to check</param>
        /// <param name="a_bNeedApplySettings">Check if it is nessary to apply the status</param>
        /// <returns>Return Error</returns>
        public static Error.Error GetHandlersEnableStatus(AgentConfig a_AgentConfig, DeviceConfig a_DeviceConfig, int a_EnableStatusToCheck, ref bool a_bNeedApplySettings)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error _Error = new Error.Error();
            try
            {
                if (a_DeviceConfig.DeviceHandlerList != null)
                {
                    foreach (DeviceHandlerConfig _DeviceHHandlerConfig in a_DeviceConfig.DeviceHandlerList)
                    {
                        HandlerConfig _HandlerrConfig = null;
                        _HandlerrConfig = FindHandler(_DeviceHHandlerConfig.Name, a_AgentConfig);
                        // Handlers that cannot be found are ignored, so a device whose handlers
                        // are all missing never asks for settings to be applied.
                        if (_HandlerrConfig != null)
                        {
                            if (_HandlerrConfig.Enable != a_EnableStatusToCheck)
                            {
                                // The flag is only ever set to true, never cleared, so the caller
                                // must set it to false before calling. The first mismatch is
                                // enough to stop the loop.
                                a_bNeedApplySettings = true;
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception _oException)
            {
                _Error.SetError(_oException);
                Log4cplus.ERROR_LogMessage(_Error.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return _Error;
        }

        /// <summary>
        /// Get the RDS name from AgentConfig
        /// </summary>
        /// <param name="a_AgentConfig">Agent Configuration</param>
        /// <returns>RDS Name</returns>
        public static string GetRdsName(AgentConfig a_AgentConfig)
        {
            string _RdsName = string.Empty;
            // An empty or null name from the config is replaced by a fixed display name. A null
            // m_AgentCommunication or m_oAgentHttpConfig throws, because this method has no catch.
            if (a_AgentConfig.m_AgentCommunication.m_oAgentHttpConfig.FenbeRexRdsName == null ||
                a_AgentConfig.m_AgentCommunication.m_oAgentHttpConfig.FenbeRexRdsName == string.Empty)
            {
                _RdsName = "FenbeRex Server";
            }
            else
            {
                _RdsName = a_AgentConfig.m_AgentCommunication.m_oAgentHttpConfig.FenbeRexRdsName;
            }
            return _RdsName;
        }

        /// <summary>
        /// Opens "AgentStartupProperty" and flag value to config file
        /// </summary>
        /// <param name="a_AgentConfig">Agent configuration</param>
        /// <param name="a_ValueForAgentPropertyValue">value for flagging if operation completed successfully</param>
        /// <param name="a_ValueForUpdateMassageToServerSuccessfullySent">flag value of sending succes operation massage to server</param>
        public static Error.Error SetAgentStartupProperty(AgentConfig a_AgentConfig, string a_ValueForAgentPropertyValue, string a_ValueForUpdateMassageToServerSuccessfullySent)
        {
            Error.Error _error = null;
            try
            {
                // The object created here is replaced at once. If SetPropertiesValues throws, the
                // returned Error stays this fresh, unset instance even though an exception was
                // logged.
                _error = new Error.Error();

                // Writes use the config's own flush target. Each successful write is flushed on
                // its own, so a failure in the second write still leaves the first value saved.
                _error = SetPropertiesValues(a_AgentConfig, "AgentStartupHandler",
                        "AgentStartupProperty", a_ValueForAgentPropertyValue);

                // The second flag is written only after the first one has succeeded.
                if (_error.Success)
                {
                    _error = SetPropertiesValues(a_AgentConfig, "AgentStartupHandler",
                        "UpdateMessageToServerSuccessfullySent", a_ValueForUpdateMassageToServerSuccessfullySent);

                    if (!_error.Success)
                    {
                        Log4cplus.ERROR_LogMessage(String.Format("Failed to set Properties {0} to value {1} in agent config file\n{2}",
                            "UpdateMessageToServerSuccessfullySent", a_ValueForUpdateMassageToServerSuccessfullySent, _error.BuildErrorReport()));
                    }
                }
                else
                {
                    Log4cplus.ERROR_LogMessage(String.Format("Failed to set Properties {0} to value {1} in agent config file\n{2}",
                        "AgentStartupProperty", a_ValueForAgentPropertyValue, _error.BuildErrorReport()));
                }
            }
            catch (Exception _exception)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Occurred exception: {0}\nThe stack trace: {1}", _exception.Message, _exception.StackTrace));
            }
            return _error;
        }

        /// <summary>
        /// Opens "AgentStartupProperty" and flag value and description of flag value to config file
        /// </summary>
        /// <param name="a_AgentConfig">Agent configuration</param>
        /// <param name="a_AgentConfigFilePath">pat of config file</param>
        /// <param name="a_ValueForAgentPropertyValue">value for flagging if operation completed successfully</param>
        /// <param name="a_ValueForUpdateMassageToServerSuccessfullySent">flag value of sending succes operation massage to server</param>
        /// <param name="a_Description">description of flag</param>
        public static Error.Error SetAgentStartupProperty(AgentConfig a_AgentConfig, string a_AgentConfigFilePath, string  a_ValueForAgentPropertyValue, string a_ValueForUpdateMassageToServerSuccessfullySent, string a_Description)
        {
            // This overload has no catch. Exceptions are already handled inside
            // SetPropertiesValues, but an exception from BuildErrorReport or from formatting here
            // would reach the caller.
            Error.Error _error = new Error.Error();
            
            // Same chain as the other overload, but writes go to a_AgentConfigFilePath and add a
            // description as a third step. Each step runs only if the one before it succeeded, and
            // earlier values stay saved if a later step fails.
            _error = SetPropertiesValues(a_AgentConfig, a_AgentConfigFilePath, "AgentStartupHandler",
                "AgentStartupProperty", a_ValueForAgentPropertyValue);

            if (_error.Success)
            {
                _error = SetPropertiesValues(a_AgentConfig, a_AgentConfigFilePath,
                    "AgentStartupHandler", "UpdateMessageToServerSuccessfullySent",
                    a_ValueForUpdateMassageToServerSuccessfullySent);

                if (_error.Success)
                {
                    _error = SetPropertiesValues(a_AgentConfig, a_AgentConfigFilePath,
                        "AgentStartupHandler", "AgentStartupPropertyDescription", a_Description);

                    if (!_error.Success)
                    {
                        Log4cplus.ERROR_LogMessage(String.Format("Failed to set Properties {0} to value {1} in agent config file\n{2}",
                            "AgentStartupPropertyDescription", a_Description, _error.BuildErrorReport()));
                    }
                }
                else
                {
                    Log4cplus.ERROR_LogMessage(String.Format("Failed to set Properties {0} to value {1} in agent config file\n{2}",
                        "UpdateMessageToServerSuccessfullySent", a_ValueForUpdateMassageToServerSuccessfullySent, _error.BuildErrorReport()));
                }
            }
            else
            {
                Log4cplus.ERROR_LogMessage(String.Format("Failed to set Properties {0} to value {1} in agent config file\n{2}",
                    "AgentStartupProperty", a_ValueForAgentPropertyValue, _error.BuildErrorReport()));
            }
            return _error;
        }
    }
}
