using MyIdentity.BI.Telechargement;
using MyTranslation.FW;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceAccessor
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;
    internal ResourceAccessor()
    {
    }
}
