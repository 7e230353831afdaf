/*
 * Rule checking that a consolidation folder holds at least one file matching a mask. When the
 * isAVerifier getter returns false, it passes at once. Otherwise it requires a non-empty folder
 * and mask, then either asks the server persistence, when one was supplied, or lists the local
 * folder. Folder, mask and flag are read through getters at every check, so the rule follows the
 * current editor values.
 */
using System;
using System.IO;
using System.Linq;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Commun.Regle;

public sealed class RegleConsoFichierExiste : RegleBase
{
  #region Fields

  private readonly IdentifiantConnexion _identifiantConnexion;
  private readonly Func<string> _getMasqueConso;
  private readonly Func<bool> _getIsAVerifier;
  private readonly Func<MyPath> _getNomDossierConso;
  private readonly PersistanceMySystemClientLecture _persistanceClient;

  #endregion

  #region Constructors

  public RegleConsoFichierExiste(Func<MyPath> dossier, Func<string> masque, Func<bool> isAVerifier, PersistanceMySystemClientLecture persistance, IdentifiantConnexion identifiantConnexion)
  {
    _identifiantConnexion = identifiantConnexion;
    _getNomDossierConso = dossier;
    _getMasqueConso = masque;
    _getIsAVerifier = isAVerifier;
    _persistanceClient = persistance;
  }

  #endregion

  #region Methods

  protected override void InternalVerifier()
  {
    if (!_getIsAVerifier())
    {
      IsRespected = true;
      Description = string.Empty;
      return;
    }

    var path = _getNomDossierConso();
    if (path.IsVide())
    {
      IsRespected = false;
      Description = Traduction.rs_VeuillezChoisirFichier;
      return;
    }

    var masque = _getMasqueConso();
    if (string.IsNullOrEmpty(masque))
    {
      IsRespected = false;
      Description = Traduction.rs_VeuillezChoisirFichiersAConsolider;
      return;
    }

    // A non-null persistence client selects the server path; without one, the check runs on the
    // local file system.
    if (_persistanceClient != null)
    {
      // Cas d'utilisation du serveur
      AUtiliserLeServeur(path, masque);
    }
    else
    {
      // Cas d'utilisation en désktop
      AUtiliserLeDesktop(path, masque);
    }
  }

  private void AUtiliserLeServeur(MyPath path, string masque)
  {
    var retour = _persistanceClient.IsConsoFichierExiste(path.GetPath(false), masque, _identifiantConnexion);
    IsRespected = retour.IsOperationReussie;
    // The server's message is copied even on success, whereas the desktop path clears it.
    Description = retour.MessageErreur;
  }

  private void AUtiliserLeDesktop(MyPath path, string masque)
  {
    var retour = IsExisteConsolidationFichier(path, masque);
    IsRespected = retour.IsOperationReussie;
    Description = IsRespected ? string.Empty : retour.MessageErreur;
  }

  private RetourAvecErreur IsExisteConsolidationFichier(MyPath path, string masque)
  {
    if (!DirectoryHelper.IsDossierExiste(path.GetPath(false)))
    {
      // A missing folder is reported before the mask is tried, so this message names only the
      // folder.
      return new RetourAvecErreur(false, string.Format(Traduction.rs_DossierNexistePas, path), null, false);
    }

    // Returning any match at all is enough; the listing matches the mask against the folder's files.
    if (!Directory.EnumerateFiles(path.GetPath(false), masque, SearchOption.TopDirectoryOnly).Any())
    {
      return new RetourAvecErreur(false, string.Format(Traduction.rs_AucunFichierCorrespondAUMasque, path, masque), null, false);
    }

    return RetourAvecErreur.OperationReussie;
  }

  #endregion
}
