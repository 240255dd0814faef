namespace FenbeRex.ZendaNex
{
    /// <summary>
    /// Result codes shared with the native side.
    /// </summary>
    public class ZendaNexConstants
    {
        /// <summary>
        /// A Win32 BOOL as an enumeration.
        /// </summary>
        public enum BooleanResultCodeE
        {
            FalseC = 0,
            TrueC = 1
        }

        /// <summary>
        /// Result of a remote command.
        /// </summary>
        public enum RemoteCommandResultCodeE
        {
            RemoteCommandErrorC = -1
        }
    }
}
