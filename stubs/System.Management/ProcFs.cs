// Part of the stand-in for System.Management (WMI): builds the Win32_Process instances that
// ManagementObjectSearcher answers with, from Linux's /proc.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Management
{
    static class ProcFs
    {
        public const string ClassName = "Win32_Process";

        /// <summary>One object per process now in /proc; a process that ends while it is read is left out.</summary>
        public static IEnumerable<ManagementObject> Processes()
        {
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                if (!uint.TryParse(Path.GetFileName(dir), NumberStyles.None, CultureInfo.InvariantCulture, out uint pid))
                    continue;
                string stat;
                try
                {
                    stat = File.ReadAllText(Path.Combine(dir, "stat"));
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    continue;
                }
                ManagementObject process = Parse(pid, stat);
                if (process != null)
                    yield return process;
            }
        }

        /// <summary>
        /// /proc/PID/stat is "pid (comm) state ppid ...": comm may hold spaces and parentheses,
        /// so the fields after it are found from its last ')'.
        /// </summary>
        static ManagementObject Parse(uint pid, string stat)
        {
            int open = stat.IndexOf('(');
            int close = stat.LastIndexOf(')');
            if (open < 0 || close < open)
                return null;
            string[] rest = stat.Substring(close + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (rest.Length < 2 || !uint.TryParse(rest[1], NumberStyles.None, CultureInfo.InvariantCulture, out uint ppid))
                return null;
            return new ManagementObject(new Dictionary<string, object>
            {
                ["ProcessId"] = pid,
                ["ParentProcessId"] = ppid,
                ["Name"] = stat.Substring(open + 1, close - open - 1),
            });
        }
    }
}
