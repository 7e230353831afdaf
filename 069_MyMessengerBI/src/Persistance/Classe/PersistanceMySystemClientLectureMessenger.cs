using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Classe.MigrationGray;
using MyMessenger.BI.Persistance.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MyKernel.BI.BI.MotCleTranslate;

namespace MyMessenger.BI.Persistance.Classe
{
    /// <summary>
    /// Client-side persistence for the messenger product: every call goes through the inherited
    /// persistence service, and writes that change state pass the session Jeton.
    /// </summary>
    public sealed class PersistanceMySystemClientLectureMessenger : PersistanceMySystemClientProgramation, IPersistanceMySystemClientLectureMessenger
    {
        public PersistanceMySystemClientLectureMessenger(IServicePersistanceMySystemCallBack callBack, ConfigurationMySystemBase configuration, Jeton jeton, bool isInitialiser)
            : base(callBack, configuration, jeton, isInitialiser)
        {
        }

        public static PersistanceMySystemClientLectureMessenger InstancierMessenger(IServicePersistanceMySystemCallBack callBack, ConfigurationMySystemBase configuration, Jeton jeton, bool isInitialiser)
        {
            return new PersistanceMySystemClientLectureMessenger(callBack, configuration, jeton, isInitialiser);
        }

        IPersistanceMySystemSimple IPersistanceMySystemClientLectureMessenger.ServicePersistanceMySystem
        {
            get { return _ServicePersistanceMySystem; }
        }

        /// <summary>
        /// Loads a project in a fixed order and stops at the first failed step, returning that
        /// step's error; later parts stay unloaded in that case.
        /// </summary>
        public IRetourAvecErreur ChargerProjet(ProjetMessenger projet, SourceProjetBase provider)
        {
            IRetourAvecErreur retourAvecErreur = ChargerDiffusions(projet, provider);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }

            retourAvecErreur = InterfacePersistanceMySystemClientLectureMessengerHelper.ChargerServeursFTP(this, projet.ServeursFTP);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }

            retourAvecErreur = InterfacePersistanceMySystemClientLectureMessengerHelper.ChargerProprietesCenter(this, projet);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }

            retourAvecErreur = ChargerEmailErreurParDefaut(projet.EmailErreurParDefaut, EnumProduit.Messenger);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }

            retourAvecErreur = ChargerIdentifiantConnexion(projet.Projet.IdentifiantConnexion);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }

            // Schedules are loaded last, after distributions and FTP servers are in the project.
            retourAvecErreur = base.ChargerProgrammations(projet.Projet, projet, true);
            if (!retourAvecErreur.IsOperationReussie)
            {
                return retourAvecErreur;
            }

            return RetourAvecErreur.OperationReussie;
        }

#if PERSISTANCE_PROJET_MESSENGER
        public IRetourAvecErreur ChargerDiffusion(DiffusionLocal diffusionLocal, Projet projet, PersistanceProjetBase persistanceProjet)
        {
            // Loading is skipped once IsCharged is set, so repeated calls do not reload or
            // overwrite edits in memory.
            if (!diffusionLocal.IsCharged)
            {
                string parentSource = diffusionLocal.GetPathParent();
                // The second argument to the service tells it whether the distribution sits under
                // a parent folder; a null parent path means a top-level entry.
                RetourAvecErreur retourAvecErreur = HeritageHelper.ChargerAvecHeritage(diffusionLocal, (int id) => _ServicePersistanceMySystem.ChargerDiffusion(id, parentSource != null, false), (DiffusionLocal item, GroupePersistantDico groupe) => item.Charger(groupe, EnumEnregistrerArgs.Initialisation, projet, persistanceProjet), true);
                if (!retourAvecErreur.IsOperationReussie)
                {
                    return retourAvecErreur;
                }

                // Set only after a successful load, so a failed attempt is retried on the next
                // call.
                diffusionLocal.IsCharged = true;
            }

            return RetourAvecErreur.OperationReussie;
        }
#endif

        public IRetourAvecErreur EnregistrerDiffusion(DiffusionLocal aEnregistrer)
        {
            // Saves as a modification with 0 passed for the numeric argument and the folder-change
            // flag off.
            return InterfacePersistanceMySystemClientLectureMessengerHelper.EnregistrerDiffusion(this, aEnregistrer, Jeton, 0, false, EnumEnregistrerArgs.Modification);
        }

        public IRetourAvecErreur EnregistrerDossierDiffusion(DiffusionGroupe aEnregistrer)
        {
            return InterfacePersistanceMySystemClientLectureMessengerHelper.EnregistrerDiffusionDossier(this, aEnregistrer, EnumEnregistrerArgs.Modification);
        }

        public IRetourAvecErreur EnregistrerDiffusionExpedition(DiffusionLocal aEnregistrer)
        {
            // Only the dispatch-date group is written, addressed by name and parent path, not the
            // whole distribution.
            GroupePersistantBinaire groupe = aEnregistrer.CreerGroupeDateExpedition().ToGroupePersistantBinaire();
            string parent = aEnregistrer.GetPathParent();
            return _ServicePersistanceMySystem.EnregistrerInfoExpeditionDiffusion(aEnregistrer.Nom, parent, groupe);
        }

        public IRetourAvecErreur RenommerDiffusion(string nomDossier, string ancienNom, string nouveauNom, bool isDossier, string identifiant)
        {
            // The service takes the new name before the old name and the folder, which is the
            // reverse of this method's parameter order.
            return _ServicePersistanceMySystem.RenommerDiffusion(nouveauNom, ancienNom, nomDossier, isDossier, identifiant, Jeton);
        }

        public RetourAvecErreur AjouterDiffusion(DiffusionBase diffusion)
        {
            // The name is added to the group before the distribution writes its own values into
            // it.
            GroupePersistantDico cleV = new GroupePersistantDico(diffusion.Cle);
            cleV.AjouterValeur(diffusion.Nom, "Nom");
            diffusion.Enregistrer(cleV, EnumEnregistrerArgs.Modification);
            // A non-local distribution is sent as a folder; the file type is then only a
            // placeholder value.
            EnumTypeDiffusion eumnTypeDiffusion = default(EnumTypeDiffusion);
            bool isDossier = false;
            if (diffusion is DiffusionLocal diffusionLocal)
            {
                eumnTypeDiffusion = diffusionLocal.Type;
            }
            else
            {
                isDossier = true;
            }
            return _ServicePersistanceMySystem.AjouterDiffusion(eumnTypeDiffusion, isDossier, diffusion.Identifiant, diffusion.Parent?.Identifiant, Jeton, cleV.ToGroupePersistantBinaire());
        }

        public async Task<RetourAvecErreur<List<ClasseurDTO>>> RetrouverAlertes(DiffusionLocal diffusionBase, IdentifiantConnexion identifiant)
        {
            List<ClasseurDTO> listeClasseur = new List<ClasseurDTO>();
            // Only files whose extension equals the XLSX constant are checked; the comparison is
            // case-sensitive, so an upper-case extension is left out.
            List<FichierDiffused> listeFichierFichierDiffusedXLSX = diffusionBase.ListeFichierDiffused.Where(s => Path.GetExtension(s.Source) == MyKernel.BI.Helper.FichierExcelHelper.EXTENSION_XLSX).ToList();
            // With no matching workbook the service is not called and an empty list comes back.
            if (listeFichierFichierDiffusedXLSX.Any())
            {
                RetourAvecErreur<List<ClasseurDTO>> retourAvecErreurClasseur = await _ServicePersistanceMySystem.RetrouverAlertesAsync(diffusionBase.GetNomDossierDiffusionUnique(), listeFichierFichierDiffusedXLSX.Select(s => s.Source!).ToList(), identifiant.Enregistrer(EnumEnregistrerArgs.Secondaire));
                // A failed service call is not passed up: the method still succeeds, with the list
                // built so far.
                if (retourAvecErreurClasseur.IsOperationReussie)
                {
                    listeClasseur.AddRange(retourAvecErreurClasseur.Retour);
                }
            }

            return RetourAvecErreurHelper.Create(listeClasseur);
        }

        public async Task<RetourAvecErreur> TesterAlerte(DiffusionLocal diffusionBase, string classeur, string feuille, string cellule, IdentifiantConnexion identifiant)
        {
            return await _ServicePersistanceMySystem.TesterAlerteAsync(diffusionBase.GetNomDossierDiffusionUnique(), classeur, feuille, cellule, identifiant.Enregistrer(EnumEnregistrerArgs.Secondaire));
        }

#if MIGRATION_GRAY
        public RetourAvecErreur<List<DiffusionGrayBase>> ChargerDiffusionsGray(ProjetMessenger projet)
        {
            // The whole tree is enumerated into a list first, so the folder scan is done once
            // before any distribution is loaded.
            List<DiffusionGrayBase> listeDiffusionsGray = LoadGrayDiffusions(((ConfigurationMySystemLocal)_Configuration).CheminDossierDiffusionEssential(), null).ToList();
            foreach (DiffusionGrayBase diffusionGray in listeDiffusionsGray.EnumererDiffusionGray())
            {
                IRetourAvecErreur retourAvecErreur = LoadGrayDiffusion(diffusionGray);
                if (!retourAvecErreur.IsOperationReussie)
                {
                    return new RetourAvecErreur<List<DiffusionGrayBase>>(retourAvecErreur);
                }

                // An FTP destination from the older version becomes a shared server entry, reused
                // when an equal one already exists in the project.
                if (diffusionGray is DiffusionGray diffusionGrayFile && diffusionGrayFile.IsMigrationFTP)
                {
                    // The new name is made unique against the existing servers, with the extension
                    // taken into account.
                    ServeurFTP serveurFTp = new ServeurFTP(NomHelper.NouveauNom(projet.ServeursFTP, diffusionGrayFile.GetNom(), isCheckExtension: true));
                    // Equality is decided by ServeurFTP.Equals. When it matches, the existing
                    // server's identifier is used and its settings are kept.
                    ServeurFTP? serveurNomIdentique = projet.ServeursFTP.Find(serveurFTp.Equals);
                    if (serveurNomIdentique == null)
                    {
                        // The server is added to the project before its settings are copied; both
                        // refer to the same object.
                        projet.ServeursFTP.Add(serveurFTp);
                        diffusionGrayFile.IdServeurFTp = serveurFTp.Identifiant;
                        serveurFTp.Hote = diffusionGrayFile.HoteServeurFTp;
                        serveurFTp.Port = diffusionGrayFile.PortServeurFTp;
                        serveurFTp.Login = diffusionGrayFile.LoginServeurFTp;
                        serveurFTp.MotDePasseCrypyed = diffusionGrayFile.MotDePasseCrypyedServeurFTp;
                        serveurFTp.ModeTransfert = diffusionGrayFile.ModeTransfertServeurFTp;
                    }
                    else
                    {
                        diffusionGrayFile.IdServeurFTp = serveurNomIdentique.Identifiant;
                    }
                }
            }

            // The SMTP result is not checked, so the list is returned even if loading the SMTP
            // settings fails.
            IRetourAvecErreur retourAvecErreurServeurSmtp = LoadGraySmtpServer(projet.Projet.ServeurSMTP);
            return RetourAvecErreurHelper.Create(listeDiffusionsGray);
        }

        /// <summary>
        /// Lazy depth-first walk: files in a folder come before its subfolders, and each folder
        /// entry comes before its contents. A null or empty path gives nothing.
        /// </summary>
        private static IEnumerable<DiffusionGrayBase> LoadGrayDiffusions(string? path, DiffusionGroupeGray? parent)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // The folder is created if it is missing, so enumerating it does not fail on a
                // fresh install.
                path = PathHelper.CombinerEtCreer(path);
                IEnumerable<string> pathFiles = Directory.EnumerateFiles(path).Where(item => DiffusionGrayBaseHelper.GetListeExtensions().Contains(Path.GetExtension(item)));
                foreach (string paths in pathFiles)
                {
                    // Entries the helper cannot turn into a distribution are skipped without an
                    // error.
                    if (Convert.ToBoolean(DiffusionGrayBaseHelper.CreateDiffusionWithPath(parent, paths, out DiffusionGrayBase? diffusionGray)) && diffusionGray is not null)
                    {
                        yield return diffusionGray;
                    }
                }

                IEnumerable<string> pathDossier = Directory.EnumerateDirectories(path);
                foreach (string paths in pathDossier)
                {
                    if (Convert.ToBoolean(DiffusionGrayBaseHelper.CreateDiffusionWithPath(parent, paths, out DiffusionGrayBase? diffusionGray)) && diffusionGray is not null)
                    {
                        yield return diffusionGray;
                        // Only folder-type entries are descended into, with that entry as parent
                        // of the children.
                        if (diffusionGray is DiffusionGroupeGray diffusionGroupe)
                        {
                            foreach (DiffusionGrayBase diffusionGroupeGray2 in LoadGrayDiffusions(paths, diffusionGroupe))
                            {
                                yield return diffusionGroupeGray2;
                            }
                        }
                    }
                }
            }
        }

        private IRetourAvecErreur LoadGrayDiffusion(DiffusionGrayBase diffusion)
        {
            if (diffusion is DiffusionGray diffusionGray)
            {
                // The path is the parent's name joined to the distribution's own name, so only one
                // folder level is kept, not the full chain.
                string path = string.Empty;
                if (diffusionGray.GetParent() is not null)
                {
                    path = diffusionGray.GetParent()!.GetNom();
                }

                path = PathHelper.Combiner(path, diffusionGray.GetNom());
                RetourAvecErreur<GroupePersistantBinaire> retourAvecErreurGroupeDiffusion = this._ServicePersistanceMySystem.ChargerDiffusionGray(path);
                // The service result is not checked here; its Retour is handed to Charger as it
                // is.
                return diffusionGray.Charger(retourAvecErreurGroupeDiffusion.Retour, EnumEnregistrerArgs.Modification, true);
            }

            // Folder entries need no loading of their own and always succeed.
            return RetourAvecErreur.OperationReussie;
        }
        private IRetourAvecErreur LoadGraySmtpServer(ServeurSMTP serveurSmtp)
        {
            RetourAvecErreur<GroupePersistantBinaire> retourAvecErreurCompteSmtp = this._ServicePersistanceMySystem.ChargerServeurSMTPGray();
            return serveurSmtp.Charger(retourAvecErreurCompteSmtp.Retour, EnumEnregistrerArgs.Modification, true);
        }

        public void MigrerDiffusionsVersPink(ProjetMessenger projet, IEnumerable<DiffusionGrayBase> listeDiffusionGray, Dictionary<DiffusionBase, string> dicoCheminsFichiersDiffusion)
        {
            // Users must be loaded before conversion, since each distribution is built with the
            // user manager.
            base.ChargerUtilisateurs(projet.Projet.GestionUtilisateurs);
            foreach (DiffusionGrayBase diffusionGray in listeDiffusionGray)
            {
                IEnumerable<DiffusionBase> listeDiffusion = diffusionGray.CreateDiffusionEnumerator(null, projet.Projet.GestionUtilisateurs, dicoCheminsFichiersDiffusion);
                projet.Diffusions.AddRange(listeDiffusion);
            }

            // Every local distribution, nested ones included, is saved one by one; save results
            // are not collected.
            foreach (DiffusionLocal diffusion in projet.Diffusions.EnumererDiffusion())
            {
                EnregistrerDiffusion(diffusion);
            }

            // Servers are saved after the distributions that point to them by identifier.
            InterfacePersistanceMySystemClientLectureMessengerHelper.EnregistrerServeursFTP(this, projet);
        }
#endif

        /// <summary>
        /// The lock is taken under this session's Jeton; releasing it goes through
        /// DeverrouillerEmailSiErreur with the same Jeton.
        /// </summary>
        public IRetourAvecErreur VerrouillerEmailSiErreur()
        {
            return _ServicePersistanceMySystem.VerrouillerEmailSiErreurMessenger(Jeton);
        }

        public IRetourAvecErreur DeverrouillerEmailSiErreur()
        {
            return _ServicePersistanceMySystem.DeverrouillerEmailSiErreurMessenger(Jeton);
        }

        /// <summary>
        /// Returns whether the lock is held, together with the holder's Jeton, which may be null.
        /// </summary>
        public RetourAvecErreur<Tuple<bool, Jeton?>> IsEmailSiErreurMessengerVerrouilled()
        {
            return _ServicePersistanceMySystem.IsEmailSiErreurMessengerVerrouilled();
        }

        public RetourAvecErreur EcrireLogExpeditionCSV(LogExpeditionCSV log, bool isAvecBOM)
        {
            return _ServicePersistanceMySystem.EcrireLogExpeditionCSV(log, isAvecBOM);
        }

        public RetourAvecErreur EcrireLogExpeditionErrorCSV(LogDetailErreur log, bool isAvecBOM, string pathSpecial)
        {
            return _ServicePersistanceMySystem.EcrireLogExpeditionErrorCSV(log, isAvecBOM, pathSpecial);
        }

        public RetourAvecErreur<bool> AjouterProgrammeToProgrammation(string nomProgrammation, string idProgramme, string nomProgramme, EnumTypeProgramme type)
        {
            return _ServicePersistanceMySystem.AjouterProgrammeToProgrammation(nomProgrammation, idProgramme, nomProgramme, type, Jeton);
        }

        public RetourAvecErreur<bool> SupprimerProgrammeToProgrammation(string nomProgrammation, string idProgramme, string nomProgramme)
        {
            return _ServicePersistanceMySystem.SupprimerProgrammeToProgrammation(nomProgrammation, idProgramme, nomProgramme, Jeton);
        }

        Jeton IPersistanceMySystemClientLectureMessenger.Jeton 
        { 
            get { return Jeton; } 
        }
    }
}
