namespace Velrazo.Debug
{
    /// <summary>
    /// Values below 100 are target-side results, and 100 or above are host-side errors.
    /// </summary>
    public enum PxDebuggerCode
    {
        READ_OK             = 1,    // Success
        NO_PAGE             = 2,    // No page loaded at this address
        NO_COMM             = 3,    // No communication with target
        TIMEOUT             = 100,  // Response timeout
        INVALID_INDEX       = 101,  // Invalid index
    };
}
