/*
 * Loads alarm definitions from an XML file into a dictionary keyed by alarm id and formats them
 * for display. Load clears the dictionary, then builds one PxDebugLogData per Alarm element that
 * has an Id and a Description, filling its Items from the children of the alarm's only child node.
 * Each item holds a description, a data type and a hex flag; its ToString appends the item's
 * Value, and the alarm's ToString joins its description with every item's text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Velrazo.Debug.LogData;

namespace Velrazo.Debug.Data
{
  public class PxDebugLogItem
  {
    public PxDebugLogItem()
    {
    }

    public PxDebugLogItem Clone()
    {
      PxDebugLogItem ret = new PxDebugLogItem();

      ret.DataType = DataType;
      ret.IsHexadecimal = IsHexadecimal;
      ret.Description = Description;

      return ret;
    }

    public int DataType { get; set; }
    public int Value { get; set; }
    public bool IsHexadecimal { get; set; }
    public string Description { get; set; }

    public override string ToString()
    {
      // A null description yields an empty string even when Value is set.
      if (Description == null)
      {
        return string.Empty;
      }

      string str = Description;
      if (!this.IsHexadecimal)
      {
        str += Value.ToString();
      }
      else
      {
        // Example: description "Code " with Value 26 gives "Code 001A(H)"; X4 pads to at least
        // four digits, so a negative value such as -1 gives all eight digits, FFFFFFFF.
        str += Value.ToString("X4") + "(H)";
      }
      return str;
    }
  }

  public class PxDebugLogItemsCollection : List<PxDebugLogItem>
  {
    public PxDebugLogItemsCollection()
    {
    }
  }

  public class PxDebugLogData
  {
    public PxDebugLogData()
      : this(-1, "")
    {
    }

    public PxDebugLogData(int id, string descr)
    {
      Id = id;
      Description = descr;
      Items = new PxDebugLogItemsCollection();
    }

    public PxDebugLogData Clone()
    {
      PxDebugLogData ret = new PxDebugLogData(Id, Description);
      foreach (var item in Items)
      {
        ret.Items.Add(item.Clone());
      }
      return ret;
    }

    public int Id { get; set; }
    public string Description { get; set; }
    public PxDebugLogItemsCollection Items { get; private set; }

    public override string ToString()
    {
      string str = Description;
      if (Items.Count > 0)
      {
        // Items are joined with single spaces, e.g. "Overheat" plus an item "T=" with Value 80
        // gives "Overheat T=80".
        foreach (var item in Items)
          str += " " + item.ToString();
      }
      return str;
    }
  }

  public class PxDebugLogDatasCollection : Dictionary<int, PxDebugLogData>
  {
    public PxDebugLogDatasCollection()
    {
    }

    public void Load(string filename, IPxDebuggerProvider provider)
    {
      XmlDocument doc = new XmlDocument();

      // Clearing before the try means a failed load leaves only the alarms added before the error.
      Clear();

      try
      {
        doc.Load(filename);

        foreach (XmlNode node in doc.GetElementsByTagName("Alarm"))
        {
          if (node == null) continue;
          if (node.Attributes == null) continue;
          XmlAttribute attrId = node.Attributes["Id"];
          if (attrId == null) continue;
          XmlAttribute attrDescription = node.Attributes["Description"];
          if (attrDescription == null) continue;

          PxDebugLogData logData = new PxDebugLogData();
          // A non-numeric Id throws, which ends the whole load rather than skipping just this
          // alarm.
          logData.Id = Convert.ToInt32(attrId.Value);
          logData.Description = attrDescription.Value;

          // Items are read only when the alarm has exactly one child; that child's children are
          // the items.
          if (node.HasChildNodes && node.ChildNodes.Count == 1)
          {
            XmlNode childNode = node.ChildNodes[0];
            if (childNode != null)
            {
              foreach (XmlNode itemNode in childNode.ChildNodes)
              {
                if (itemNode == null) continue;
                if (itemNode.Attributes == null) continue;
                XmlAttribute attrDataType = itemNode.Attributes["DataType"];
                if (attrDataType == null) continue;
                XmlAttribute attrIsHexadecimal = itemNode.Attributes["IsHexadecimal"];
                if (attrIsHexadecimal == null) continue;
                attrDescription = itemNode.Attributes["Description"];
                if (attrDescription == null) continue;

                PxDebugLogItem logItem = new PxDebugLogItem();
                logItem.DataType = Convert.ToInt32(attrDataType.Value);
                // Convert.ToBoolean accepts "true" or "false" in any case; other text such as "1"
                // throws and ends the load.
                logItem.IsHexadecimal = Convert.ToBoolean(attrIsHexadecimal.Value);
                logItem.Description = attrDescription.Value;

                logData.Items.Add(logItem);
              }
            }
          }

          // Add throws on a repeated Id, ending the load with the earlier alarms kept.
          Add(logData.Id, logData);
        }
      }
      catch (Exception exc)
      {
        if (provider != null && provider.Logger != null)
          provider.Logger.Log(PxDebugLogState.Error, exc.Message + exc.StackTrace, false);
      }
    }
  }
}
