/*
 * Reads and writes string values in one subkey named after SettingsService.Manufacturer, under
 * HKLM or HKCU as the caller chooses.
 */
using Microsoft.Win32;

namespace Automation.Foundation.Common
{
    /// <summary>
    /// Values under SOFTWARE\NAS of the machine (localMachine) or of the current user.
    /// </summary>
    public class RegEdit
    {
        private static string SubKey
        {
            get { return @"SOFTWARE\" + SettingsService.Manufacturer; }
        }

        public static string Read(string name, bool localMachine)
        {
            using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(SubKey))
            {
                // A missing subkey or missing value gives null. A value stored as a non-string
                // kind, such as a DWORD, throws InvalidCastException on this cast.
                return key == null ? null : (string)key.GetValue(name);
            }
        }

        public static void Write(string name, string value, bool localMachine)
        {
            using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).CreateSubKey(SubKey))
            {
                key.SetValue(name, value);
            }
        }
    }
}
