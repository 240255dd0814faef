/*
 * Static helpers that turn delimiter-marked message text into .NET composite format strings, find
 * control characters and blank strings that contain them, and join string arrays. The checks are
 * layered: IsStringIncludeControlChars only scans, VerifyStringNotIncludeControlChars blanks its
 * ref string when the scan finds a control character or fails, and the CheckFor methods apply that
 * to a ref string, a reflected string field, or each array element, logging the original as hex.
 * All methods but StringArrayToString catch and log exceptions and return an Error.Error.
 */
using System;
using System.Text;
using System.Reflection;
using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.ZendaNex.Heplers
{
    public class StringManipulation
    {
        /// <summary>
        /// Example: input "Copied % of % files" with delimiter "%" splits into "Copied ", " of ", "
        /// files", so ParamNumber is 2 and DotNetMsgFormat is "Copied {0} of {1} files". A null
        /// input throws inside the try, leaving DotNetMsgFormat empty.
        /// </summary>
        public static Error.Error ConvertMsgAnsiToNetStrings( ref string AdministratorMsgin, ref string DotNetMsgFormat,
            string[] AnsiiStringtDelimiter, ref int ParamNumber )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = new Error.Error();

            try
            {
                DotNetMsgFormat = string.Empty;

                string[] msgParts = AdministratorMsgin.Split( AnsiiStringtDelimiter, StringSplitOptions.None );
                // There is one more part than there are delimiter occurrences, so no delimiter
                // gives 0 and a copy of the input; because StringSplitOptions.None keeps empty
                // parts, adjacent delimiters still count, so "a%%b" becomes "a{0}{1}b".
                ParamNumber = msgParts.Length - 1;
                DotNetMsgFormat = DotNetMsgFormat + msgParts[0];
                for ( int i = 1; i < msgParts.Length; i++ )
                {
                    // The braces are passed as arguments because a literal brace in a format
                    // string would have to be escaped; index i - 1 makes the first gap {0}.
                    DotNetMsgFormat = DotNetMsgFormat + string.Format( "{0}{1}{2}", "{", i - 1, "}" );
                    DotNetMsgFormat = DotNetMsgFormat + msgParts[i];
                }
            }
            catch ( Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }

        /// <summary>
        /// Stops at the first character in the Unicode control category (U+0000 to U+001F, U+007F
        /// to U+009F), so tab, CR or LF set the flag; null or empty input leaves it false.
        /// </summary>
        public static Error.Error IsStringIncludeControlChars( string a_szInputString, ref bool a_HasControlChars )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );
            a_HasControlChars = false;

            Error.Error err = null;

            try
            {
                err = new Error.Error();

                if ( false == string.IsNullOrEmpty( a_szInputString ) )
                {
                    for ( int i = 0; i < a_szInputString.Length; ++i )
                    {
                        if ( char.IsControl( a_szInputString[i] ) )
                        {
                            a_HasControlChars = true;
                            break;
                        }
                    }
                }
                else
                {
                    a_HasControlChars = false;
                }
            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }

        /// <summary>
        /// Clears the flag, then blanks the ref string when it holds a control character, leaving
        /// the flag true so the caller knows the value was replaced; the whole value goes, so
        /// "a\tb" becomes empty, not "ab". If the scan reports failure, the string is blanked too
        /// and the returned Error is reset after logging.
        /// </summary>
        public static Error.Error VerifyStringNotIncludeControlChars( ref string a_szInputStringToVerify,
            ref bool a_bDetectControlChars )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = null;

            try
            {
                err = new Error.Error();

                a_bDetectControlChars = false;

                if ( true == string.IsNullOrEmpty( a_szInputStringToVerify ) )
                {
                    Log4cplus.DEBUG_LogMessage( string.Format( "The input string is null or empty" ) );
                }
                else
                {
                    err = IsStringIncludeControlChars( a_szInputStringToVerify, ref a_bDetectControlChars );
                    if ( false == err.Success )
                    {
                        Log4cplus.ERROR_LogMessage( string.Format( "Failed to check if string include control chars: {0}, Set the value to empty string", a_szInputStringToVerify ) );

                        a_szInputStringToVerify = string.Empty;

                        err.Reset();
                    }

                    if ( false == a_bDetectControlChars )
                    {
                        Log4cplus.DEBUG_LogMessage( string.Format( "The string is not include control chars: {0}", a_szInputStringToVerify ) );
                    }
                    else
                    {
                        a_szInputStringToVerify = string.Empty;
                    }
                }
            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );

        }

        // Check for a string control charcters
        public static Error.Error CheckForStringControlCharactersUsingString( ref string a_szStringToExamine, ref bool bDetectControlChars )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = null;

            try
            {
                err = new Error.Error();

                bDetectControlChars = false;

                // Empty input is accepted without a scan; otherwise
                // VerifyStringNotIncludeControlChars blanks the caller's string in place, and a
                // failed verify blanks it again and resets the result.
                if ( true == string.IsNullOrEmpty( a_szStringToExamine ) )
                {
                    Log4cplus.DEBUG_LogMessage( string.Format( "Accepted empty string" ) );
                }
                else
                {
                    err = VerifyStringNotIncludeControlChars( ref a_szStringToExamine, ref bDetectControlChars );
                    if ( false == err.Success )
                    {
                        Log4cplus.ERROR_LogMessage( string.Format( "Failed to verify string not include control chars: {0}", a_szStringToExamine ) );

                        a_szStringToExamine = string.Empty;

                        err.Reset();
                    }
                }
            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }

        // convert a Field info value to string and then check for a control character
        public static Error.Error CheckForStringControlCharacters( FieldInfo pFieldInfo, object pObject )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = null;
            string szInfoFieldValue = string.Empty;

            try
            {
                err = new Error.Error();

                // The cast requires a string-typed field; any other type throws
                // InvalidCastException, which the catch logs. A null field value is passed on and
                // treated as empty, so nothing is written back.
                szInfoFieldValue = ( string )pFieldInfo.GetValue( pObject );

                // The value is copied before verification because the ref call may blank
                // szInfoFieldValue, and the warning must log what the field held.
                string szStringOrginalValue = szInfoFieldValue;

                bool bDetectControlChars = false;
                err = VerifyStringNotIncludeControlChars( ref szInfoFieldValue, ref bDetectControlChars );
                if ( false == err.Success )
                {
                    Log4cplus.ERROR_LogMessage( string.Format( "Failed to verify string not include control chars: {0}", szInfoFieldValue ) );

                    szInfoFieldValue = string.Empty;

                    err.Reset();
                }

                if ( true == bDetectControlChars )
                {
                    // Written back only when a control character was found, so clean fields are
                    // never touched.
                    pFieldInfo.SetValue( pObject, szInfoFieldValue );

                    byte[] bytes = Encoding.Default.GetBytes( szStringOrginalValue );

                    // Hex logging shows bytes that would be invisible as text: "a\tb" encodes to
                    // 61 09 62, BitConverter gives "61-09-62", and removing the dashes logs
                    // "610962".
                    string szHex = BitConverter.ToString( bytes );

                    szHex = szHex.Replace( "-", "" );

                    Log4cplus.WARN_LogMessage( string.Format( "A control charachter has been detected in Inventory section {0}, fieldName {1}, original value in hex {2}", pObject.GetType().ToString(), pFieldInfo.Name, szHex ) );
                }
            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }

        // Check for a string control charcters in a string array
        public static Error.Error CheckForStringControlCharactersUsingStringArray( string[] a_szStringArrayToExamine, string a_szInventorySection, string a_szFieldInfoItem )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            Error.Error err = null;

            try
            {
                err = new Error.Error();

                if ( null == a_szStringArrayToExamine || 0 == a_szStringArrayToExamine.Length )
                {
                    Log4cplus.WARN_LogMessage( "The input string array are null or empty" );
                }
                else
                {
                    for ( int i = 0; i<a_szStringArrayToExamine.Length; ++i )
                    {
                        bool bDetectControlChars = false;

                        // The original is kept because the ref call blanks the element inside the
                        // caller's array itself, so the caller sees the blanked values after
                        // return.
                        string szStringOrginalValue = a_szStringArrayToExamine[i];

                        err = VerifyStringNotIncludeControlChars( ref a_szStringArrayToExamine[i],
                                                                    ref bDetectControlChars );
                        // A failure on one element is logged and reset, and the loop continues
                        // with the next element; the Error returned is the one from the last
                        // element checked.
                        if ( false == err.Success )
                        {
                            Log4cplus.ERROR_LogMessage( string.Format( "Failed to verify string not include control chars: {0}", szStringOrginalValue ) );

                            err.Reset();
                        }

                        if ( false == bDetectControlChars )
                        {
                            continue;
                        }

                        byte[] bytes = Encoding.Default.GetBytes( szStringOrginalValue );

                        string szHex = BitConverter.ToString( bytes );

                        szHex = szHex.Replace( "-", "" );

                        Log4cplus.WARN_LogMessage( string.Format( "Warning: A control charachter has been detected in Inventory section {0}, fieldName {1}, orginal Value in hex {2}", a_szInventorySection, a_szFieldInfoItem, szHex ) );
                    }
                }
            }
            catch ( System.Exception ex )
            {
                err.SetError( ex );

                Log4cplus.ERROR_LogMessage( err.BuildErrorReport() );
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( err );
        }

        #region
        /// <summary>
        /// Joins with the separator only between elements: ["a", "b", "c"] with "," gives "a,b,c",
        /// an empty array gives "", and null elements add nothing. With no try block, a null array
        /// throws to the caller.
        /// </summary>
        public static string StringArrayToString( string[] a_Array, string a_Separator )
        {
            StringBuilder strBuilder = new StringBuilder();

            // Concatenate string in the array
            for ( int i = 0; i<a_Array.Length; ++i )
            {
                strBuilder = strBuilder.Append( a_Array[i] );

                if ( i<a_Array.Length - 1 )
                {
                    strBuilder = strBuilder.Append( a_Separator );
                }
            }

            return ( strBuilder.ToString() );
        }

        #endregion
    }

}
