/*
 * Each Create call builds a fresh T through its parameterless constructor.
 */
namespace FenbeRex.BelveRex
{
    public class FactoryNoSingleton<T> : IFactory
        where T : class, new()
    {
        public object Create()
        {
            return new T();
        }

    }
}
