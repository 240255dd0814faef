/*
 * Wraps a native utility loaded through a manager library, binding its exported functions to
 * delegates and forwarding calls on one native object handle. CreateInstance must run first: it
 * loads the manager from this assembly's folder, binds each export and creates the native object.
 * Init, Start, Run, Stop and GetResult then act on that object, and GetResult turns the native
 * UTF-16 result into a string. Dispose releases the object, then unloads the manager.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

namespace FenbeRex.ZendaNex.UnmanagedInterface
{
    public class UnmanagedUtilityResources : IDisposable
    {
        // define delegates
        private delegate IntPtr CreateInstanceDelegate(IntPtr LibraryName, Callback a_OnfinshProc, ref IntPtr LibraryInstance);
        private delegate void InitDelegate(IntPtr ObjectInstance, string a_InputArgsASXml);
        private delegate void ReleaseResourcesDelegate(IntPtr ObjectInstance, IntPtr LibraryInstance);
        private delegate void StartDelegate(IntPtr ObjectInstance);
        private delegate void StopDelegate(IntPtr ObjectInstance);
        private delegate void RunDelegate(IntPtr ObjectInstance);
        /// <summary>
        /// The native call fills in both values; GetResult reads the size as a count of two-byte
        /// characters, not bytes.
        /// </summary>
        private delegate void GetResultDelegate(IntPtr ObjectInstance, ref IntPtr ResultBufferAsXml, ref uint ResultBufferAsXmlSize);
        private delegate void FreeMemoryDelegate(IntPtr ObjectInstance, IntPtr Buffer);
        
        // define callback delegate
        public delegate void Callback(IntPtr a_pBuffer, uint a_BufferSize);
        /// <summary>
        /// Its current value is handed to the native side once, inside CreateInstance, so handlers
        /// must be added before that call; handlers added later are never passed.
        /// </summary>
        public event Callback OnFindhWork;


        // define variables
        private CreateInstanceDelegate m_CreateInstanceProc = null;
        private InitDelegate m_InitProc = null;
        private StartDelegate m_StartProc = null;
        private StopDelegate m_StopProc = null;
        private RunDelegate m_RunProc = null;
        private GetResultDelegate m_GetResultProc = null;
        private FreeMemoryDelegate m_FreeMemoryProc = null;
        private ReleaseResourcesDelegate m_ReleaseResourcesProc = null;
        private string m_szLibraryName;

        /// <summary>
        /// Handle of the manager library; every procedure delegate points into it, so it stays
        /// loaded until Dispose.
        /// </summary>
        private IntPtr m_UnmanagedUtilityManagerInst = IntPtr.Zero;

        private IntPtr m_LibraryInstance = IntPtr.Zero;
        /// <summary>
        /// Handle returned by the native CreateInstance and passed as the first argument of every
        /// other call; zero until CreateInstance runs.
        /// </summary>
        private IntPtr m_ObjectInstance = IntPtr.Zero;

        // define methods
        public UnmanagedUtilityResources( string a_LibraryName )
        {
            m_szLibraryName = a_LibraryName;
           
        }
       
        //gets the procedure
        protected Delegate GetProcInst(string a_szProcName, Type a_DelegateType)
        {
            IntPtr dllProcAddress = System.IntPtr.Zero;
            // The export is looked up by name in the manager library, so that library must be
            // loaded before this runs.
            dllProcAddress = ExternCalls.GetProcAddress(m_UnmanagedUtilityManagerInst, a_szProcName);
            return Marshal.GetDelegateForFunctionPointer(dllProcAddress, a_DelegateType);
        }

        public void CreateInstance()
        {
            // initialize procedures and see that it works:
            string szLibraryName = null;
            string szUnmanagedUtilityManagerName = null;
            // Get assembly path (asolute path because for some reason inside a service, LoadLibrary wasn't enough)
            string szAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // A relative library name is resolved against the folder of this assembly, while
            // Path.Combine keeps an absolute name as given.
            szLibraryName = Path.Combine(szAssemblyPath, m_szLibraryName);

            szUnmanagedUtilityManagerName = Path.Combine(szAssemblyPath, "UnmanagedUtilitiesManager.dll");
            m_UnmanagedUtilityManagerInst = ExternCalls.LoadLibrary(szUnmanagedUtilityManagerName);
            m_CreateInstanceProc = (CreateInstanceDelegate)GetProcInst("CreateInstance", typeof(CreateInstanceDelegate));
            m_InitProc = (InitDelegate)GetProcInst("Init", typeof(InitDelegate));
            m_StartProc = (StartDelegate)GetProcInst("Start", typeof(StartDelegate));
            m_StopProc = (StopDelegate)GetProcInst("Stop", typeof(StopDelegate));
            m_RunProc = (RunDelegate)GetProcInst("Run", typeof(RunDelegate));
            m_GetResultProc = (GetResultDelegate)GetProcInst("GetResult", typeof(GetResultDelegate));
            m_FreeMemoryProc = (FreeMemoryDelegate)GetProcInst("FreeMemory", typeof(FreeMemoryDelegate));
            m_ReleaseResourcesProc = (ReleaseResourcesDelegate)GetProcInst("ReleaseResources", typeof(ReleaseResourcesDelegate));

            // The name is copied into a UTF-16 buffer that is freed as soon as the call returns,
            // so the pointer is valid only during that call.
            IntPtr LibraryNamePtrUnicode = Marshal.StringToCoTaskMemUni(szLibraryName);
            // initial procedures
            m_ObjectInstance = m_CreateInstanceProc(LibraryNamePtrUnicode, OnFindhWork, ref m_LibraryInstance);
            // Free memory
            Marshal.FreeCoTaskMem(LibraryNamePtrUnicode);

         
        }


        /// <summary>
        /// Like Start, Stop, Run and GetResult, this calls a delegate set by CreateInstance; before
        /// that call the delegate is null and invoking it throws NullReferenceException.
        /// </summary>
        public void Init(string a_InputArgsASXml)
        {
            m_InitProc(m_ObjectInstance, a_InputArgsASXml);
        }

        public void Start()
        {
            m_StartProc(m_ObjectInstance);
        }

        public void Stop()
        {
            m_StopProc(m_ObjectInstance);
        }

        public void Run()
        {
            m_RunProc(m_ObjectInstance);

        }
        public string GetResult()
        {
            IntPtr ResultBufferAsXml = System.IntPtr.Zero;
            uint ResultBufferAsXmlSize = 0;

            byte[] ResultBytes = null;

            m_GetResultProc(m_ObjectInstance, ref ResultBufferAsXml, ref ResultBufferAsXmlSize);

            // The returned size counts UTF-16 characters, so it is doubled to get bytes: a size of
            // 5 gives a 10-byte copy, which decodes to 5 characters.
            ResultBufferAsXmlSize = ResultBufferAsXmlSize * 2;

            ResultBytes = new byte[(int)ResultBufferAsXmlSize];
            Marshal.Copy(ResultBufferAsXml, ResultBytes, 0, (int)ResultBufferAsXmlSize);

            string ResultAsXml = System.Text.Encoding.Unicode.GetString(ResultBytes);

            // The buffer belongs to the native side and goes back through its own FreeMemory only
            // after its bytes are copied into managed memory.
            m_FreeMemoryProc(m_ObjectInstance, ResultBufferAsXml);

            return ResultAsXml;
        }


        #region IDisposable Members

        public void Dispose()
        {
            // The object is released only if an instance exists, and the manager library only if
            // it is loaded, so calling Dispose again, or before CreateInstance, does nothing.
            if (m_ObjectInstance != System.IntPtr.Zero)
            {
                // Release the resources
                m_ReleaseResourcesProc(m_ObjectInstance, m_LibraryInstance);

                // reset the pointers
                m_ObjectInstance = System.IntPtr.Zero;
                m_LibraryInstance = System.IntPtr.Zero;
            }

            // The manager is unloaded only after ReleaseResources has run, because that delegate
            // points into the manager's code.
            if (m_UnmanagedUtilityManagerInst != System.IntPtr.Zero)
            {
                // Free the unamanged utility manager library
                ExternCalls.FreeLibrary(m_UnmanagedUtilityManagerInst);

                // reset this too
                m_UnmanagedUtilityManagerInst = System.IntPtr.Zero;


            }
        }

        #endregion

   
    }
}
