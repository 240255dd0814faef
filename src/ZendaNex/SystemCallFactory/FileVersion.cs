using System;

namespace FenbeRex.ZendaNex.SystemCallFactory
{
    /// <summary>
    /// Holds the four numeric parts of a file version as SystemCall.GetVersionInfo copies them from
    /// FileVersionInfo. The setters take any int with no range check. A new instance has every part
    /// at zero, which is also what a file without a version resource yields.
    /// </summary>
    public class FileVersion
    {
        #region Attributes
        /// <summary>
        /// File Version Major Part
        /// </summary>
        protected int m_FileMajorPart;
        /// <summary>
        /// File Version Minor Part
        /// </summary>
        protected int m_FileMinorPart;
        /// <summary>
        /// File Version Build Part
        /// </summary>
        protected int m_FileBuildPart;
        /// <summary>
        /// File Version Private Part
        /// </summary>
        protected int m_FilePrivatePart;
        #endregion
        #region Properties
        /// <summary>
        /// File Version Major Part
        /// </summary>
        public int FileMajorPart
        {
            get
            {
                return m_FileMajorPart;
            }
            set
            {
                m_FileMajorPart = value;
            }
        }
        /// <summary>
        /// File Version Minor Part
        /// </summary>
        public int FileMinorPart
        {
            get
            {
                return m_FileMinorPart;
            }
            set
            {
                m_FileMinorPart = value;
            }
        }
        /// <summary>
        /// File Version Build Part
        /// </summary>
        public int FileBuildPart
        {
            get
            {
                return m_FileBuildPart;
            }
            set
            {
                m_FileBuildPart = value;
            }
        }
        /// <summary>
        /// File Version Private Part
        /// </summary>
        public int FilePrivatePart
        {
            get
            {
                return m_FilePrivatePart;
            }
            set
            {
                m_FilePrivatePart = value;
            }
        }
        #endregion
    }
}
