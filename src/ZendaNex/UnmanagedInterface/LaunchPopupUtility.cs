/*
 * Wraps one end of a named pipe that carries a popup message between processes, and the object is
 * also the message: its public properties are what XmlSerializer writes and reads. A caller
 * constructs it and calls one Init overload, which obtains the UnmanagedNamePipeUtility and a
 * native pipe object. The caller then calls CreatePipeServer or ConnectToPipeServer. After that,
 * BroadcastMessage sends the current property values and ReceiveMessage overwrites them with the
 * peer's, and Dispose comes last. Every pipe call goes through m_oUnmangedNamePipeUtility and
 * m_PipeObject, so each pipe method depends on a successful Init. The Init, pipe and message
 * methods log failures and return false instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using FenbeRex.BelveRex;
using System.Text;

namespace FenbeRex.ZendaNex.UnmanagedInterface
{
  /// <summary>
  /// The root element name is fixed here. XmlSerializer requires the public parameterless
  /// constructor below, and it also uses that constructor to build the carrier instance in
  /// DeSerializeMessage.
  /// </summary>
  [XmlRoot("LaunchPopupUtility")]
  public class LaunchPopupUtility : IDisposable
  {
    #region class members
    /// <summary>
    /// Set only when an Init overload completes. While it is true, any further Init call logs a
    /// warning and returns true without touching the pipe or message fields.
    /// </summary>
    protected bool       m_bIsInit;
    protected string     m_PipeName;
    /// <summary>
    /// Native pipe object filled in by CreateNamePipeUnmanagedObject. IntPtr.Zero means none
    /// exists, which is what Dispose checks before releasing it.
    /// </summary>
    protected IntPtr     m_PipeObject;
    /// <summary>
    /// Obtained from CSingleton in Init and used for every pipe operation. It is reset to null when
    /// its own Init fails, so later pipe calls on this object fail inside their try blocks and
    /// return false.
    /// </summary>
    protected UnmanagedNamePipeUtility  m_oUnmangedNamePipeUtility;

    /// <summary>
    /// Protected fields are not serialized; only the public properties below reach the XML.
    /// </summary>
    protected string   m_MessageType;
    protected string   m_szMessageBody    = string.Empty;
    protected string   m_ClientResponse   = string.Empty;
    protected string   m_CommandAction    = string.Empty;
    protected string   m_DenyString       = string.Empty;
    protected string   m_AcceptString     = string.Empty;
    protected string   m_buttonValue      = string.Empty;
    protected string   m_CurrentStatus    = string.Empty;
    protected string   m_szMessageHeader  = string.Empty;

    protected bool    m_bNeedTobeExit;
    protected bool    m_bRTL;
    #endregion

    #region c'tor and init function
    /// <summary>
    /// default c'tor
    /// </summary>
    public LaunchPopupUtility()
    {
      Log4cplus.DEBUG_LogMessage("Enter");

      // Puts the object in its not-initialized state: no pipe, no utility, and null for most
      // message strings. XmlSerializer leaves out elements for null strings, so such values are
      // absent from the sent XML. A receiver whose carrier is built by this constructor reads them
      // back as null.
      m_bIsInit                 = false;
      m_PipeName                = null;
      m_PipeObject              = IntPtr.Zero;
      m_oUnmangedNamePipeUtility = null;

      // These nulls override the string.Empty initializers above. m_DenyString, m_AcceptString and
      // m_buttonValue are not reset and stay string.Empty.
      m_MessageType             = null;
      m_szMessageBody           = null;
      m_szMessageHeader         = null;
      m_ClientResponse          = null;
      m_CommandAction           = null;
      m_bRTL                    = false;
      m_CurrentStatus           = null;

      m_bNeedTobeExit           = false;

      Log4cplus.DEBUG_LogMessage("Exit");
    }
    /// <summary>
    /// init function
    /// </summary>
    /// <param name="a_PipeName"></param>
    /// <param name="a_MessageType"></param>
    /// <param name="a_MessageBody"></param>
    /// <param name="a_CommandAction"></param>
    /// <param name="a_RTL"></param>
    /// <param name="a_buttonValue"></param>
	/// <param name="a_szMessageHeader"></param>
    /// <returns></returns>
    public bool Init(string a_PipeName, string a_MessageType, string a_MessageBody, string a_CommandAction, string a_RTL,
                       string a_buttonValue, string a_szMessageHeader)
    {
      // Overload taking RTL as text. The other arguments become the message properties, and a_RTL
      // must parse as a bool for the call to succeed.
      Log4cplus.DEBUG_LogMessage("Enter");
      bool   bRetCode   = true;
      string szError    = string.Empty;

      try
      {
        // Re-initialization is a no-op: bRetCode keeps its initial true, so the caller sees
        // success even though none of the arguments are stored.
        if (m_bIsInit)
        {
          szError = string.Format("Warning: The Object already initialized");
          Log4cplus.WARN_LogMessage(szError);
        }
        else
        {
          //create unmanaged interface object
          m_oUnmangedNamePipeUtility = CSingleton<UnmanagedNamePipeUtility>.CreateInstance();
          // The utility obtained on the previous line must initialize before a native pipe object
          // can be requested from it.
          bRetCode = m_oUnmangedNamePipeUtility.Init().Success;
          if (!bRetCode)
          {
            // Dropping the reference leaves m_bIsInit false. The pipe methods then hit a null
            // reference, which their catch blocks turn into false.
            m_oUnmangedNamePipeUtility = null;
            szError = string.Format("Error: Failed to init unmanaged name pipe utility");
            Log4cplus.ERROR_LogMessage(szError);
            bRetCode = false;
          }
          else
          {
            //create unmanaged object
            bRetCode = m_oUnmangedNamePipeUtility.CreateNamePipeUnmanagedObject(ref m_PipeObject).Success;
            // The native object is written into m_PipeObject by reference. Message fields are
            // stored only after it exists.
            if (!bRetCode)
            {
              szError = string.Format("Error: Failed to create unmanaged name pipe object");
              Log4cplus.ERROR_LogMessage(szError);
              bRetCode = false;
            }
            else
            {
              // Arguments are stored as given, including null. A null string becomes an omitted
              // element when serialized.
              m_PipeName          = a_PipeName;
              m_szMessageBody     = a_MessageBody;
              m_CommandAction     = a_CommandAction;
              m_MessageType       = a_MessageType; 
              m_buttonValue       = a_buttonValue;
              m_szMessageHeader   = a_szMessageHeader;
              // bool.TryParse accepts "true" or "false" in any letter case, with surrounding white
              // space. For example, "True" gives m_bRTL true. Anything else, such as "1" or null,
              // yields false and leaves m_bRTL false.
              bRetCode   = bool.TryParse(a_RTL, out m_bRTL);
              // On a parse failure the pipe object and the other fields are already set, but
              // m_bIsInit stays false and false is returned.
              if (!bRetCode)
              {
                szError = string.Format("Error: The string value is not boolean value: {0}", a_RTL);
                Log4cplus.ERROR_LogMessage(szError);
                bRetCode = false;
              }

              else
              {
                m_bIsInit = true;
              }
            }
          }
        } 
      }
      catch (Exception expt)
      {
        // GetLastWin32Error reports the code recorded by the most recent platform call made with
        // SetLastError, which need not be the cause of this managed exception. It is logged
        // alongside the exception message, as in every catch block of this class.
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError             = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                             expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
        bRetCode   = false;
      }
      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }
    /// <summary>
    /// init function
    /// </summary>
    /// <param name="a_PipeName"></param>
    /// <param name="a_MessageBody"></param>
    /// <param name="a_URL"></param>
    /// <param name="a_RTL"></param>
    /// <param name="a_DenyString"></param>
    /// <param name="a_AcceptString"></param>
	/// <param name="a_szMessageHeader"></param>
    /// <returns></returns>
    public bool Init(string a_PipeName, string a_MessageBody, string a_URL, bool a_RTL, string a_DenyString,
                     string a_AcceptString, string a_szMessageHeader)
    {
      // Overload for an accept/deny popup. RTL arrives as a bool and a_URL is stored as
      // CommandAction. MessageType and ButtonValue keep their constructor values, null and
      // string.Empty.
      Log4cplus.DEBUG_LogMessage("Enter");
      bool   bRetCode   = true;
      string szError    = string.Empty;

      try
      {
        // Same guard as the other overloads: a repeat call returns true and stores nothing.
        if (m_bIsInit)
        {
          szError = string.Format("Warning: The Object already initialized");
          Log4cplus.WARN_LogMessage(szError);
        }
        else
        {
          //create unmanaged interface object
          m_oUnmangedNamePipeUtility = CSingleton<UnmanagedNamePipeUtility>.CreateInstance();
          bRetCode = m_oUnmangedNamePipeUtility.Init().Success;
          if (!bRetCode)
          {
            m_oUnmangedNamePipeUtility = null;
            szError = string.Format("Error: Failed to init unmanaged name pipe utility");
            Log4cplus.ERROR_LogMessage(szError);
            bRetCode = false;
          }
          else
          {
            //create unmanaged object
            bRetCode = m_oUnmangedNamePipeUtility.CreateNamePipeUnmanagedObject(ref m_PipeObject).Success;
            if (!bRetCode)
            {
              szError = string.Format("Error: Failed to create unmanaged name pipe object");
              Log4cplus.ERROR_LogMessage(szError);
              bRetCode = false;
            }
            else
            {
              m_PipeName          = a_PipeName;
              m_szMessageBody     = a_MessageBody;
              // The URL travels in the CommandAction element, so the receiving side reads it
              // through CommandAction.
              m_CommandAction     = a_URL;
              m_DenyString        = a_DenyString;
              m_AcceptString      = a_AcceptString;
              m_bRTL              = a_RTL;
              m_szMessageHeader   = a_szMessageHeader;
              m_bIsInit           = true;
            }
          }
        } 
      }
      catch (Exception expt)
      {
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError             = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                             expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
        bRetCode   = false;
      }
      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }
    /// <summary>
    /// init function 
    /// </summary>
    /// <param name="a_PipeName"></param>
    /// <returns></returns>
    public bool Init(string a_PipeName)
    {
      // Minimal overload that stores only the pipe name. Body and command action are set to null,
      // and the other fields keep their constructor values until set through properties or
      // overwritten by ReceiveMessage.
      Log4cplus.DEBUG_LogMessage("Enter");
      bool   bRetCode   = true;
      string szError    = string.Empty;

      try
      {
        if (m_bIsInit)
        {
          szError = string.Format("Warning: The Object already initialized");
          Log4cplus.WARN_LogMessage(szError);
        }
        else
        {
          //create unmanaged interface object
          m_oUnmangedNamePipeUtility = CSingleton<UnmanagedNamePipeUtility>.CreateInstance();
          bRetCode = m_oUnmangedNamePipeUtility.Init().Success;
          if (!bRetCode)
          {
            m_oUnmangedNamePipeUtility = null;
            szError = string.Format("Error: Failed to init unmanaged name pipe utility");
            Log4cplus.ERROR_LogMessage(szError);
            bRetCode = false;
          }
          else
          {
            //create unmanaged object
            bRetCode = m_oUnmangedNamePipeUtility.CreateNamePipeUnmanagedObject(ref m_PipeObject).Success;
            if (!bRetCode)
            {
              szError = string.Format("Error: Failed to create unmanaged name pipe object");
              Log4cplus.ERROR_LogMessage(szError);
              bRetCode = false;
            }
            else
            {
              m_PipeName        = a_PipeName;
              m_szMessageBody   = null;
              m_CommandAction   = null;
              m_bIsInit         = true;
            }
          }
        } 
      }
      catch (Exception expt)
      {
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError             = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                             expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
        bRetCode   = false;
      }
      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }

    #endregion

    #region create pipe and connect to pipe function

    /// <summary>
    /// create pipe server function
    /// </summary>
    /// <returns></returns>
    public bool CreatePipeServer()
    {
      // Server side of the connection. It creates the pipe on m_PipeObject under m_PipeName, then
      // waits for a client through WaitForConnection, and returns true only if both succeed. It
      // needs a successful Init first, because it uses the utility and pipe object that Init sets.
      Log4cplus.DEBUG_LogMessage("Enter");
      string szError    = string.Empty;
      bool   bRetCode   = true;

      try
      {
        bRetCode = m_oUnmangedNamePipeUtility.CreatePipe(m_PipeObject, m_PipeName, false).Success;
        if (!bRetCode)
        {
          szError = string.Format("Error: Failed to create pipe server: {0}", m_PipeName);
          Log4cplus.ERROR_LogMessage(szError);
          bRetCode = false;
        }
        else
        {
          // Waiting is attempted only after creation has succeeded.
          bRetCode = m_oUnmangedNamePipeUtility.WaitForConnection(m_PipeObject).Success;
          if (!bRetCode)
          {
            szError = string.Format("Error: Failed to wait for connection on pipe: {0}", m_PipeName);
            Log4cplus.ERROR_LogMessage(szError);
            bRetCode = false;
          }
        }
        Log4cplus.DEBUG_LogMessage("Leave");
      }
      catch (Exception expt)
      {
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError             = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                             expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
        bRetCode   = false;
      }
      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }
    /// <summary>
    /// connect to pipe server function
    /// </summary>
    /// <returns></returns>
    public bool ConnectToPipeServer()
    {
      // Counterpart of CreatePipeServer for the connecting process. It connects m_PipeObject to
      // the pipe called m_PipeName through the utility, passing 20u as the third argument, and
      // requires a successful Init.
      Log4cplus.DEBUG_LogMessage("Enter");
      bool   bRetCode     = true;
      string szError      = string.Empty;

      try
      {
        bRetCode = m_oUnmangedNamePipeUtility.ConnectToPipeServer(m_PipeObject, m_PipeName, 20u).Success;
        if (!bRetCode)
        {
          szError = string.Format("Error: Failed to connect to pipe {0}", m_PipeName);
          Log4cplus.ERROR_LogMessage(szError);
          bRetCode = false;
        }
      }
      catch (Exception expt)
      {
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError             = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                             expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
        bRetCode   = false;
      }

      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }
    #endregion

    #region read and write messages from and to pipe functions
    /// <summary>
    /// broadcast message function
    /// </summary>
    /// <returns></returns>
    public bool BroadcastMessage()
    {
      // Sends the current property values. SerializeMessage turns this object into XML bytes,
      // which are written to the pipe as one byte array. Nothing is written if serialization
      // fails. Because SerializeMessage is virtual, a subclass decides which type's serializer
      // shapes the bytes.
      Log4cplus.DEBUG_LogMessage("Enter");

      bool    bRetCode      = true;
      string  szError       = string.Empty;
      byte[]  szXmlMessage  = null;

      try
      {
        //serialize message
        bRetCode = SerializeMessage(ref szXmlMessage);
        if (!bRetCode)
        {
          szError = string.Format("Error: Failed to convert message to xml");
          Log4cplus.ERROR_LogMessage(szError);
          bRetCode = false;
        }
        else
        {
          bRetCode = m_oUnmangedNamePipeUtility.WriteMessageToPipe(m_PipeObject, szXmlMessage).Success;
          if (!bRetCode)
          {
            szError = string.Format("Error: Failed to send message to pipe {0}", m_PipeName);
            Log4cplus.ERROR_LogMessage(szError);
            bRetCode = false;
          }
        }
      }
      catch (Exception expt)
      {
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError             = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                             expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
        bRetCode   = false;
      }
      Log4cplus.DEBUG_LogMessage("Leave");
     return bRetCode;
    }
    /// <summary>
    /// receive message from pipe
    /// </summary>
    /// <returns></returns>
    public bool ReceiveMessage()
    {
      // Reads one byte array from the pipe and hands it to DeSerializeMessage, which overwrites
      // this object's message properties. On a read failure the properties are left unchanged.
      Log4cplus.DEBUG_LogMessage("Enter");
      bool bRetCode       = true;
      byte[] szXmlMessage = null;
      string szError      = string.Empty;
      try
      {
        bRetCode = m_oUnmangedNamePipeUtility.ReadMessageFromPipe(m_PipeObject, ref szXmlMessage).Success;
        if (!bRetCode)
        {
          szError = string.Format("Error: Failed to read message to pipe {0}", m_PipeName);
          Log4cplus.ERROR_LogMessage(szError);
          bRetCode = false;
        }
        else
        {
          //convert from xml
          bRetCode = DeSerializeMessage(szXmlMessage);
          // Malformed bytes throw inside Deserialize before any property is assigned, so a false
          // result here also leaves the properties unchanged.
          if (!bRetCode)
          {
            szError = string.Format("Error: Failed to convert Xml into Message");
            Log4cplus.ERROR_LogMessage(szError);
            bRetCode = false;
          }
        }
      }
      catch (Exception expt)
      {
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError             = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                             expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
        bRetCode   = false;
      }
      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }
    /// <summary>
    /// serialize funcion
    /// </summary>
    /// <param name="a_szXmlMessage"></param>
    /// <returns></returns>
    protected virtual bool SerializeMessage(ref byte[] a_szXmlMessage)
    {
      // Serializes this instance with an XmlSerializer built for LaunchPopupUtility, so only the
      // public read/write properties become elements. The pipe name, pipe object and init flag
      // live in protected fields and are not sent.
      Log4cplus.DEBUG_LogMessage("Enter");

      bool              bRetCode          = true;
      string            szError           = string.Empty;
      LaunchPopupUtility oMessage         = this;

      XmlSerializer     oSerializer       = new XmlSerializer(typeof(LaunchPopupUtility));
      XmlWriter         oWriter           = null;
      MemoryStream      ms                = null;
      XmlWriterSettings oWriterSettings   = null;
      try 
      {
        using(ms = new MemoryStream())
        {
          oWriterSettings           = new XmlWriterSettings();
          // Encoding.Unicode makes the bytes UTF-16 little-endian, two bytes for each ASCII
          // character. The output has no XML declaration and is indented.
          oWriterSettings.Encoding  = Encoding.Unicode;
          oWriterSettings.OmitXmlDeclaration = true;
          oWriterSettings.Indent    = true;
          oWriter                   = XmlWriter.Create(ms, oWriterSettings);
          oSerializer.Serialize(oWriter, oMessage);
          // ToArray copies everything written to the stream into a new array that the caller then
          // owns.
          a_szXmlMessage            = ms.ToArray();
        }
      }
      catch (Exception expt)
      {
        bRetCode      = false;
        // On failure the caller gets null, never a partial buffer.
        a_szXmlMessage= null;
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError             = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                             expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
      }
      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }
    /// <summary>
    /// de-serialize function
    /// </summary>
    /// <param name="a_szXmlMessage"></param>
    /// <returns></returns>
    protected virtual bool DeSerializeMessage(byte [] a_szXmlMessage)
    {
      // Parses the bytes into a new carrier instance built by the parameterless constructor, then
      // copies its eleven message properties onto this object. This instance therefore keeps its
      // own pipe name, pipe object and init state. Elements missing from the XML take the
      // carrier's constructor values, for example null for MessageBody and string.Empty for
      // DenyString.
      Log4cplus.DEBUG_LogMessage("Enter");

      bool               bRetCode   = true;
      string             szError    = string.Empty;
      LaunchPopupUtility oMessage = null;

      XmlSerializer   oSerializer  = new XmlSerializer(typeof(LaunchPopupUtility));
      XmlReader       oReader = null;
      MemoryStream    ms  = null;
      try
      {
        using (ms = new MemoryStream(a_szXmlMessage))
        {
          // XmlReader.Create detects the byte encoding itself, so no encoding is passed here to
          // match the UTF-16 output of SerializeMessage.
          oReader  = XmlReader.Create(ms);
          oMessage = (LaunchPopupUtility)oSerializer.Deserialize(oReader);

          ClientResponse = oMessage.ClientResponse;
          CommandAction = oMessage.CommandAction;
          MessageBody = oMessage.MessageBody;
          MessageType = oMessage.MessageType;
          RTL = oMessage.RTL;
          AcceptString = oMessage.AcceptString;
          DenyString = oMessage.DenyString;
          ButtonValue = oMessage.ButtonValue;
          CurrentStatus = oMessage.CurrentStatus;
          NeedTobeExit = oMessage.NeedTobeExit;
          MessageHeader = oMessage.MessageHeader;
        } 
      }
      catch (Exception expt)
      {
        bRetCode = false;
        int iLastWin32Error = Marshal.GetLastWin32Error();
        szError = string.Format("Exception: Occurred error Code {0}, System Description {1}", iLastWin32Error,
                                                                                                expt.Message);

        Log4cplus.ERROR_LogMessage(szError);  
      }
      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }
    #endregion
    #region properties

    /// <summary>
    /// Each XmlElement name equals its property name, so the element names on the wire match the
    /// property names on both ends.
    /// </summary>
    [XmlElement("MessageType")]
    public string MessageType
    {
      get { return m_MessageType; }
      set { m_MessageType = value; }
    }

   
    [XmlElement("MessageHeader")]
    public string MessageHeader
    {
       get { return m_szMessageHeader; }
       set { m_szMessageHeader = value; }
    }

    [XmlElement("MessageBody")]
    public string MessageBody
    {
      get { return m_szMessageBody; }
      set { m_szMessageBody = value; }
    }

    [XmlElement("ClientResponse")]
    public string ClientResponse
    {
      get { return m_ClientResponse; }
      set { m_ClientResponse = value; }
    }

    [XmlElement("CommandAction")]
    public string CommandAction
    {
      get { return m_CommandAction; }
      set { m_CommandAction = value; }
    }

    /// <summary>
    /// Written as the text true or false, and read back the same way.
    /// </summary>
    [XmlElement("RTL")]
    public bool RTL
    {
      get
      { return m_bRTL; }
      set
      { m_bRTL = value; }
    }
    [XmlElement("DenyString")]
    public string DenyString
    {
       get { return m_DenyString; }
       set { m_DenyString = value; }
    }

    [XmlElement("AcceptString")]
    public string AcceptString
    {
       get { return m_AcceptString; }
       set { m_AcceptString = value; }
    }

    [XmlElement("ButtonValue")]
    public string ButtonValue
    {
      get 
      {
        return m_buttonValue;
      }
      set
      {
        m_buttonValue = value;
      }
    }

    [XmlElement("CurrentStatus")]
    public string CurrentStatus
    {
      get 
      {
        return m_CurrentStatus;
      }
      set
      {
        m_CurrentStatus = value;
      }
    }

    /// <summary>
    /// Carried across the pipe and copied on receive; no method in this class acts on its value.
    /// </summary>
    [XmlElement("NeedTobeExit")]
    public bool NeedTobeExit
    {
      get
      {
        return m_bNeedTobeExit;
      }
      set
      {
        m_bNeedTobeExit = value;
      }
    }
    #endregion

    #region Destructor
    /// <summary>
    /// dispose
    /// </summary>
    public void Dispose()
    {
      // Releases the native pipe only if one was created, calling DeletePipe and then
      // ReleaseResources with the same object; their results are not checked. Resetting
      // m_PipeObject makes a second Dispose do nothing. The utility reference and the message
      // properties are left as they are.
      Log4cplus.DEBUG_LogMessage("Enter");
      if (m_PipeObject != IntPtr.Zero)
      {
        m_oUnmangedNamePipeUtility.DeletePipe(m_PipeObject);
        m_oUnmangedNamePipeUtility.ReleaseResources(m_PipeObject);
        m_PipeObject = IntPtr.Zero;
      }
      Log4cplus.DEBUG_LogMessage("Leave");
    }
    #endregion 
  }
}
