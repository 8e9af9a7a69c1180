/*
 * Reads memory area definitions from every Memory element of an XML document into a dictionary
 * keyed by the element's Type. Elements missing an attribute or holding non-numeric values are
 * skipped, and a later element with the same Type replaces an earlier one. After parsing, an area
 * 1 with no area 2 is copied to id 2.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Velrazo.Debug.Data
{
  public class PxDebugMemoryIds
  {
    public const int LOG_MEMORY = 100;
  }

  public class PxDebugMemory
  {
    public PxDebugMemory()
    {
    }

    /// <summary>
    /// Copies the id and both addresses; a null argument throws.
    /// </summary>
    public PxDebugMemory(PxDebugMemory mem)
    {
      MemId = mem.MemId;
      StartAddr = mem.StartAddr;
      EndAddr = mem.EndAddr;
    }

    public PxDebugMemory Clone()
    {
      return new PxDebugMemory(this);
    }

    public int MemId { get; set; }
    public int StartAddr { get; set; }
    public int EndAddr { get; set; }
  }

  public class PxDebugMemoryCollection : Dictionary<int, PxDebugMemory>
  {
    public PxDebugMemoryCollection()
      : base()
    {
    }

    public void FromXml(XmlDocument doc)
    {
      // Cleared first, so a null or empty document leaves the collection empty.
      Clear();

      if (doc == null) return;

      XmlNodeList list = doc.GetElementsByTagName("Memory");
      if (list == null) return;
      if (list.Count <= 0) return;

      foreach (XmlNode node in list)
      {
        if (node == null) continue;
        if (node.Attributes == null) continue;
        XmlAttribute attrType = node.Attributes["Type"];
        if (attrType == null) continue;
        XmlAttribute attrOffset = node.Attributes["Offset"];
        if (attrOffset == null) continue;
        XmlAttribute attrEndOffset = node.Attributes["EndOffset"];
        if (attrEndOffset == null) continue;

        try
        {
          PxDebugMemory mem = new PxDebugMemory();
          mem.MemId = Convert.ToInt32(attrType.Value);
          mem.StartAddr = Convert.ToInt32(attrOffset.Value);
          if (attrEndOffset != null)
          {
            mem.EndAddr = Convert.ToInt32(attrEndOffset.Value);
          }

          if (!ContainsKey(mem.MemId))
          {
            Add(mem.MemId, mem);
          }
          else
          {
            this[mem.MemId] = mem;
          }
        }
        catch
        {
        }
      }

      // Aggiunge una copia della memoria RAM per non perdere lo stato dei bit della memoria ram reale
      if (!ContainsKey(2) && ContainsKey(1))
      {
        // Cloning keeps entry 1 untouched when the copy's MemId is changed; both carry the same
        // start and end addresses.
        PxDebugMemory memTmp = this[1].Clone();
        memTmp.MemId = 2;
        Add(memTmp.MemId, memTmp);
      }
    }
  }
}
