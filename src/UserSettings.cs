/*
 * Keeps the viewer's remembered choices as string values under one registry key of the current
 * user, read and written on every property access with nothing cached. A flag is stored as its
 * ToString text and reads as true only when that text equals bool.TrueString, so a missing value
 * reads as false. A missing string reads as empty, and the user filter is stored as Guid text, or
 * as empty text for no filter.
 */
namespace Ralviro.Crm.Tools
{
    using System;

    using Microsoft.Win32;

    /// <summary>
    /// The settings remembered between sessions, stored at once in the current user's registry.
    /// </summary>
    public static class UserSettings
    {
        private const string KeyName = @"Software\Ralviro\Crm Trace Log Viewer";

        public static bool AutoRefreshLog
        {
            get { return GetValue("AutoRefreshLog") == bool.TrueString; }
            set { SetValue("AutoRefreshLog", value.ToString()); }
        }

        public static bool LookupUsers
        {
            get { return GetValue("LookupUsers") == bool.TrueString; }
            set { SetValue("LookupUsers", value.ToString()); }
        }

        public static string LogLevelFilter
        {
            get { return GetValue("LogLevelFilter"); }
            set { SetValue("LogLevelFilter", value); }
        }

        public static string TraceDirectory
        {
            get { return GetValue("TraceDirectory"); }
            set { SetValue("TraceDirectory", value); }
        }

        public static Guid? FilterByUser
        {
            get
            {
                string value = GetValue("FilterByUser");
                // Empty text means no user filter, so the getter returns null.
                return (value.Length > 0) ? new Guid(value) : (Guid?)null;
            }
            set { SetValue("FilterByUser", value.HasValue ? value.Value.ToString() : string.Empty); }
        }

        private static string GetValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                // A key that was never created gives empty text, which each getter treats as its
                // default.
                return (key == null) ? string.Empty : (string)key.GetValue(name, string.Empty);
            }
        }

        private static void SetValue(string name, string value)
        {
            // CreateSubKey opens the key, or creates it on the first write.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue(name, value);
            }
        }
    }
}
