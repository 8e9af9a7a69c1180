/*
 * Loads variable definitions from an XML file and answers lookups by name or by address offset.
 * Load turns each Variable element into a PxDebugVariable and sets its offset and byte size from
 * its type. It then builds a name dictionary that also holds every vector element and struct item,
 * and finally copies memory types from base variables. The dictionary is rebuilt only inside Load,
 * so FindFromName sees what existed at the last Load, while FindFromOffset scans the current list.
 */
namespace Velrazo.Debug.Data 
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using LogData;

    public class PxDebugVariablesCollection : PxDebugObservableCollection<PxDebugVariable>
    {
        /// <summary>
        /// Keyed by name. Besides the listed variables it holds the expanded vector elements and
        /// struct items, and a later entry with the same name replaces an earlier one.
        /// </summary>
        private Dictionary<string, PxDebugVariable> _variableDictionary = new Dictionary<string, PxDebugVariable>();

        public void Load(string path, IPxDebuggerProvider provider)
        {
            XmlDocument doc = new XmlDocument();
            // Both stores are emptied first, so a file that cannot be loaded or parsed leaves the
            // collection and the dictionary empty.
            this.Clear();
            _variableDictionary.Clear();
            try
            {
                doc.Load(path);
                // Matches Variable elements at any depth in the document, in document order.
                XmlNodeList vars = doc.GetElementsByTagName("Variable");
                foreach (XmlNode var in vars)
                {
                    if (var != null)
                    {
                        if (var.Attributes != null)
                        {
                            XmlAttribute attr = var.Attributes["Name"];
                            if (attr != null && !string.IsNullOrEmpty(attr.Value))
                            {
                                PxDebugVariable variable = new PxDebugVariable();
                                // Stored uppercase because FindFromName uppercases its query.
                                variable.Name = attr.Value.ToUpper();
                                try
                                {
                                    int baseAddr = 0;
                                    attr = var.Attributes["VarType"];
                                    // This continue, like the ones for BaseAddress, VectorSize,
                                    // VectorIndex and BitIndex, skips the Add below. A variable
                                    // missing any of these attributes is therefore left out
                                    // entirely.
                                    if (attr == null)
                                        continue;
                                    // The type text must match an enum member exactly, including
                                    // case. Otherwise the exception is logged below and the
                                    // variable is still added with its defaults.
                                    variable.VarType = (PxDebugVariable.VariableType)Enum.Parse(typeof(PxDebugVariable.VariableType), attr.Value);

                                    attr = var.Attributes["BaseAddress"];
                                    if (attr == null)
                                        continue;

                                    // Bit Type may have no base address: an empty one stays 0
                                    if (variable.VarType != PxDebugVariable.VariableType.BIT)
                                        baseAddr = Convert.ToInt32(attr.Value);
                                    else
                                        int.TryParse(attr.Value, out baseAddr);

                                    attr = var.Attributes["BaseVariable"];
                                    if (attr != null)
                                    {
                                        variable.BaseVariable = attr.Value;
                                    }

                                    attr = var.Attributes["MemType"];
                                    if (attr != null)
                                    {
                                            // UpdateMemTypes may overwrite this later when
                                            // BaseVariable names a known variable.
                                            variable.MemType = Convert.ToInt32(attr.Value);
                                    }

                                    attr = var.Attributes["VectorSize"];
                                    if (attr == null)
                                        continue;

                                    // Bit Type has Bit Dimension
                                    if (variable.VarType != PxDebugVariable.VariableType.BIT)
                                        variable.VectorSize = Convert.ToInt32(attr.Value);
                                    else
                                        variable.ByteDimension = Convert.ToInt32(attr.Value);

                                    attr = var.Attributes["VectorIndex"];
                                    if (attr == null)
                                        continue;
                                    // A BIT variable keeps the VectorIndex it was created with;
                                    // the attribute must be present but is not read.
                                    if (variable.VarType != PxDebugVariable.VariableType.BIT)
                                        variable.VectorIndex = Convert.ToInt32(attr.Value);


                                    attr = var.Attributes["BitIndex"];
                                    if (attr == null)
                                        continue;
                                    // Non-bit variables get BitIndex -1.
                                    if (variable.VarType == PxDebugVariable.VariableType.BIT)
                                        variable.BitIndex = Convert.ToInt32(attr.Value);
                                    else
                                        variable.BitIndex = -1;

                                    // ByteDimension is still 0 here, before the switch below sets
                                    // it by type, so a vector element keeps its base address as
                                    // Offset: PxDebugger adds VectorIndex * ByteDimension when it
                                    // resolves the address.
                                    if (variable.IsBit == false && variable.VectorIndex >= 0)
                                        baseAddr += (variable.VectorIndex * variable.ByteDimension);

                                    variable.Offset = baseAddr;

                                    // Element sizes: CHAR and UCHAR 1, INT and UINT 2, LONG 4,
                                    // FLOAT 8. BIT keeps the count taken from VectorSize, and any
                                    // other type keeps what it already had.
                                    switch (variable.VarType)
                                    {
                                        case PxDebugVariable.VariableType.CHAR:
                                        case PxDebugVariable.VariableType.UCHAR:
                                            variable.ByteDimension = 1;
                                            break;
                                        case PxDebugVariable.VariableType.INT:
                                        case PxDebugVariable.VariableType.UINT:
                                            variable.ByteDimension = 2;
                                            break;
                                        case PxDebugVariable.VariableType.LONG:
                                            variable.ByteDimension = 4;
                                            break;
                                        case PxDebugVariable.VariableType.FLOAT:
                                            variable.ByteDimension = 8;
                                            break;
                                        case PxDebugVariable.VariableType.STRUCT:
                                            // A STRUCT without ByteSize keeps ByteDimension 0 and
                                            // gets no items.
                                            attr = var.Attributes["ByteSize"];
                                            if (attr != null)
                                            {
                                                variable.ByteDimension = Convert.ToInt32(attr.Value);
                                                // The struct's member definitions come from this
                                                // element's child nodes.
                                                variable.Items.FromXml(var.ChildNodes, provider);
                                            }
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Reached for malformed numbers or unknown type names; the
                                    // partly filled variable is still added after logging.
                                    if (provider != null && provider.Logger != null)
                                        provider.Logger.Log(PxDebugLogState.Error, ex.Message + ex.StackTrace, false);
                                }
                                this.Add(variable);
                            }
                        }
                    }
                }

                // Skipped when the outer catch fires, which leaves the dictionary empty.
                UpdateVariablesDictionary();
            }
            catch (Exception ex)
            {
                if (provider != null && provider.Logger != null)
                    provider.Logger.Log(PxDebugLogState.Error, ex.Message + ex.StackTrace, false);
            }

            // Runs after the dictionary is built because it resolves base variables through
            // FindFromName. After a failed load it finds nothing to copy.
            UpdateMemTypes();
        }

        private void UpdateVariablesDictionary()
        {
            _variableDictionary.Clear();
            foreach (PxDebugVariable var in this)
            {
                // Variables normal
                if (var.Name != null)
                {
                    // With duplicate top-level names, the last one wins. The order below also lets
                    // struct items and vector elements replace a top-level entry of the same name.
                    if (!_variableDictionary.ContainsKey(var.Name))
                        _variableDictionary.Add(var.Name, var);
                    else
                        _variableDictionary[var.Name] = var;

                    // Variables de tipo Struct
                    if (var.IsStruct)
                    {
                        // Example: VectorSize 3 makes i run 0, 1, 2, asking each struct item for
                        // one variable per element. A non-vector struct uses only index 0.
                        int vectorSize = 0;
                        if (var.IsVector)
                            vectorSize = var.VectorSize - 1;
                        for (int i = 0; i <= vectorSize; i++)
                        {
                            foreach (PxDebugStructItem structItem in var.Items)
                            {
                                // Names produced here are stored as returned, not uppercased as
                                // Load's are, so FindFromName finds them only if they are already
                                // uppercase.
                                PxDebugVariable v = structItem.ToVariable(i);
                                if (v != null && v.Name != null)
                                {
                                    if (!_variableDictionary.ContainsKey(v.Name))
                                        _variableDictionary.Add(v.Name, v);
                                    else
                                        _variableDictionary[v.Name] = v;
                                }

                            }
                        }
                    }

                    // Variable de tipo Vector
                    if (var.IsVector)
                    {
                        // Adds one clone per element, for indexes 0 to VectorSize-1, and skips
                        // clones with an empty name.
                        for (int i = 0; i < var.VectorSize; i++)
                        {
                            PxDebugVariable v = var.CloneWithVectorIndex(i);
                            if (v != null && string.IsNullOrEmpty(v.Name) == false)
                            {
                                if (!_variableDictionary.ContainsKey(v.Name))
                                    _variableDictionary.Add(v.Name, v);
                                else
                                    _variableDictionary[v.Name] = v;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty name, or for a name not in the dictionary. The query is
        /// uppercased, so the case of the input does not matter.
        /// </summary>
        public PxDebugVariable FindFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            name = name.ToUpper();
            if (_variableDictionary.ContainsKey(name))
                return _variableDictionary[name];
            else
                return null;
        }

        /// <summary>
        /// Scans only the listed variables, not the expanded elements. It skips BIT variables,
        /// returns the first match and returns null if none match.
        /// </summary>
        public PxDebugVariable FindFromOffset(int offs)
        {
            foreach (PxDebugVariable v in this)
            {
                if (v.VarType != PxDebugVariable.VariableType.BIT && offs == v.Offset)
                    return v;
            }
            return null;
        }

        /// <summary>
        /// For each variable whose BaseVariable resolves through FindFromName, copies that
        /// variable's MemType; unresolved names keep MemType as loaded. This is a single pass in
        /// list order, so a base that itself has a base passes on the value it held at that moment.
        /// </summary>
        public void UpdateMemTypes()
        {
            foreach (PxDebugVariable v in this)
            {
                if (!string.IsNullOrEmpty(v.BaseVariable))
                {
                    PxDebugVariable baseVar = this.FindFromName(v.BaseVariable);
                    if (baseVar != null)
                    {
                        v.MemType = baseVar.MemType;
                    }
                }
            }
        }
    }
}
