// Stand-in for System.Management.ManagementObject (WMI): one Win32_Process instance, read by
// KillRunningTask through its indexer (mo["ProcessId"]).
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        // WMI property names are case-insensitive.
        readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The property's value, boxed as WMI gives it (ProcessId and ParentProcessId are uint).</summary>
        public object this[string propertyName]
        {
            get
            {
                if (propertyName != null && properties.TryGetValue(propertyName, out object value))
                    return value;
                throw new ArgumentException("Not found: property " + propertyName + " of " + ProcFs.ClassName, nameof(propertyName));
            }
        }
    }
}
