/*
 * Extends preference persistence with project-side configuration storage: importing and exporting
 * sources, provider and model-complement files, OAuth tokens, server account and project lists,
 * CLI authentication and the local server. Three loaders return collections of V2 source groups.
 * Three boolean checks sit beside them and tell whether migrations of local sources, server
 * projects or account sources are due.
 */
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using System.Collections.Generic;

namespace MyKernel.BI.PersistanceConfiguration.Interface
{
    public interface IPersistanceConfigurationProjet : IPersistanceConfigurationPreference
    {
        /// <summary>
        /// On success returns a triple: a main group, a string and a list of further groups. The
        /// flag selects import into the local source.
        /// </summary>
        RetourAvecErreur<System.Tuple<MyPersistance.FW.Persistance.Classe.GroupePersistantDico,string, List<MyPersistance.FW.Persistance.Classe.GroupePersistantDico>>> ImporterSource(string nomFichierPersistance, string pathFichier, bool isImportDansSourceLocale);

        RetourAvecErreur<GroupePersistantDico> ChargerProvider(string nomDossier);

        /// <summary>
        /// Model complements are addressed by source folder and file name, while
        /// SupprimerDossierComplementModele takes only the source folder.
        /// </summary>
        RetourAvecErreur<GroupePersistantDico> ChargerComplementModele(string nomDossierSource, string nomFichier);

        RetourAvecErreur EnregistrerTokenOAuth(GroupePersistantDico configuration, string nomFichierSource);

        RetourAvecErreur EnregistrerComplementModele(GroupePersistantDico complementModele, string nomDossierSource, string nomFichier);

        RetourAvecErreur SupprimerDossierComplementModele(string nomDossierSource);

        RetourAvecErreur ExporterSource(GroupePersistantDico source, string filePath, string nomFichierPersistance, bool isInclureFichierSource, string cheminFichierSource);

        RetourAvecErreur<GroupePersistantDico> ChargerServeursComptes();

        RetourAvecErreur EnregistrerServeursComptes(GroupePersistantDico groupe);
        
        RetourAvecErreur<GroupePersistantDico> ChargerServeursProjets();

        RetourAvecErreur EnregistrerServeursProjets(GroupePersistantDico groupe);

        /// <summary>
        /// CLI authentication is saved, loaded and removed by these three methods.
        /// </summary>
        RetourAvecErreur EnregistrerAuthentificationPourCli(GroupePersistantDico groupe);

        RetourAvecErreur<GroupePersistantDico> ChargerAuthentificationPourCLI();

        RetourAvecErreur SupprimerLoginPourCli();

        /// <summary>
        /// Charge le fichier contenant le serveur local.
        /// Ce fichier est propre à la localisation de l'application : il n'est pas interchangeable.
        /// </summary>
        /// <returns></returns>
        RetourAvecErreur<GroupePersistantDico> ChargerServeurLocal();

        /// <summary>
        /// Enregistre les informations du serveur local utilisé par l'utilisateur sur le poste local.
        /// </summary>
        /// <param name="groupe"></param>
        /// <returns></returns>
        RetourAvecErreur EnregistrerServeurLocal(GroupePersistantDico groupe);
        
        RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerSourceV2ProjetClient();
        RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerSourceV2CompteClient();
        RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerSourceV2LocalClient();
        /// <summary>
        /// These return plain booleans with no error result, unlike the loaders above.
        /// </summary>
        bool MigrationSourcesLocalesAEffectuer();
        bool MigrationServeurProjetAEffectuer();
        bool MigrationSourceCompteAEffectuer();
    }
}
