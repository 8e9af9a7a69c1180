namespace Velrazo.Debug.LogData
{
    /// <summary>
    /// Define the state of the DebugLogData
    /// </summary>
    public enum PxDebugLogState
    {
        /// <summary>Represent an Information.</summary>
        Info,
        /// <summary>Represent a Warning.</summary>
        Warning,
        /// <summary>Represent an Error.</summary>
        Error,
        /// <summary>Represent a Fatal error.</summary>
        Fatal
    };
}
