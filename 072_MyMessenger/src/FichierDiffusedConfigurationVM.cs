/*
 * View model for configuring a file diffused over a local network; it fixes the diffusion type to
 * ReseauLocal for its base and overrides only file selection. Selection asks the user for a path
 * through a server explorer or a local dialog, splits it into a folder and an optional file name,
 * and passes both to the base's AffecterChemin.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Helpers;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Helper;
using MyMessenger.RUI.VueModele;
using MyTranslation.FW;
using PathHelper = MyFile.Data.Helper.PathHelper;
using MyKernel.RUI.UndoRedo;

internal sealed class FichierDiffusedConfigurationVM(FichierDiffusedVM fichierDiffused, Projet projet, bool isRepertoire, DiffusionReseauLocalVM destination, UndoRedoManager undoRedoManager, SourceProjetClient source) : ConfigurationFichierDiffusedBaseVM(fichierDiffused, projet, MyKernel.BI.BI.MyEnum.EnumTypeDiffusion.ReseauLocal, isRepertoire, destination, undoRedoManager, source)
{
    #region Methodes

    protected override void SelectionneFichierExecute(bool isDossier)
    {
        string destination = null;
        string fichier = null;
        if (IsAfficherExplorateurServeur)
        {
            // The server explorer opens on the project's server destination folder with no filter;
            // cancelling it ends the command without changes.
            var vueModele = new ExplorateurFichierServeurVM(_Projet.DossierDestinationServeur, _Source, ExplorateurBaseVM.EnumTypeFiltre.Tout, new MyPath());
            if (!WindowManager.ShowWindow(new FormExplorateur(vueModele), vueModele, true, true))
            {
                return;
            }
            string chemin = vueModele.PathFichier;
            // The destination starts from the label of the DossierServeur variable, and the chosen
            // path is combined under it.
            destination = MyKernel.BI.BI.MyEnum.EnumVariablesHelper.GetLibelle(MyKernel.BI.BI.MyEnum.EnumVariables.DossierServeur);

            // A path with an extension is treated as a file and split into folder and name; any
            // other path is taken as a folder and appended whole.
            if (System.IO.Path.HasExtension(chemin))
            {
                destination = PathHelper.Combiner(new[] { destination, PathHelper.GetNomDossier(chemin) });
                fichier = PathHelper.GetNomFichier(chemin, false);
            }
            else
            {
                destination = PathHelper.Combiner(new[] { destination, chemin });
            }
        }
        else if (IsAfficherExplorateurClient)
        {
            // isDossier picks a folder dialog or a file dialog; any result other than OK returns
            // without assigning a path.
            if (isDossier)
            {
                if (GalroVik.FW.Classe.Prompt.ShowFolderBrowserDialog(MyTranslation.FW.Traduction.rs_Dossier, out string choixDossier, string.Empty) !=  GalroVik.FW.MyEnum.EnumDialogResult.OK)
                {
                    return;
                }
                destination = choixDossier;
            }
            else
            {
                if (GalroVik.FW.Classe.Prompt.ShowOpenFileDialog(MyTranslation.FW.Traduction.rs_ChoixFichier, string.Empty, string.Empty, false, out string choixFichier, string.Empty) != GalroVik.FW.MyEnum.EnumDialogResult.OK)
                {
                    return;
                }
                destination = PathHelper.GetNomDossier(choixFichier);
                fichier = PathHelper.GetNomFichier(choixFichier, true);
            }
        }
        // The folder gets a trailing separator before assignment, whichever branch produced it.
        destination = GalroVik.FW.Helper.InsureSeparatorFinalHelper.InsureSeparatorFinal(destination);
        AffecterChemin(isDossier, destination, fichier);
    }
    #endregion Methodes
}
