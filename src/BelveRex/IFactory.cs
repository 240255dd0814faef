namespace FenbeRex.BelveRex
{
    /// <summary>
    /// Factory Interface. Build New Compiler
    /// </summary>
    public interface IFactory
    {
        /// <summary>
        /// Send request to Create Compiler
        /// </summary>
        /// <returns>The created object</returns>
        object Create();

    }
}
