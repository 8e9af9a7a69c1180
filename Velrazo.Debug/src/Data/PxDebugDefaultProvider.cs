/*
 * Provides a debugger provider whose number format uses a dot decimal separator, whose Logger
 * stays null, and whose two read methods do nothing.
 */
using System.Globalization;
using Velrazo.Debug.LogData;

namespace Velrazo.Debug.Data
{
  public class PxDebugDefaultProvider : IPxDebuggerProvider
  {
    public PxDebugDefaultProvider()
    {
      NI = new NumberFormatInfo();
      NI.NumberDecimalSeparator = ".";
    }

    public NumberFormatInfo NI { get; private set; }
    public PxLogDataManager Logger { get; private set; }

    public void ReadVariablesValues()
    {
    }

    public void ReadSystemVariablesValues()
    {
    }
  }
}
