using MyKernel.BI.BI.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// The impacts or dependencies of an element, shown in the project's analysis window.
/// </summary>
public sealed partial class ProjetDataDC
{
    internal void AfficherContenuAnalyseArchitectureObsolete(IElementObsolete element, bool isImpact)
    {
        impactsPanel ??= new DiagramViewModel(this);
        impactsPanel.AfficherElement(element, isImpact, impactsPanel.IsAfficherToutesLesDependances);
        ModifierElementObsoletes(element, false);
    }
}
