namespace NgMonitor.Services
{
    /// <summary>
    /// The type of NgMonitorServices.SendDataProvider; nothing calls a member of it.
    /// </summary>
    public interface INgMonitorSendDataProvider
    {
    }
}
