/*
 * Group node of the local field tree that wraps a ChampGroupe and owns an observable collection of
 * child view models built from the group's model list. The group passes itself as the collection's
 * owner. Enumerer walks the whole subtree, while GetEnumerator and Count cover only the direct
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using MyCore.FW.Utils;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.Action;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Interface.Action;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Commun.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Prisme;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
  public sealed class ChampGroupeLocalVM : ChampBaseLocalBaseVM, IChampGroupeVM, IMyGroupeVM, IMyGroupe<ChampBaseLocalBaseVM, ChampGroupeLocalVM, MyObservableChampLocalCollection>, IReadOnlyCollection<ChampBaseLocalBaseVM>
  {
    private readonly MyObservableChampLocalCollection _liste;

    #region Constructeurs

    /// <summary>
    /// Constructeur
    /// </summary>
    public ChampGroupeLocalVM(ChampGroupe champgroupe, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, ConfigurationFichierBaseVM configurationLocale, ISelecteur selecteur, EnumTypeExecution typeExecution, ChampGroupeLocalVM parent)
      : base(champgroupe, configurationLocale, selecteur, parent)
    {
      // Created after the base constructor, so ObjetBinded is already set; the group passes itself
      // so the collection can attach children to it.
      _liste = new MyObservableChampLocalCollection(ObjetBinded.Liste,
        true,
        tableCorrespondanceOwner,
        configurationLocale,
        selecteur,
        typeExecution,
        this);
    }

    #endregion //Constructeurs

    #region Proprietés

    /// <summary>
    /// Narrows the base bound object to ChampGroupe; the cast holds because the only constructor
    /// takes a ChampGroupe.
    /// </summary>
    public override ChampGroupe ObjetBinded => (ChampGroupe)base.ObjetBinded;

    #region Proprietés ListView

    IList IMyGroupe.Liste => Liste;

    public MyObservableChampLocalCollection Liste => _liste;

    #endregion

    #endregion Proprietes

    #region Methodes des Interface

    /// <summary>
    /// Enumère tous les champs de manière recursive
    /// </summary>
    public IEnumerable<ChampBaseLocalBaseVM> Enumerer()
    {
      // Recursive: includes the children of nested groups, unlike GetEnumerator below.
      return ChampVMHelper.EnumererArbreChamp(Liste);
    }

    #endregion //Methodes
    
    #region IEnumerable

    /// <summary>
    /// Direct children only; a nested group appears once, without its contents.
    /// </summary>
    public IEnumerator<ChampBaseLocalBaseVM> GetEnumerator()
    {
      return Liste.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return ((IEnumerable)_liste).GetEnumerator();
    }

    #endregion

    #region ICollection

    /// <summary>
    /// Counts direct children only, matching GetEnumerator rather than Enumerer.
    /// </summary>
    public int Count => _liste.Count;

    #endregion ICollection
  }
}
