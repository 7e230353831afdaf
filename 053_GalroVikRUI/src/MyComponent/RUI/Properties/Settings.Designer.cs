using System.CodeDom.Compiler;
using System.Configuration;

namespace MyComponent.RUI.Properties
{
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
  internal sealed class Settings : ApplicationSettingsBase
  {
    public Settings()
    {
    }

    private static Settings defaultInstance = ((Settings)(Synchronized(new Settings())));
    public static Settings GetInstance() => defaultInstance;
  }
}
