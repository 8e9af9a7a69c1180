/*
 * Holds one variable reading and turns it into display text according to the variable's declared
 * type. The setter unboxes the incoming object into the .NET type that matches VarType, and
 * ToString unboxes it again the same way, so VarType must be set before Value and should not
 * change afterwards. Text values skip the type handling and are shown as they are. Any cast that
 * does not match yields "n/a", either logged in the setter or silently in ToString, and the
 * decimal or hexadecimal choice is read from a global setting at every call.
 */
using System;
using Velrazo.Debug.Data;
using Velrazo.Debug.LogData;
using NgMonitor.Services;

namespace NgMonitor.ModelView
{
    public class VariableValue
    {
        /// <summary>
        /// Either null, a string, or a boxed value whose type matches VarType at the time it was
        /// set.
        /// </summary>
        protected object _value;

        public VariableValue() { }
        #region Properties

        public PxDebugVariable.VariableType VarType { get; set; }

        public object Value
        {
            get
            {
                if (_value == null)
                {
                    // A never-set value shows as "n/a" without calling ToString.
                    return "n/a";
                }
                return ToString();
            }
            set
            {
                try
                {
                    // A text, such as the starting blank or the "n/a" of a failed read, is kept and
                    // shown as it is.
                    if (value is string)
                    {
                        _value = value;
                        return;
                    }

                    // Unboxing casts need the exact boxed type; a value of another type, e.g. an
                    // Int32 for INT, throws and ends up as "n/a".
                    switch (VarType)
                    {
                        case PxDebugVariable.VariableType.CHAR: _value = (sbyte)value; break;
                        case PxDebugVariable.VariableType.UCHAR: _value = (byte)value; break;
                        case PxDebugVariable.VariableType.INT: _value = (short)value; break;
                        case PxDebugVariable.VariableType.UINT: _value = (ushort)value; break;
                        case PxDebugVariable.VariableType.LONG: _value = (int)value; break;
                        case PxDebugVariable.VariableType.FLOAT: _value = (double)value; break;
                        case PxDebugVariable.VariableType.BIT: _value = (bool)value; break;
                        // Unlisted types leave the previous _value in place, so an earlier reading
                        // or null stays.
                        default: break;
                    }
                }
                catch (Exception ex)
                {
                    // Logged without a message box; this needs NgMonitorServices.Initialize to
                    // have run, since Logger is null before then.
                    NgMonitorServices.Instance.Logger.Log(PxDebugLogState.Error, ex.Message + "\n" + ex.StackTrace, false);
                    _value = "n/a";
                }
            }
        }
        #endregion

        #region Public Methods
        public override string ToString()
        {
            // Read on each call, so switching the setting changes the text on the next refresh
            // without touching the stored value.
            bool showAsHex = NgMonitorModelView.ShowHexadecimalValue;
            string numsys = "d";
            if (showAsHex)
            {
                numsys = "X";
            }

            if (_value is string)
            {
                return (string)_value;
            }

            try
            {
                switch (VarType)
                {
                    case PxDebugVariable.VariableType.CHAR:
                        // Formatted as sbyte, so -1 prints as "FF" in hex.
                        sbyte c = (sbyte)_value;
                        return c.ToString(numsys) ;

                    case PxDebugVariable.VariableType.UCHAR:
                        byte uc = (byte)_value;
                        // 255 gives "255" in decimal and "FF" with the "X" format.
                        return uc.ToString(numsys);

                    case PxDebugVariable.VariableType.INT:
                        short s = (short)_value;
                        return s.ToString(numsys);

                    case PxDebugVariable.VariableType.UINT:
                        ushort us = (ushort)_value;
                        return us.ToString(numsys);

                    case PxDebugVariable.VariableType.LONG:
                        int i = (int)_value;
                        return i.ToString(numsys);

                    case PxDebugVariable.VariableType.FLOAT:
                        double d = (double)_value;
                        // The hex setting is ignored for FLOAT, since "X" is not a valid format
                        // for double.
                        return d.ToString();

                    case PxDebugVariable.VariableType.BIT:
                        // Gives "True" or "False".
                        return _value.ToString();

                    default:
                        break;
                }
            }
            catch
            {
            }

            // Reached for unlisted types and when a cast throws, e.g. VarType changed to LONG
            // after a short was stored.
            return "n/a";
        }
        #endregion
    }
}
