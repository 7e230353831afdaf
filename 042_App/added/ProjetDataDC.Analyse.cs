using System.Linq;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// The impacts or dependencies of an element, shown in the project's analysis window, and shown again when the
/// project's items moved.
/// </summary>
public sealed partial class ProjetDataDC
{
    internal void AfficherContenuAnalyseArchitectureObsolete(IElementObsolete element, bool isImpact)
    {
        impactsPanel ??= new DiagramViewModel(this);
        impactsPanel.AfficherElement(element, isImpact, impactsPanel.IsAfficherToutesLesDependances);
        ModifierElementObsoletes(element, false);
    }

    internal void DoRefreshImpactEtDependance()
    {
        foreach (var item in ItemProjetHelper2.GetDescendants(Liste).OfType<ItemModeleDataVM>())
            item.GetHierarchieVM()?.MettreAJourHierarchie_();
        if (impactsControl is { IsVisible: true } && impactsPanel.Items.FirstOrDefault(i => i.IsItemAnalysed)?.ObjetBinded is { } element)
            impactsPanel.AfficherElement(element, impactsPanel.IsAfficherImpacts, impactsPanel.IsAfficherToutesLesDependances);
    }
}
