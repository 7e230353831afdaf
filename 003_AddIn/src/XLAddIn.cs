/*
 * Holds the Excel add-in instance, the application factory and the ribbon collection in static
 * fields, and exposes the add-in's ribbon. The add-in and the factory can each be set once;
 * setting either again throws NotSupportedException. The ribbon collection is created on first
 * request from the factory's ribbon factory, so SetApplicationFactory must run before GetRibbon.
 */
using System;
using Microsoft.Office.Tools.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
internal sealed class AddInHost
{
	private static global::Builder.AddIn.ThisAddIn _thisAddIn;
	private static global::Microsoft.Office.Tools.Excel.ApplicationFactory _factory;
	private static RibbonCollection _ribbons;

	private AddInHost()
	{
	}
	
	/// <summary>
	/// Returns null until SetThisAddIn has run; MacroMessages dereferences the result without a
	/// null check.
	/// </summary>
	internal static global::Builder.AddIn.ThisAddIn GetThisAddIn()
	{
		return AddInHost._thisAddIn;
	}

	internal static void SetThisAddIn(global::Builder.AddIn.ThisAddIn value)
	{
		if ((AddInHost._thisAddIn == null))
		{
			AddInHost._thisAddIn = value;
		}
		else
		{
			throw new NotSupportedException();
		}
	}
	
	internal static global::Microsoft.Office.Tools.Excel.ApplicationFactory GetApplicationFactory()
	{
		return AddInHost._factory;
	}

	internal static void SetApplicationFactory(global::Microsoft.Office.Tools.Excel.ApplicationFactory value)
	{
		if ((AddInHost._factory == null))
		{
			AddInHost._factory = value;
		}
		else
		{
			throw new NotSupportedException();
		}
	}
	
	internal static RibbonCollection GetRibbon()
	{
		if ((AddInHost._ribbons == null))
		{
			// Created lazily on first call; it dereferences _factory, so the call fails if the
			// factory has not been set.
			AddInHost._ribbons = new RibbonCollection(AddInHost._factory.GetRibbonFactory());
		}
		return AddInHost._ribbons;
	}
}

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
internal sealed class RibbonCollection : global::Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
{
	internal RibbonCollection(global::Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : base(factory)
	{
	}

	/// <summary>
	/// Returns the Builder.AddIn.Ribbon instance from the collection through the base class's typed
	/// lookup.
	/// </summary>
	internal global::Builder.AddIn.Ribbon GetAddInRibbon()
	{
		return this.GetRibbon<global::Builder.AddIn.Ribbon>();
	}
}
