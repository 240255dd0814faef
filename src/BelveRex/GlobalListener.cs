using System;

namespace FenbeRex.BelveRex
{
    public class GlobalListener : IGlobalListener
    {
        public delegate Boolean StatusChangedSignature(Int64 lDeviceId, eSAHWEventID iOpcode, ref object pData);

        protected StatusChangedSignature m_StatusChangedHwEvent;

        /// <summary>
        /// Args must match StatusChangedSignature, in the order Int64, eSAHWEventID, object;
        /// otherwise DynamicInvoke throws. With several handlers only the last one's result is
        /// returned, and with none the result is false.
        /// </summary>
        public bool Invoke(object[] Args)
        {
            if (m_StatusChangedHwEvent != null)
            {
                return (bool)m_StatusChangedHwEvent.DynamicInvoke(Args);
            }

            return false;
        }

        #region CallBack Methods
        /// <summary>
        /// The Call Back Function to the Device where the device will now who to call on Device event
        /// </summary>
        public Delegate DelegateConnectCallbackHw2Device
        {
            get
            {
                return m_StatusChangedHwEvent;
            }
            set
            {
                // Adds a handler rather than replacing the existing ones. The value must be a
                // StatusChangedSignature, or the cast throws.
                m_StatusChangedHwEvent += (StatusChangedSignature)value;
            }
        }
        /// <summary>
        /// The Call Back Function to the Device where the device will now who to call on Device event
        /// </summary>        
        public Delegate DelegateRemoveCallbackHw2Device
        {
            get
            {
                return m_StatusChangedHwEvent;
            }
            set
            {
                // Removes one handler. Removing a handler that was never added leaves the list
                // unchanged.
                m_StatusChangedHwEvent -= (StatusChangedSignature)value;
            }
        }

        #endregion
    }
}
