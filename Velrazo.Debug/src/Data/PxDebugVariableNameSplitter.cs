/*
 * Splits a variable reference into its name, vector index and item name. It takes the runs of word
 * characters (letters, digits, underscore) in order, so brackets and dots only separate the parts.
 */
namespace Velrazo.Debug.Data
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Class used to split a variable name.
    /// 
    /// Variable names must allow vectors and structures
    /// Format:
    ///     [Name|Name(Vector)]
    ///     [Name|Name(Vector)].[ItemName|ItemName(Vector)]...
    /// </summary>
    public class PxDebugVariableNameSplitter
    {
        public class PxDebugVariableNameData
        {
            public string Name { get; set; }
            public int VectorIndex { get; set; }
            public string ItemName { get; set; }
        }

        /// <summary>
        /// Built on the first call and reused by every later call.
        /// </summary>
        public static Regex _expression;

        public static PxDebugVariableNameData SplitVariableName(string name)
        {
            PxDebugVariableNameData ret = new PxDebugVariableNameData();

            //\w+
            if(_expression == null)
                _expression = new Regex(@"\w+");

            MatchCollection matches = _expression.Matches(name);
            // Three or more parts are read as Name(Index).Item, so "VAR(3).ITEM" gives VAR, 3 and
            // ITEM. Parts after the third are ignored, and a second part that is not a number
            // throws FormatException to the caller.
            if (matches.Count >= 3)
            {
                ret.Name = matches[0].Value;
                ret.VectorIndex = Convert.ToInt32(matches[1].Value);
                ret.ItemName = matches[2].Value;
            }
            else if (matches.Count >= 2)
            {
                ret.Name = matches[0].Value;
                // Name(Vector) gives the index; Name.ItemName the item.
                if (name.IndexOf('(') >= 0)
                    ret.VectorIndex = Convert.ToInt32(matches[1].Value);
                else
                    ret.ItemName = matches[1].Value;
            }
            else
            {
                // With zero or one part the whole input is kept, so "(X)" stays "(X)" rather than
                // becoming X, and an empty string gives an empty Name.
                ret.Name = name;
            }
            return ret;
        }
    }
}
