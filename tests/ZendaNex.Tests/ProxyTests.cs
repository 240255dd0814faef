/*
 * Tests proxy support in the HTTP helpers against a local proxy and a local HTTP server. Proxy
 * passwords are stored encrypted in NetworkParameters and decrypted when the proxy object is
 * built, so the local proxy records each request line together with the plain credentials it
 * received. The configuration is reloaded before and after every test because one test changes the
 * HTTP timeout.
 */
using System;
using System.Net;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Communication;
using Xunit;

namespace ZendaNex.Tests
{
    public class ProxyTests : IDisposable
    {
        private readonly LocalProxy m_Proxy = new LocalProxy();
        private readonly ExamineProxyAvailabilityHelper m_Helper = new ExamineProxyAvailabilityHelper();

        public ProxyTests()
        {
            TestConfig.Reload();
        }

        public void Dispose()
        {
            m_Proxy.Dispose();
            TestConfig.Reload();
        }

        [Fact]
        public void RequestAndProbeGoThroughTheProxyBuiltFromNetworkParameters()
        {
            string encrypted = null;
            // NetworkParameters takes the encrypted form. The proxy's log later shows the plain
            // "pa55 word", so the request path decrypted it.
            Assert.True(m_Helper.EncryptProxyPassword("pa55 word", ref encrypted).Success);
            NetworkParameters parameters = new NetworkParameters { ProxyAddress = "127.0.0.1", ProxyPort = m_Proxy.Port, ProxyUserName = "agent", ProxyPassword = encrypted };
            string answer = null;
            // The reserved .invalid domain never resolves, so the "via proxy" answer can only come
            // from the local proxy.
            Assert.True(new HttpGetAndPostMethods().GetRequest("http://example.invalid/agentmsg?x=1", parameters, ref answer).Success);
            Assert.Equal("via proxy", answer);

            bool available = false;
            // The availability probe takes the plain password, not the encrypted one.
            Assert.True(m_Helper.ExamineProxyAvailability("127.0.0.1", m_Proxy.Port, "agent", "pa55 word", "http://example.invalid/index.txt", ref available).Success);
            Assert.True(available);
            Assert.Equal(new[] { "GET http://example.invalid/agentmsg?x=1 agent:pa55 word", "GET http://example.invalid/index.txt agent:pa55 word" }, m_Proxy.Requests);
            // Probing a port with no proxy still returns success; unavailability is reported only
            // through the ref flag.
            Assert.True(m_Helper.ExamineProxyAvailability("127.0.0.1", LocalHttpServer.FreePort(), "agent", "pa55 word", "http://example.invalid/index.txt", ref available).Success);
            Assert.False(available);
        }

        /// <summary>
        /// More requests than the per-host connection limit (2) all reach the server only if each failed one is closed.
        /// </summary>
        [Fact]
        public void AnswersOtherThan200FailAndFreeTheConnection()
        {
            using (LocalHttpServer server = new LocalHttpServer())
            {
                server.Handler = (ctx, line) => LocalHttpServer.Answer(ctx, 202, "accepted");
                // The short timeout means a request waiting on an unreleased connection fails
                // quickly instead of hanging the test.
                TestConfig.Load(server.Url, server.Url).HttpTimeOut = 3000;
                string answer = null;
                for (int i = 0; i < 3; i++)
                {
                    Assert.False(new HttpGetAndPostMethods().GetRequest(server.Url + "/agentmsg", new NetworkParameters(), ref answer).Success);
                    Assert.False(new HttpGetAndPostMethods().PostToServer(server.Url + "/agentmsg", new NetworkParameters(), "text/plain", new byte[] { 65 }, ref answer).Success);
                }
                // Three rounds of one GET and one POST give six requests, three times the limit of
                // 2, and every one must reach the server.
                Assert.Equal(6, server.Requests.Length);
            }
        }

        [Fact]
        public void EncryptedProxyPasswordDecryptsToItself()
        {
            string encrypted = null;
            string decrypted = null;
            // The non-ASCII characters check that the encrypt and decrypt round trip keeps the
            // text intact.
            Assert.True(m_Helper.EncryptProxyPassword("pä55 wörd", ref encrypted).Success);
            Assert.True(m_Helper.DecryptProxyPassword(encrypted, ref decrypted).Success);
            Assert.Equal("pä55 wörd", decrypted);
        }

        /// <summary>
        /// Port 0 or an empty address means no proxy and still succeeds, while a password that
        /// fails to decrypt makes the call fail. No case produces a proxy object.
        /// </summary>
        [Theory]
        [InlineData(0, "127.0.0.1", "", true)]
        [InlineData(8080, "", "", true)]
        [InlineData(8080, "127.0.0.1", "not base64!", false)]
        public void NoProxyWithoutPortOrAddressOrWithAPasswordThatDoesNotDecrypt(int port, string address, string password, bool success)
        {
            NetworkParameters parameters = new NetworkParameters { ProxyAddress = address, ProxyPort = port, ProxyUserName = "agent", ProxyPassword = password };
            IWebProxy proxy = null;
            Assert.Equal(success, m_Helper.BuildProxyObjectHelper(parameters, ref proxy).Success);
            Assert.Null(proxy);
        }
    }
}
