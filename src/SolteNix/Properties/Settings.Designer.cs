using System.CodeDom.Compiler;
using System.Configuration;

namespace SolteNix.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://203.0.113.10:81/api/")]
        public string ApiUrl => (string)this["ApiUrl"];

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://203.0.113.10:84")]
        public string SiteUrl => (string)this["SiteUrl"];
    }
}
