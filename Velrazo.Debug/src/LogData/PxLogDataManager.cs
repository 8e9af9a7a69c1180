using System;
using System.IO;

namespace Velrazo.Debug.LogData
{
  /// <summary>
  /// Writes one line per message (time, state, message) to Filename. Log may be called from the
  /// poll thread and the UI thread at once.
  /// </summary>
  public class PxLogDataManager
  {
    private readonly object _lockObject = new object();

    public PxLogDataManager()
    {
    }

    public string Filename { get; private set; }

    /// <summary>
    /// With append false the file is started afresh; with true earlier lines are kept. Returns
    /// false when the file cannot be created.
    /// </summary>
    public bool Initialize(string filename, bool append)
    {
      Filename = filename;
      try
      {
        if (!append)
        {
          File.WriteAllText(filename, string.Empty);
        }
      }
      catch
      {
        return false;
      }
      return true;
    }

    public virtual void Log(PxDebugLogState state, string message, bool showMessage)
    {
      if (string.IsNullOrEmpty(Filename)) return;

      string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + state + " " + message + Environment.NewLine;
      lock (_lockObject)
      {
        try
        {
          File.AppendAllText(Filename, line);
        }
        catch
        {
        }
      }
    }
  }
}
