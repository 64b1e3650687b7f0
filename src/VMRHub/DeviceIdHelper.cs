/*
 * Provides a stable per-user device id that is stored in the registry, plus a readable Windows
 * name derived from the OS version numbers.
 */
using Microsoft.Win32;
using System;

namespace VMRHub
{
    public static class DeviceIdHelper
    {
        private const string RegistryPath = @"Software\Talvetia.com\VMRCOnnect";
        private const string ValueName = "DeviceUniqueId";

        public static string GetOrCreateDeviceId()
        {
            // CreateSubKey opens the key or creates it. The id is reused on later runs, and an
            // empty stored value is replaced with a new GUID.
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                var existing = key?.GetValue(ValueName) as string;

                if (!string.IsNullOrEmpty(existing))
                    return existing;

                var newId = Guid.NewGuid().ToString();
                key?.SetValue(ValueName, newId);
                return newId;
            }
        }

        public static string GetWindowsVersionName()
        {
            Version version = Environment.OSVersion.Version;
            // Windows 11 also reports major version 10, so it is told apart by build 22000 or
            // later. Example: version 10.0.19045 gives "Windows 10".
            if (version.Major == 10 && version.Build >= 22000) return "Windows 11";
            if (version.Major == 10) return "Windows 10";
            if (version.Major == 6 && version.Minor == 3) return "Windows 8.1";
            if (version.Major == 6 && version.Minor == 2) return "Windows 8";
            if (version.Major == 6 && version.Minor == 1) return "Windows 7";
            return "Windows (Unknown)";
        }
    }
}
