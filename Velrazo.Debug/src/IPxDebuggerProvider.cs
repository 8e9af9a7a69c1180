/*
 * Host services the debugger uses: number formatting, the logger that Load writes errors to, and
 * calls that refresh variable values.
 */
namespace Velrazo.Debug
{
    using System.Globalization;
    using LogData;

    public interface IPxDebuggerProvider
    {
        NumberFormatInfo NI { get; }
        PxLogDataManager Logger { get; }
        void ReadVariablesValues();
        void ReadSystemVariablesValues();
    }
}
