/*
 * Drives FeatureDevicePackManagerEngine against a throwaway install folder: each test writes an
 * AgentUpdateParameters command file, has the engine analyse it into a required action and report
 * parameters, optionally applies it, and reloads the folder's config to check device enable flags.
 * WritePack turns space-separated shorthand into the command XML, and AssertDevices compares
 * "Name=flag" pairs with the reloaded config. Each engine is initialised with the folder's loaded
 * config and root before any analysis.
 */
using System;
using System.IO;
using FenbeRex.ZendaNex.AgentConfiguration;
using Xunit;
using Action = FenbeRex.ZendaNex.AgentConfiguration.FeatureDevicePackManagerEngine.RequiredAgentActionAfterFeatureChange;

namespace ZendaNex.Tests
{
    public class FeaturePackTests
    {
        /// <summary>
        /// Operations are space-separated names, each wrapped in its own RequiredAgentOperation,
        /// and the word Item yields an empty SelectFeatureOperation; devices are space-separated
        /// Name=Enable pairs, e.g. "Inventory=0 HotKey=1" gives two Device elements, and a pair
        /// without '=' throws at index 1.
        /// </summary>
        private static string WritePack(AgentConfigFolder a_Folder, string a_Operations, string a_Devices, int a_Uninstall, int a_Generate)
        {
            string operations = string.Empty;
            foreach (string operation in a_Operations.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                operations += string.Format("<RequiredAgentOperation><SelectFeatureOperation>{0}</SelectFeatureOperation></RequiredAgentOperation>", operation == "Item" ? "" : operation);
            }
            string devices = string.Empty;
            foreach (string device in a_Devices.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                devices += string.Format("<Device Name=\"{0}\" Enable=\"{1}\" />", device.Split('=')[0], device.Split('=')[1]);
            }
            // The command file sits at a fixed name in the folder root, so each call overwrites
            // the previous pack.
            string path = Path.Combine(a_Folder.Root, "AgentUpdateParameters.xml");
            File.WriteAllText(path, string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><AgentUpdateParameters><FeaturesPack>{0}</FeaturesPack>{1}<Uninstall>{2}</Uninstall>" +
                "<ReportProgressURL><ReportURL>http://127.0.0.1/report</ReportURL><ProxyAddress /><ProxyPort /></ReportProgressURL><GeneratePackStateFile>{3}</GeneratePackStateFile></AgentUpdateParameters>",
                devices, operations, a_Uninstall, a_Generate));
            return path;
        }

        /// <summary>
        /// Splits on single spaces without dropping empties, so the expected string must not have
        /// doubled or trailing spaces; "Inventory=0" passes only if DeviceEnable prints as 0.
        /// </summary>
        private static void AssertDevices(AgentConfig a_Config, string a_Expected)
        {
            foreach (string device in a_Expected.Split(' '))
            {
                Assert.Equal(device, device.Split('=')[0] + "=" + AgentConfigFolder.DeviceEnable(a_Config, device.Split('=')[0]));
            }
        }

        [Fact]
        public void CommandFileIsAnalysedAndAppliedToTheInstallFolder()
        {
            using (AgentConfigFolder folder = new AgentConfigFolder("<FirstTime>Y</FirstTime>", "<FirstTime>N</FirstTime>"))
            {
                FeatureDevicePackManagerEngine engine = new FeatureDevicePackManagerEngine();
                Assert.True(engine.Init(folder.Load(), folder.Root).Success);
                bool enabled = false;
                // Before any pack is analysed, no proxy-patch device counts as enabled.
                Assert.True(engine.CheckIfAtLeastOneEnabledDeviceInFeaturePack(ConfigurationHelper.eBuildDevicesListOptions.eProxyPatchManagement, ref enabled).Success);
                Assert.False(enabled);

                Action action = Action.eNoAction;
                ReportProgressParameters progress = null;
                // AddClassic plus an empty operation with Inventory disabled analyses to
                // eRestartWorker, exposes the report URL, and afterwards the classic devices count
                // as enabled.
                Assert.True(engine.AnalysisAgentUpdateModuleParamSchema(WritePack(folder, "AddClassic Item", "Inventory=0", 0, 0), ref action, ref progress));
                Assert.Equal(Action.eRestartWorker, action);
                Assert.Equal("http://127.0.0.1/report", progress.ReportURL);
                Assert.True(engine.CheckIfAtLeastOneEnabledDeviceInFeaturePack(ConfigurationHelper.eBuildDevicesListOptions.eClassicDevices, ref enabled).Success);
                Assert.True(enabled);

                Assert.True(engine.ApplyDeviceInConfig(action, progress));
                AgentConfig applied = folder.Load();
                // Inventory keeps the pack's 0, HotKey is on and ProxyPatchManagement is off in
                // the written config.
                AssertDevices(applied, "Inventory=0 HotKey=1 ProxyPatchManagement=0");
                // The applied config also reads FirstTime Y and has the HTTP channel enabled.
                Assert.Equal("Y", applied.m_AgentCommunication.m_oAgentSettingsConfig.FirstTime);
                Assert.Equal(1, applied.m_AgentCommunication.m_oAgentHttpConfig.Enable);
            }
        }

        // Operations whose apply step would remove the classic or relay footprint (RemoveClassic or
        // RemoveP.GFI ending in eRestartWorker) are only analysed; their apply is left to the cleanup tests.
        [Theory]
        [InlineData("AddP.GFI", "", 0, 0, true, Action.eRestartWorker, "ProxyPatchManagement=1 Inventory=1")]
        [InlineData("RemoveClassic", "", 0, 0, true, Action.eRestartWorker, null)]
        [InlineData("RemoveP.GFI", "", 0, 0, true, Action.eRestartWorker, null)]
        [InlineData("ForceUninstall", "", 0, 1, true, Action.eForceUnInstallAgent, "Inventory=0 ProxyPatchManagement=0 PackManagement=0")]
        [InlineData("Item", "Inventory=0 ProxyPatchManagement=1 TeamViewer=1 NoSuchDevice=1", 0, 0, true, Action.eNoAction, "Inventory=0 ProxyPatchManagement=1 HotKey=1")]
        [InlineData("Item", "", 0, 0, true, Action.eNoAction, "Inventory=1 ProxyPatchManagement=0")]
        [InlineData("AddClassic", "", 1, 0, true, Action.eRestartWorker, null)]
        [InlineData("RemoveClassic RemoveP.GFI", "", 1, 0, true, Action.eUnInstallAgent, "Inventory=0 HotKey=0 ProxyPatchManagement=0 PackManagement=1")]
        [InlineData("RemoveClassic AddP.GFI", "", 1, 0, true, Action.eRestartWorker, null)]
        [InlineData("AddClassic", "", 1, 1, true, Action.eGeneratePackStateFile, "Inventory=1")]
        [InlineData("", "Inventory=0", 1, 1, false, Action.eNoAction, null)]
        public void EachOperationSetsTheActionAndTheDevices(string a_Operations, string a_Devices, int a_Uninstall, int a_Generate,
            bool a_Analysed, Action a_Expected, string a_After)
        {
            // A null a_After stops after analysis; otherwise the action is applied and the listed
            // devices checked. E.g. an empty operation with "Inventory=0 ProxyPatchManagement=1
            // TeamViewer=1 NoSuchDevice=1" gives eNoAction and still applies Inventory off and
            // ProxyPatchManagement on despite the unknown name; no operations with uninstall and
            // generate both on is the one case analysis rejects.
            using (AgentConfigFolder folder = new AgentConfigFolder())
            {
                FeatureDevicePackManagerEngine engine = new FeatureDevicePackManagerEngine();
                // Unlike the other tests, the Init result is not asserted here.
                engine.Init(folder.Load(), folder.Root);
                Action action = Action.eNoAction;
                ReportProgressParameters progress = null;
                Assert.Equal(a_Analysed, engine.AnalysisAgentUpdateModuleParamSchema(WritePack(folder, a_Operations, a_Devices, a_Uninstall, a_Generate), ref action, ref progress));
                Assert.Equal(a_Expected, action);
                if (a_After != null)
                {
                    Assert.True(engine.ApplyDeviceInConfig(action, progress));
                    AssertDevices(folder.Load(), a_After);
                }
            }
        }

        [Fact]
        public void ClassicFixIsWrittenToTheInstallFolder()
        {
            // The shipped config is saved so the finally block can restore it whatever the steps
            // did.
            string shippedPath = AgentConfig.GetFilePath();
            string shipped = File.ReadAllText(shippedPath);
            try
            {
                using (AgentConfigFolder folder = new AgentConfigFolder("<Device Name=\"Inventory\" Enable=\"1\">", "<Device Name=\"Inventory\" Enable=\"0\">"))
                {
                    // a pack that adds the classic devices again keeps the agent
                    FeatureDevicePackManagerEngine adding = new FeatureDevicePackManagerEngine();
                    adding.Init(folder.Load(), folder.Root);
                    Action action = Action.eNoAction;
                    ReportProgressParameters progress = null;
                    // AddClassic with uninstall on still analyses to eRestartWorker rather than an
                    // uninstall action.
                    Assert.True(adding.AnalysisAgentUpdateModuleParamSchema(WritePack(folder, "AddClassic", "", 1, 0), ref action, ref progress));
                    Assert.Equal(Action.eRestartWorker, action);

                    // A second engine on the reloaded folder finds no classic device enabled,
                    // while the folder's config shows DynamicConfiguration and SendAgentLogFiles
                    // off and HotKey on.
                    FeatureDevicePackManagerEngine engine = new FeatureDevicePackManagerEngine();
                    engine.Init(folder.Load(), folder.Root);
                    bool enabled = true;
                    Assert.True(engine.CheckIfAtLeastOneEnabledDeviceInFeaturePack(ConfigurationHelper.eBuildDevicesListOptions.eClassicDevices, ref enabled).Success);
                    Assert.False(enabled);
                    AssertDevices(folder.Load(), "DynamicConfiguration=0 SendAgentLogFiles=0 HotKey=1");
                    // The shipped config outside the folder must stay byte-for-byte as it was.
                    Assert.Equal(shipped, File.ReadAllText(shippedPath));
                }
            }
            finally
            {
                File.WriteAllText(shippedPath, shipped);
            }
        }
    }
}
