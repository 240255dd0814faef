using System;

namespace FenbeRex.BelveRex
{
    /// <summary>
    /// This class is a template singleton that return a single instance of each singleton class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CSingleton<T> where T : class
    {
        /// <summary>
        /// Singleton template instance due to c# no static destructors requirements.
        /// </summary>
        private static T m_pInstance = null;  

        /// <summary>
        /// Guard GC not to interfere while creating the instance.
        /// </summary>
        private static Object m_Guard = new Object();

        /// <summary>
        /// Private default constructor, with no visibility.
        /// </summary>
        private CSingleton()
        { }
        //-------------------------------------------------------------------------------------------

        /// <summary>
        /// Create Singleton instance.
        /// This will guarantee an instance of the Singleton.
        /// </summary>
        /// <returns>Instance to singleton object</returns>
        public static T CreateInstance()
        {
            // The first check runs outside the lock, so once the instance exists later calls skip
            // locking. The instance is never cleared, so each closed type T holds at most one
            // object for the life of the AppDomain.
            if (m_pInstance == null)
            {
                //guard instance creation with a lock
                lock (m_Guard)
                {
                    // The check is repeated inside the lock because two threads can both pass the
                    // outer check. Without it, the second thread would create another instance
                    // after the first one leaves the lock.
                    if (m_pInstance == null)
                    {
                        // Passing true lets Activator call a non-public parameterless constructor,
                        // so T can keep its own constructor private. If T has no parameterless
                        // constructor, this throws MissingMethodException and the field stays
                        // null. The lock is static per closed generic type, so different T never
                        // block each other.
                        m_pInstance = (T)Activator.CreateInstance(typeof(T), true);   
                    }
                }                
            }

            // Returns the same reference on every call for a given T.
            return m_pInstance; // returns a valid instance.
        }
    }
}
