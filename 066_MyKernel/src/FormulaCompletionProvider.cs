/*
 * Supplies completion entries for a formula editor from the list of formula view models given at
 * construction. No entries are offered when some formula reports ContientSelecteurChamp for the
 * anchored text.
 */
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.CodeCompletion;
using MyKernel.RUI.VueModele.Interface;

/// <summary>Classe <c>FormulaCompletionProvider</c> Completion Contextuel pour un groupe de compléetions.</summary>
/// <param name="vIFormuleModifierDC">Zone d'édition de la formule.</param>
/// <param name="vListeFiltre">Liste des formules.</param>
internal sealed partial class FormulaCompletionProvider : MyKernel.RUI.VueModele.CompletionContextuelBase
{
    private readonly MyKernel.RUI.VueModele.Interface.IFormuleModifierDC formuleModifierDC;

    private readonly List<MyKernel.RUI.VueModele.FormuleVM> listeFormule;

    private MyKernel.RUI.VueModele.ProviderParametreFormuleVM providerParametreFormule;

    public FormulaCompletionProvider(MyKernel.RUI.VueModele.Interface.IFormuleModifierDC vIFormuleModifierDC, List<MyKernel.RUI.VueModele.FormuleVM> vListeFiltre)
    {
        this.formuleModifierDC = vIFormuleModifierDC;
        this.listeFormule = vListeFiltre;
    }

    public override List<ICompletionData> GetCompletionDatas(string chaineAncree)
    {
        // If any formula reports ContientSelecteurChamp for the anchored text, null is returned
        // rather than an empty list. An empty formula list skips this test and yields an empty
        // list.
        if (this.listeFormule.Any(_filtreVM => _filtreVM.ContientSelecteurChamp(chaineAncree)))
        {
            return null;
        }

        // ToList builds a new list on every call, so changes the caller makes to it do not reach
        // listeFormule.
        return this.listeFormule.ToList<ICompletionData>();
    }
}
