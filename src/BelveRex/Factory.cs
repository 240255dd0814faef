/*
 * Create returns what CSingleton<T>.CreateInstance gives back instead of constructing a new T,
 * unlike FactoryNoSingleton.
 */
namespace FenbeRex.BelveRex
{
    public class Factory<T> : IFactory
        where T : class, new()
    {
        public Factory()
        {

        }
        public object Create()
        {
            return CSingleton<T>.CreateInstance();
        }

        /// <summary>
        /// The result is cast to IFactory, so T0 must implement IFactory or the cast throws
        /// InvalidCastException.
        /// </summary>
        public static IFactory CreateInstance<T0>() where T0 : class, new()
        {
            return (IFactory)CSingleton<T0>.CreateInstance();
        }

    }
}
