/*
 * Holds one log entry's time, type and text; an entry is valid only when its type is positive, and
 * it prints as its text or an empty string.
 */
namespace Velrazo.Debug.Data
{
  public class PxDebugLogInfo
  {
    public PxDebugLogInfo()
    {
    }

    public int Time { get; set; }
    public int LogType { get; set; }
    public string Description { get; set; }

    public bool IsValid
    {
      get
      {
        if (LogType <= 0) return false;
        return true;
      }
    }

    public override string ToString()
    {
      string str = Description;
      if (str == null)
      {
        return string.Empty;
      }

      return str;
    }
  }
}
