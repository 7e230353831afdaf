using System.CodeDom.Compiler;
using System.Configuration;

#pragma warning disable CS1591

namespace Builder.PowerPoint.AddIn.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.3.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        public Settings()
        {
        }

        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings GetDefault()
        {
            return defaultInstance;
        }
    }
}
