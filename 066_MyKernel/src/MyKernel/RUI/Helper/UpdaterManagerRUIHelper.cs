/*
 * Decides whether to offer a product update when a project server answers with a version, and adds
 * a "new version available" entry to a scrolling banner. HandleUpdatePrompt first checks the
 * version service result. It then asks the updater service for its last version and shows either a
 * blocking Yes/No dialog or an advisory OK/Cancel dialog, launching the update when the user
 * accepts. VerifierNouvelleVersion goes through ObtenirVersionUpdater. That method turns the
 * updater's last version and the running version into System.Version values through
 * ConvertirVersion, NormaliserSegment and ConvertirSegment, and compares them.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Commun;
using MyIdentity.BI.MyEditeur;
using MyKernel.RUI.Commun;
using MyTranslation.FW;
using MyUpdater.FW.Classe;
using MyUpdater.FW.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.Helper
{
  public static partial class UpdaterManagerRUIHelper
  {
    internal static RetourAvecErreurEtWarning HandleUpdatePrompt(string produit, string serveur, string compte, string project, RetourAvecErreurEtWarning<string> versionService)
    {
      var version = versionService.Retour;
      // When the result carries a string equal to the running complete version, the result is
      // returned unchanged and no dialog is shown.
      if (versionService.TryGetRetour(out var avertissement))
      {
        if (avertissement == Editeur.VersionComplete)
        {
          return versionService;
        }
      }

      // A dialog appears only when the updater service answers with a non-null version; otherwise
      // the version result goes back untouched.
      if (UpdaterManagerCLIHelper.GetVersionServiceUpdater().TryGetRetour(out var lastVersion) && lastVersion.Version != null)
      {
        // A result with errors gets the Yes/No dialog; any other result gets the OK/Cancel dialog.
        if (versionService.Resultat == EnumRetour.AvecErreurs)
        {
          // Blocking case: the message asks for the update, so the update runs on Yes.
          if (Prompt.ShowMessageAvecMessageExplicite(string.Format(Traduction.rs_VotreVersionDuProduitNeVousPermetPasDeVousConnecterACeServeurDeProjet0VeuillezMettreAJour, produit, version), null, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.YesNo, null, null, false, null, null, Traduction.rs_ContinuerAvecMaVersion, Traduction.rs_MettreAJour) == EnumDialogResult.Yes)
          {
            var produitUpdater = EditeurRUI.Produit;
            // The update is launched for the current product, with the version read from the
            // service result and the server, account and project of the connection.
            var resultat = UpdaterManagerCLIHelper.LancerMiseAJour(produitUpdater.ToString(), version, produit, serveur, compte, project);
            if (!resultat.IsOperationReussie)
            {
              // Only a failed launch replaces the result. A declined dialog or a successful launch
              // falls through and returns the original version result.
              return new RetourAvecErreurEtWarning(resultat);
            }
          }
        }
        else
        {
          if (Prompt.ShowMessageAvecMessageExplicite(string.Format(Traduction.rs_VotreVersionDuProduitEstDifferenteVersionDuServeurDeProjet0IlEstConseilleDeMaj1, produit, version), null, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.OKCancel, null, null, false, null, null, Traduction.rs_ContinuerAvecMaVersion, Traduction.rs_MettreAJour) == EnumDialogResult.Ok)
          {
            var produitUpdater = EditeurRUI.Produit;
            var resultat = UpdaterManagerCLIHelper.LancerMiseAJour(produitUpdater.ToString(), version, produit, serveur, compte, project);
            if (!resultat.IsOperationReussie)
            {
              return new RetourAvecErreurEtWarning(resultat);
            }

          }
        }
      }
      return versionService;
    }

    /// <summary>
    /// The banner entry is added only when the updater's last version is strictly newer than the
    /// running version and is not empty.
    /// </summary>
    public static void VerifierNouvelleVersion(IBandeauOscillant<string> bandeauOscillantVM)
    {
      if (ObtenirVersionUpdater().TryGetRetour(out var version) && !string.IsNullOrEmpty(version))
      {
        bandeauOscillantVM.AjouterElement(string.Format(Traduction.rs_VersionXDisponible, version));
      }
    }

    /// <summary>
    /// Returns the updater's last version string only when it compares greater; in every other case
    /// it returns an error result with an empty message.
    /// </summary>
    private static RetourAvecErreur<string> ObtenirVersionUpdater()
    {
      if (UpdaterManagerCLIHelper.GetLastVersion(EditeurRUI.Produit.ToString()).TryGetRetour(out var derniereVersion))
      {
        var versionUpdater = ConvertirVersion(derniereVersion.Version);
        var versionCourante = ConvertirVersion(Editeur.VersionComplete);

        // Comparaison des versions
        if (versionUpdater > versionCourante)
        {
          return derniereVersion.Version;
        }
      }
      return RetourAvecErreurHelper.CreateAvecErreur<string>(string.Empty);
    }

    /// <summary>
    /// Example: "2.10.3-rc" splits into "2", "10", "3-rc", which normalize to "2", "10", "3" and
    /// give 2.10.3.0. "3.beta.1" normalizes to "3", "", "1" and gives 3.0.1.0. Segments after the
    /// fourth are ignored.
    /// </summary>
    private static Version ConvertirVersion(string version)
    {
      List<string> segments = version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
          .Select(NormaliserSegment)
          .ToList();
      // A string with a single segment, such as "5", gives 0.0.0.0.
      if (segments.Count < 2)
      {
        return new Version(0, 0, 0, 0);
      }
      return new Version(ConvertirSegment(segments[0]), ConvertirSegment(segments[1]),
        segments.Count > 2 ? ConvertirSegment(segments[2]) : 0,
        segments.Count > 3 ? ConvertirSegment(segments[3]) : 0);
    }

    /// <summary>
    /// Keeps the leading digits of a version segment ("3-beta" gives "3").
    /// </summary>
    private static string NormaliserSegment(string segment) => new string(segment.Trim().TakeWhile(char.IsDigit).ToArray());

    /// <summary>
    /// An empty segment, or digits beyond int range such as "99999999999", become 0, so Version
    /// never receives a negative component.
    /// </summary>
    private static int ConvertirSegment(string segment)
    {
      return (int.TryParse(segment, out var valeur) && valeur >= 0) ? valeur : 0;
    }
  }
}
