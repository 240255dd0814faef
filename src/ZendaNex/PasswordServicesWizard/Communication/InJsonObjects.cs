/*
 * Plain data classes for password-service messages: key/value pairs, reset settings, a password
 * policy, security questions, and a main object grouping a user's identity, questions, settings,
 * policy, token and new password. Properties have lower camel case names and no mapping
 * attributes, so a serializer that binds by member name uses those names as keys.
 */
using System;

namespace FenbeRex.ZendaNex.PasswordServicesWizard.Communication
{
    public class PairValue
    {
        protected String m_Key;
        protected String m_Value;

        public String key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }
        public String value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
    }
    /// <summary>
    /// These fields take the default private access, unlike the protected fields of the other
    /// classes, so derived classes reach them only through the properties.
    /// </summary>
    public class Settings
    {
        int m_itemporaryPasswordValidity;
        string m_resetPasswordMethod;
        public int temporaryPasswordValidity
        {
            get { return m_itemporaryPasswordValidity; }
            set { m_itemporaryPasswordValidity = value; }
        }
        public string resetPasswordMethod
        {
            get { return m_resetPasswordMethod; }
            set { m_resetPasswordMethod = value; }
        }
    }
    /// <summary>
    /// Complexity flag, minimum length and history length; both numbers read as zero when never
    /// set.
    /// </summary>
    public class RestPasswordScheme
    {
        protected bool m_bPasswordComplexityEnabled;
        protected int m_MinimumPasswordLength;
        protected int m_HistoryLength;
        public bool complexity
        {
            get { return m_bPasswordComplexityEnabled; }
            set { m_bPasswordComplexityEnabled = value; }
        }
        public int minLength
        {
            get { return m_MinimumPasswordLength; }
            set { m_MinimumPasswordLength = value; }
        }
        public int historyLength
        {
            get { return m_HistoryLength; }
            set { m_HistoryLength = value; }
        }
    }
    /// <summary>
    /// Entries are identified by id; question and answer are separate strings that start as null.
    /// </summary>
    public class SecurityQuestion
    {
        int m_QuestionID;
        string m_Question;
        string m_Answer;
        public int id
        {
            get { return m_QuestionID; }
            set { m_QuestionID = value; }
        }
        public string question
        {
            get { return m_Question; }
            set { m_Question = value; }
        }
        public string answer
        {
            get { return m_Answer; }
            set { m_Answer = value; }
        }
    }
    /// <summary>
    /// Holds the values that describe the user and policy together with the token and newPassword
    /// strings.
    /// </summary>
    public class PasswordServiceMainJsonObject
    {
        protected string m_UserName;
        protected string m_DomainName;
        protected int m_UserRefID;
        protected string m_UserID;
        protected SecurityQuestion[] m_pSecurityQuestion;
        protected string m_PasswordServiceResult;
        protected bool m_EnableCaptcha;
        protected Settings m_pSettings;
        protected string m_Token;
        protected RestPasswordScheme m_pRestPasswordScheme;
        protected string m_NewPassword;
        public string userName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }
        public string domainName
        {
            get { return m_DomainName; }
            set { m_DomainName = value; }
        }
        public int userRefId
        {
            get { return m_UserRefID; }
            set { m_UserRefID = value; }
        }
        public string userId
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }
        /// <summary>
        /// Null until set; an absent list stays null rather than becoming an empty array.
        /// </summary>
        public SecurityQuestion[] userSecurityQuestionsList
        {
            get { return m_pSecurityQuestion; }
            set { m_pSecurityQuestion = value; }
        }
        public bool enableCaptcha
        {
            get { return m_EnableCaptcha; }
            set { m_EnableCaptcha = value; }
        }
        /// <summary>
        /// The setter does not store the value directly: it passes it to
        /// ManagedToolLib.BreakLinesInString, which writes m_PasswordServiceResult by ref. Reading
        /// actionMessage therefore returns that method's output rather than the string that was
        /// assigned.
        /// </summary>
        public string actionMessage
        {
            get { return m_PasswordServiceResult; }
            set { FenbeRex.BelveRex.ManagedToolLib.BreakLinesInString(value, ref m_PasswordServiceResult); }
        }
        public Settings settings
        {
            get { return m_pSettings; }
            set { m_pSettings = value; }
        }
        public string token
        {
            get { return m_Token; }
            set { m_Token = value; }
        }
        public RestPasswordScheme policy
        {
            get { return m_pRestPasswordScheme; }
            set { m_pRestPasswordScheme = value; }
        }
        public string newPassword
        {
            get { return m_NewPassword; }
            set { m_NewPassword = value; }
        }
    }
}
