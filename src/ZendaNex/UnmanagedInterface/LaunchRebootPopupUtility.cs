/*
 * Specializes the popup pipe message for reboot prompts by adding a reboot form layout object that
 * travels in the same XML. The constructor creates the layout and gives all inherited message
 * properties except MessageHeader a non-null value. The two overrides use a serializer for
 * LaunchRebootPopupUtility, so the base class's BroadcastMessage and ReceiveMessage send and
 * restore the layout together with the inherited properties. The file also defines a standalone
 * RebootFormLayout class of display strings, flags and enums.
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
	
  public class LaunchRebootPopupUtility : LaunchPopupUtility
  {
		#region class members
		/// <summary>
		/// Exchanged as the RebootFormLayout element through the RebootFormVaues property.
		/// DeSerializeMessage replaces this reference with the one read from the XML.
		/// </summary>
		protected NotificationData.RebootFormLayout	 m_pRebootFormLayout;
		#endregion


		public LaunchRebootPopupUtility():base()
		{
			Log4cplus.DEBUG_LogMessage("Enter");

			string szError									= string.Empty;

			try
			{
				// base() first leaves most strings null. This block then sets them to string.Empty
				// and the flags to false, so serialized messages carry empty elements instead of
				// omitting them. MessageHeader is not reset here and stays null.
				m_pRebootFormLayout						= new NotificationData.RebootFormLayout();
				ClientResponse							= string.Empty ;
        CommandAction							= string.Empty ;
        MessageBody								= string.Empty ;
        MessageType								= string.Empty ;
        RTL										= false;
        AcceptString							= string.Empty ;
        DenyString								= string.Empty ;
        ButtonValue								= string.Empty ;
        CurrentStatus							= string.Empty ;
        NeedTobeExit							= false;
			}
			catch (Exception expt)
			{
				szError						= string.Format("Error: Exception occurred, System Error {0}, System description: {1}",
                                                                       Marshal.GetLastWin32Error(), 
																											         expt.Message);
        Log4cplus.ERROR_LogMessage(szError);
			}

			Log4cplus.DEBUG_LogMessage("Leave");

		}

    #region serialize and deserialize functions
    /// <summary>
    /// serialize funcion
    /// </summary>
    /// <param name="a_szXmlMessage"></param>
    /// <returns></returns>
    protected override bool SerializeMessage(ref byte[] a_szXmlMessage)
    {
      Log4cplus.DEBUG_LogMessage("Enter");

      bool								bRetCode			= true;
      string							szError				= string.Empty;
	    LaunchRebootPopupUtility			oMessage			= this;

      // A serializer for the derived type, so the inherited public properties and the
      // RebootFormLayout element are written together. The writer settings match the base class:
      // UTF-16, no declaration, indented.
      XmlSerializer						oSerializer			= new XmlSerializer(typeof(LaunchRebootPopupUtility));
      XmlWriter						    oWriter				= null;
      MemoryStream					    ms					= null;
	    XmlWriterSettings					oWriterSettings		= null;
      try 
      {
        using(ms = new MemoryStream())
        {
		  oWriterSettings			= new XmlWriterSettings();
		  oWriterSettings.Encoding	= Encoding.Unicode;
		  oWriterSettings.OmitXmlDeclaration = true;
		  oWriterSettings.Indent	= true;
		  oWriter					= XmlWriter.Create(ms, oWriterSettings);
          oSerializer.Serialize(oWriter, oMessage);
          a_szXmlMessage            = ms.ToArray();
        }
      }
      catch (Exception expt)
      {
        bRetCode      = false;
        // As in the base class, failure hands back null rather than a partial buffer.
        a_szXmlMessage= null;

        szError       = string.Format("Error: Exception occurred, System Error {0}, System description: {1}",
                                                                                                       Marshal.GetLastWin32Error(), 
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
    protected override bool DeSerializeMessage(byte [] a_szXmlMessage)
    {
      Log4cplus.DEBUG_LogMessage("Enter");

      bool								bRetCode			= true;
      string							szError				= string.Empty;
	    LaunchRebootPopupUtility			oMessage			= null;

      XmlSerializer						oSerializer			= new XmlSerializer(typeof(LaunchRebootPopupUtility));
      XmlReader							oReader				= null;
      MemoryStream						ms					= null;
      try
      {
        using (ms = new MemoryStream(a_szXmlMessage))
        {
          oReader							= XmlReader.Create(ms);
          // The carrier is built by this class's constructor. Elements absent from the XML
          // therefore come back as string.Empty or false rather than null, except MessageHeader,
          // and an absent layout element leaves the carrier's freshly created layout.
          oMessage							= (LaunchRebootPopupUtility)oSerializer.Deserialize(oReader);

		  // The layout is taken by reference from the carrier, which is discarded afterwards, so
		  // this object ends up holding it alone.
		  m_pRebootFormLayout				= oMessage.m_pRebootFormLayout;

          ClientResponse					= oMessage.ClientResponse;
          CommandAction						= oMessage.CommandAction;
          MessageBody						= oMessage.MessageBody;
          MessageHeader						= oMessage.MessageHeader;
          MessageType						= oMessage.MessageType;
          RTL								= oMessage.RTL;
          AcceptString						= oMessage.AcceptString;
          DenyString						= oMessage.DenyString;
          ButtonValue						= oMessage.ButtonValue;
          CurrentStatus						= oMessage.CurrentStatus;
          NeedTobeExit						= oMessage.NeedTobeExit;
        } 
      }
      catch (Exception expt)
      {
        bRetCode							= false;
        szError								= string.Format("Error: Exception occurred, System Error {0}, System description: {1}",
                                                                                                                    Marshal.GetLastWin32Error(), 
                                                                                                                    expt.Message);

        Log4cplus.ERROR_LogMessage(szError);  
      }
      Log4cplus.DEBUG_LogMessage("Leave");
      return bRetCode;
    }
    #endregion

		#region properties
		/// <summary>
		/// The element is named RebootFormLayout, not after the property, and the attribute names
		/// the type written for it.
		/// </summary>
		[XmlElement("RebootFormLayout", typeof(NotificationData.RebootFormLayout))]
    public NotificationData.RebootFormLayout RebootFormVaues 
    {
      get
      {
        return m_pRebootFormLayout;
      }
      set
      {
        m_pRebootFormLayout = value;
      }
    }
		#endregion

	}

	/// <summary>
	/// Holds a reboot form's display strings, an RTL flag, a layout kind and an integer duration,
	/// each exposed through an XmlElement-tagged property. The strings start as string.Empty, so a
	/// fresh instance serializes every string element, empty ones included.
	/// </summary>
	public class RebootFormLayout
	{
    protected string    m_szMessageString		    = string.Empty;
    protected string	m_szMessageHeader			= string.Empty;

    protected string    m_CloseString			    = string.Empty;

    protected string    m_szRemindeMinutesString	= string.Empty;
    protected string    m_szRemindeHourString		= string.Empty;
    protected string    m_szRemindeHoursString		= string.Empty;
    protected string    m_szRebootNowString		    = string.Empty;

    protected string    m_szRemindInString		    = string.Empty;
    protected string    m_szRestartAtString		    = string.Empty;
    protected string    m_DontBotherString		    = string.Empty;

    protected bool      m_bRTLMode				        = false;

    /// <summary>
    /// With no initializer it starts at eNotificationType, the enum's zero value.
    /// </summary>
    protected RebootFormLayout.RebootLayout	m_eRebootLayoutType;

    /// <summary>
    /// Defaults to 0; this class only stores and exchanges the number.
    /// </summary>
    protected int       m_iTotalWindowDurationTime  = 0;

    #region properties
    [XmlElement("RTL")]
    public bool RTL 
    {
      get 
      {
        return m_bRTLMode;
      }
      set 
      {
        m_bRTLMode = value;
      }
    }

    /// <summary>
    /// XmlSerializer writes the enum by member name, such as eEndUserInterfaceType, not by its
    /// number.
    /// </summary>
    [XmlElement("RebootLayout")]
    public RebootFormLayout.RebootLayout RebootLayoutType
    {
      get
      {
        return m_eRebootLayoutType;
      }
      set
      {
        m_eRebootLayoutType = value;
      }
    }

    /// <summary>
    /// Several element names differ from their property names: for example, MessageString is
    /// written as Message and CloseString as Close. Any XML fed to this class must use the element
    /// names.
    /// </summary>
    [XmlElement("Message")]
    public string MessageString 
    {
      get
      {
        return m_szMessageString;
      }
      set
      {
        m_szMessageString = value;
      }
    }

    [XmlElement ("MessageHeader")]
    public string MessageHeaderStr
    {
      get
      { 
        return m_szMessageHeader;
      }
      set
      {
        m_szMessageHeader = value;
      }
    }

    [XmlElement("Close")]
    public string CloseString
    {
      get 
      {
        return m_CloseString;
      }
      set
      {
        m_CloseString = value;
      }
    }

    [XmlElement("RemindeMinutes")]
    public string RemindeMinutesString
    {
      get
      {
        return m_szRemindeMinutesString;
      }
      set
      {
        m_szRemindeMinutesString = value;
      }
    }

    [XmlElement("RebootNow")]
    public string RebootNowString
    {
      get
      {
        return m_szRebootNowString;
      }
      set
      {
        m_szRebootNowString = value;
      }
    }

    [XmlElement("RemindIn")]
    public string RemindInString
    {
      get
      {
        return m_szRemindInString;
      }
      set
      {
        m_szRemindInString = value;
      }
    }

    [XmlElement("RestartAt")]
    public string RestartAtString
    {
      get
      {
        return m_szRestartAtString;
      }
      set
      {
        m_szRestartAtString = value;
      }
    }

    [XmlElement("DontBother")]
    public string DontBotherString
    {
      get
      {
        return m_DontBotherString;
      }
      set
      {
        m_DontBotherString = value;
      }
    }

	[XmlElement("TotalWindowDurationTime")]
	public int TotalWindowDurationTime
	{
		get 
		{
			return m_iTotalWindowDurationTime;
		}
		set 
		{ 
			m_iTotalWindowDurationTime = value;
		}
	}

    /// <summary>
    /// Here the element name repeats the property name, unlike most of the shorter names above; the
    /// singular and plural hour texts are kept as separate elements.
    /// </summary>
    [XmlElement("RemindeHourString")]
    public string RemindeHourString
    {
      get
      {
        return m_szRemindeHourString;
      }
      set
      {
        m_szRemindeHourString = value;
      }
    }

    [XmlElement("RemindeHoursString")]
    public string RemindeHoursString
    {
      get
      {
        return m_szRemindeHoursString;
      }
      set
      {
        m_szRemindeHoursString = value;
      }
    }


    #endregion

		#region enumerator

    /// <summary>
    /// eEndUserInterfaceType takes the next value, 1.
    /// </summary>
    public enum RebootLayout
    {
      eNotificationType = 0,
      eEndUserInterfaceType
    }

    /// <summary>
    /// Every value is explicit, from 0 for eRebootNow to 4 for eNotificationMsgBox.
    /// </summary>
    public enum eEndUserSelection
    {
        eRebootNow          = 0,
        eReminder           = 1,
        eRebootIn           = 2,
        eDontBotherMe       = 3,
        eNotificationMsgBox = 4
    }

    /// <summary>
    /// Only the first two values are explicit, and the rest count up from 1. That gives
    /// eRemindeMinutesString 2, eRestartAtString 3, eDontBotherString 4, eRemindeHourString 5,
    /// eRemindeHoursString 6 and eMessageString 7, eight entries in all.
    /// </summary>
    public enum eNotificationRebootMessagesIndex
    {
      eRebootNowString = 0,
      eRemindInString  = 1,
      eRemindeMinutesString,
      eRestartAtString,
      eDontBotherString,
      eRemindeHourString,
      eRemindeHoursString,
      eMessageString
    }

    
		#endregion

	}


}
