// Stand-in for System.Management.ManagementObjectSearcher (WMI), whose Mono build throws
// NotImplementedException. KillRunningTask runs "Select * From Win32_Process Where
// ParentProcessId=<pid>" through it; here the query is answered from /proc.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        // SELECT <list> FROM <class> [WHERE <property> = <number>]: the only form the product sends.
        static readonly Regex Wql = new Regex(
            @"^\s*select\s+(?:\*|\w+(?:\s*,\s*\w+)*)\s+from\s+(?<class>\w+)(?:\s+where\s+(?<property>\w+)\s*=\s*(?<quote>'?)(?<value>\d+)\k<quote>)?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>Runs the query: every Win32_Process (from /proc) whose property equals the number, or all without a WHERE.</summary>
        public ManagementObjectCollection Get()
        {
            Match m = Wql.Match(queryString ?? "");
            if (!m.Success)
                throw new NotSupportedException("Only \"SELECT * FROM Win32_Process [WHERE <property>=<number>]\" is supported, not: " + queryString);
            if (!string.Equals(m.Groups["class"].Value, ProcFs.ClassName, StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Only the class " + ProcFs.ClassName + " is supported, not " + m.Groups["class"].Value);

            string property = m.Groups["property"].Success ? m.Groups["property"].Value : null;
            ulong value = property == null ? 0 : ulong.Parse(m.Groups["value"].Value);
            var result = new List<ManagementObject>();
            foreach (ManagementObject process in ProcFs.Processes())
            {
                if (property == null || Convert.ToUInt64(process[property]) == value)
                    result.Add(process);
            }
            return new ManagementObjectCollection(result);
        }

        public void Dispose()
        {
        }
    }
}
