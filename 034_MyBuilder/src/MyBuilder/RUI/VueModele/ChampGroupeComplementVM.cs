/*
 * Groups field view models inside a complement model by wrapping a ChampGroupe. The constructor
 * builds, from the group's BI Liste, a child collection tied to the same complement model and
 * selector, passing the group itself. Count and GetEnumerator cover only the collection's direct
 * items, while Enumerer delegates to EnumererArbreChamp.
 */
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace MyBuilder.RUI.VueModele;

[DebuggerDisplay("ChampGroupeComplementVM ({Nom})")]
///<summary>
///XXX_VM représente le view model pour un 'XXX'
///</summary>	
public sealed class ChampGroupeComplementVM : ChampBaseComplementBaseVM, IChampGroupeVM, IMyGroupeVM, IMyGroupe<ChampBaseComplementBaseVM, ChampGroupeComplementVM, MyObservableChampComplementCollection>, IReadOnlyCollection<ChampBaseComplementBaseVM>
{
    #region Constructeurs

    internal ChampGroupeComplementVM(ChampGroupe c, ComplementModeleVM e, ISelecteur n) : base(c, e, n)
    {
        // Created once from ObjetBinded.Liste and held in a readonly field, so the same collection
        // instance serves the whole lifetime of the group.
        _Liste = new(ObjetBinded.Liste, e, this, n);
    }

    #endregion Constructeurs

    #region Propriétés

    /// <summary>
    /// Objet binded (my/définition BI qui correspond au champGroupe de la view model)
    /// </summary>
    public override ChampGroupe ObjetBinded => (ChampGroupe)base.ObjetBinded;

    /// <summary>
    /// The non-generic interface member returns the same collection instance as the public Liste.
    /// </summary>
    IList IMyGroupe.Liste => Liste;

    public MyObservableChampComplementCollection Liste => _Liste;

    #region Interface IMyGroupe

    #region Implémentation IEnumerable

    public IEnumerable<ChampBaseComplementBaseVM> Enumerer()
    {
        return Liste.EnumererArbreChamp();
    }

    public IEnumerator<ChampBaseComplementBaseVM> GetEnumerator()
    {
        // Shares Liste with Count, so foreach and Count always agree. Enumerer walks the
        // collection differently.
        return Liste.GetEnumerator();
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        return Liste.GetEnumerator();
    }

    #endregion Implémentation IEnumerable

    #region Implémentation IReadOnlyCollection

    public int Count => Liste.Count;

    #endregion Implémentation IReadOnlyCollection

    #endregion Interface IMyGroupe

    private readonly MyObservableChampComplementCollection _Liste;

    #endregion Propriétés
}
