namespace Ralviro.Crm.Tools
{
    using Microsoft.Win32;

    /// <summary>
    /// The trace settings that a Microsoft CRM 3.0 server keeps in its MSCRM registry key. A
    /// missing value reads as off or empty.
    /// </summary>
    public class CrmTraceConfiguration
    {
        private readonly RegistryKey _crmKey;

        public CrmTraceConfiguration(RegistryKey crmKey)
        {
            _crmKey = crmKey;

            this.TraceEnabled = (int)crmKey.GetValue("TraceEnabled", 0) != 0;
            this.TraceDirectory = (string)crmKey.GetValue("TraceDirectory", string.Empty);
            this.TraceCategories = (string)crmKey.GetValue("TraceCategories", string.Empty);
            this.TraceCallStack = (int)crmKey.GetValue("TraceCallStack", 0) != 0;
        }

        public bool TraceEnabled { get; set; }

        public string TraceDirectory { get; set; }

        public string TraceCategories { get; set; }

        public bool TraceCallStack { get; set; }

        /// <summary>
        /// Writes the settings back and raises TraceRefresh by one, which makes the server read
        /// its trace settings again.
        /// </summary>
        public void Save()
        {
            _crmKey.SetValue("TraceEnabled", this.TraceEnabled ? 1 : 0, RegistryValueKind.DWord);
            _crmKey.SetValue("TraceDirectory", this.TraceDirectory, RegistryValueKind.String);
            _crmKey.SetValue("TraceCategories", this.TraceCategories, RegistryValueKind.String);
            _crmKey.SetValue("TraceCallStack", this.TraceCallStack ? 1 : 0, RegistryValueKind.DWord);
            _crmKey.SetValue("TraceRefresh", (int)_crmKey.GetValue("TraceRefresh", 0) + 1, RegistryValueKind.DWord);
        }
    }
}
