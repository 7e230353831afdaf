/*
 * Rule checking that the file named by an IFichierVerifiable exists, in one of three places: a
 * cloud drive, the server through the persistence client, or the local disk. It passes at once
 * when the verifiable says no check is needed, and it fails when a non-drive file has an empty
 * path. The drive path authenticates a read-only helper and runs its async calls through
 * CallAndWait. The server path sends the relative parent folder, the location kind and the
 * connection identity.
 */
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Streaming;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.Commun.Regle;

/// <summary>
///     Règle vérifiant que le fichier renseigné dans l'editeur existe.
/// </summary>
public sealed class RegleFichierExiste : RegleBase
{
  #region Fields

  private readonly ConfigurationServeur _configuration;
  private readonly EnumEmplacementFichier _emplacementFichier;
  private readonly IFichierVerifiable _fichierVerifiable;

  private readonly IdentifiantConnexion _identifiantConnexion;
  private readonly PersistanceMySystemClientLecture _persistanceClient;
  private readonly string _relatifTemporaire;

  #endregion

  #region Constructors

  /// <inheritdoc />
  public RegleFichierExiste(EnumEmplacementFichier emplacementFichier, string dossierParentRelatif, PersistanceMySystemClientLecture persistance, IdentifiantConnexion identifiantConnexion, IFichierVerifiable fichierVerifiable, ConfigurationServeur configuration, string detail = null)
  {
    _emplacementFichier = emplacementFichier;
    _persistanceClient = persistance;
    _identifiantConnexion = identifiantConnexion;
    // The parent folder gets its final separator once here, because it is sent unchanged with each
    // server check.
    _relatifTemporaire = InsureSeparatorFinalHelper.InsureSeparatorFinal(dossierParentRelatif);
    _fichierVerifiable = fichierVerifiable;
    _configuration = configuration;
    Detail = detail;
  }

  #endregion

  #region Methods

  protected override void InternalVerifier()
  {
    if (!_fichierVerifiable.IsAVerifier)
    {
      IsRespected = true;
      Description = string.Empty;
      return;
    }

    var path = _fichierVerifiable.Fichier;
    // Drive files are exempt from the empty-path test; their check goes through the drive helper
    // instead.
    if ((!_fichierVerifiable.IsFichierDrive) && string.IsNullOrEmpty(path.GetPath(false)))
    {
      IsRespected = false;
      Description = Traduction.rs_VeuillezChoisirFichier;
      return;
    }

    // Order matters: the drive flag wins over the server flag. A server file without a persistence
    // client falls back to the local check.
    if (_fichierVerifiable.IsFichierDrive)
    {
      AUtiliserLeFichierOneDrive(path);
    }
    else if (_fichierVerifiable.IsFichierServeur && (_persistanceClient != null))
    {
      // Cas d'utilisation du serveur
      AUtiliserLeServeur(path);
    }
    else
    {
      // Cas d'utilisation en desktop
      AUtiliserLeDesktop(path);
    }
  }

  private void AUtiliserLeFichierOneDrive(MyPath path)
  {
    // TokenOneDrive yields a token as Item1 and the drive as Item2. A failed lookup fails the rule
    // with the lookup's own message.
    var result = _fichierVerifiable.TokenOneDrive;
    if (!result.IsOperationReussie)
    {
      IsRespected = false;
      Description = result.MessageErreur;
      return;
    }

    // The rule fails without a token, or on the old API's pair (a OneDrive drive with an OAuth
    // token), because no helper can be built for that pair.
    if (result.Retour.Item1 == null || result.Retour.Item1.IsVide()
                                    || (result.Retour.Item2.TypeDeDrive == EnumTypeDrive.OneDrive && result.Retour.Item1.TypeToken == EnumTypeToken.OAuth))
    {
      IsRespected = false;
      Description = string.Format(Traduction.rs_ImpossibleConnecterCompteOneDriveX, result.Retour.Item2.Nom);
      return;
    }

    // A read-only helper is built for the pair of drive type and token type, then authenticated
    // before any file query is made.
    var driveHelper = FabriqueDriveHelper.FabriquerReadOnly(result.Retour.Item2.TypeDeDrive, result.Retour.Item1.TypeToken);
    // CallAndWait is used for both async calls so that the check stays synchronous.
    var retourSetToken = ThreadingHelper.CallAndWait(() => driveHelper.AuthentifierAsync(result.Retour.Item1, false, result.Retour.Item2, false, _configuration));
    if (!retourSetToken.IsOperationReussie)
    {
      IsRespected = false;
      Description = retourSetToken.MessageErreur;
      return;
    }

    var fichier = _fichierVerifiable.Fichier;
    var retourIsFichierExiste = ThreadingHelper.CallAndWait(() => driveHelper.IsFichierExisteAsync(fichier));
    IsRespected = retourIsFichierExiste.Retour;
    // On failure, the message shows the path rather than any error from the helper.
    Description = IsRespected ? string.Empty : string.Format(Traduction.rs_FichierNexistePas, path.GetPath(false));
  }

  private void AUtiliserLeServeur(MyPath path)
  {
    var retour = _persistanceClient.IsFichierExiste(_relatifTemporaire, path.GetPath(false), _emplacementFichier, _identifiantConnexion);
    IsRespected = retour.IsOperationReussie;
    // As in the consolidation rule, the server message is taken even when the file exists.
    Description = retour.MessageErreur;
  }

  private void AUtiliserLeDesktop(MyPath path)
  {
    var retour = IsExisteFichierDesktop(path);
    IsRespected = retour.IsOperationReussie;
    Description = IsRespected ? string.Empty : retour.MessageErreur;
  }

  private RetourAvecErreur IsExisteFichierDesktop(MyPath path)
  {
    if (FileHelper.IsFichierExiste(path.GetPath(false)))
    {
      return RetourAvecErreur.OperationReussie;
    }

    return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, path.GetPath(false)), null, false);
  }

  #endregion
}
