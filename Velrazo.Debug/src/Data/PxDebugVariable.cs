/*
 * Describes one variable in the target's memory: its name, offset, type, memory type, bit index,
 * size, vector shape and, for structs, its members in Items. FromString builds a variable from one
 * comma-separated line; Clone copies it whole and CloneWithVectorIndex copies it as one vector
 * element. The constructor and both copies point Items.Parent at the owning variable, so members
 * compute their names and offsets from it.
 */
using System;
using System.Globalization;

namespace Velrazo.Debug.Data
{
  public class PxDebugVariable
  {
    public PxDebugVariable()
    {
      VectorSize = 0;
      MemoryAddress = 0;
      Items = new PxDebugStructItemsCollection();
      Items.Parent = this;
    }

    public PxDebugVariable Clone()
    {
      PxDebugVariable ret = new PxDebugVariable();

      ret.Name = this.Name;
      ret.Offset = this.Offset;
      ret.VarType = this.VarType;
      ret.MemType = this.MemType;
      ret.IsPointer = this.IsPointer;
      ret.BitIndex = this.BitIndex;
      ret.ByteDimension = this.ByteDimension;
      ret.VectorSize = this.VectorSize;
      ret.VectorIndex = this.VectorIndex;
      // Members are copied and relinked to the copy, so their offsets and names follow ret rather
      // than this variable.
      ret.Items = Items.Clone();
      ret.Items.Parent = ret;

      return ret;
    }

    public PxDebugVariable CloneWithVectorIndex(int idx)
    {
      PxDebugVariable ret = new PxDebugVariable();
      // Example: "SPEED" with idx 3 becomes "SPEED(3)"; Offset is copied unchanged and the element
      // is marked by VectorIndex, while VectorSize -1 makes the copy not a vector.
      ret.Name = this.Name + "(" + idx.ToString() + ")";
      ret.BaseVariable = this.BaseVariable;
      ret.Offset = this.Offset;
      ret.VarType = this.VarType;
      ret.MemType = this.MemType;
      ret.IsPointer = this.IsPointer;
      ret.BitIndex = this.BitIndex;
      ret.ByteDimension = this.ByteDimension;
      ret.VectorSize = -1;
      ret.VectorIndex = idx;
      ret.Items = Items.Clone();
      ret.Items.Parent = ret;

      return ret;
    }

    public string Name { get; set; }
    public string BaseVariable { get; set; }
    public int Offset { get; set; }
    public int MemoryAddress { get; set; }     // Offset + Base Address della memoria = memory address
    public VariableType VarType { get; set; }
    public int MemType { get; set; }           // E' il tipo di memoria
    public bool IsPointer { get; set; }
    public bool IsBit
    {
      get { return VarType == VariableType.BIT; }
    }
    public int BitIndex { get; set; }
    public int ByteDimension { get; set; }
    public bool IsVector
    {
      // A BIT is never a vector; VectorSize 0 or 1 means a single value.
      get { return IsBit == false && this.VectorSize > 1; }
    }
    public bool IsStruct
    {
      get { return VarType == VariableType.STRUCT; }
    }
    public int VectorSize { get; set; }  // Dimensione del vettore di variabili
    public int VectorIndex { get; set; } // Indice della variabile che rappresenta il vettore
    public enum VariableType
    {
      CHAR = 1,
      UCHAR = 2,
      INT = 3,
      UINT = 4,
      LONG = 5,
      FLOAT = 7,
      CHAR_POINTER = 100,
      /// <summary>
      /// Pointer types run on from 100: UCHAR_POINTER is 101, up to LONG_POINTER at 104.
      /// </summary>
      UCHAR_POINTER,
      INT_POINTER,
      UINT_POINTER,
      LONG_POINTER,
      BIT = 1000,
      STRUCT = 2000
    }

    public PxDebugStructItemsCollection Items { get; private set; }

    public static PxDebugVariable FromString(string str)
    {
      if (string.IsNullOrEmpty(str)) return null;

      string[] items = str.Split(new char[] { ',' });
      // Fields read: 0 name, 1 offset, 2 type name, 6 bit index; fields 3 to 5 are not used here.
      if (items.Length < 7) return null;

      PxDebugVariable ret = new PxDebugVariable();
      try
      {
        ret.Name = items[0];
        ret.Offset = Convert.ToInt32(items[1]);
        // An unknown type name leaves ByteDimension -1 and VarType at its default of 0.
        ret.ByteDimension = -1;
        // Example: "RUN,120,uchar,a,b,c,2" gives a UCHAR of 1 byte at offset 120, which then
        // becomes a BIT with BitIndex 2.
        switch (items[2].ToUpper(CultureInfo.InvariantCulture))
        {
          case "CHAR": ret.VarType = PxDebugVariable.VariableType.CHAR; ret.ByteDimension = sizeof(sbyte); break;
          case "UCHAR": ret.VarType = PxDebugVariable.VariableType.UCHAR; ret.ByteDimension = sizeof(byte); break;
          case "INT": ret.VarType = PxDebugVariable.VariableType.INT; ret.ByteDimension = sizeof(Int16); break;
          case "UINT": ret.VarType = PxDebugVariable.VariableType.UINT; ret.ByteDimension = sizeof(UInt16); break;
          case "LONG": ret.VarType = PxDebugVariable.VariableType.LONG; ret.ByteDimension = sizeof(Int32); break;
          // ReadFloat and WriteFloat move 8 bytes (a double).
          case "FLOAT": ret.VarType = PxDebugVariable.VariableType.FLOAT; ret.ByteDimension = sizeof(double); break;
        }

        int index = Convert.ToInt32(items[6]);
        ret.BitIndex = index;

        // A bit index of 0 or more makes the variable a BIT; -1 keeps its type.
        if (index >= 0)
          ret.VarType = PxDebugVariable.VariableType.BIT;
      }
      catch
      {
        // A non-numeric offset or bit index yields null.
        ret = null;
      }

      return ret;
    }
  }
}
