using System;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using System.Security.Permissions;
using FenbeRex.BelveRex;

namespace FenbeRex.ZendaNex.Error
{
   /// <summary>
   /// This class encapsulate an FenbeRex error.
   /// </summary>
   public class Error
   {
      // OS error code
      int m_SystemErrorCode;

      // FenbeRex predefined error code
      BelveRex.eSAEnumerationsError m_FenbeRexError;

      //Exception
      Exception m_ExceptionData;

      //Has Error Field
      bool m_bHasError;

      //Readable error called stackTrace
      string[] m_StackTrace;

      //Extend fenberex error description
      string m_FenbeRexErrorDescription = string.Empty;

      //No error code
      public const int NO_ERROR = 0;

      #region Accessors
      public int SystemErrorCode
      {
         get
         {
            return this.m_SystemErrorCode;
         }
      }
      public string FenbeRexErrorDescription
      {
         get
         {
            // An explicit description and the exception message are joined with a space, e.g.
            // "Open failed" and "Access denied" give "Open failed Access denied"; Trim drops the
            // leading space when only the message exists.
            string sErrorDescription = string.Empty;
            if (!string.IsNullOrEmpty(this.m_FenbeRexErrorDescription))
            {
               sErrorDescription = this.m_FenbeRexErrorDescription;
            }
            if (this.m_ExceptionData != null)
            {
               sErrorDescription = sErrorDescription  + " " + this.m_ExceptionData.Message;
            }
            return sErrorDescription.Trim();
         }
      }
      public BelveRex.eSAEnumerationsError FenbeRexError
      {
         get
         {
            return this.m_FenbeRexError;
         }
      }

      #endregion

      #region Set Error
      /// <summary>
      /// Set Error with system error code and FenbeRex Error Description   
      /// Error only happens once.
      /// </summary>
      /// <param name="a_SystemError"></param>
      /// <param name="a_FenbeRexErrorDescription"></param>
      public void SetError(int a_SystemError, string a_FenbeRexErrorDescription)
      {
         // First error wins: once set, later SetError calls are ignored until Reset, so the report
         // always shows the earliest failure.
         if (m_bHasError)
            return;
         this.m_bHasError = true;
         this.m_SystemErrorCode = a_SystemError;
         this.m_FenbeRexErrorDescription = a_FenbeRexErrorDescription;
         // The trace is taken where SetError is called, not where an exception was thrown; the
         // exception's own trace is reported separately.
         BuildStackTrace();
      }

      /// <summary>
      /// Set Error with system error code and FenbeRex Error Description 
      /// Error only happens once.
      /// </summary>
      /// <param name="a_SystemError"></param>
      /// <param name="a_FenbeRexErrorDescription"></param>
      public void SetError(int a_SystemError, string a_FenbeRexErrorDescription, Exception a_ExceptionData)
      {
         if (m_bHasError)
            return;
         this.m_bHasError = true;
         this.m_SystemErrorCode = a_SystemError;
         this.m_FenbeRexErrorDescription = a_FenbeRexErrorDescription;
         this.m_ExceptionData = a_ExceptionData;
         BuildStackTrace();
      }

      /// <summary>
      /// Set Error with  IxbeDor Error Type and fenberex developer Error Description.
      /// Error only happens once.
      /// </summary>
      /// <param name="a_FenbeRexError"></param>
      /// <param name="a_FenbeRexErrorDescription"></param>
      public void SetError(BelveRex.eSAEnumerationsError a_FenbeRexError, string a_FenbeRexErrorDescription)
      {
         if (m_bHasError)
            return;
         this.m_bHasError = true;
         this.m_FenbeRexError = a_FenbeRexError;
         this.m_FenbeRexErrorDescription = a_FenbeRexErrorDescription;
         BuildStackTrace();
      }

      /// <summary>
      /// Set Error with  IxbeDor Error Type fenberex developer Error Description.
      /// Error only happens once.
      /// </summary>
      /// <param name="a_FenbeRexError"></param>
      /// <param name="a_FenbeRexErrorDescription"></param>
      public void SetError(BelveRex.eSAEnumerationsError a_FenbeRexError, string a_FenbeRexErrorDescription, Exception a_ExceptionData)
      {
         if (m_bHasError)
            return;
         this.m_bHasError = true;
         this.m_FenbeRexError = a_FenbeRexError;
         this.m_FenbeRexErrorDescription = a_FenbeRexErrorDescription;
         this.m_ExceptionData = a_ExceptionData;
         BuildStackTrace();
      }
      /// <summary>
      /// Set Error with  Exception data.
      /// Error only happens once.
      /// </summary>
      /// <param name="a_ExceptionData"></param>
      public void SetError(Exception  a_ExceptionData)
      {
         if (m_bHasError)
            return;
         this.m_bHasError = true;
         this.m_ExceptionData = a_ExceptionData;
         BuildStackTrace();
      }
      #endregion

      #region Reset
      /// <summary>
      /// Use this method instead of creating a new Error's object.
      /// </summary>
      public void Reset()
      {
         // Clears every field so the same object reports Success again; XmlHelper relies on this
         // to keep going after a logged failure.
         m_bHasError = false;
         m_SystemErrorCode = 0;
         m_FenbeRexErrorDescription = string.Empty;
         m_ExceptionData = null;
         m_StackTrace = null;
         m_FenbeRexError = eSAEnumerationsError.SAHW_NO_ERR;
      }
      #endregion    
      #region Operation successful
     
      /// <summary>
      /// This method return the result active in the error object
      /// </summary>
      public bool Success
      {
         // Success depends only on whether a SetError overload ran, never on the stored code
         // values.
         get
         {
            return !this.m_bHasError;
         }
      }

      #endregion

      /// <summary>
      /// Just build readable error log
      /// </summary>
      /// <returns></returns>
      public string BuildErrorReport()
      {
         StringBuilder sb = new StringBuilder();
         if (!m_bHasError)
         {
            sb.Append("The operation completed successfully");
         }
         else
         {
            // The explicit description takes precedence; the exception-type lines below are used
            // only when it is empty.
            sb.AppendLine(string.Format("Error Description"));
            if (!string.IsNullOrEmpty(m_FenbeRexErrorDescription))
            {
               sb.AppendLine(string.Format("\t{0}",
                   m_FenbeRexErrorDescription));
            }
            else if (m_ExceptionData is NullReferenceException)
            {
               // A NullReferenceException gets a generic line here, but its message and trace are
               // still appended further down.
               sb.AppendLine("\tEnternal error occurred");
            }
            else if (m_ExceptionData != null)
            {
               sb.AppendLine(
                   string.Format("\tUnexpected exception occurred, Type: {0}",
                   m_ExceptionData.GetType().FullName));
            }


            // A system code of NO_ERROR (0) prints no OS line; any other code is turned into
            // system text through Win32Exception.
            if (m_SystemErrorCode != NO_ERROR)
            {
               sb.AppendLine(string.Format("\tOperating system error code: {0}, Description {1}",
                   m_SystemErrorCode, new Win32Exception(m_SystemErrorCode).Message));
            }
            if (m_FenbeRexError != 0)
            {
               // Enum.GetName returns null for a value the enum does not define, leaving the label
               // with nothing after it.
               sb.AppendLine(string.Format("\tFenbeRex Error: {0}",
                   Enum.GetName(typeof(eSAEnumerationsError), m_FenbeRexError)));
            }
            if (m_ExceptionData != null)
            {
               sb.AppendLine(string.Format("\tException description: {0}",
                   m_ExceptionData.Message));
               if (m_ExceptionData.InnerException != null)
               {
                  sb.AppendLine(string.Format("\tInner Exception description: {0}",
                      m_ExceptionData.InnerException.Message));
               }
               // StackTrace is null for an exception that was never thrown, in which case only an
               // empty line is added.
               sb.AppendLine(m_ExceptionData.StackTrace);
            }

            // The trace is null after Reset, for overloads never called, or when BuildStackTrace
            // failed.
            if (m_StackTrace != null)
            {
               sb.AppendLine(string.Format("\tStack Trace"));
               foreach (string sErrStr in m_StackTrace)
               {
                  // Slots 0 to 3 are never filled by BuildStackTrace, so they are skipped here
                  // rather than printed as blank lines.
                  if (!string.IsNullOrEmpty(sErrStr))
                  {
                     sb.AppendLine(string.Format("\t\t{0}", sErrStr));
                  }
               }
            }
         }
         return sb.ToString();
      }

      /// <summary>
      /// Just build an readable stack trace
      /// </summary>
      protected void BuildStackTrace()
      {
         try
         {
            StackTrace CurrStackTrace =
                new StackTrace();
            StackFrame[] sfs =
                CurrStackTrace.GetFrames();
            m_StackTrace =
                new string[sfs.Length];
            // Walks from the outermost frame down to index 4; with 10 frames, indexes 9 to 4 are
            // filled and 0 to 3 stay null. Frame 0 is BuildStackTrace itself and frame 1 the
            // SetError overload.
            for (int i = m_StackTrace.Length - 1; i > 3; i--)
            {
               string sMethodName =
                   sfs[i].GetMethod().Name;
               string sClassName =
                   sfs[i].GetMethod().ReflectedType.Name;
               m_StackTrace[i] = string.Format("{0}::{1}",
                   sClassName, sMethodName);

            }
         }
         catch (Exception)
         {
            // Any failure while reading frames, such as a method with no ReflectedType, drops the
            // whole trace instead of letting SetError throw.
            m_StackTrace = null;
         }
      }
   }
}
