using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace Builder.Word.AddIn.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.3.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public Settings()
        {
        }

        public static Settings GetInstance()
        {
            return defaultInstance;
        }
    }
}
