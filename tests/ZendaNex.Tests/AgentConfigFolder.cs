using System;
using System.IO;
using FenbeRex.ZendaNex.AgentConfiguration;
using Xunit;

namespace ZendaNex.Tests
{
    /// <summary>
    /// A temporary agent install folder holding Configuration\AgentConfigurationFile.xml, written
    /// from the shipped config with the given (old, new) text replacements.
    /// </summary>
    internal sealed class AgentConfigFolder : IDisposable
    {
        public readonly string Root;
        public readonly string ConfigPath;

        public AgentConfigFolder(params string[] a_Replacements)
        {
            Root = Path.Combine(Path.GetTempPath(), "zendanex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "Configuration"));
            ConfigPath = Path.Combine(Root, "Configuration", "AgentConfigurationFile.xml");
            string text = File.ReadAllText(AgentConfig.GetFilePath());
            for (int i = 0; i + 1 < a_Replacements.Length; i += 2)
            {
                Assert.Contains(a_Replacements[i], text);
                text = text.Replace(a_Replacements[i], a_Replacements[i + 1]);
            }
            File.WriteAllText(ConfigPath, text);
        }

        public AgentConfig Load()
        {
            AgentConfig config = new AgentConfig();
            Assert.True(config.LoadConf(ConfigPath).Success);
            return config;
        }

        public static int DeviceEnable(AgentConfig a_Config, string a_Name)
        {
            return a_Config.Devices.Find(d => d.Name == a_Name).Enable;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
