/*
 * Delegate type for handlers that take one received byte array.
 */
using FenbeRex.ZendaNex.Error;

namespace FenbeRex.ZendaNex.UnmanagedInterface.NamePipeAsynchronousWrapper
{
    public delegate void OnBufferReceived(byte[] a_Buffer);
}
