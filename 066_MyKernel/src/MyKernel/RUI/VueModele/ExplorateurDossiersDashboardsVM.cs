/*
 * Folder picker for dashboards stored on the server. Each listing asks the project's persistence
 * for the dashboard folders under the current path, using the project's connection identifier.
 * Because the filter is DossiersUniquement, any file entry returned is hidden by the base view.
 */
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    public sealed class ExplorateurDossiersDashboardsVM : ExplorateurBaseVM
    {
        private readonly SourceProjetClient _Source;

        public ExplorateurDossiersDashboardsVM(SourceProjetClient source, MyPath path) : base(path, EnumTypeFiltre.DossiersUniquement)
        {
            _Source = source;
            _Titre = Traduction.rs_Explorateur;
            ListDirectory(path);
        }

        public override string LibelleCheminAcces => Traduction.rs_CheminAcces;

        protected override void GenererListeFichierAsync(MyPath chemin)
        {
            // on execute zalralin serveur 2 persistances pour les fichiers : l'une est le partage reseau, l'autre la base de données
            var vRetour = _Source.PersistanceProjet.GetPersistance().ListerDossiersDashboards(_Source.PersistanceProjet.Projet.IdentifiantConnexion, chemin.GetPath());
            // The listing runs synchronously despite the method's name. On failure the error is
            // shown and the list keeps only the ".." entry added by ListDirectory. On success each
            // returned group is loaded into a FichierExplorateur with
            // EnumEnregistrerArgs.DerniereVersion.
            if (!vRetour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(vRetour, string.Empty);
                return;
            }

            foreach (var vGroupePersistantBinaire in vRetour.Retour)
            {
                var vFichierExplorateur = new FichierExplorateur();
                vFichierExplorateur.Charger(vGroupePersistantBinaire.ToGroupePersistantDico(), EnumEnregistrerArgs.DerniereVersion);

                ListeFichier.Add(new FichierExplorateurVM(vFichierExplorateur, Selecteur));
            }
        }
    }
}
