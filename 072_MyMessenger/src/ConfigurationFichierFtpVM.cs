/*
 * Lets the user pick a file or folder on an FTP server for a diffused file configuration. The base
 * is fixed to the FTP diffusion type. The selection command opens an explorer window rooted at "/"
 * on the stored server, then splits the chosen path into a folder and a file name before passing
 * both to AffecterChemin.
 */
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele;

internal sealed class ConfigurationFichierFtpVM : ConfigurationFichierDiffusedBaseVM
{
  private readonly ServeurFTP _Serveur;

  public ConfigurationFichierFtpVM(
    FichierDiffusedVM fichierDiffusedVM,
    Projet projet,
    ServeurFTP serveur,
    bool isFichierRapport,
    DiffusionReseauLocalVM diffusionVM,
    UndoRedoManager redoManager,
    SourceProjetClient source)
    : base(fichierDiffusedVM, projet, EnumTypeDiffusion.ServeurFTP, isFichierRapport, diffusionVM, redoManager, source, false, string.Empty, null)
  {
    _Serveur = serveur;
  }

  protected override void SelectionneFichierExecute(bool isFichierRapport)
  {
    FtpExplorateurVM vueModel = new FtpExplorateurVM(_Serveur, _Configuration, new MyPath(default(EnumIdentificationFichier), "/"), _Source.Nom);

    // The path is read only when ShowWindow returns true; otherwise nothing changes.
    if (WindowManager.ShowWindow(new FormExplorateur(vueModel), vueModel, true, true))
    {
      string path = vueModel.PathFichier;
      // A path with an extension counts as a file and is split into its folder, which must end in
      // "/", and its name. Any other path counts as a folder, with an empty file name.
      if (System.IO.Path.HasExtension(path))
      {
        string racine = PathHelper.GetNomDossier(path);
        string fichier = PathHelper.GetNomFichier(path, false);
        racine = racine.InsureSeparatorFinal("/");

        AffecterChemin(isFichierRapport, racine, fichier);
      }
      else
      {
        path = path.InsureSeparatorFinal("/");
        AffecterChemin(isFichierRapport, path, string.Empty);
      }
    }

  }
}
