/*
 * Rule checking that the sheet-or-zone text of an Excel configuration names either a supported
 * range or a sheet or zone listed in the workbook. It passes while the isAVerifier getter returns
 * false, while that configuration's file or consolidation rule fails, or when data is not selected
 * by sheet or zone.
 */
using System;
using System.Linq;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Commun.Regle;

public sealed class ZoneExiste : RegleBase
{
  #region Fields

  private readonly ConfigurationExcelVM _configurationExcelVM;
  private readonly Func<bool> _isAVerifier;

  #endregion

  #region Constructors

  internal ZoneExiste(ConfigurationExcelVM configurationExcel, Func<bool> isAVerifier)
  {
    _configurationExcelVM = configurationExcel;
    _isAVerifier = isAVerifier;
  }

  #endregion

  #region Methods

  protected override void InternalVerifier()
  {
    if (!_isAVerifier())
    {
      IsRespected = true;
      Description = string.Empty;
      return;
    }

    // The other rules' IsRespected values are read as stored, so those rules must have been
    // checked first for this result to be current.
    if (!_configurationExcelVM.RegleFichierExiste.IsRespected || !_configurationExcelVM.RegleConsoFichierExiste.IsRespected || _configurationExcelVM.SelectedDonnees.Valeur != EnumSelectionDonnee.FeuilleOuZone)
    {
      IsRespected = true;
      Description = string.Empty;
      return;
    }

    var isNomRange = !string.IsNullOrEmpty(_configurationExcelVM.CheminCellules);
    var isRangeSupporte = FichierExcelHelper.IsRangeValide(_configurationExcelVM.CheminCellules);
    var isFeuilleTrouvee = _configurationExcelVM.FeuillesEtZones.Select(e => e.Nom).Contains(_configurationExcelVM.CheminCellules);
    IsRespected = isNomRange && (isRangeSupporte || isFeuilleTrouvee);

    if (IsRespected)
    {
      return;
    }

    if (!isNomRange)
    {
      Description = Traduction.rs_NomFeuilleOuZoneDoitEtreRenseigned;
      return;
    }

    // Text containing a ! that is not a supported range gets the invalid-selection message;
    // otherwise, the missing-sheet message follows.
    if (!isRangeSupporte && _configurationExcelVM.CheminCellules.Contains("!", StringComparison.OrdinalIgnoreCase))
    {
      Description = string.Format(Traduction.rs_LaSelectionXInvalide, _configurationExcelVM.CheminCellules);
      return;
    }

    if (!isFeuilleTrouvee)
    {
      Description = string.Format(Traduction.rs_ClasseurContientAucuneFeuilleZoneNommedX, _configurationExcelVM.CheminCellules);
    }
  }

  #endregion
}
