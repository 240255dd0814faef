using System;

namespace FenbeRex.BelveRex
{
    /// <summary>
    /// IGlobalListener Interface. Should Be implemented By Global Listener may be overloaded with more arguments
    /// </summary>
    public interface IGlobalListener
    {
        /// <summary>
        /// get or set operation , connect Callback Function
        /// </summary>
        System.Delegate DelegateConnectCallbackHw2Device { get; set; }
        /// <summary>
        /// Invoke the connectCallbackfunction
        /// </summary>
        /// <param name="Args">Arguments for the callback</param>
        /// <returns>true if succeeded, else will return false</returns>
        bool Invoke(object[] Args);
    }
}
