/*
 * Keeps the list of watched variables and stores it as a text file with one variable name per
 * line. Load reads the lines and hands them to Fill, which clears the list and adds each name's
 * match from the full variable collection; names with no match are dropped. Read and write errors
 * are logged as warnings when a Debugger is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Velrazo.Debug.LogData;

namespace Velrazo.Debug.Data
{
  public class PxDebugMonitorVariablesCollection : PxDebugObservableCollection<PxDebugVariable>
  {
    public PxDebugMonitorVariablesCollection()
      : this(null)
    { }

    public PxDebugMonitorVariablesCollection(PxDebugger dbg)
    {
      Debugger = dbg;
    }

    public PxDebugger Debugger { get; set; }

    public int Load(string filename, PxDebugVariablesCollection vars)
    {
      // A missing file returns 0 before Fill runs, so the current list is kept.
      if (!File.Exists(filename)) return 0;

      string[] strList = new string[0];

      try
      {
        strList = File.ReadAllLines(filename);
      }
      catch (Exception exc)
      {
        if (Debugger != null) Debugger.Log(PxDebugLogState.Warning, exc.Message + "\n" + exc.StackTrace, true);
        strList = new string[0];
      }

      Fill(strList, vars);

      // The count is of names found in vars, not of lines read.
      return this.Count;
    }

    public bool Save(string filename)
    {
      StringBuilder sb = new StringBuilder();

      foreach (PxDebugVariable var in this)
      {
        sb.AppendLine(var.Name);
      }

      bool ret = true;
      try
      {
        File.WriteAllText(filename, sb.ToString());
      }
      catch (Exception exc)
      {
        if (Debugger != null) Debugger.Log(PxDebugLogState.Warning, exc.Message + "\n" + exc.StackTrace, true);
        ret = false;
      }

      return ret;
    }

    public void Fill(string[] varsNames, PxDebugVariablesCollection vars)
    {
      this.Clear();
      if (vars == null) return;
      if (vars.Count <= 0) return;
      if (varsNames == null) return;
      if (varsNames.Length == 0) return;

      foreach (string name in varsNames)
      {
        if (name == null) continue;
        PxDebugVariable var = vars.FindFromName(name);
        if (var == null) continue;

        this.Add(var);
      }
    }
  }
}
