/*
 * Builds the context-menu buttons for the diagram's selection, looking only at the first selected
 * item and only when it is a DiagramContainer whose DataContext is an ItemAnalyseBaseVM. Each
 * button's Command is bound by path to a command name exposed on ItemAnalyseBaseVM, and buttons
 * are produced lazily as the caller enumerates.
 */
using System.Collections.Generic;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Diagram;
using MyData.RUI.VueModele;

namespace App.Views
{
    internal sealed partial class AnalysisDiagramControl : DiagramControl
    {
        private IEnumerable<IBarManagerControllerAction> GetContextBarItems()
        {
            // A null or empty selection yields no buttons.
            if (SelectedItems != null && SelectedItems.Count > 0)
            {
                if (SelectedItems[0] is DiagramContainer e && ((FrameworkElement)e).DataContext is ItemAnalyseBaseVM x)
                {
                    bool isImpacted = false;
                    // An AnalyseItem gets the field wording on both analysis buttons, while any
                    // other item gets the model wording.
                    bool isChamp = ((FrameworkElement)e).DataContext is AnalyseItem;
                    if (!isChamp)
                    {
                        isImpacted = ((FrameworkElement)e).DataContext is ImpactedItemVM;
                    }
                    // ImpactedItemVM items get no buttons at all; isImpacted stays false for an
                    // AnalyseItem without being tested.
                    if (!isImpacted)
                    {
                        BarButtonItem a;
                        a = new BarButtonItem() { Content = isChamp ? MyTranslation.FW.Traduction.rs_AnalyserImpactChamp : MyTranslation.FW.Traduction.rs_AnalyserImpactModele };
                        a.SetBinding(BarButtonItem.CommandProperty, ItemAnalyseBaseVM.AnalyserImpactsCommandName);
                        yield return a;
                        BarButtonItem b;
                        b = new BarButtonItem() { Content = isChamp ? MyTranslation.FW.Traduction.rs_AnalyserDependancesChamp : MyTranslation.FW.Traduction.rs_AnalyserDependancesModele };
                        b.SetBinding(BarButtonItem.CommandProperty, ItemAnalyseBaseVM.AnalyserDependancesCommandName);
                        yield return b;
                        // The third button appears only when CanModifierObsolete returns true, and
                        // its text comes from GetLibelleObsolete.
                        if (x.CanModifierObsolete())
                        {
                            BarButtonItem c;
                            c = new BarButtonItem() { Content = x.GetLibelleObsolete() };
                            c.SetBinding(BarButtonItem.CommandProperty, ItemAnalyseBaseVM.modifierObsoleteCommandName);
                            yield return c;
                        }
                    }
                }
            }
        }
    }
}
