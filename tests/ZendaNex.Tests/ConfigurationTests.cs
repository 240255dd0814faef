/*
 * Round-trips one handler property through the agent's shipped configuration file: loads it, sets
 * RcLauncherHandler's ConfirmRc to "N", then reads the value back through a second, freshly loaded
 * AgentConfig, so the change must reach the file and not only memory.
 */
using System.IO;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using Xunit;

namespace ZendaNex.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ShippedConfigKeepsAChangedHandlerProperty()
        {
            string path = AgentConfig.GetFilePath();
            string original = File.ReadAllText(path);
            try
            {
                AgentConfig config = new AgentConfig();
                Assert.True(config.LoadConf().Success);
                Assert.True(ConfigurationHelper.SetPropertiesValues(config, "RcLauncherHandler", "ConfirmRc", "N").Success);

                AgentConfig reloaded = new AgentConfig();
                Assert.True(reloaded.LoadConf().Success);
                string value = null;
                Assert.True(ConfigurationHelper.GetPropertiesValue(reloaded, "RcLauncherHandler", "ConfirmRc", ref value).Success);
                Assert.Equal("N", value);
            }
            finally
            {
                // Puts back the exact original text even when an assertion throws, so the shipped
                // file leaves the test unchanged.
                File.WriteAllText(path, original);
            }
        }
    }
}
