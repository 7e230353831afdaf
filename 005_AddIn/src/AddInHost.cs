using Builder.Word.AddIn;
using Microsoft.Office.Tools;
using System.CodeDom.Compiler;
using System.Diagnostics;

[GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
[DebuggerNonUserCode]
internal sealed class AddInHost
{
	private static ThisAddIn thisAddIn;

	private static Factory factory;

	private static RibbonCollection ribbons;

	private AddInHost()
	{
	}

	internal static ThisAddIn GetThisAddIn()
	{
		return thisAddIn;
	}

	internal static void SetThisAddIn(ThisAddIn addIn)
	{
		if (thisAddIn == null)
		{
			thisAddIn = addIn;
			return;
		}
		throw new System.NotSupportedException();
	}

	internal static Factory GetFactory()
	{
		return factory;
	}

	internal static void SetFactory(Factory newFactory)
	{
		if (factory == null)
		{
			factory = newFactory;
			return;
		}
		throw new System.NotSupportedException();
	}

	internal static RibbonCollection GetRibbonInstance()
	{
		return ribbons ?? (ribbons = new RibbonCollection(factory.GetRibbonFactory()));
	}
}
