/*
 * Describes the members of a struct variable and turns each into a standalone variable. Every item
 * carries its parent variable; the collection keeps that in step, through the Parent setter for
 * items already present and through its CollectionChanged handler for items added later. FromXml
 * reads member definitions from the children of a single node, and ToVariable places a member at
 * the parent's offset, plus the parent's size times an element index, plus the member's own
 * offset.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using Velrazo.Debug.LogData;

namespace Velrazo.Debug.Data
{
  public class PxDebugStructItem
  {
    public PxDebugStructItem()
    {
    }

    public PxDebugStructItem Clone()
    {
      PxDebugStructItem ret = new PxDebugStructItem();

      ret.Name = Name;
      ret.VarType = VarType;
      ret.ByteDimension = ByteDimension;
      ret.BaseOffset = BaseOffset;
      ret.Parent = Parent;

      return ret;
    }

    public string Name { get; set; }
    public PxDebugVariable.VariableType VarType { get; set; }
    public int ByteDimension { get; set; }
    public int BaseOffset { get; set; }
    public PxDebugVariable Parent { get; set; }

    public override string ToString()
    {
      if (Name == null)
      {
        return string.Empty;
      }

      return Name;
    }

    public PxDebugVariable ToVariable(int parentIndex)
    {
      PxDebugVariable var = new PxDebugVariable();
      // Without a parent the variable is returned with only its constructor defaults.
      if (Parent == null) return var;

      if (Parent.IsVector)
      {
        var.Name = Parent.Name + "(" + parentIndex.ToString() + ")." + Name;
      }
      else
      {
        var.Name = Parent.Name + "." + Name;
      }
      // Example: parent Offset 100, ByteDimension 12, parentIndex 2 and BaseOffset 4 give 100 + 24
      // + 4 = 128; a non-vector parent is named without the index, but the index still enters the
      // offset.
      var.Offset = Parent.Offset + (Parent.ByteDimension * parentIndex) + BaseOffset;
      var.VarType = VarType;
      var.MemType = Parent.MemType;
      var.IsPointer = false;
      var.BitIndex = -1;
      var.ByteDimension = ByteDimension;
      // VectorSize -1 keeps IsVector false for the result.
      var.VectorSize = -1;
      var.VectorIndex = -1;

      return var;
    }
  }

  public class PxDebugStructItemsCollection : PxDebugObservableCollection<PxDebugStructItem>
  {
    private PxDebugVariable _parent;

    public PxDebugStructItemsCollection()
    {
      this.CollectionChanged += new NotifyCollectionChangedEventHandler(PxDebugStructItemsCollection_CollectionChanged);
    }

    public PxDebugVariable Parent
    {
      get { return _parent; }
      set
      {
        _parent = value;
        foreach (var item in this)
        {
          item.Parent = value;
        }
      }
    }

    public PxDebugStructItemsCollection Clone()
    {
      PxDebugStructItemsCollection ret = new PxDebugStructItemsCollection();
      foreach (var item in this)
      {
        ret.Add(item.Clone());
      }
      // The items got a null Parent from the handler when added, as ret had none yet; this gives
      // them this collection's parent, which PxDebugVariable.Clone then replaces with the copy.
      ret.Parent = Parent;
      return ret;
    }

    private void PxDebugStructItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Only additions set Parent; items put in by replacement keep whatever Parent they had.
      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        if (e.NewItems != null)
        {
          foreach (var item in e.NewItems)
          {
            ((PxDebugStructItem)item).Parent = Parent;
          }
        }
      }
    }

    public void FromXml(XmlNodeList nodes, IPxDebuggerProvider provider)
    {
      Clear();

      if (nodes == null) return;
      // Exactly one node is expected; any other count leaves the collection empty.
      if (nodes.Count != 1) return;

      try
      {
        XmlNode childNode = nodes[0];
        if (childNode != null)
        {
          foreach (XmlNode itemNode in childNode.ChildNodes)
          {
            if (itemNode == null) continue;
            if (itemNode.Attributes == null) continue;
            XmlAttribute attrName = itemNode.Attributes["Name"];
            if (attrName == null) continue;
            XmlAttribute attrVarType = itemNode.Attributes["VarType"];
            if (attrVarType == null) continue;
            XmlAttribute attrByteSize = itemNode.Attributes["ByteSize"];
            if (attrByteSize == null) continue;
            XmlAttribute attrBaseOffset = itemNode.Attributes["BaseOffset"];
            if (attrBaseOffset == null) continue;

            PxDebugStructItem item = new PxDebugStructItem();
            // Upper-case, as variable names, so FindFromName finds the member.
            item.Name = attrName.Value.ToUpper();
            // Enum.Parse takes a member name such as "INT" or a number such as "3",
            // case-sensitively; an unknown name throws, ending the read with earlier members kept.
            item.VarType = (PxDebugVariable.VariableType)Enum.Parse(typeof(PxDebugVariable.VariableType), attrVarType.Value);
            item.ByteDimension = Convert.ToInt32(attrByteSize.Value);
            item.BaseOffset = Convert.ToInt32(attrBaseOffset.Value);
            this.Add(item);
          }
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
