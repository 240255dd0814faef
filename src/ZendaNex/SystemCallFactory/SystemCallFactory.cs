using FenbeRex.BelveRex;


namespace FenbeRex.ZendaNex.SystemCallFactory
{
    /// <summary>
    /// Class that hold System Call Factory, generate singleton instance of SystemCall.
    /// </summary>
    public class SystemCallFactory
    {
		/// <summary>
		/// Constructor
		/// </summary>
        public SystemCallFactory()
        {
        }
        /// <summary>
        /// Create only one instance of SystemCall, create a singleton
        /// </summary>
        /// <returns>Return object of ISystemCall type</returns>
        public virtual ISystemCall CreateInstance()
		{	
		    // Virtual so a derived factory can return another ISystemCall. This one returns
		    // whatever CSingleton<SystemCall>.CreateInstance gives.
		    return CSingleton<SystemCall>.CreateInstance();
		}
    }
}
