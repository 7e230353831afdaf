/*
 * Rule that fails when a model file or a drive selection uses a OneDrive drive with an OAuth
 * token. Each constructor fills one source. A model file takes its token and drive from its local
 * access configuration, while a selection reads the chosen API and drive. With neither source, or
 * with a model file that has no local access, the rule passes.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Commun.Regle;

public sealed class RegleTypeAPI : RegleBase
{
  #region Fields

  private readonly ModeleFichier _fichierVerifiable;
  private readonly SelectionDriveVM _selectionOneDriveVM;

  #endregion

  #region Constructors

  /// <inheritdoc />
  public RegleTypeAPI(ModeleFichier fichierVerifiable)
  {
    _fichierVerifiable = fichierVerifiable;
  }

  /// <inheritdoc />
  public RegleTypeAPI(SelectionDriveVM selectionOneDrive)
  {
    _selectionOneDriveVM = selectionOneDrive;
  }

  #endregion

  #region Methods

  protected override void InternalVerifier()
  {
    EnumTypeToken? enumTypeAPI = null;
    EnumTypeDrive? enumTypeDrive = null;
    IsRespected = true;
    Description = null;
    if (_fichierVerifiable != null)
    {
      var accesVerifiable = _fichierVerifiable?.Configuration?.AccesFichier as AccesLocal;
      if (accesVerifiable != null)
      {
        // A failed token lookup fails the rule with the lookup's own message before any type is
        // read.
        var (tupleToken, r, messageErreur, _) = accesVerifiable.GetTokenOneDrive(_fichierVerifiable?.GetProjet().Drives, _fichierVerifiable?.Identifiant);
        var (token, drive) = tupleToken;
        if (!r)
        {
          IsRespected = false;
          Description = messageErreur;
          return;
        }

        enumTypeAPI = token?.TypeToken;
        enumTypeDrive = drive?.TypeDeDrive;
      }
    }
    else if (_selectionOneDriveVM != null)
    {
      enumTypeAPI = _selectionOneDriveVM.SelectedAPI?.Valeur;
      enumTypeDrive = _selectionOneDriveVM.SelectedDrive?.Valeur.TypeDeDrive;
    }
    else
    {
      return;
    }

    // Only a OneDrive drive with an OAuth token (not the Graph one) counts as the old API; a null
    // value for either passes.
    if (enumTypeAPI == EnumTypeToken.OAuth && enumTypeDrive == EnumTypeDrive.OneDrive)
    {
      IsRespected = false;
      // The message differs depending on whether the item is a model file or a selection.
      Description = _fichierVerifiable != null ? Traduction.rs_modeleSurAncienneAPI : Traduction.rs_diffusionSurAncienneAPI;
    }
  }

  #endregion
}
