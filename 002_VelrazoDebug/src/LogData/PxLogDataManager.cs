namespace Velrazo.Debug.LogData
{
  /// <summary>
  /// Keeps only the file name; Log writes nothing, so messages passed to it are dropped.
  /// </summary>
  public class PxLogDataManager
  {
    public PxLogDataManager()
    {
    }

    public string Filename { get; private set; }

    /// <summary>
    /// The append flag is ignored and the result is always true.
    /// </summary>
    public bool Initialize(string filename, bool append)
    {
      Filename = filename;
      return true;
    }

    public virtual void Log(PxDebugLogState state, string message, bool showMessage)
    {
    }
  }
}
