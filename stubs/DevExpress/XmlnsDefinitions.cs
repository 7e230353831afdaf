// Stand-in for the DevExpress WPF controls, which no registry serves: the XAML namespaces under
// which the parts' .xaml name the stand-in controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/richedit", "DevExpress.Xpf.RichEdit")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
