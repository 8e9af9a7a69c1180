/*
 * Loads the target and connection settings of a definitions XML file. Initialize empties both
 * lists, loads the document and fills MemoryAreas from it. It then passes every attribute of the
 * first Settings element to Set, which copies the known names into typed properties. A new
 * instance keeps the constructor's defaults for any value the file omits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Velrazo.Debug.LogData;

namespace Velrazo.Debug.Data
{
  public class PxDebugSettings
  {
    public PxDebugSettings()
    {
      // IpPort is 6001 unless the file gives an IpPort attribute.
      IpPort = 6001;
      TimeMul = -1;
      TimeDiv = -1;
      MemoryAreas = new PxDebugMemoryCollection();
      SettingsInfo = new List<SettingData>();
    }

    public string TargetName { get; set; }
    /// <summary>
    /// A CommunicationType name, parsed when connecting.
    /// </summary>
    public string ConnectionType { get; set; }
    public string IpAddress { get; set; }
    public int IpPort { get; set; }
    public int CommPort { get; set; }
    public int Baudrate { get; set; }
    public int Timeout { get; set; }
    public int TimeMul { get; set; }
    public int TimeDiv { get; set; }
    public int TauValue { get; set; }
    public bool AppendOnLog { get; set; }
    public string CycleTimeVariable { get; set; }
    public PxDebugMemoryCollection MemoryAreas { get; private set; }
    /// <summary>
    /// One entry per attribute of the Settings element, in file order.
    /// </summary>
    public List<SettingData> SettingsInfo { get; private set; }

    /// <summary>
    /// Reads the attributes of the Settings element and the Memory elements of the definitions
    /// file. Errors are logged through the provider; settings read before an error are kept.
    /// </summary>
    public void Initialize(string filename, IPxDebuggerProvider provider)
    {
      SettingsInfo.Clear();
      MemoryAreas.Clear();

      try
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(filename);
        // Memory areas are read before the Settings element is looked up, so they are filled even
        // when that element is missing.
        MemoryAreas.FromXml(doc);

        // XmlNodeList's indexer gives null when no Settings element exists. Only the first
        // Settings element is used.
        XmlNode node = doc.GetElementsByTagName("Settings")[0];
        if (node == null || node.Attributes == null) return;

        foreach (XmlAttribute attr in node.Attributes)
        {
          // Every attribute is listed in SettingsInfo, including names that Set does not know. It
          // is added before Set runs, so an attribute whose value throws is still listed.
          SettingsInfo.Add(new SettingData(attr.Name, attr.Value));
          Set(attr.Name, attr.Value);
        }
      }
      catch (Exception exc)
      {
        // Without a provider or its logger, the error is dropped silently.
        if (provider != null && provider.Logger != null)
          provider.Logger.Log(PxDebugLogState.Error, exc.Message + exc.StackTrace, false);
      }
    }

    private void Set(string name, string value)
    {
      switch (name)
      {
        case "TargetName": TargetName = value; break;
        case "ConnectionType": ConnectionType = value; break;
        case "IpAddress": IpAddress = value; break;
        // Numbers are parsed with the invariant culture, so IpPort="6123" gives 6123. A value that
        // is not a number throws, and the catch in Initialize ends the loop there.
        case "IpPort": IpPort = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
        case "CommPort": CommPort = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
        case "Baudrate": Baudrate = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
        case "Timeout": Timeout = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
        case "TimeMul": TimeMul = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
        case "TimeDiv": TimeDiv = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
        case "TauValue": TauValue = Convert.ToInt32(value, CultureInfo.InvariantCulture); break;
        // Convert.ToBoolean accepts True or False in any letter case; a value such as 1 throws
        // FormatException.
        case "AppendOnLog": AppendOnLog = Convert.ToBoolean(value, CultureInfo.InvariantCulture); break;
        case "CycleTimeVariable": CycleTimeVariable = value; break;
      }
    }
  }
}
