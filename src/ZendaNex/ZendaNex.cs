/*
 * Declares the contract for a queue that takes buffers and posts them to a server, and a callback
 * type that receives a post's returned data, success flag and sender.
 */
using FenbeRex.BelveRex;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
using System.Security.Principal;
using System.ServiceProcess;

namespace FenbeRex.ZendaNex
{
    public interface IPostToServerMsgQ
    {
        bool Init();
        bool Start();
        bool Stop();
        /// <summary>
        /// The settings object is passed by ref, so an implementation may replace the caller's
        /// instance as well as change it.
        /// </summary>
        bool FlipServerCommunicationSettings(ref CurrentServerRDSConf pReadHttpConf);
        bool CheckAndCopyNewHttpServerUrl();
        bool PostToServer(HwImplPostStructure pDequeuedObj);
        bool Enqueue(object pBuffer);
    }

    public delegate bool PostFinalizeOperationDelegate(object ReturnedRefData, bool bWasPostSuccess, object a_Sender);
}
