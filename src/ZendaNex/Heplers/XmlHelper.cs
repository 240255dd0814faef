/*
 * Removes control characters from the strings that end up in inventory XML, in two ways: by
 * reflecting over the string and string-array fields of inventory section objects, and by walking
 * every text node and attribute of a serialized XML buffer. The checks on each value are handed to
 * StringManipulation; this class only chooses what to check and what happens when a check fails.
 * Each loop logs a failed item and then calls Reset on the shared Error, so one bad field or node
 * does not stop the rest, and the returned Error reports success unless an exception escapes.
 * CleanXmlFromControlChars parses the buffer, passes the document to
 * CleanControlCharsFromXmlDocument and rewrites the buffer from the cleaned document.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;
using System.IO;
using FenbeRex.ZendaNex.Error;
namespace FenbeRex.ZendaNex.Heplers
{
    /// <summary>
    /// This class encapsulate Xml helper methods
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// This method  will iterate an array of inventory section, searching all string and string
        /// Arrays fields of those inventory sections, and fixing any control characters occurrence 
        /// in those strings.
        /// This method must invoke before generate inventory xml output buffer.        
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="a_oInventorySectionArr"></param>
        /// <returns></returns>
        public static Error.Error FixInventorySectionWithArraysStrings<T>(T[] a_oInventorySectionArr)
        {
            UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error oErr = null;
            try
            {
                oErr = new Error.Error();
                // A null or empty array is not an error; the Error just created, still successful,
                // is returned as is.
                if (a_oInventorySectionArr == null || a_oInventorySectionArr.Length == 0)
                {
                    UnmanagedInterface.Log4cplus.DEBUG_LogMessage(string.Format("The  object is empty, no control chars to clean"));
                }
                else
                {
                    foreach (T inventoryInstance in a_oInventorySectionArr)
                    {
                        // Each element is checked on its own and oErr is overwritten by each call;
                        // a failure is logged and reset so the loop goes on, which means the value
                        // left after the loop reports success unless an exception is thrown.
                        oErr = FixInventorySectionStrings<T>(inventoryInstance);
                        if (!oErr.Success)
                        {
                            UnmanagedInterface.Log4cplus.ERROR_LogMessage(
                                string.Format("Failed in Iterative Check For Control Characters in {0}",
                                inventoryInstance.GetType().ToString()));
                            oErr.Reset();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oErr.SetError(ex);
                UnmanagedInterface.Log4cplus.ERROR_LogMessage(oErr.BuildErrorReport());
            }
            UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Leave");
            return oErr;
        }

        /// <summary>
        /// This method must invoke from any Inventory class implement InventorySectionInfoBase
        /// inside the GenereteOuputXML method!!!
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="a_oInventorySection"></param>
        /// <returns></returns>
        public static Error.Error FixInventorySectionStrings<T>(T a_oInventorySection)
        {
            UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error oErr = null;
            try
            {
                oErr = new Error.Error();
                // When T is a value type this test is always false, so only reference-type
                // sections can reach the warning branch.
                if( a_oInventorySection == null )
                {
                    UnmanagedInterface.Log4cplus.WARN_LogMessage(
                    "Fix inventory section strings has accepted a an empty array of type");
                }
                else
                {
                    // Collects instance fields declared on the runtime type, public or not, so
                    // private backing fields are checked as well; private fields declared only in
                    // a base class are not returned by this call.
                    FieldInfo[] fieldInfos = a_oInventorySection.GetType().GetFields(
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                    int totalCheckedFields = 0;
                    foreach (FieldInfo fieldInfo in fieldInfos)
                    {
                        // Only fields typed exactly string or string[] are counted and checked;
                        // lists, other collections and nested objects are skipped.
                        if (fieldInfo.FieldType == typeof(string))
                        {
                            totalCheckedFields++;
                            oErr = StringManipulation.CheckForStringControlCharacters(fieldInfo, a_oInventorySection);
                            if (!oErr.Success)
                            {
                                UnmanagedInterface.Log4cplus.ERROR_LogMessage(
                                    "Failed to verify string if include control chars");
                                oErr.Reset();
                            }
                        }
                        else if (fieldInfo.FieldType == typeof(string[]))
                        {
                            totalCheckedFields++;
                            // The array is read with GetValue and passed with the section's type
                            // name and field name; a null field value is passed on unchanged.
                            oErr = StringManipulation.CheckForStringControlCharactersUsingStringArray((string[])fieldInfo.GetValue(a_oInventorySection), a_oInventorySection.GetType().ToString(), fieldInfo.Name);
                            if (!oErr.Success)
                            {
                                UnmanagedInterface.Log4cplus.WARN_LogMessage(
                                    string.Format(
                                    "Warning: Failed to Check For String Control Characters in string array, Inventory section {0}, fieldName {1}",
                                    a_oInventorySection.GetType().ToString(), fieldInfo.Name));
                                oErr.Reset();
                            }
                        }
                    }
                    // For a section with two string fields and one string[] field this logs a
                    // total of 3, whether or not any of those checks failed.
                    UnmanagedInterface.Log4cplus.INFO_LogMessage(
                        string.Format( "Total examined string fields searching for control characters in {0} is: {1}",
                        a_oInventorySection.GetType(), totalCheckedFields));
                }
            }
            catch (Exception ex)
            {
                oErr.SetError(ex);
                UnmanagedInterface.Log4cplus.ERROR_LogMessage(oErr.BuildErrorReport());
            }
            UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Leave");
            return oErr;
        }

        /// <summary>
        /// This method clean control char from policies xml file
        /// </summary>
        /// <param name="a_XmlOutputBuffer">the xml buffer</param>
        /// <returns></returns>
        public static Error.Error CleanXmlFromControlChars(ref byte[] a_XmlOutputBuffer)
        {
            UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Enter");
            FenbeRex.ZendaNex.Error.Error oErr = null;
            XmlDocument xmlDoc = null;
            MemoryStream stream  = null;
            XmlTextReader xmlReader = null;
            try
            {
                oErr = new Error.Error();
                // Null or empty input is the only case that sets an error before parsing; system
                // code 0 keeps BuildErrorReport from adding an operating system line, and the
                // caller's buffer is set to null.
                if (a_XmlOutputBuffer == null || a_XmlOutputBuffer.Length == 0)
                {
                    oErr.SetError(0, "The input buffer To clean is null or empty");
                    UnmanagedInterface.Log4cplus.ERROR_LogMessage(oErr.BuildErrorReport());
                    a_XmlOutputBuffer = null;
                }
                else
                {
                    using ( stream = new MemoryStream(a_XmlOutputBuffer) )
                    {
                       using(xmlReader = new XmlTextReader(stream))
                       {
                          // XmlResolver is set to null on both the reader and the document so
                          // external DTDs or entities named in the buffer are not resolved or
                          // fetched during Load.
                          xmlReader.XmlResolver = null;
                          xmlDoc = new XmlDocument();
                          xmlDoc.XmlResolver = null;
                          xmlDoc.Load(xmlReader);
                          oErr = CleanControlCharsFromXmlDocument(xmlDoc);
                          if(!oErr.Success)
                          {
                             UnmanagedInterface.Log4cplus.ERROR_LogMessage(
                                 "Failed to clean control chars from xml document");
                             a_XmlOutputBuffer = null;
                          }
                          else
                          {
                             // The buffer is replaced with the UTF-16 little-endian bytes of the
                             // cleaned document's OuterXml, so an 8-byte ASCII input such as
                             // <a>x</a> comes back as 16 bytes; callers must decode it as Unicode,
                             // not as the input encoding.
                             a_XmlOutputBuffer = Encoding.Unicode.GetBytes(xmlDoc.OuterXml);
                          }
                       }
                    }
                }
            }
            catch (XmlException ex)
            {
                oErr.SetError(ex );
                UnmanagedInterface.Log4cplus.ERROR_LogMessage(oErr.BuildErrorReport());
                // Every failure path sets the buffer to null, so the caller gets either the
                // rewritten bytes or null, never the original input.
                a_XmlOutputBuffer = null;
            }
            catch (Exception ex)
            {
                oErr.SetError( ex );
                UnmanagedInterface.Log4cplus.ERROR_LogMessage(oErr.BuildErrorReport());
                a_XmlOutputBuffer = null;
            }
            UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Leave");
            return oErr;
        }

        /// <summary>
        /// This function use Breath first search and query all nodes and element in 
        /// the policies xml and clean all the control chars
        /// </summary> 
        /// <param name="a_pInventoryXmlDocument"></param>
        /// <returns></returns>
        protected static Error.Error CleanControlCharsFromXmlDocument(XmlDocument a_pInventoryXmlDocument)
        {
            UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error oErr = null;
            Queue<XmlNode> QueueOfXmlNodes = null;
            XmlNode xmlNode = null;
            string nodeStringValue = string.Empty;
            bool bControlCharFound = false;

            try
            {
                oErr = new Error.Error();
                QueueOfXmlNodes = new Queue<XmlNode>();
                // Breadth-first walk from the root element; the XML declaration and any comments
                // or processing instructions outside the root are never visited.
                QueueOfXmlNodes.Enqueue(a_pInventoryXmlDocument.DocumentElement);
                do
                {
                    #region Separate string into xml nodes and store the xml nodes in queue
                    xmlNode = QueueOfXmlNodes.Dequeue();

                    // Children are queued before the current node is handled; changing a text
                    // value or attribute value does not alter the child list, so the queued nodes
                    // stay valid.
                    if (xmlNode.ChildNodes != null && xmlNode.ChildNodes.Count > 0)
                    {
                        for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
                        {
                            QueueOfXmlNodes.Enqueue(xmlNode.ChildNodes[i]);
                        }
                    }
                    #endregion
                    #region Search and replace control characters
                    // Only nodes of type Text are cleaned; CDATA, whitespace, comment and
                    // processing-instruction nodes keep their content.
                    if (xmlNode.NodeType == XmlNodeType.Text)
                    {
                        nodeStringValue = xmlNode.InnerText;
                        // nodeStringValue is passed by ref and its new value is written back
                        // below; bControlCharFound is declared once outside the loop and shared by
                        // every text node and attribute.
                        oErr = StringManipulation.VerifyStringNotIncludeControlChars(ref nodeStringValue,
                            ref bControlCharFound);
                        if (!oErr.Success)
                        {
                            UnmanagedInterface.Log4cplus.WARN_LogMessage(
                                string.Format("Failed to verify string not include control chars: {0}", nodeStringValue));
                            oErr.Reset();
                            // When the check fails the node text is emptied rather than left as it
                            // was, so a failure loses the value.
                            nodeStringValue = string.Empty;
                        }
                        if (bControlCharFound)
                        {
                            // InnerText is logged before the assignment below, so the warning
                            // shows the value as it was before cleaning.
                            UnmanagedInterface.Log4cplus.WARN_LogMessage(
                                string.Format("The Element {0} have control chars value {1}", xmlNode.Name, xmlNode.InnerText));
                        }
                        // The value is written back on every pass, even when nothing was found.
                        xmlNode.InnerText = nodeStringValue;
                    }
                    // Attributes are checked on any node that has them; text nodes give null here
                    // and are skipped.
                    if (xmlNode.Attributes != null && xmlNode.Attributes.Count > 0)
                    {
                        foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
                        {
                            nodeStringValue = xmlAttribute.Value;
                            oErr = StringManipulation.VerifyStringNotIncludeControlChars(
                                ref nodeStringValue,
                                ref bControlCharFound);
                            if (!oErr.Success)
                            {
                                UnmanagedInterface.Log4cplus.WARN_LogMessage(
                                    string.Format(
                                    "Failed to verify string not include control chars: {0}",
                                    nodeStringValue));
                                oErr.Reset();
                                // As with text nodes, a failed check leaves the attribute with an
                                // empty value.
                                nodeStringValue = string.Empty;
                            }
                            if (bControlCharFound)
                            {
                                UnmanagedInterface.Log4cplus.WARN_LogMessage(
                                    string.Format("Warning: The Element attribute {0} have control chars value {1}",
                                    xmlAttribute.Name, xmlAttribute.Value));
                            }
                            // The attribute is assigned on every pass; the warning above used the
                            // attribute's value from before this assignment.
                            xmlAttribute.Value = nodeStringValue;
                        }
                    }
                    #endregion
                } while (QueueOfXmlNodes.Count > 0);
            }
            catch (Exception ex)
            {
                oErr.SetError(ex);
                UnmanagedInterface.Log4cplus.ERROR_LogMessage(oErr.BuildErrorReport());
            }
            UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Leave");
            // An exception partway through leaves the nodes already visited changed and the rest
            // untouched, and the error sends CleanXmlFromControlChars down its failure path, which
            // sets the buffer to null.
            return oErr;
        }
    }
}
