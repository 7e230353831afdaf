using System.Linq;
using System.Threading.Tasks;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Interface;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Streaming;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Persistance.Interface;

namespace MyAdministrator.BI.Persistance
{
    /// <summary>Clés des groupes dans lesquels une extension est lue.</summary>
    internal static class DicoCle
    {
        public const string ConfigModeles = "ConfigModeles";
    }

    public partial class PersistanceMySystemClientAdministrator
    {
        /// <summary>
        /// Copie dans l'extension le fichier source d'un modèle fichier à chemin relatif, sous le dossier de données du modèle :
        /// lu dans le dossier de données en local, rapatrié d'abord dans un dossier temporaire depuis un serveur.
        /// Un fichier sur un drive ou à chemin absolu reste où il est.
        /// </summary>
        private async Task<RetourAvecErreur> ExporterFichierSource(ModeleFichier modele, ConfigurationMySystemBase configuration, string identifiantClient)
        {
            if (modele.Configuration.AccesFichier is not AccesLocal accesLocal || accesLocal.IsDrive || !accesLocal.IsCheminFichierRelatif())
                return RetourAvecErreur.OperationReussie;
            string nomFichier = accesLocal.CheminFichier.GetPath(false).GetNomFichier(true);
            string dossier = modele.GetNomDossierDataUnique();
            string path = nomFichier;
            if (configuration is ConfigurationMySystemLocal configLocal)
                path = PathHelper.Combiner(configLocal.CheminDossierDonnee(), dossier, nomFichier);
            else if (configuration is ConfigurationServeur configServeur)
            {
                string pathTemp = PathHelper.Combiner(PathHelper.GetDossierTemporaire(), dossier);
                System.IO.Directory.CreateDirectory(pathTemp);
                path = PathHelper.Combiner(pathTemp, nomFichier);
                if (FileHelper.IsFichierExiste(path))
                    FileHelper.SupprimerFichier(path);
                using StreamingClient streamingClient = new StreamingClient(configServeur, identifiantClient);
                IRetourAvecErreur retour = await streamingClient.RecupererFichier(nomFichier, dossier, path, EnumEmplacementFichier.ConfigurationLocale);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();
            }
            return _ServicePersistanceMySystem.ExporterFichierSource(path, dossier);
        }

        private RetourAvecErreur EnregistrerTableCorrespondance(bool isPrevenirAutreUsers, TableCorrespondance table)
        {
            RetourAvecErreur ret = _ServicePersistanceMySystem.EnregistrerTableCorrespondance(isPrevenirAutreUsers, table.Nom, table.Enregistrer(EnumEnregistrerArgs.EnregistrementTournage),
                ((IPersistableFichier)table).TypeStockageFichier, Jeton);
            table.IsModified = false;
            return ret;
        }

        /// <summary>
        /// Retire du projet et de la persistance les éléments d'une extension qui n'y sont plus : modèles, tableaux de bord,
        /// diffusions, ETL et programmations sont supprimés de la persistance ; groupes et attributs sont retirés du projet,
        /// enregistré ensuite par l'appelant. Avec saveModelManagement, les dossiers publiés sont enregistrés à nouveau.
        /// La première erreur arrête la suppression.
        /// </summary>
        public IRetourAvecErreur SupprimerElementsPlusImported(ExtensionASupprimer extension, ProjetAdministrator projet, SourceProjetClient source, bool saveModelManagement)
        {
            foreach (Modele modele in extension.ListeModelesASupprimed)
            {
                IRetourAvecErreur retour = SupprimerItemProjet(modele, modele.Nom, true);
                if (!retour.IsOperationReussie)
                    return retour;
                (modele.Parent as Dossier)?.Liste.Remove(modele);
            }
            foreach (var dashboard in extension.ListeDashboardASupprimed)
            {
                IRetourAvecErreur retour = this.SupprimerDashboard(dashboard);
                if (!retour.IsOperationReussie)
                    return retour;
            }
            foreach (var diffusion in extension.ListeDiffusionASupprimed)
            {
                IRetourAvecErreur retour = SupprimerDiffusionBase(diffusion);
                if (!retour.IsOperationReussie)
                    return retour;
                projet.ProjetMessenger.Diffusions.Remove(diffusion);
            }
            foreach (var etl in extension.ListeEtlASupprimed)
            {
                IRetourAvecErreur retour = SupprimerETL(etl);
                if (!retour.IsOperationReussie)
                    return retour;
                projet.ProgrammesETLs.Remove(etl);
            }
            foreach (var programmation in extension.ListeProgrammationsASupprimed)
            {
                IRetourAvecErreur retour = SupprimerProgrammation(programmation);
                if (!retour.IsOperationReussie)
                    return retour;
                projet.Programmations.Remove(programmation);
            }
            projet.GestionUtilisateurs.Groupes.RemoveAll(extension.ListeGroupesASupprimed.Contains);
            projet.Attributs.RemoveAll(extension.ListeAttributsASupprimed.Contains);
            return saveModelManagement ? EnregistrerModelManagement(projet.DossierPublies) : RetourAvecErreur.OperationReussie;
        }
    }
}
