using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele;

/// <summary>
/// A model's field changed (its source, its formula, its place in a group): the open models that read the model,
/// at every level, check their rules again and show their usage again.
/// </summary>
public sealed partial class ProjetDataDC
{
    private MiseAJourManagerVM miseAJourManagerVM;

    internal MiseAJourManagerVM MiseAJourManagerVM => miseAJourManagerVM ??= new MiseAJourManagerVM(this);

    internal void BeforeSimplePropertyChanged(ItemModeleDataVM item, ChampBase champ, EnumActionDeMiseAJour action) => MettreAJourModelesUtilisant(item);

    internal void RefreshMontrerNomSQLItemModeleData(ItemModeleDataVM item, ChampBase champ, EnumActionDeMiseAJour action) => MettreAJourModelesUtilisant(item);

    internal void MettreAJourModelesUtilisant(ItemModeleDataVM item)
    {
        item.GetHierarchieVM()?.MettreAJourHierarchie_();
        var atteints = new HashSet<Modele>();
        var aParcourir = new Stack<Modele>(new[] { item.ObjetBinded });
        while (aParcourir.Count > 0)
            foreach (Modele modele in ObjetBinded.GetModelesUtlisant(aParcourir.Pop()).Where(atteints.Add))
            {
                aParcourir.Push(modele);
                if (GetItemModeleDataVM(modele.Identifiant) is not { } utilisant)
                    continue;
                utilisant.Regles.VerifierAsync();
                utilisant.GetHierarchieVM()?.MettreAJourHierarchie_();
            }
    }
}

/// <summary>
/// The project's updates when a model gains or loses a field.
/// </summary>
internal sealed class MiseAJourManagerVM
{
    private readonly ProjetDataDC _ProjetDataDC;

    internal MiseAJourManagerVM(ProjetDataDC projetDataDC) => _ProjetDataDC = projetDataDC;

    internal void MiseAJourDuModeleParComposant(ItemModeleDataVM item, Champ champ, EnumActionDeMiseAJour action) => _ProjetDataDC.MettreAJourModelesUtilisant(item);
}
