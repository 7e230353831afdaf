/*
 * Picker over files in a given server folder, read through the project's persistence with the
 * project's connection identifier. The filter passed by the caller decides which file types are
 * shown, and the first listing is made on construction.
 */
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    public sealed class ExplorateurFichierServeurVM : ExplorateurBaseVM
    {
        private readonly string _DossierServeur;
        private readonly SourceProjetClient _Source;

        public ExplorateurFichierServeurVM(string dossierServeur, SourceProjetClient source, EnumTypeFiltre filtre, MyPath path) : base(path, filtre)
        {
            _DossierServeur = dossierServeur;
            _Source = source;
            _Titre = Traduction.rs_Explorateur;
            ListDirectory(path);
        }

        public override string LibelleCheminAcces => Traduction.rs_CheminAcces;

        protected override void GenererListeFichierAsync(MyPath chemin)
        {
            // on execute zalralin serveur 2 persistances pour les fichiers : l'une est le partage reseau, l'autre la base de données
            var vRetour = _Source.PersistanceProjet.GetPersistance().ListerFichiersServeur(_DossierServeur, _Source.PersistanceProjet.Projet.IdentifiantConnexion, chemin.GetPath());
            // The listing runs synchronously. On failure the error is shown and only the ".."
            // entry remains. Otherwise each returned group is loaded with
            // EnumEnregistrerArgs.DerniereVersion into a FichierExplorateur and added as an entry.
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
