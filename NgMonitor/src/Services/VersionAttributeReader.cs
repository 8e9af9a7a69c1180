/*
 * Builds a text block listing the version descriptions attached to the running assembly with
 * NgMonitorVersionAttribute. It collects each attribute's Id and description, sorts the Ids, and
 * writes one description per line under a fixed header, so the list is ordered by Id, not by
 * declaration order.
 */
using System;
using System.Reflection;
using System.Text;
using System.Collections.Generic;

namespace NgMonitor.Services
{

    /// <summary>
    /// AllowMultiple lets one assembly carry many entries, one per version.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class NgMonitorVersionAttribute : System.Attribute
    {
        public NgMonitorVersionAttribute(int id, string descr)
        {
            Id = id;
            Description = descr;
        }

        public int Id
        {
            get;
            protected set;
        }

        public string Description
        {
            get;
            protected set;
        }
    }

    class VersionAttributeReader
    {
        public static string LoadVersionAttributes()
        {
            Assembly asm = Assembly.GetExecutingAssembly();

            // Gives an empty string instead of a header-only block when no assembly is found.
            if (asm == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            List<int> ids = new List<int>();
            Dictionary<int, string> descrs = new Dictionary<int, string>();

            sb.AppendLine("------------------------------------------------------------------");
            sb.AppendLine("- Versions list");
            sb.AppendLine("------------------------------------------------------------------");

            foreach (object attr in asm.GetCustomAttributes(typeof(NgMonitorVersionAttribute), true))
            {                
                NgMonitorVersionAttribute casted = attr as NgMonitorVersionAttribute;
                if (casted != null)
                {
                    ids.Add(casted.Id);
                    // Two attributes with the same Id make Dictionary.Add throw an
                    // ArgumentException, so Ids must be unique.
                    descrs.Add(casted.Id, casted.Description);
                }
            }
            // Ids 3, 1, 2 print descriptions in the order 1, 2, 3.
            ids.Sort();

            foreach (int id in ids)
            {
                sb.AppendLine(descrs[id]);
            }
            return sb.ToString();
        }
    }
}
