#region Using

using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;

#endregion

#pragma warning disable CS1591

[DebuggerNonUserCode]
[GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
internal sealed class RibbonCollection : RibbonCollectionBase
{
    internal RibbonCollection(RibbonFactory factory)
        : base(factory)
    {
    }

    internal Builder.PowerPoint.AddIn.Ribbon GetPowerPointRibbon()
    {
        return GetRibbon<Builder.PowerPoint.AddIn.Ribbon>();
    }
}

[DebuggerNonUserCode]
[GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "15.0.0.0")]
internal sealed class AddInGlobals
{
    private static Builder.PowerPoint.AddIn.ThisAddIn m_AddIn;
    private static Factory m_Factory;
    private static RibbonCollection m_Ribbons;

    private AddInGlobals()
    {
    }

    internal static Builder.PowerPoint.AddIn.ThisAddIn GetAddIn()
    {
        return m_AddIn;
    }

    internal static void SetAddIn(Builder.PowerPoint.AddIn.ThisAddIn addIn)
    {
        if (m_AddIn == null)
        {
            m_AddIn = addIn;
            return;
        }
        throw new NotSupportedException();
    }

    internal static Factory GetFactory()
    {
        return m_Factory;
    }

    internal static void SetFactory(Factory factory)
    {
        if (m_Factory == null)
        {
            m_Factory = factory;
            return;
        }
        throw new NotSupportedException();
    }

    internal static RibbonCollection GetRibbon()
    {
        if (m_Ribbons == null)
        {
            m_Ribbons = new RibbonCollection(m_Factory.GetRibbonFactory());
        }
        return m_Ribbons;
    }
}
