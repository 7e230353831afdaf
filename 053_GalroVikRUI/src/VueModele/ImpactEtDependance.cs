/*
 * Keeps two-way links between items. Recording that the owner impacts an item also records, on
 * that item, that it depends on the owner, and the reverse holds for dependencies.
 */
using System.Collections.Generic;

using MyCore.FW.Helper;

namespace GalroVik.RUI.VueModele
{
  public sealed class ImpactEtDependance
  {
    #region Fields

    private readonly IImpactEtDependance _owner;
    private readonly List<IImpactEtDependance> _itemsImpacteds;
    private readonly List<IImpactEtDependance> _itemsDependents;

    #endregion Fields

    #region Properties

    public IReadOnlyList<IImpactEtDependance> ItemsImpacteds => _itemsImpacteds;

    public IReadOnlyList<IImpactEtDependance> ItemsDependents => _itemsDependents;
    #endregion Properties

    #region Constructors

    public ImpactEtDependance(IImpactEtDependance owner) {
      _owner = owner;
      _itemsImpacteds = new List<IImpactEtDependance>();
      _itemsDependents = new List<IImpactEtDependance>();
    }

    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// Adding before the callback matters: when the owner's Interaction is this instance, the
    /// callback reaches this method again and stops on Contains. Example: A impacts B adds B here,
    /// B then records A as a dependent, and A's repeated call for B does nothing.
    /// </summary>
    public void AjouterImpacts(IEnumerable<IImpactEtDependance> itemsImpacteds) {
      foreach (var item in itemsImpacteds) {
        if (!_itemsImpacteds.Contains(item)) {
          _itemsImpacteds.Add(item);
          item.Interaction.AjouterDependances(_owner.ToEnumerable());
        }
      }
    }

    public void AjouterDependances(IEnumerable<IImpactEtDependance> itemsDependants) {
      foreach (var item in itemsDependants) {
        if (!_itemsDependents.Contains(item)) {
          _itemsDependents.Add(item);
          item.Interaction.AjouterImpacts(_owner.ToEnumerable());
        }
      }
    }

    #endregion Public Methods
  }
}
