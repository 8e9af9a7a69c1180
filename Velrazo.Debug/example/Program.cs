// Usage: Example DEFS.xml [NAME | NAME=VALUE | --log | --reset-log]...
using System;
using Velrazo.Debug;
using Velrazo.Debug.Data;

PxDebugger debugger = new PxDebugger();
// args[0] is the definitions file. The remaining arguments run in order, so "L=5 L" first writes L
// and then reads it again.
debugger.Initialize(args[0]);
// A failed connect prints the debugger's reason and exits with code 1.
if (!debugger.Connect())
{
    Console.WriteLine("Connect failed: " + debugger.ErrorMessage);
    return 1;
}

foreach (string arg in args[1..])
{
    if (arg == "--log")
    {
        // The iterator is reset for each --log, so every --log prints the whole log.
        debugger.ResetLogIterator();
        for (PxDebugLogInfo info = debugger.ReadNextLogInfo(); info.IsValid; info = debugger.ReadNextLogInfo())
        {
            Console.WriteLine(PxDebugSystemUtility.CalculateTime(info.Time, debugger) + " s  " + info.Description);
        }
        continue;
    }

    if (arg == "--reset-log")
    {
        Console.WriteLine("Log reset: " + debugger.ResetLogInfo());
        continue;
    }

    // The split is made at the first = only, so A=1=2 writes the text 1=2 to A.
    string[] parts = arg.Split('=', 2);
    PxDebugVariable variable = debugger.ProjectVariables.FindFromName(parts[0]);
    if (variable == null)
    {
        Console.WriteLine(parts[0] + ": unknown variable");
        continue;
    }

    if (parts.Length == 2)
    {
        debugger.WriteVariableValue(variable, parts[1]);
    }

    // The value is printed after any write, so NAME=VALUE shows what was read back.
    Console.WriteLine(variable.Name + " = " + debugger.ReadVariableValue(variable));
}

debugger.Disconnect();
return 0;
