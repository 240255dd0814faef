using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using FenbeRex.ZendaNex;
using FenbeRex.ZendaNex.UnmanagedInterface;


namespace FenbeRex.ZendaNex.UnmanagedInterface.NamePipeAsynchronousWrapper
{
    /// <summary>
    /// this class is an asynchronous wrapper to the unmanaged name pipe utility
    /// </summary>
    public class NamePipeAsynchronousWrapper : IDisposable
    {

        #region constractor destroctors

        public NamePipeAsynchronousWrapper()
        {

            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        //class destractor - called automatic by the GC
        ~NamePipeAsynchronousWrapper()
        {

            Log4cplus.DEBUG_LogMessage("Enter");

            Dispose();

            Log4cplus.DEBUG_LogMessage("Leave");

        }

        #endregion

        #region Public methods

        /// <summary>
        /// this function initialize the object
        /// </summary>
        /// <param name="a_PipeName">pipe name</param>
        /// <returns>Error object</returns>
        public Error.Error Init(String a_PipeName)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            // Init overwrites the returned Error with each step's result, so the caller gets the
            // first failing step's error, or success only when both the library load and the
            // object creation succeed.
            Error.Error l_Error = new Error.Error();

            try
            {
                //asign the pipe name to the data member
                m_PipeName = a_PipeName;

                //init the name pipe handle to null
                m_NamePipeHandle = IntPtr.Zero;

                //init the name pipe stream to null
                m_NamePipeStream = null;

                //create the Unmanaged NamePipe object
                m_UnmanagedNamePipeUtility = new UnmanagedNamePipeUtility();

                
                l_Error = m_UnmanagedNamePipeUtility.Init();

                if (l_Error.Success == false)
                {

                    Log4cplus.ERROR_LogMessage("Failed to load unmanaged name pipe utility library");

                }
                else
                {

                    // The unmanaged pipe object is created only after the library loads, so
                    // m_PipeObject stays zero if Init fails and Dispose then skips
                    // ReleaseResources.
                    l_Error = m_UnmanagedNamePipeUtility.CreateNamePipeUnmanagedObject(ref m_PipeObject);

                    if (l_Error.Success == false)
                    {

                        Log4cplus.ERROR_LogMessage("Failed to create name pipe unmanaged object");


                    }
                }



            }
            catch (Exception l_Exception)
            {

                //set exception message to  the Error object
                l_Error.SetError(l_Exception);

                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            //return the error object
            return l_Error;
        }

        /// <summary>
        /// this function connect the pipe server
        /// </summary>
        /// <returns>Error object</returns>
        public Error.Error ConnectToPipeServer()
        {

            Log4cplus.DEBUG_LogMessage("Enter");

            
            SafeFileHandle l_SafeFileHandle = null;

            //create an Error object
            Error.Error l_Error = new Error.Error();

            try
            {
              
                // The 20u argument is passed through unchanged to the unmanaged connect call,
                // which decides its meaning.
                l_Error = m_UnmanagedNamePipeUtility.ConnectToPipeServer(m_PipeObject, m_PipeName, 20u);
                
                if (l_Error.Success == false)
                {

                    Log4cplus.ERROR_LogMessage(String.Format("Failed to Connect To Pipe Server {0}", m_PipeName));

                }
                else
                {

                    // The handle is still owned by the unmanaged pipe object: ownsHandle is false,
                    // so closing the FileStream never closes it, and ReleaseResources in Dispose
                    // does that.
                    m_NamePipeHandle = m_UnmanagedNamePipeUtility.GetNamePipeHandle(m_PipeObject);
                
                    l_SafeFileHandle = new SafeFileHandle(m_NamePipeHandle, false);

                    // The last argument opens the stream for asynchronous I/O, which BeginRead in
                    // StartReadFromPipe relies on; 2048 is the stream's internal buffer size.
                    m_NamePipeStream = new FileStream(l_SafeFileHandle, FileAccess.ReadWrite, 2048, true);

                }



            }
            catch (Exception e)
            {

                l_Error.SetError(e);

                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());

            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return l_Error;
        }


        /// <summary>
        /// this function wait for connection from a client
        /// </summary>
        /// <returns>true on success false otherwise</returns>
        public bool WaitForConnection()
        {
            
            Log4cplus.DEBUG_LogMessage("Enter");

            //create error object
            Error.Error l_Error = new Error.Error();

            //set the function return value
            bool l_fRes = true;

            //declare safe file handle
            SafeFileHandle l_SafeFileHandle = null;

            try
            {
               
                // Server side: the pipe is created first and only then waited on, so a client can
                // connect only after CreatePipe succeeds.
                l_Error = m_UnmanagedNamePipeUtility.CreatePipe(m_PipeObject, m_PipeName, false);

                if (l_Error.Success == false)
                {
                    l_fRes = false;

                    Log4cplus.ERROR_LogMessage(String.Format("Error: Failed to create pipe server {0}", m_PipeName));

                }
                else
                {

                    l_Error = m_UnmanagedNamePipeUtility.WaitForConnection(m_PipeObject);

                    if (l_Error.Success == false)
                    {
                        l_fRes = false;

                        Log4cplus.ERROR_LogMessage(String.Format("Error: Failed to Wait For Connection on pipe {0}", m_PipeName));

                    }
                    else
                    {

                        m_NamePipeHandle = m_UnmanagedNamePipeUtility.GetNamePipeHandle(m_PipeObject);

                        l_SafeFileHandle = new SafeFileHandle(m_NamePipeHandle, false);


                        m_NamePipeStream = new FileStream(l_SafeFileHandle, FileAccess.ReadWrite, 2048, true);

                    }
                }




            }
            catch (Exception e)
            {

                // GetLastWin32Error reports the last P/Invoke error on this thread, which need not
                // belong to the exception being logged.
                Log4cplus.ERROR_LogMessage(String.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));

                l_fRes = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return l_fRes;

        }

        /// <summary>
        /// this function writes buffer to the name pipe
        /// </summary>
        /// <param name="a_Buffer">buffer</param>
        /// <returns>Error object</returns>
        public Error.Error WriteBuffer(Byte[] a_Buffer)
        {

            Log4cplus.DEBUG_LogMessage("Enter");

            //create Error object
            Error.Error l_Error = new Error.Error();

            //holds the buffer length
            Byte[] l_BufferLength = null;

            try
            {

                // The payload is logged as UTF-16 text, so a non-text buffer shows up as garbled
                // characters; a null buffer throws here and is reported through the returned
                // Error.
                Log4cplus.INFO_LogMessage(String.Format("Info: Sending Data:\r\n {0}", System.Text.Encoding.Unicode.GetString(a_Buffer)));

                //serialisation
                lock (this)
                {

                    Log4cplus.INFO_LogMessage(String.Format("Info: Write {0} byte to pipe {1}", a_Buffer.Length, m_PipeName));

                    //get the buffer length
                    l_BufferLength = BitConverter.GetBytes(a_Buffer.Length);

                    //write the buffer length to the pipe
                    m_NamePipeStream.Write(l_BufferLength, 0, l_BufferLength.Length);

                    //flush the stream
                    m_NamePipeStream.Flush();

                    //sleep for one second
                    Thread.Sleep(1000);

                    //write the buffer to the pipe
                    m_NamePipeStream.Write(a_Buffer, 0, a_Buffer.Length);

                    //flush the stream
                    m_NamePipeStream.Flush();

                }
            }
            catch (Exception e)
            {
                //set exception
                l_Error.SetError(e);

                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");



            return l_Error;

        }

        /// <summary>
        /// this function starts an asynchronous read of the buffer length from the NamePipe
        /// </summary>
        public void StartReadFromPipe()
        {

            Log4cplus.DEBUG_LogMessage("Enter");


            Byte[] l_Buffer = null;

           try
            {

                if (m_NamePipeStream != null)
                {

                    // create
                    l_Buffer = new Byte[4];

                    // The 4-byte array is passed as the async state so the callback can read the
                    // length prefix that EndRead filled in.
                    m_NamePipeStream.BeginRead(l_Buffer, 0, 4, ReceivedBufferCallBack, l_Buffer);

                }

            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
            }

           Log4cplus.DEBUG_LogMessage("Leave");


        }

        //call back on buffer ready
        protected void ReceivedBufferCallBack(IAsyncResult a_AsyncResult)
        {

            Log4cplus.DEBUG_LogMessage("Enter");

            Byte[] l_Buffer = null;

            Int32 l_BufferLength = 0;

            Int32 l_Read = 0;

            Int32 l_More = 0;

            try
            {

                // If the async read was abandoned, nothing is consumed and no new read is started.
                if (a_AsyncResult.IsCompleted == false)
                { 
                
                     Log4cplus.WARN_LogMessage("Warning: The async read has not been completed");

                    return;
                }

                // EndRead may return fewer than 4 bytes, so the rest of the prefix is read here; a
                // zero read means the pipe closed, which is handled like a zero length.
                l_Read = m_NamePipeStream.EndRead(a_AsyncResult);               
                
				l_Buffer = (Byte[])a_AsyncResult.AsyncState; 

                for (l_More = l_Read; l_More > 0 && l_Read < 4; l_Read += l_More)
                {
                    l_More = m_NamePipeStream.Read(l_Buffer, l_Read, 4 - l_Read);
                }
                
                l_BufferLength = (l_Read < 4) ? 0 : BitConverter.ToInt32(l_Buffer, 0);

                // A negative length is logged and no further read is started, so receiving on this
                // pipe stops.
                if (l_BufferLength < 0)
                {

                    Log4cplus.ERROR_LogMessage(String.Format("Error: Invalid buffer length {0} received from pipe {1}", l_BufferLength, m_PipeName));

                }
                else if (l_BufferLength == 0 || (l_Buffer = ReadMessageBody(l_BufferLength)) == null)
                {

                    // A zero-length message, or a pipe that closed before the whole message came,
                    // raises the event with null and also starts no new read, so it ends the
                    // receive loop.
                    if (OnBufferReceivedEvent != null)
                    {
                        OnBufferReceivedEvent(null);
                    }

                }
                else
                {

                    // the message body was read as it arrived, in the condition above
                   Log4cplus.INFO_LogMessage(String.Format("Info: Received Data:\r\n {0}", System.Text.Encoding.Unicode.GetString(l_Buffer)));

                   Log4cplus.INFO_LogMessage(String.Format("Info: Read {0} byte from pipe {1}", l_Buffer.Length, m_PipeName));

                   if (OnBufferReceivedEvent != null)
                   { 
                       OnBufferReceivedEvent(l_Buffer);
                   }

                   // The next read is started only after the handlers have returned, so messages
                   // are delivered one at a time and in order.
                   StartReadFromPipe();

                }


            }
            catch (Exception e)
            {
                // Any exception, including one thrown by a handler, ends the receive loop because
                // the next read is never started.
                Log4cplus.ERROR_LogMessage(String.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message));
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            
        }

        //reads a_Length bytes from the pipe, growing the buffer only with the data received; null if the pipe closes first
        private Byte[] ReadMessageBody(Int32 a_Length)
        {
            using (MemoryStream l_MessageStream = new MemoryStream())
            {
                Byte[] l_Chunk = new Byte[Math.Min(a_Length, 2048)];

                Int32 l_Remaining = a_Length;

                while (l_Remaining > 0)
                {
                    Int32 l_Read = m_NamePipeStream.Read(l_Chunk, 0, Math.Min(l_Remaining, l_Chunk.Length));

                    // Read returns 0 when the pipe is closed; the message is incomplete, so none
                    // of it is returned.
                    if (l_Read <= 0)
                    {
                        return null;
                    }

                    l_MessageStream.Write(l_Chunk, 0, l_Read);

                    l_Remaining -= l_Read;
                }

                return l_MessageStream.ToArray();
            }
        }

        /// <summary>
        /// this function disconnect from the named pipe, and delete the named pipe object
        /// running on this process
        /// </summary>
        public void Dispose()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            if (m_NamePipeStream != null)
            {
                //closes the NamePipe handle
                m_NamePipeStream.Close();

                m_NamePipeStream.Dispose();

                m_NamePipeStream = null;
            }

            if (m_UnmanagedNamePipeUtility != null && m_PipeObject != IntPtr.Zero)
            {

                m_UnmanagedNamePipeUtility.ReleaseResources(m_PipeObject);

                //set the object data member to null
                

                m_PipeObject = IntPtr.Zero;

                m_UnmanagedNamePipeUtility = null;
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        #endregion

        #region Data Members

        protected String m_PipeName;

        //this is the NamePipe HANDLE
        protected IntPtr m_NamePipeHandle = IntPtr.Zero;

        //this is the unmanaged object
        protected IntPtr m_PipeObject = IntPtr.Zero;
        
        //this System.IO.FileStream is used to read/write data to the name pipe
        protected FileStream m_NamePipeStream;

        //this object is handles the unmanaged code
        protected UnmanagedNamePipeUtility m_UnmanagedNamePipeUtility;

        #endregion

        public event OnBufferReceived OnBufferReceivedEvent = null;
      
    }

}
