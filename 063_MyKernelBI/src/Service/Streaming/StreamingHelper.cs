using System;
using System.IO;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Streaming.Interface;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Streaming
{
    public sealed class StreamingHelper : IStreamingSimple
    {
        private readonly ConfigurationMySystemLocal _configuration;

        public StreamingHelper(ConfigurationMySystemLocal configuration)
        {
            _configuration = configuration;
        }

        public void Initialiser(string nomProjet)
        {
            //nothing
        }

        public string GetVersion()
        {
            return Editeur.VersionComplete;
        }

        public RetourAvecErreur Fermer()
        {
            return RetourAvecErreur.OperationReussie;
        }

        public string Hello(string parametre)
        {
            return ST.rs_OnDitBonjourA + parametre;
        }

        public async Task<MyMessageRetour> EnvoyerFichier(MyStreamMessage fichier)
        {
            try
            {
                string dossier = PathHelper.Combiner(GetDossier(_configuration, fichier.Emplacement), fichier.NomDossier);
                if (!DirectoryHelper.IsDossierExiste(dossier))
                    DirectoryHelper.CreerDossier(dossier);

                string nomFichierCible = PathHelper.Combiner(dossier, fichier.NomFichier);
                if (FileHelper.IsFichierExiste(nomFichierCible))
                    FileHelper.SupprimerFichier(nomFichierCible);

                using (Stream stream = FileHelper.OuvrirFichierEcriture(nomFichierCible))
                    StreamHelper.CopyStream(fichier.Stream, stream);

                return new MyMessageRetour(fichier.NomFichier, nomFichierCible);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyMessageRetour(ex, true);
            }
        }

        public IRetourAvecErreur DupliquerRepertoire(string nomDossierSource, string nomDossierDestination, EnumEmplacementFichier emplacement)
        {
            try
            {
                string dossierDestination = PathHelper.Combiner(
                    GetDossier(_configuration, emplacement),
                    nomDossierDestination);

                if (!DirectoryHelper.IsDossierExiste(dossierDestination))
                    DirectoryHelper.CreerDossier(dossierDestination);

                string dossierSource = PathHelper.Combiner(
                    GetDossier(_configuration, emplacement),
                    nomDossierSource);

                foreach (string nomFichierSource in DirectoryHelper.EnumererFichiers(dossierSource, true))
                    FileHelper.CopierFichier(nomFichierSource,
                        PathHelper.Combiner(dossierDestination, PathHelper.GetNomFichier(nomFichierSource, true)), true);

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        public async Task<MyMessageRetour> DiffuserFichier(InfoFichierDiffused fichierDiffused)
        {
            try
            {
                IdentifiantConnexion identifiant = new IdentifiantConnexion();
                identifiant.Charger(fichierDiffused.GbIdentifiant.ToGroupePersistantDico());

#if DIFFUSION_PAR_DOSSIERS
                return new MyMessageRetour(Impersonator.Impersonner(() => DupliquerRepertoire(fichierDiffused.NomDossierSource,
                        fichierDiffused.NomDossierDestination,
                        fichierDiffused.Emplacement), identifiant).Invoke());
#else
                return new MyMessageRetour(Impersonator.Impersonner((Func<IRetourAvecErreur>)(() => EcrireFichierDiffused(fichierDiffused)), identifiant).Invoke());
#endif
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyMessageRetour(ex, true);
            }
        }

        /// <summary>The sent file written to its destination; a file already there is first moved to PathDeplacement when one is given.</summary>
        private static IRetourAvecErreur EcrireFichierDiffused(InfoFichierDiffused fichierDiffused)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fichierDiffused.PathDestination)!);
            if (!string.IsNullOrEmpty(fichierDiffused.PathDeplacement) && File.Exists(fichierDiffused.PathDestination))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fichierDiffused.PathDeplacement)!);
                File.Move(fichierDiffused.PathDestination, fichierDiffused.PathDeplacement, true);
            }

            using (FileStream sortie = File.Create(fichierDiffused.PathDestination))
            {
                fichierDiffused.Fichier.Position = 0;
                fichierDiffused.Fichier.CopyTo(sortie);
            }

            return new MyMessageRetour(Path.GetFileName(fichierDiffused.PathDestination), fichierDiffused.PathDestination);
        }

        public void SupprimerFichier(string nomDossier, string nomFichier, EnumEmplacementFichier emplacement)
        {
            if (PathHelper.IsCheminAbsolu(nomFichier))
                return;

            string dossier = GetDossier(_configuration, emplacement);
            string nomFichierComplet = PathHelper.Combiner(dossier, nomDossier, nomFichier);

            if (FileHelper.IsFichierExiste(nomFichierComplet))
                FileHelper.SupprimerFichier(nomFichierComplet);
        }

        public Task<MyStreamAvecErreur> RecevoirFichierAvecNom(MyMessageParametre parametre)
        {
            try
            {
                string dossier = PathHelper.Combiner(GetDossier(_configuration, parametre.Emplacement), parametre.NomDossier);
                string nomFichier = PathHelper.Combiner(dossier, parametre.NomFichier);

                if (!FileHelper.IsFichierExiste(nomFichier))
                    nomFichier = PathHelper.Combiner(_configuration.CheminDossierDonnee(), parametre.NomFichier);

                return FileHelper.IsFichierExiste(nomFichier)
                    ? Task.FromResult(new MyStreamAvecErreur(FileHelper.OuvrirFichierLecture(nomFichier)))
                    : Task.FromResult(new MyStreamAvecErreur(string.Format(Traduction.rs_LeFichierXNExistePas, nomFichier)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new MyStreamAvecErreur(ex, true));
            }
        }

        private static string GetDossier(ConfigurationMySystemLocal configurationDao, EnumEmplacementFichier emplacement)
        {
            switch (emplacement)
            {
                case EnumEmplacementFichier.Messenger:
                    return configurationDao.CheminDossierDonneeMessenger();

                case EnumEmplacementFichier.ConfigurationLocale:
                    return configurationDao.CheminDossierDonneeConfigurationFichier();

                default:
                    throw new ArgumentOutOfRangeException(nameof(emplacement));
            }
        }
    }
}
