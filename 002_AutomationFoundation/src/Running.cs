/*
 * Simple data holders: a run ID paired with a process ID, a code with its timestamp and token, and
 * install option bytes.
 */
namespace Automation.Foundation
{
    public class Running
    {
        public long runID { get; set; }

        public int processID { get; set; }
    }

    public struct KeyCode
    {
        public System.DateTime DateTime { get; set; }
        public string Code { get; set; }
        public string Token { get; set; }
    }

    public struct InstallOption
    {
        public byte[] CodeBytes { get; set; }
    }
}
