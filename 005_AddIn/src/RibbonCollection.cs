using Builder.Word.AddIn;
using Microsoft.Office.Tools.Ribbon;
using System.CodeDom.Compiler;
using System.Diagnostics;

[GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
[DebuggerNonUserCode]
internal sealed class RibbonCollection : RibbonCollectionBase
{
	internal RibbonCollection(RibbonFactory factory)
		: base(factory)
	{
	}

	internal Ribbon GetRibbon()
	{
		return GetRibbon<Ribbon>();
	}
}
