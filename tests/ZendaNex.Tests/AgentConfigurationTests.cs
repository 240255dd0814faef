using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using Xunit;

namespace ZendaNex.Tests
{
    public class AgentConfigurationTests
    {
        [Fact]
        public void ConfigFlushedToAGivenPathLoadsBack()
        {
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                AgentConfig config = folder.Load();
                config.m_AgentCommunication.m_oAgentHttpConfig.FenbeRexRdsName = "Relay 2";
                config.Devices.Find(d => d.Name == "HotKey").Enable = 0;
                string copy = Path.Combine(folder.Root, "copy.xml");
                Assert.True(config.FlushConfig(copy).Success);

                AgentConfig reloaded = new AgentConfig();
                Assert.True(reloaded.LoadConf(copy).Success);
                Assert.Equal("Relay 2", ConfigurationHelper.GetRdsName(reloaded));
                Assert.Equal(0, AgentConfigFolder.DeviceEnable(reloaded, "HotKey"));
                Assert.Equal(config.Handlers.Count, reloaded.Handlers.Count);
            }
        }

        [Fact]
        public void MutexAbandonedByItsOwnerIsTakenAndReleased()
        {
            const string name = @"Global\FenbeRexAgentConfigurationFileMutex";
            Thread owner = new Thread(() => new Mutex(false, name).WaitOne());
            owner.Start();
            owner.Join();
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                Assert.True(new AgentConfig().LoadConf(folder.ConfigPath).Success);
            }
            bool free = false;
            Thread other = new Thread(() => { using (Mutex mutex = new Mutex(false, name)) { free = mutex.WaitOne(0); if (free) mutex.ReleaseMutex(); } });
            other.Start();
            other.Join();
            Assert.True(free);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<AgentConfig><Devices>")]
        [InlineData("<Other/>")]
        public void LoadingAMissingOrBrokenFileFails(string a_Content)
        {
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                string path = Path.Combine(folder.Root, "broken.xml");
                if (a_Content != null)
                {
                    File.WriteAllText(path, a_Content);
                }
                Assert.False(new AgentConfig().LoadConf(path).Success);
            }
        }

        [Fact]
        public void HandlerPropertySetToAPathIsReadBack()
        {
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                AgentConfig config = folder.Load();
                Assert.True(ConfigurationHelper.SetPropertiesValues(config, folder.ConfigPath, "RcLauncherHandler", "CONFIRMRC", "N").Success);
                Assert.True(ConfigurationHelper.SetPropertiesValues(config, folder.ConfigPath, "RcLauncherHandler", "RetryCount", "42").Success);

                AgentConfig reloaded = folder.Load();
                string value = null;
                Assert.True(ConfigurationHelper.GetPropertiesValue(reloaded, "RcLauncherHandler", "ConfirmRc", ref value).Success);
                Assert.Equal("N", value);
                Assert.Equal(42, ConfigurationHelper.GetPropertiesValueAsNumber(reloaded, "RcLauncherHandler", "retrycount", 7));
                // the existing property keeps its spelling, the new one is added once
                Assert.Equal(new[] { "ConfirmRc", "RetryCount" }, ConfigurationHelper.FindHandler("RcLauncherHandler", reloaded).HandlerPropertyList.ConvertAll(p => p.Name));
            }
        }

        [Fact]
        public void MissingHandlerOrPropertyIsReported()
        {
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                AgentConfig config = folder.Load();
                string value = "old";
                Assert.False(ConfigurationHelper.GetPropertiesValue(config, "NoSuchHandler", "ConfirmRc", ref value).Success);
                Assert.False(ConfigurationHelper.GetPropertiesValue(config, "rclauncherhandler", "ConfirmRc", ref value).Success);
                Assert.True(ConfigurationHelper.GetPropertiesValue(config, "RcLauncherHandler", "NoSuchKey", ref value).Success);
                Assert.Null(value);
                Assert.False(ConfigurationHelper.SetPropertiesValues(config, "NoSuchHandler", "Key", "1").Success);
                Assert.Equal(eSAEnumerationsError.SAHW_ERR_CANT_FIND_HANDLER,
                    ConfigurationHelper.SetPropertiesValues(config, folder.ConfigPath, "NoSuchHandler", "Key", "1").FenbeRexError);

                // the number reader falls back to the default for a missing handler or key and an unparsable value
                Assert.Equal(7, ConfigurationHelper.GetPropertiesValueAsNumber(config, "NoSuchHandler", "ShortcutKeyValue", 7));
                Assert.Equal(7, ConfigurationHelper.GetPropertiesValueAsNumber(config, "ShortcutHandler", "NoSuchKey", 7));
                Assert.Equal(7, ConfigurationHelper.GetPropertiesValueAsNumber(config, "ShortcutHandler", "SubmitSRShortcut", 7));
            }
        }

        [Theory]
        [InlineData("HotKey", "ShortcutHandler", true, true)]
        [InlineData("hotkey", "ShortcutHandler", true, true)]
        [InlineData("CredentialProviders", "NoSuchHandler", true, false)]
        [InlineData("Inventory", "CredentialProviderHandler", true, false)]
        [InlineData("HotKey", "NoSuchHandler", false, false)]
        [InlineData("NoSuchDevice", "ShortcutHandler", false, false)]
        public void FeatureStateNeedsDeviceAndHandlerEnabled(string a_Device, string a_Handler, bool a_Success, bool a_Enabled)
        {
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                bool enabled = !a_Enabled;
                Assert.Equal(a_Success, ConfigurationHelper.ReadFeatureState(folder.Load(), a_Device, a_Handler, ref enabled).Success);
                Assert.Equal(a_Enabled, enabled);
            }
        }

        [Fact]
        public void DevicesAreListedByGroupAndSwitchedWithTheirHandlers()
        {
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                AgentConfig config = folder.Load();
                Dictionary<string, DeviceConfig> classic = null, proxy = null, all = null;
                ConfigurationHelper.GetDevicesConfig(ConfigurationHelper.eBuildDevicesListOptions.eClassicDevices, config, ref classic);
                ConfigurationHelper.GetDevicesConfig(ConfigurationHelper.eBuildDevicesListOptions.eProxyPatchManagement, config, ref proxy);
                ConfigurationHelper.GetDevicesConfig(ConfigurationHelper.eBuildDevicesListOptions.eAllDevices, config, ref all);
                Assert.Equal(typeof(AgentDeviceName).GetFields().Length, classic.Count);
                Assert.NotNull(classic["HotKey"]);
                Assert.Null(classic["TeamViewer"]);
                Assert.Equal(new[] { "ProxyPatchManagement" }, proxy.Keys);
                Assert.Equal(classic.Count + 2, all.Count);
                Assert.NotNull(all["PackManagement"]);

                DeviceConfig device = null;
                Assert.False(ConfigurationHelper.GetDevicConfig(config, "ProxyPatchManagement", ref device).Success);
                Assert.True(ConfigurationHelper.GetDevicConfig(config, "HotKey", ref device).Success);

                bool needApply = false;
                Assert.True(ConfigurationHelper.GetHandlersEnableStatus(config, device, 1, ref needApply).Success);
                Assert.False(needApply);
                Assert.True(ConfigurationHelper.SetEnabledStatusOnDevice(config, device, 0).Success);
                Assert.Equal(0, device.Enable);
                Assert.Equal(0, ConfigurationHelper.FindHandler("ShortcutHandler", config).Enable);
                Assert.True(ConfigurationHelper.GetHandlersEnableStatus(config, device, 1, ref needApply).Success);
                Assert.True(needApply);
            }
        }

        [Theory]
        [InlineData("<FenbeRexRdsName>Local Relay</FenbeRexRdsName>", "Local Relay")]
        [InlineData("<FenbeRexRdsName></FenbeRexRdsName>", "FenbeRex Server")]
        public void RelayNameFallsBackToTheServer(string a_Element, string a_Expected)
        {
            using (AgentConfigFolder folder = new AgentConfigFolder("<FenbeRexRdsName>Local Relay</FenbeRexRdsName>", a_Element))
            {
                Assert.Equal(a_Expected, ConfigurationHelper.GetRdsName(folder.Load()));
            }
        }

        [Fact]
        public void PatchOperationStartTimeIsSavedAndReadBack()
        {
            string path = AgentConfig.GetFilePath();
            string original = File.ReadAllText(path);
            AgentConfig singleton = CSingleton<AgentConfig>.CreateInstance();
            try
            {
                Assert.True(singleton.LoadConf().Success);
                DateTime start = new DateTime(2024, 3, 5, 14, 7, 9);
                Assert.True(ConfigurationHelper.SaveStartDateTimeOfCurrentOperation(ePatchMgmtOperationType.PATCH_MGMT_SCAN_OPERATION, start).Success);

                bool indicated = false;
                DateTime read = DateTime.MinValue;
                Assert.True(ConfigurationHelper.ReadTimeFormatFromConfiguration(ref indicated, "LastScheduleScanTime", ref read).Success);
                Assert.True(indicated);
                Assert.Equal(start, read);
                Assert.True(ConfigurationHelper.ReadTimeFormatFromConfiguration(ref indicated, "LastScheduleRemediateTime", ref read).Success);
                Assert.False(indicated);
            }
            finally
            {
                File.WriteAllText(path, original);
                singleton.LoadConf();
            }
        }

        private static string Import(AgentConfig a_Config, ref bool a_Success)
        {
            string account = null, serial = null, url = null, proxy = null, shortcut = null, icon = null, relay = null;
            int port = -1, hotKey = -1, interval = -1, logLevel = -1;
            bool allowRc = false, allowSr = false, confirmRc = false, ps = true, firstTime = false, random = false;
            a_Success = ImportAgentSettingUtilities.ImportAgentSetting(a_Config, ref account, ref serial, ref url, ref proxy, ref port,
                ref hotKey, ref interval, ref logLevel, ref shortcut, ref allowRc, ref allowSr, ref confirmRc, ref ps, ref firstTime,
                ref random, ref icon, ref relay).Success;
            return string.Join("|", account, serial, url, proxy, port, hotKey, interval, logLevel, shortcut, allowRc, allowSr,
                confirmRc, ps, firstTime, random, icon, relay);
        }

        [Fact]
        public void AgentSettingsAreImportedFromALoadedConfig()
        {
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                bool success = false;
                string imported = Import(folder.Load(), ref success);
                Assert.True(success);
                Assert.Equal("ACCOUNT-1|SERIAL-1|http://127.0.0.1:18080||0|122|60|3|FenbeRex|True|True|True|False|True|True|FenbeRex.ico|", imported);
            }
        }

        [Theory]
        [InlineData(true, "18080||0|", "<FenbeRexServerProxyURL></FenbeRexServerProxyURL>", "<FenbeRexServerProxyURL>NONE</FenbeRexServerProxyURL>")]
        [InlineData(true, "|True|True|True|False|", "<Device Name=\"HotKey\"", "<Device Name=\"F11\"")]
        [InlineData(true, "|True|True|False|False|", "<property Name=\"ConfirmRc\" value=\"Y\" />", "<property Name=\"ConfirmRc\" value=\"no\" />")]
        [InlineData(true, "|True|True|True|True|", "<Device Name=\"CredentialProviders\" Enable=\"0\">", "<Device Name=\"CredentialProviders\" Enable=\"1\">",
            "<Handler Name=\"CredentialProviderHandler\" Enable=\"0\">", "<Handler Name=\"CredentialProviderHandler\" Enable=\"1\">", "value=\"uninstall\"", "value=\"install\"")]
        [InlineData(false, null, "<property Name=\"ConfirmRc\" value=\"Y\" />", "")]
        [InlineData(false, null, "<property Name=\"ShortcutKeyValue\" value=\"122\" />", "<property Name=\"ShortcutKeyValue\" value=\"F11\" />")]
        [InlineData(false, null, "<Device Name=\"RcLauncher\"", "<Device Name=\"Other\"")]
        [InlineData(false, null, "type=\"random\"", "")]
        public void ImportFollowsTheConfigRules(bool a_Success, string a_Part, params string[] a_Replacements)
        {
            using (AgentConfigFolder folder = new AgentConfigFolder(a_Replacements))
            {
                bool success = !a_Success;
                string imported = Import(folder.Load(), ref success);
                Assert.Equal(a_Success, success);
                if (a_Part != null)
                {
                    Assert.Contains(a_Part, imported);
                }
            }
        }
    }
}
