using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

/// <summary>
/// A model's place among the project's models that read one another: the models that a change of it reaches,
/// directly (they read it) or in effect (through those, at any depth).
/// </summary>
internal sealed class UsageInfo : VueModeleBase
{
    private readonly ItemModeleDataVM _Item;
    private readonly ProjetDataDC _ProjetDataDC;

    internal UsageInfo(ItemModeleDataVM item, ProjetDataDC projetDataDC)
    {
        _Item = item;
        _ProjetDataDC = projetDataDC;
    }

    /// <summary>
    /// The models that the change impacts, counted from this model.
    /// </summary>
    internal UsageInfo GetImpact() => this;

    internal int GetNombreModelesSousHierarchieDirecte() => _ProjetDataDC.ObjetBinded.GetModelesUtlisant(_Item.ObjetBinded).Count();

    internal int GetNombreModelesSousHierarchieEffet()
    {
        var atteints = new HashSet<Modele>();
        var aParcourir = new Stack<Modele>(new[] { _Item.ObjetBinded });
        while (aParcourir.Count > 0)
            foreach (Modele modele in _ProjetDataDC.ObjetBinded.GetModelesUtlisant(aParcourir.Pop()))
                if (atteints.Add(modele))
                    aParcourir.Push(modele);
        return atteints.Count;
    }

    /// <summary>
    /// The model still stands in the project's tree.
    /// </summary>
    internal bool ExisteDansHierarchie() => _ProjetDataDC.GetItemModeleDataVM(_Item.ObjetBinded.Identifiant) != null;

    /// <summary>
    /// After a lock, a release or a reload, the views bound to the hierarchy read it again.
    /// </summary>
    internal void MettreAJourHierarchie_() => OnPropertyChanged(string.Empty);
}
