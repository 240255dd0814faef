// Example: send the text given on the command line to the management server's agentmsg servlet through the
// library's post queue, and print the server's answer. Uses the shipped agent configuration
// (Configuration/AgentConfigurationFile.xml beside ZendaNex.dll), whose server is http://127.0.0.1:18080.
using System;
using System.Text;
using System.Threading;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Communication;

namespace SendAgentMessage
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string text = args.Length > 0 ? string.Join(" ", args) : "hello from the agent";
            AgentConfig config = CSingleton<AgentConfig>.CreateInstance();
            if (!config.LoadConf().Success)
            {
                Console.WriteLine("Could not load {0}", AgentConfig.GetFilePath());
                return 1;
            }

            PostToServerMsgQ queue = new PostToServerMsgQ();
            if (!queue.Init() || !queue.Start())
            {
                Console.WriteLine("Could not start the post queue");
                return 1;
            }

            bool sent = false;
            ManualResetEvent done = new ManualResetEvent(false);
            HwImplPostStructure message = new HwImplPostStructure();
            message.m_ServletName = ServletListDefinition.AGENT_MESSAGE_SERVLET;
            message.m_UrlTail = "?accountId=" + Uri.EscapeDataString(config.m_AgentCommunication.m_oAgentHttpConfig.Account);
            message.m_bPost = true;
            message.m_ContentType = "text/plain; charset=utf-8";
            message.m_HandlerData = Encoding.UTF8.GetBytes(text);
            message.m_ActionDescription = "example message";
            message.PostFinalizeOperationDelegate = (answer, success, sender) =>
            {
                Console.WriteLine(success ? "Server answered: " + answer : "Sending failed");
                sent = success;
                done.Set();
                return true;
            };
            queue.Enqueue(message);
            if (!done.WaitOne(120000))
            {
                Console.WriteLine("No answer: the agent is disabled in the configuration, or the server does not answer");
            }
            queue.Stop();
            return sent ? 0 : 1;
        }
    }
}
