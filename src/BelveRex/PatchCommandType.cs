namespace FenbeRex.BelveRex
{
    /// <remarks/>
    public enum PatchCommandType
    {
        /// <remarks/>
        eScan = 1,

        /// <remarks/>
        eRemediate = 2
    }
}
