/*
 * Rule that fails when more than one destination field shares the checked field's name. Matches
 * come from a name-keyed dictionary when one is supplied and holds the name; otherwise they come
 * from a case-insensitive scan of all fields. After a failure found by its own check, the rule
 * asks each other duplicate's name rule to recheck, so every one of them shows the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.Commun.Regle;

public sealed class RegleNomChampUnique : RegleBase
{
  #region Fields

  private readonly Func<Dictionary<string, List<IChampAvecRegleNomVM>>> _getGetDicoChampsDestinationParNom;
  private readonly Func<IEnumerable<IChampAvecRegleNomVM>> _getEnumerationChampsDestination;
  private readonly IChampVM _champ;

  #endregion

  #region Constructors

  /// <inheritdoc />
  public RegleNomChampUnique(IChampVM champ, Func<IEnumerable<IChampAvecRegleNomVM>> fonctionEnumerChamps, Func<Dictionary<string, List<IChampAvecRegleNomVM>>> fonctionDicoChampsDestinationParNom)
  {
    _champ = champ;
    _getEnumerationChampsDestination = fonctionEnumerChamps;
    _getGetDicoChampsDestinationParNom = fonctionDicoChampsDestinationParNom;
  }

  /// <inheritdoc />
  public RegleNomChampUnique(IChampVM champ, Func<IEnumerable<IChampAvecRegleNomVM>> fonctionEnumerChamps)
  {
    _champ = champ;
    _getEnumerationChampsDestination = fonctionEnumerChamps;
    // Without a dictionary, every check falls back to the full scan.
    _getGetDicoChampsDestinationParNom = () => null;
  }

  #endregion

  #region Methods

  protected override void InternalVerifier()
  {
    VerifierQueChampUnique(true);
  }

  private void VerifierQueChampUnique(bool setIsRespectedParResultat = false)
  {
    var dico = _getGetDicoChampsDestinationParNom();
    List<IChampAvecRegleNomVM> liste;
    if (dico != null && dico.ContainsKey(_champ.Nom))
    {
      liste = dico[_champ.Nom];
    }
    else
    {
      liste = _getEnumerationChampsDestination().Where(VerifierSiNomEgal).ToList();
    }

    // The list is expected to hold the checked field too, as the identifier filter below shows, so
    // only a count above 1 means a duplicate.
    if (liste.Count > 1)
    {
      IsRespected = false;
      Description = string.Format(Traduction.rs_LeNomXDevraitEtreUnique, _champ.Nom);

      // Cascaded rechecks pass false, so a duplicate does not recheck back, and the calls stop
      // after one level.
      if (!setIsRespectedParResultat)
      {
        return;
      }

      {
        foreach (var champDupliquee in liste.Where(e => e.Identifiant != _champ.Identifiant))
        {
          champDupliquee.RegleNom.VerifierQueChampUnique();
        }
      }
    }
    else
    {
      IsRespected = true;
      Description = string.Empty;
    }
  }

  private bool VerifierSiNomEgal(IChampAvecRegleNomVM e)
  {
    return e.Nom.Equals(_champ.Nom, StringComparison.OrdinalIgnoreCase);
  }

  #endregion
}
