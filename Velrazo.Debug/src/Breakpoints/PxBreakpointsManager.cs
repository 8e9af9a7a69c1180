/*
 * Declares PxBreakpointsManager as a public class with no fields, properties or methods.
 */
using Velrazo.Debug.Data;
using Velrazo.Debug.LogData;
using System.Collections.Concurrent;

namespace Velrazo.Debug.Breakpoints
{
    public class PxBreakpointsManager
    {
    }
}
