/*
 * Wraps a native named-pipe utility so managed code can exchange XML-serialized message objects
 * over one pipe. The constructor creates the utility. Init initializes it, obtains a native pipe
 * handle into m_PipeObject, and only then records the pipe name and message type; later calls
 * reuse these three pieces of state. A server calls CreatePipeServer, which creates the pipe and
 * then waits for a connection, while a client calls ConnectToPipeServer; either side then uses
 * BroadcastMessage and ReceiveMessage. Each operation returns an Error object instead of throwing,
 * and Dispose deletes the pipe, releases the handle and disposes the utility.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using System.Runtime.InteropServices;
using FenbeRex.BelveRex;

namespace FenbeRex.ZendaNex.UnmanagedInterface.NamePipeDataObject
{
    public class NamePipeCommunicationWrapper : IDisposable
    {
        /// <summary>
        /// Native helper behind every pipe call. It stays null if its constructor throws, and
        /// Dispose sets it to null. After that, the methods that reach it fail with a
        /// NullReferenceException, which their catch blocks put into the returned Error.
        /// </summary>
        protected UnmanagedNamePipeUtility m_oUnmangedNamePipeUtility;

        /// <summary>
        /// This should be a unique name, it identifies the source and destination of the name pipe
        /// </summary>
        protected string m_PipeName;

        /// <summary>
        /// The pipe will transfer data as string buffer(BaseNamePipeDataObject will be used for xml generation and parcing)
        /// 
        /// To transfer a different object do the following:
        /// 1) Create a new class that inherits from BaseNamePipeDataObject and has the [XmlElement(BUFFER_NAME)] 
        /// 2) Pass the new class type to Init
        /// </summary>
        protected Type m_pPipeDataObjectType;
        /// <summary>
        /// Native pipe handle filled by CreateNamePipeUnmanagedObject in Init; IntPtr.Zero means no
        /// handle is held, and Dispose uses that to skip deletion.
        /// </summary>
        protected IntPtr m_PipeObject = System.IntPtr.Zero;

        /// <summary>
        /// A creation error is only logged, so the object is always constructed; the failure
        /// surfaces later, when Init touches the null utility.
        /// </summary>
        public NamePipeCommunicationWrapper()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            try
            {
                m_oUnmangedNamePipeUtility = new UnmanagedNamePipeUtility();
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred error Code {0}, System Description {1})", Marshal.GetLastWin32Error(), e.Message));
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// Runs Dispose during finalization; Dispose clears both the handle and the utility, so a
        /// finalizer run after an explicit Dispose finds nothing left to release.
        /// </summary>
        ~NamePipeCommunicationWrapper()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            try
            {
                Dispose();
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred error Code {0}, System Description {1})", Marshal.GetLastWin32Error(), e.Message));
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// Must succeed before any other pipe call. The name and message type are stored only after
        /// both native steps succeed, so on failure m_PipeName keeps its old value (null on a fresh
        /// object), and CreatePipeServer or ConnectToPipeServer then reject it as empty. The
        /// returned Error comes from the step that failed, from the last step on success, or from
        /// the caught exception.
        /// </summary>
        public virtual FenbeRex.ZendaNex.Error.Error Init(string a_szPipeName, Type a_pPipeDataObjectType)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            FenbeRex.ZendaNex.Error.Error Err = new FenbeRex.ZendaNex.Error.Error();

            try
            {
                // init the unmanaged name pipe utility
                Err = m_oUnmangedNamePipeUtility.Init();
                if (!Err.Success)
                {
                    Log4cplus.ERROR_LogMessage(String.Format("Failed to init unmanaged name pipe utility"));
                }
                else
                {
                    // create pipe unmanaged object
                    Err = m_oUnmangedNamePipeUtility.CreateNamePipeUnmanagedObject(ref m_PipeObject);
                    if (!Err.Success)
                    {
                        Log4cplus.ERROR_LogMessage(String.Format("Failed to create pipe object"));
                    }
                    else
                    {
                        m_PipeName = a_szPipeName;
                        m_pPipeDataObjectType = a_pPipeDataObjectType;

                        Log4cplus.INFO_LogMessage(string.Format("Info: The unmanaged name pipe utility initialized successfully with pipe name {0}", m_PipeName));
                    }
                }
            }
            catch (Exception e)
            {
                Err.SetError(e);
                Log4cplus.ERROR_LogMessage(Err.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            return Err;
        }

        /// <summary>
        /// Server side: refuses to run without a pipe name set by Init, then creates the pipe and
        /// waits for a client. If CreatePipe fails, the wait is skipped and its Error is returned.
        /// </summary>
        public FenbeRex.ZendaNex.Error.Error CreatePipeServer()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            FenbeRex.ZendaNex.Error.Error Err = new FenbeRex.ZendaNex.Error.Error();

            try
            {
                if (string.IsNullOrEmpty(m_PipeName))
                {
                    Err.SetError((Int32)ZendaNexConstants.RemoteCommandResultCodeE.RemoteCommandErrorC, "Pipe Name value is empty can not create pipe server");
                    Log4cplus.ERROR_LogMessage(Err.BuildErrorReport());
                }
                else
                {
                    Err = m_oUnmangedNamePipeUtility.CreatePipe(m_PipeObject, m_PipeName, false);
                    if (!Err.Success)
                    {
                        Log4cplus.ERROR_LogMessage(string.Format("Failed to create name pipe server {0}", m_PipeName));
                    }
                    else
                    {
                        Err = m_oUnmangedNamePipeUtility.WaitForConnection(m_PipeObject);
                        if (!Err.Success)
                        {
                            Log4cplus.ERROR_LogMessage(string.Format("Failed to wait for pipe connection on {0}", m_PipeName));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Err.SetError(e);
                Log4cplus.ERROR_LogMessage(Err.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Exit");

            return Err;
        }

        /// <summary>
        /// Client-side counterpart of CreatePipeServer. With a name from Init, it asks the utility
        /// to connect to that server, passing the fixed value 20. An empty name yields
        /// RemoteCommandErrorC without touching the utility.
        /// </summary>
        public FenbeRex.ZendaNex.Error.Error ConnectToPipeServer()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            FenbeRex.ZendaNex.Error.Error Err = new FenbeRex.ZendaNex.Error.Error();

            try
            {
                if (string.IsNullOrEmpty(m_PipeName))
                {
                    Err.SetError((Int32)ZendaNexConstants.RemoteCommandResultCodeE.RemoteCommandErrorC, "The name pipe is empty string");
                    Log4cplus.ERROR_LogMessage(Err.BuildErrorReport());
                }
                else
                {
                    Err = m_oUnmangedNamePipeUtility.ConnectToPipeServer(m_PipeObject, m_PipeName, 20);
                    if (!Err.Success)
                    {
                        Log4cplus.ERROR_LogMessage(string.Format("Failed to connect to pipe  server {0}", m_PipeName));
                    }
                }
            }
            catch (Exception e)
            {
                Err.SetError(e);
                Log4cplus.ERROR_LogMessage(Err.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Exit");

            return Err;
        }

        /// <summary>
        /// Serializes the base-typed message into a byte buffer, passing the concrete type recorded
        /// by Init, then writes the bytes to the pipe handle. If serialization fails, nothing is
        /// written.
        /// </summary>
        public FenbeRex.ZendaNex.Error.Error BroadcastMessage(BaseNamePipeDataObject a_BaseNamePipeDataObject)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            FenbeRex.ZendaNex.Error.Error Err = new FenbeRex.ZendaNex.Error.Error();

            // serialized buffer
            byte[] pSerializedBuffer = null;

            try
            {
                Err = FenbeRex.BelveRex.ManagedToolLib.SerializeObjectToByteArray<BaseNamePipeDataObject>(
                    ref pSerializedBuffer,
                    a_BaseNamePipeDataObject,
                    m_pPipeDataObjectType);
                if (!Err.Success)
                {
                    Log4cplus.ERROR_LogMessage(String.Format("Failed to convert message to xml buffer"));
                }
                else
                {
                    // send the message to the given pipe
                    Err = m_oUnmangedNamePipeUtility.WriteMessageToPipe(m_PipeObject, pSerializedBuffer);
                    if (!Err.Success)
                    {
                        Log4cplus.ERROR_LogMessage(string.Format("Failed to send message to pipe {0}", m_PipeName));
                    }
                }
            }
            catch (Exception e)
            {
                Err.SetError(e);
                Log4cplus.ERROR_LogMessage(Err.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Exit");

            return Err;
        }

        /// <summary>
        /// Reverse of BroadcastMessage: reads a byte buffer from the pipe handle, then deserializes
        /// it with the type recorded by Init into the ref argument. The ref argument is handed to
        /// the deserializer only after a successful read, so callers should use it only when the
        /// returned Error reports Success.
        /// </summary>
        public FenbeRex.ZendaNex.Error.Error ReceiveMessage(ref BaseNamePipeDataObject a_BaseNamePipeDataObject)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            FenbeRex.ZendaNex.Error.Error Err = new FenbeRex.ZendaNex.Error.Error();

            byte[] pSerializedBuffer = null;

            try
            {
                Err = m_oUnmangedNamePipeUtility.ReadMessageFromPipe(m_PipeObject, ref pSerializedBuffer);
                if (!Err.Success)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Failed to read message from pipe {0}", m_PipeName));
                }
                else
                {
                    Err = FenbeRex.BelveRex.ManagedToolLib.DeSerializeByteArrayToObject<BaseNamePipeDataObject>(
                        pSerializedBuffer,
                        m_pPipeDataObjectType,
                        ref a_BaseNamePipeDataObject);
                    if (!Err.Success)
                    {
                        Log4cplus.ERROR_LogMessage(String.Format("Failed to convert xml buffer into message object"));
                    }
                }
            }
            catch (Exception e)
            {
                Err.SetError(e);
                Log4cplus.ERROR_LogMessage(Err.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Exit");

            return Err;
        }

        /// <summary>
        /// Set only by a successful Init; null before that.
        /// </summary>
        public string PipeName
        {
            get { return m_PipeName; }
        }

        /// <summary>
        /// The pipe is deleted before its handle is released. Each of the handle and the utility is
        /// reset after release, so a second call, including the one from the finalizer, skips them.
        /// If a native call throws, the remaining steps are skipped and the exception is only
        /// logged.
        /// </summary>
        public virtual void Dispose()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            try
            {
                // delete and release the pipe object
                if (m_PipeObject != System.IntPtr.Zero)
                {
                    // delete the pipe
                    m_oUnmangedNamePipeUtility.DeletePipe(m_PipeObject);

                    // release the resources
                    m_oUnmangedNamePipeUtility.ReleaseResources(m_PipeObject);
                    m_PipeObject = System.IntPtr.Zero;
                }

                // free the unmanaged name pipe utility
                if (m_oUnmangedNamePipeUtility != null)
                {
                    m_oUnmangedNamePipeUtility.Dispose();
                    m_oUnmangedNamePipeUtility = null;
                }
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Occurred error Code {0}, System Description {1})", Marshal.GetLastWin32Error(), e.Message));
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }
    } // class NamePipeCommunicationWrapper

} // namespace
