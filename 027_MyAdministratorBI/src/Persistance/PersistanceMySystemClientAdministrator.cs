using MyAdministrator.BI.MyEnum;
using MyTableur.FW.FW.MyEnum;
using MyAdministrator.BI.Classe;
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Interface;
using VelmeRex.BI.Persistance.Interface;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Exceptions;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyManager.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.Interface;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Persistance.MyParam;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Streaming;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Helper;
using MyMessenger.BI.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistanceCenter.Interface;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MyAdministrator.BI.Persistance
{
    public partial class PersistanceMySystemClientAdministrator : PersistanceMySystemClientLectureEcriture, IPersistanceMySystemClientLectureMessenger, IPersistanceMySystemDashboard
    {
        private SourceProjetClient? sourceProjetChargement;
        private IPersistanceCenter persistanceCenter;

        public PersistanceMySystemClientAdministrator(IServicePersistanceMySystemCallBack callBack, ConfigurationMySystemBase configuration, Jeton jeton, bool isInitialiser)
            : base(callBack, configuration, jeton, isInitialiser)
        {
        }

        #region Persistance

        #region Fichier

        public void FabriquerPersistanceDiffusion(ConfigurationServeur configServeur, string nomProjet)
        {
            persistanceCenter = MyPersistanceCenter.Interface.FabriquePersistanceCenter.Fabriquer(configServeur, nomProjet);
        }

        public static PersistanceMySystemClientAdministrator InstancierAdministrator(IServicePersistanceMySystemCallBack callBack, ConfigurationMySystemBase configuration, Jeton jeton, bool isInitialiser)
        {
            return new PersistanceMySystemClientAdministrator(callBack, configuration, jeton, isInitialiser);
        }
        public IPersistanceMySystemSimple ServicePersistanceMySystem => _ServicePersistanceMySystem;

        public RetourAvecErreur NotifierServeurSMTP(ServeurSMTP serveurSMTP)
        {
            return _ServicePersistanceMySystem.NotifierServeurSMTP(MyPersistance.FW.Persistance.Interface.EnregistrableHelper.Enregistrer(serveurSMTP));
        }
        public IRetourAvecErreur ChargerDashboards(ProjetPage projet, SourceProjetClient source)
        {

            PersistanceMySystemClientAdministrator persistanceDash = (PersistanceMySystemClientAdministrator)source.PersistanceProjet.GetPersistance();
            ManagerProjetBuilderPourPage managerProjetBuilder = new ManagerProjetBuilderPourPage(EnumProduit.Center,source,false);
            return InterfacePersistanceMySystemClientDashboardHelper.ChargerProjetPage(persistanceDash, projet, managerProjetBuilder);
        }
        #endregion Fichier
        #region Chargement

        /// <summary>
        /// Writes the chosen elements of an extension into a new SQL file at destination.
        /// Connection settings are stripped unless they are to be exported, every element is tagged
        /// with the extension name and lock state, and a commercial licence adds the encrypted
        /// product key, contact and version. The first failing step returns its error; the file is
        /// always finalised.
        /// </summary>
        public static async Task<RetourAvecErreur> ExporterProjetExtension(string destination, ProjetExtension ProjetExtensionExporte, IReadOnlyCollection<DossierPublied>? dossiersPublies, bool verrouillageExport, EnumProduit produit, SourceProjetClient sourceProjetChargement, IPersistanceMySystemServiceContractCallBack callBack, string nomUserLogue)
        {
            bool isExporterParams = ProjetExtensionExporte.IsExporterParamsConnexion;
            bool isLicenceCommercial = ProjetExtensionExporte.Type == EnumTypeExportExtension.Commercial;
            string cleProduit = ProjetExtensionExporte.CleProduit ?? string.Empty;
            string nom = ProjetExtensionExporte.Nom ?? string.Empty;
            string contact = ProjetExtensionExporte.Contact ?? string.Empty;
            string description = ProjetExtensionExporte.Description ?? string.Empty;
            string version = ProjetExtensionExporte.Version ?? string.Empty;
            ConfigurationMySystemLocal configurationMySystemLocal = new ConfigurationMySystemLocal(destination, produit)
            {
                StockageMySystem = EnumStockageMySystem.Zip
            };
            using RetourAvecErreurDisposable<PersistanceMySystemClientLecture> result = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(callBack, configurationMySystemLocal, produit, nomUserLogue,
                                                                                                                                                configurationMySystemLocal.NomProjet);
            if (!result.IsOperationReussie)
                return result.ToRetourAvecErreur();

            PersistanceMySystemClientAdministrator persistanceAdministrator = (PersistanceMySystemClientAdministrator)result.Retour!;

            try
            {

                // Connection parameters are cleared on the exported objects themselves, so the
                // caller's models lose them too. ToList takes a snapshot before the tree is
                // changed.
                if (!isExporterParams)
                {
                    foreach (var connexion in ProjetExtensionExporte.ListeModeles.EnumererArbreConnexionBaseDeDonnee().ToList())
                        connexion.NettoyerPourExportSansParametresDeConnexion();
                    foreach (var connexion in ProjetExtensionExporte.ListeModeles.EnumererArbreConnexionWebService().ToList())
                        connexion.NettoyerPourExportSansParametresDeConnexion();

                }


                List<InfoExtension> infoExtensions = [.. ProjetExtensionExporte.ListeModeles.EnumererArbreItemProjet().Select(x => x.InfoExtension)];
                infoExtensions.AddRange(ProjetExtensionExporte.ListeDashboards.EnumererDashboardBase().Select(x => x.InfoExtension));
                infoExtensions.AddRange(ProjetExtensionExporte.ListeDiffusions.EnumererDiffusionBase().Select(x => x.InfoExtension));
                infoExtensions.AddRange(ProjetExtensionExporte.ListeETL.Select(x => x.InfoExtension));
                infoExtensions.AddRange(ProjetExtensionExporte.ListeProgrammations.Select(x => x.InfoExtension));
                infoExtensions.AddRange(ProjetExtensionExporte.ListeAttributs.Select(x => x.InfoExtension));
                infoExtensions.AddRange(ProjetExtensionExporte.UtilisateurGroupes.Select(x => x.InfoExtension));
                foreach (var item in infoExtensions)
                {
                    // Uses OR, so an element already locked stays locked even when the export is
                    // not locked.
                    item.IsVerrouilled |= verrouillageExport;
                    item.NomExtension = nom;
                }
                if (isLicenceCommercial)
                    foreach (var item in infoExtensions)
                    {
                        item.IsLicenceCommerciale = true;
                        // The same encrypted key is written to every element of the extension.
                        item.CleProduitCommericalCrypted = MyDES.Crypter(cleProduit, null!);
                        item.CoordonneesContactExtension = contact;
                        item.Version = version;
                    }

                // An existing file at destination is deleted first, so each export starts from an
                // empty file.
                if (FileHelper.IsFichierExiste(destination))
                    FileHelper.SupprimerFichier(destination);

                IRetourAvecErreur retour = persistanceAdministrator.InitialiserFichier(destination, false);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();

                foreach (var dash in ProjetExtensionExporte.ListeDashboards)
                {
                    retour = persistanceAdministrator.EnregistrerDashboardBase(dash, true, EnumEnregistrerArgs.ExportExtension);
                    if (!retour.IsOperationReussie)
                        return retour.ToRetourAvecErreur();
                }

                foreach (var div in ProjetExtensionExporte.ListeDiffusions)
                {
                    retour = persistanceAdministrator.EnregistrerDiffusionBase(div, true, EnumEnregistrerArgs.ExportExtension);
                    if (!retour.IsOperationReussie)
                        return retour.ToRetourAvecErreur();
                }

                foreach (var item in ProjetExtensionExporte.ListeModeles)
                {
                    retour = persistanceAdministrator.EnregistrerItemProjet(item, true, true, EnumEnregistrerArgs.ExportExtension);
                    if (!retour.IsOperationReussie)
                        return retour.ToRetourAvecErreur();
                }

                // File-based models also copy their source files into the extension, taken from
                // the loaded project's configuration.
                foreach (var modele in ProjetExtensionExporte.ListeModeles.EnumererArbreOfType<ModeleFichier>())
                {
                    retour = await persistanceAdministrator.ExporterFichierSource(modele, sourceProjetChargement.Configuration, sourceProjetChargement.Nom);
                    if (!retour.IsOperationReussie)
                        return retour.ToRetourAvecErreur();
                }

                // Each file's result is checked; a failed file copy stops the export.
                foreach (var div in ProjetExtensionExporte.ListeDiffusions.EnumererDiffusion())
                    foreach (var fichierDiffused in div.ListeFichierDiffused)
                    {
                        retour = await persistanceAdministrator.ExporterFichierDiffused(div.GetNomDossierDiffusionUnique(), fichierDiffused, sourceProjetChargement.Configuration, sourceProjetChargement.Nom);
                        if (!retour.IsOperationReussie)
                            return retour.ToRetourAvecErreur();
                    }

                foreach (var tableCor in ProjetExtensionExporte.ListeTablesCorrespondances)
                {
                    // Correspondence tables are loaded from the source project before writing,
                    // because the export list may hold only their headers.
                    retour = sourceProjetChargement.PersistanceProjet.GetPersistance().ChargerTableCorrespondance(tableCor, null);
                    if (!retour.IsOperationReussie)
                        return retour.ToRetourAvecErreur();
                    retour = persistanceAdministrator.EnregistrerTableCorrespondance(false, tableCor);
                    if (!retour.IsOperationReussie)
                        return retour.ToRetourAvecErreur();
                }

                foreach (var attribut in ProjetExtensionExporte.ListeAttributs)
                {
                    retour = persistanceAdministrator.AjouterAttribut(attribut, 0);
                    if (!retour.IsOperationReussie)
                        return retour.ToRetourAvecErreur();
                }

                retour = persistanceAdministrator.EnregistrerModelManagement(dossiersPublies);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();

                if (ProjetExtensionExporte.UtilisateurGroupes.Any())
                {
                    GestionUtilisateurs gestionUtilisateurs = new GestionUtilisateurs();
                    foreach (var Groupe in ProjetExtensionExporte.UtilisateurGroupes)
                    {
                        // Users are removed from each group so that only the group definition goes
                        // into the extension.
                        Groupe.Utilisateurs.Clear();

                        var Attribut = ProjetExtensionExporte.ListeAttributs.FirstOrDefault(x => x.Nom == Groupe.Identifiant);
                        if (Attribut != null)
                        {
                            Groupe.Attributs.First(x => x.Key.Nom == Groupe.Identifiant).Key.SetInfoExtension(Attribut.InfoExtension);
                        }

                        gestionUtilisateurs.Groupes.Add(Groupe);
                    }
                    if (gestionUtilisateurs.Groupes.Any())
                    {
                        gestionUtilisateurs.IsExportVerrouilled = verrouillageExport;
                        retour = persistanceAdministrator.EnregistrerUtilisateurs(gestionUtilisateurs, true, false);
                        if (!retour.IsOperationReussie)
                            return retour.ToRetourAvecErreur();
                    }
                }

                if (ProjetExtensionExporte.ListeProgrammations.Any())
                {
                    List<IRetourAvecErreur> listeErreurProgrammations = [];
                    foreach (var item in ProjetExtensionExporte.ListeProgrammations)
                    {
                        // Schedules are written as clones, with file-model programmes removed, so
                        // the caller's schedules keep their programmes.
                        Programmation prog = item.Cloner();
                        prog.Programmes.RemoveAll(x => x.IsModeleFichier());
                        listeErreurProgrammations.Add(persistanceAdministrator.AjouterProgrammation(prog, 0));
                    }
                    // All schedules are attempted before reporting; every failure detail is
                    // joined, one per line.
                    if (listeErreurProgrammations.Any(x => !x.IsOperationReussie))
                        return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_UneErreurProduiteLorsDeLaCreationDeVotreExtension,
                                                string.Join(Environment.NewLine, listeErreurProgrammations.Select(x => x.DetailErreur)));
                }

                if (ProjetExtensionExporte.ListeETL.Any())
                {
                    var ModelesImportes = ProjetExtensionExporte.ListeModeles.EnumererArbreModele().Select(x => x.Nom).ToList();
                    List<IRetourAvecErreur> listeErreur = [];
                    foreach (var item in ProjetExtensionExporte.ListeETL)
                    {
                        // When the extension contains models, each job keeps only the models
                        // present in it. With no models at all, the job lists are left as they
                        // are.
                        if (ModelesImportes.Any())
                        {
                            // This edits the job objects in the caller's list, not copies.
                            item.ModelesACharger.RemoveAll(y => !ModelesImportes.Contains(y));
                            item.ModelesAEnlever.RemoveAll(y => !ModelesImportes.Contains(y));
                        }
                        listeErreur.Add(persistanceAdministrator.AjouterEtl(item, 0));
                    }
                    if (listeErreur.Any(x => !x.IsOperationReussie))
                    {
                        return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_UneErreurProduiteLorsDeLaCreationDeVotreExtension,
                                                    string.Join(Environment.NewLine, listeErreur.Select(x => x.DetailErreur)));
                    }
                }

                // The extension header is written last, after every element has been stored.
                FichierConfigExtension fichierConfig = new FichierConfigExtension(nom, description, cleProduit, contact, isExporterParams, ProjetExtensionExporte.Type, ProjetExtensionExporte.Version);
                retour = persistanceAdministrator.AjouterFichierExtension(fichierConfig);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
            finally
            {
                // Runs on every path, including early returns and exceptions.
                persistanceAdministrator.FinaliserFichier();
            }
        }

        /// <summary>
        /// Copies one mailing file into the extension. Local configuration: Source is used as a
        /// path when that file exists, otherwise it is read from the mailing data folder under
        /// DossierNom. Server configuration: the file is first downloaded into a temporary folder
        /// named after DossierNom.
        /// </summary>
        private async Task<RetourAvecErreur> ExporterFichierDiffused(string DossierNom, FichierDiffused Fichier, ConfigurationMySystemBase Configuration, string IdentifiantClient)
        {
            string path = Fichier.Source;
            if(Configuration is ConfigurationMySystemLocal configLocal)
            {
                if (!FileHelper.IsFichierExiste(Fichier.Source))
                {
                    path= PathHelper.Combiner(configLocal.CheminDossierDonneeMessenger(),DossierNom,Fichier.Source);
                }
                else
                    path = Fichier.Source;
            }
            else if (Configuration is ConfigurationServeur configServeur)
            {
                string pathTemp = PathHelper.Combiner(PathHelper.GetDossierTemporaire(), DossierNom);
                // CreateDirectory does nothing if the folder already exists.
                System.IO.Directory.CreateDirectory(pathTemp);
                string pathDest = PathHelper.Combiner(pathTemp, Fichier.Source);
                // A leftover temporary copy is removed so the download does not meet an old file.
                if (FileHelper.IsFichierExiste(pathDest))
                    FileHelper.SupprimerFichier(pathDest);
                using StreamingClient streamingClient = new StreamingClient(configServeur, IdentifiantClient);
                IRetourAvecErreur retour = await streamingClient.RecupererFichier(Fichier.Source, DossierNom, pathDest, EnumEmplacementFichier.Messenger);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();
                path = pathDest;
            }
            // A failure of this call is returned to the caller.
            IRetourAvecErreur retourExport = _ServicePersistanceMySystem.ExporterFichierDiffused(path, DossierNom);
            if (!retourExport.IsOperationReussie)
                return retourExport.ToRetourAvecErreur();
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Stores the extension header as a binary group keyed by the header's own key.
        /// </summary>
        private IRetourAvecErreur AjouterFichierExtension(FichierConfigExtension fichierConfigExtension)
        {
            GroupePersistantDico dico = new GroupePersistantDico(fichierConfigExtension.Cle);
            fichierConfigExtension.Enregistrer(dico);
            ;return _ServicePersistanceMySystem.EnregistrerInformationsExtension(dico.ToGroupePersistantBinaire());
        }

        private IRetourAvecErreur AjouterProgrammation(Programmation programmation, int niveau)
        {
            try
            {
                programmation.SetNiveauAEnregistrer(niveau);
                // A locked item, or any pass above level zero, goes to the extension storage so
                // the client's own edits at the base level are not overwritten; an unlocked item
                // at level zero goes to default storage.
                bool isAEcraser = programmation.InfoExtension.IsVerrouilled || (programmation.NiveauHeritageAEnregistrer != 0);
                // The level passed to storage counts down from the item's inheritance depth. For a
                // depth of 3, calls at niveau 0, 1, 2 and 3 store levels 3, 2, 1 and 0.
                int niveauHeritage = niveau <= 0 ? programmation.InfoExtension.Heritage.GetNiveauHeritage() :
                                    programmation.InfoExtension.Heritage.GetNiveauHeritage() - niveau;
                RetourAvecErreur retour = _ServicePersistanceMySystem.EnregistrerProgrammation(programmation.Nom, programmation.Identifiant,
                                            programmation.Enregistrer(), (isAEcraser ? EnumTypeStockageFichier.Binaire : EnumTypeStockageFichier.XML), true, Jeton, niveauHeritage);

                if (!retour.IsOperationReussie)
                    return retour;

                // Recurses once per inheritance level until niveau reaches the depth, so a depth
                // of 0 writes exactly one entry and a depth of 3 writes four.
                if (niveau < programmation.InfoExtension.Heritage.GetNiveauHeritage())
                    return AjouterProgrammation(programmation, niveau + 1);
                else
                    return RetourAvecErreur.OperationReussie;
            }
            finally
            {
                // The saving level is always reset to -1 on exit, even after a failed write or an
                // exception, so the object does not keep a level from this pass.
                programmation.SetNiveauAEnregistrer(-1);
            }
        }

        /// <summary>
        /// Stores a dashboard or folder, recursing into folders. When an identifier filter is
        /// given, any element not in it is skipped as a success. The filter is not passed down the
        /// recursion, so all children of a kept folder are stored.
        /// </summary>
        public IRetourAvecErreur EnregistrerDashboardBase(DashboardBase dashboardBase, bool isEnregistrerAncetre = false,
                EnumEnregistrerArgs args = EnumEnregistrerArgs.ChargementLocal, List<string>? identifiantElementAEnregristrer = null)
        {

            if (identifiantElementAEnregristrer != null && !identifiantElementAEnregristrer.Contains(dashboardBase.Identifiant))
                return RetourAvecErreur.OperationReussie;
            if (dashboardBase is DashboardGroupe dashboardGroupe)
            {
                IRetourAvecErreur retour = InterfacePersistanceMySystemClientDashboardHelper.EnregistrerDashboardDossier(this, dashboardGroupe, 0, isEnregistrerAncetre, args);
                if (!retour.IsOperationReussie)
                    return retour;
                foreach (var item in dashboardGroupe.Liste)
                {
                    retour = EnregistrerDashboardBase(item, isEnregistrerAncetre, args);
                    if (!retour.IsOperationReussie)
                        return retour;
                }
            }
            else if (dashboardBase is Dashboard report)
            {
                // A file store saves the dashboard locally; any other store receives the fully
                // serialised dashboard with its parent path.
                if (_ServicePersistanceMySystem is ServicePersistanceMySystemFichierBase)
                    return InterfacePersistanceMySystemClientDashboardHelper.EnregistrerDashboardLocal(this, report, Jeton, 0, true, isEnregistrerAncetre, args);
                else 
                {
                    ItemPersistantBinaire itemPersistantBinaire = new ItemPersistantBinaire(report.Identifiant, report.Nom, report.GetPathDossierParent(),
                                                                  report.GetParentIdenfiantOuNomComplet(), report.Enregistrer(EnumEnregistrerArgs.EnregistrementCompletDashBoard));
                    IRetourAvecErreur retour = _ServicePersistanceMySystem.EnregistrerDashboardDistant(itemPersistantBinaire, true, Jeton, isEnregistrerAncetre);
                    if (!retour.IsOperationReussie)
                        return retour;
                }
            }
            return RetourAvecErreur.OperationReussie;
        }


        private RetourAvecErreur AjouterEtl(ProgrammeEtl programmeEtl, int niveau)
        {
            try
            {
                programmeEtl.SetNiveauAEnregistrer(niveau);
                // Same storage rule as for schedules: locked or above level zero goes to extension
                // storage.
                bool isAEcraser = programmeEtl.InfoExtension.IsVerrouilled || (programmeEtl.NiveauHeritageAEnregistrer != 0);
                // For a depth of 2, calls at niveau 0, 1 and 2 store levels 2, 1 and 0.
                int niveauHeritage = niveau <= 0 ? programmeEtl.InfoExtension.Heritage.GetNiveauHeritage() :
                                    programmeEtl.InfoExtension.Heritage.GetNiveauHeritage() - niveau;
                RetourAvecErreur retour = _ServicePersistanceMySystem.EnregistrerETL(programmeEtl.Nom, programmeEtl.Identifiant,
                                            programmeEtl.Enregistrer(), (isAEcraser ? EnumTypeStockageFichier.Binaire : EnumTypeStockageFichier.XML), niveauHeritage);
                if (!retour.IsOperationReussie)
                    return retour;

                // One recursive call per inheritance level; the first failing level stops the
                // chain and is returned.
                if (niveau < programmeEtl.InfoExtension.Heritage.GetNiveauHeritage())
                    return AjouterEtl(programmeEtl, niveau + 1);
                else
                    return RetourAvecErreur.OperationReussie;
            }
            finally
            {
                // Always resets the saving level to -1, whatever the outcome.
                programmeEtl.SetNiveauAEnregistrer(-1);
            }
        }

        /// <summary>
        /// Stores a mailing or folder, recursing into folders. The first failing helper or
        /// recursive call is returned.
        /// </summary>
        private IRetourAvecErreur EnregistrerDiffusionBase(DiffusionBase diffusionBase, bool isEnregistrerAncetre = false,
                EnumEnregistrerArgs args = EnumEnregistrerArgs.ChargementLocal, List<string>? identifiantElementAEnregristrer = null)
        {
            if (identifiantElementAEnregristrer != null && !identifiantElementAEnregristrer.Contains(diffusionBase.Identifiant))
                return RetourAvecErreur.OperationReussie;
            if (diffusionBase is DiffusionGroupe diffusionGroupe)
            {
                IRetourAvecErreur retourDossier = InterfacePersistanceMySystemClientLectureMessengerHelper.EnregistrerDiffusionDossier(this, diffusionGroupe, args);
                if (!retourDossier.IsOperationReussie)
                    return retourDossier;
                foreach (var item in diffusionGroupe.Liste)
                {
                    IRetourAvecErreur retour = EnregistrerDiffusionBase(item, isEnregistrerAncetre, args, null);
                    if (!retour.IsOperationReussie)
                        return retour;
                }
            }
            else if (diffusionBase is DiffusionCenterBE diffusion)
            {
                IRetourAvecErreur retourDiffusion = InterfacePersistanceMySystemClientLectureMessengerHelper.EnregistrerDiffusion(this, diffusion, Jeton, 0, isEnregistrerAncetre, args);
                if (!retourDiffusion.IsOperationReussie)
                    return retourDiffusion;
            }
            return RetourAvecErreur.OperationReussie;
        }


        private RetourAvecErreur AjouterAttribut(Attribut attribut, int niveau)
        {
            try
            {
                attribut.SetNiveauAEnregistrer(niveau);
                // Same storage rule as for schedules and data-load jobs.
                bool isAEcraser = attribut.InfoExtension.IsVerrouilled || (attribut.NiveauHeritageAEnregistrer != 0);
                // For a depth of 1, calls at niveau 0 and 1 store levels 1 and 0.
                int niveauHeritage = niveau <= 0 ? attribut.InfoExtension.Heritage.GetNiveauHeritage() :
                                    attribut.InfoExtension.Heritage.GetNiveauHeritage() - niveau;
                RetourAvecErreur retour = _ServicePersistanceMySystem.EnregistrerAttribut(attribut.Nom, attribut.Enregistrer(),
                                            (isAEcraser ? EnumTypeStockageFichier.Binaire : EnumTypeStockageFichier.XML), niveauHeritage);
                if (!retour.IsOperationReussie)
                    return retour;

                // Writes one entry per inheritance level from niveau up to the depth.
                if (niveau < attribut.InfoExtension.Heritage.GetNiveauHeritage())
                    return AjouterAttribut(attribut, niveau + 1);
                else
                    return RetourAvecErreur.OperationReussie;
            }
            finally
            {
                // Always resets the saving level to -1, whatever the outcome.
                attribut.SetNiveauAEnregistrer(-1);
            }
        }

        /// <summary>
        /// Reads an extension file into a ProjetExtension and sets sourceProjetChargement, which
        /// the dashboard, mailing and import steps rely on. The header is optional; every other
        /// section must load or its error is returned. Users are read after models, jobs and
        /// mailings because group rights refer to them.
        /// </summary>
        public IRetourAvecErreur ChargerProjetExtension(SourceProjetClient sourceProjet, out ProjetExtension projetExtension, out List<TableCorrespondance>? tables)
        {
            sourceProjetChargement = sourceProjet;

            projetExtension = new ProjetExtension();
            tables = null;

            // A missing or empty header is not an error; name, key and the other header fields
            // just stay at their defaults.
            if (ChargerFichierConfigExtension().TryGetRetour(out var fichierConfig))
            {
                projetExtension.Nom = fichierConfig.Nom;
                projetExtension.Description = fichierConfig.Description;
                projetExtension.CleProduit = fichierConfig.CleProduit;
                projetExtension.Contact = fichierConfig.CoordonneesContactExtension;
                projetExtension.Type = fichierConfig.Type;
                projetExtension.IsExporterParamsConnexion = fichierConfig.IsExporterParamsConnexion;
                projetExtension.Version = fichierConfig.Version;
            }

            var resModele = ChargerModeles();
            if (!resModele.IsOperationReussie)
                return resModele;
            var modeles = resModele.Retour;
            projetExtension.ListeModeles = modeles.Item1;
            tables = modeles.Item2;

            var resDashboards = ChargerDashboards();
            if (!resDashboards.IsOperationReussie)
                return resDashboards;
            projetExtension.ListeDashboards = resDashboards.Retour;


            var resDiffusions = ChargerDiffusions();
            if (!resDiffusions.TryGetRetour(out var diffusions))
                return resDiffusions;
            projetExtension.ListeDiffusions = diffusions;

            var resEtl = ChargerETL();
            if (!resEtl.TryGetRetour(out var etls))
                return resEtl;
            projetExtension.ListeETL = etls;

            var resProgrammations = ChargerProgrammations();
            if (!resProgrammations.TryGetRetour(out var progs))
                return resProgrammations;
            projetExtension.ListeProgrammations = progs;

            var resUtilisateurs = ChargerUtilisateurs(projetExtension.ListeModeles, projetExtension.ListeETL, projetExtension.ListeDiffusions);
            if (!resUtilisateurs.IsOperationReussie)
                return resUtilisateurs;
            projetExtension.UtilisateurGroupes = resUtilisateurs.Retour;
            var resAttributs = ChargerAttributs();
            if (!resAttributs.IsOperationReussie)
                return resAttributs;
            projetExtension.ListeAttributs = resAttributs.Retour;

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Returns a failure without an error message when the header group is empty.
        /// </summary>
        private RetourAvecErreur<FichierConfigExtension> ChargerFichierConfigExtension()
        {
            RetourAvecErreur<GroupePersistantBinaire> retour = GetFichierConfigExport();
            if (retour.IsOperationReussie)
            {
                if (retour.Retour.IsEmpty())
                    return new RetourAvecErreur<FichierConfigExtension>(null!, false, false);
            }
            else
                return retour.ToRetour<FichierConfigExtension>();
            // This point is reached only when the header was read and is not empty.
            FichierConfigExtension fichierConfigExtension = new FichierConfigExtension();
            GroupePersistantDico dico = retour.Retour.ToGroupePersistantDico();
            fichierConfigExtension.Charger(dico, EnumEnregistrerArgs.ChargementLocal, false);

            return fichierConfigExtension;
        }

        /// <summary>
        /// Requires a file-based store; the casts throw for any other store kind.
        /// </summary>
        private RetourAvecErreur<(List<ItemProjetBase>, List<TableCorrespondance>)> ChargerModeles()
        {

            GroupePersistantDico dico = new GroupePersistantDico(DicoCle.ConfigModeles);
            IRetourAvecErreur retourModeles = ((ServicePersistanceMySystemFichierBase)_ServicePersistanceMySystem).ChargerDossierModele(dico);

            if (!retourModeles.IsOperationReussie)
                return retourModeles.ToRetour<(List<ItemProjetBase>, List<TableCorrespondance>)>();
            IRetourAvecErreur retourTables = ((ServicePersistanceMySystemFichierBase)_ServicePersistanceMySystem).ChargerTablesDeCorrespondance(dico, null);
            if (!retourTables.IsOperationReussie)
                return retourTables.ToRetour<(List<ItemProjetBase>, List<TableCorrespondance>)>();

            Projet projet = new Projet(Jeton.Produit);
            var retourChargement = projet.Charger(dico, EnumEnregistrerArgs.ChargementLocal, false);
            if (!retourChargement.IsOperationReussie)
                return retourChargement.ToRetour<(List<ItemProjetBase>, List<TableCorrespondance>)>();
            // Web-service connections are migrated before the database connections are loaded.
            MigrationConnexionWebService(projet);
            foreach (var con in projet.EnumererArbreConnexionBaseDeDonnee())
            {
                RetourAvecErreur retour = (RetourAvecErreur)ChargerConnexion(con, true, false);
                if (!retour.IsOperationReussie)
                    return retour.ToRetour<(List<ItemProjetBase>, List<TableCorrespondance>)>();

                // Si le dossier contient une connexion dynamique on change le type de connexion du dossier pour fonctionner avec le stockage donnees Logged.
                if (con.Liste.Any(m => m.Identifiant == "DatasConnexionDynamique"))
                    con.ConnexionType = MyDatabase.Interface.MyEnum.EnumConnexion.PourProgramme;
            }

            foreach (var modele in projet.EnumererArbreModele())
            {
                var res = ChargerModeleEtConnexion(modele, false, true);
                // Models read from an extension are always marked as not created by the client,
                // even when loading fails right after.
                modele.InfoExtension.IsCreeParClient = false;
                if (!res.IsOperationReussie)
                    return res.ToRetour<(List<ItemProjetBase>, List<TableCorrespondance>)>();
            }
            foreach (var tableCor in projet.ReadOnlyTablesCorrespondance)
            {
                IRetourAvecErreur retour = ChargerTableCorrespondance(tableCor, null);
                if (!retour.IsOperationReussie)
                    return retour.ToRetour<(List<ItemProjetBase>, List<TableCorrespondance>)>();
            }
            List<ItemProjetBase> modeles1 = projet.Liste.ToList();
            List<TableCorrespondance> tables = projet.ReadOnlyTablesCorrespondance.ToList();

            return (modeles1, tables);
        }


        private RetourAvecErreur<List<DashboardBase>> ChargerDashboards()
        {
            ProjetPage projet = new ProjetPage(Jeton.Produit);
            // Uses sourceProjetChargement, so this must run after ChargerProjetExtension has set
            // it.
            ManagerProjetBuilderPourPage managerProjetBuilder = new ManagerProjetBuilderPourPage(EnumProduit.Center, sourceProjetChargement, true);
            var retour = InterfacePersistanceMySystemClientDashboardHelper.ChargerProjetPage(this, projet, managerProjetBuilder);
            if (!retour.IsOperationReussie)
                return retour.ToRetour<List<DashboardBase>>();
            return projet.Dashboards;
        }

        private RetourAvecErreur<List<DiffusionBase>> ChargerDiffusions()
        {
            ProjetMessenger projetMessenger = new ProjetMessenger(new Projet(Jeton.Produit));

            IRetourAvecErreur retour = ChargerDiffusions(projetMessenger, sourceProjetChargement);
            if (!retour.IsOperationReussie)
                return retour.ToRetour<List<DiffusionBase>>();

            return projetMessenger.Diffusions;
        }

        private RetourAvecErreur<List<ProgrammeEtl>> ChargerETL()
        {
            List<ProgrammeEtl> listeEtl = new List<ProgrammeEtl>();

            IRetourAvecErreur retour = ChargerETLs(listeEtl);
            if (!retour.IsOperationReussie)
                return retour.ToRetour<List<ProgrammeEtl>>();

            return listeEtl;
        }

        private RetourAvecErreur<List<Programmation>> ChargerProgrammations()
        {
            ProjetAdministrator projetAdmin = new ProjetAdministrator(Jeton.Produit);

            var retour = ChargerProgrammations(projetAdmin, projetAdmin, true);
            if (!retour.IsOperationReussie)
                return retour.ToRetour<List<Programmation>>();
            return projetAdmin.Programmations;
        }

        /// <summary>
        /// The loaded models, jobs and mailings are put into a temporary project first, so group
        /// rights can be resolved against them.
        /// </summary>
        private RetourAvecErreur<List<UtilisateurGroupe>> ChargerUtilisateurs(List<ItemProjetBase> modeles, List<ProgrammeEtl> etl, List<DiffusionBase> diffusions)
        {
            ProjetAdministrator projetAdministrator = new ProjetAdministrator(Jeton.Produit);
            projetAdministrator.Liste.AddRange(modeles);
            projetAdministrator.ProgrammesETLs.AddRange(etl);
            projetAdministrator.ProjetMessenger.Diffusions.AddRange(diffusions);


            //gestion des groupes et des filtres, doit etre fait une fois le chargement du projet fini
            IRetourAvecErreur retour = ChargerUtilisateurs(projetAdministrator.GestionUtilisateurs);
            if (!retour.IsOperationReussie)
                return retour.ToRetour<List<UtilisateurGroupe>>();

            projetAdministrator.GestionUtilisateurs.FinirChargementAutorisationsEtl(projetAdministrator);
            projetAdministrator.GestionUtilisateurs.FinirChargementAutorisationsDiffusions(projetAdministrator.ProjetMessenger);
            projetAdministrator.GestionUtilisateurs.ChargerFiltresGroupes();
            // Only locked groups are returned as belonging to the extension; unlocked groups read
            // from the file are dropped.
            return projetAdministrator.GestionUtilisateurs.Groupes.Where(x => x.InfoExtension.IsVerrouilled).ToList();
        }

        private RetourAvecErreur<List<Attribut>> ChargerAttributs()
        {
            List<Attribut> attributs = new List<Attribut>();
            IRetourAvecErreur retour = ChargerAttributs(attributs);
            if (!retour.IsOperationReussie)
                return retour.ToRetour<List<Attribut>>();
            return attributs;
        }

#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// Merges an extension into the client project in a fixed order: groups, models, published
        /// folders, dashboard and mailing contents, dashboard and mailing trees, jobs, group
        /// rights, schedules, attributes, removal of items no longer in the extension, then saving.
        /// Groups come first so later items can find them; jobs are imported before schedules so
        /// schedules can point at the client's jobs.
        /// </summary>
        public IRetourAvecErreur ImporterProjetExtension(PersistanceMySystemClientAdministrator persistZip, SourceProjetClient source, ProjetAdministrator projetClient, ProjetExtension projetExtension, ExtensionASupprimer extensionASupprimer,
                                                        IEnumerable<TableCorrespondance> tableCorrespondancesAImporter, EnumLangue langueParDefaut)
        {
            sourceProjetChargement = source;

            // Any extension type other than the default raises the inheritance level of the
            // client's user management.
            if (projetExtension.Type != default(EnumTypeExportExtension))
                projetClient.GestionUtilisateurs.Heritage.AugmenterHeritage();

            var retour = ImporterUtilisateurGroupes(projetClient, projetExtension.UtilisateurGroupes, langueParDefaut);
            if (!retour.IsOperationReussie)
                return retour.ToRetourAvecErreur();

            var retourAImporter = ImporterItemsProjet(projetClient, projetExtension.ListeModeles, tableCorrespondancesAImporter, langueParDefaut);
            if (!retourAImporter.IsOperationReussie)
                return retourAImporter.ToRetourAvecErreur();

            IRetourAvecErreur retourMig = persistZip.ImporterDossiersPublied(projetClient);
            if (!retourMig.IsOperationReussie)
                return retourMig;

            foreach (var item in projetExtension.ListeDashboards.EnumererDashboards())
            {
                retourMig = InterfacePersistanceMySystemClientDashboardHelper.ChargerDashboard(persistZip, item, false);
                if (!retourMig.IsOperationReussie)
                    return retourMig;
            }

            foreach (DiffusionLocal item in projetExtension.ListeDiffusions.EnumererDiffusion())
            {
                retourMig = InterfacePersistanceMySystemClientLectureMessengerHelper.ChargerDiffusion(persistZip, item, projetClient, source.PersistanceProjet);
                if (!retourMig.IsOperationReussie)
                    return retourMig.ToRetourAvecErreur();
            }
            var retourDash = ImporterDashboards(projetClient.ProjetPage, projetExtension.ListeDashboards, langueParDefaut);
            if (!retourDash.IsOperationReussie)
                return retourDash;

            var retourDiv = ImporterDiffusions(source.UtilisateurLogged, persistZip, projetClient.ProjetMessenger, projetExtension.ListeDiffusions, langueParDefaut);
            if (!retourDiv.IsOperationReussie)
                return retourDiv;
            RetourAvecErreur retourEtl = ImporterETLs(projetClient, projetExtension.ListeETL);
            if (!retourEtl.IsOperationReussie)
                return retourEtl;

            // Rights on jobs or mailings that no longer exist in the client project are removed
            // from the imported groups.
            foreach (var group in projetExtension.UtilisateurGroupes)
            {
                group.FinirChargementAutorisationsEtlEtSupprimerSiElementDisparu(projetClient);
                group.FinirChargementAutorisationsDiffusionsEtSupprimerSiElementDisparu(projetClient);
            }

            // Schedules are read again from the extension file against the client project, not
            // taken from projetExtension, so their programmes resolve to the client's objects.
            var retourProg = persistZip.ChargerProgrammations(projetClient, projetClient, false);
            if (!retourProg.TryGetRetour(out List<Programmation> progs))
                return retourProg.ToRetourAvecErreur();

            RetourAvecErreur retourImportProgrammations = ImporterProgrammations(projetClient, progs);
            if (!retourImportProgrammations.IsOperationReussie)
                return retourImportProgrammations;

            var retourAtt = ImporterAttributs(projetClient, projetExtension.ListeAttributs);
            if (!retourAtt.IsOperationReussie)
                return retourAtt;

            retourMig = SupprimerElementsPlusImported(extensionASupprimer, projetClient, source, false);
            if (!retourMig.IsOperationReussie)
                return retourMig.ToRetourAvecErreur();

            retourMig = EnregistrerProjet(projetClient, false, true);
            if (!retourMig.IsOperationReussie)
                return retourMig.ToRetourAvecErreur();

            //Partie enregistrement static de chacune des parties

            var DashboardsNoms = projetExtension.ListeDashboards.EnumererDashboardBase().Select(x => x.Identifiant).ToList();
            // Only dashboards whose identifier came from the extension are saved again, with their
            // ancestors.
            foreach (var dash in projetClient.ProjetPage.Dashboards.Where(x => DashboardsNoms.Contains(x.Identifiant)))
            {
                retourMig = EnregistrerDashboardBase(dash, true, EnumEnregistrerArgs.EnregistrementCompletDashBoard, DashboardsNoms);
                if (!retourMig.IsOperationReussie)
                    return retourMig.ToRetourAvecErreur();
            }

            var DiffusionsNoms = projetExtension.ListeDiffusions.EnumererDiffusionBase().Select(x => x.Identifiant).ToList();
            foreach (var div in projetClient.ProjetMessenger.Diffusions.Where(x => DiffusionsNoms.Contains(x.Identifiant)))
            {
                retourMig = EnregistrerDiffusionBase(div, true, EnumEnregistrerArgs.ChargementLocal, DiffusionsNoms);
                if (!retourMig.IsOperationReussie)
                    return retourMig.ToRetourAvecErreur();
            }

            var EtlNoms = projetExtension.ListeETL.Select(x => x.Identifiant).ToList();

            foreach (var etl in projetClient.ProgrammesETLs.Where(x => EtlNoms.Contains(x.Identifiant)))
            {
                retourMig = AjouterEtl(etl, 0);
                if (!retourMig.IsOperationReussie)
                    return retourMig;
            }

            var ProgrammationsNoms = projetExtension.ListeProgrammations.Select(x => x.Identifiant).ToList();

            foreach (var prog in projetClient.Programmations.Where(x => ProgrammationsNoms.Contains(x.Identifiant)))
            {
                retourMig = AjouterProgrammation(prog, 0);
                if (!retourMig.IsOperationReussie)
                    return retourMig.ToRetourAvecErreur();
            }

            retourMig = EnregistrerAttributs(projetClient, projetExtension);
            if (!retourMig.IsOperationReussie)
                return retourMig.ToRetourAvecErreur();

            // File models with a relative local path are marked as not loaded, since the path
            // relates to the extension and not to the client's files.
            foreach (ModeleFichier modele in projetClient.EnumererArbreModele().OfType<ModeleFichier>())
            {
                if (modele.Configuration.AccesFichier is AccesLocal accesLocal)
                {
                    if (accesLocal.IsCheminFichierRelatif())
                        modele.IsCharged = false;
                }
            }

            // Users are saved last with overwriting forced, so the merged groups replace the
            // stored ones.
            retourMig = EnregistrerUtilisateurs(projetClient.GestionUtilisateurs, true, true);
            if (!retourMig.IsOperationReussie)
                return retourMig.ToRetourAvecErreur();

            return RetourAvecErreur.OperationReussie;

        }
#endif

        public void DeclarerFinImportExtension(string nom)
        {
            _ServicePersistanceMySystem.DeclarerFinImportExtension(nom, Jeton);
        }

#if NOYAU_AUTRE_VERSION
        private RetourAvecErreur ImporterUtilisateurGroupes(Projet projet, List<UtilisateurGroupe> groupes, EnumLangue langueParDfaut)
        {
            foreach (var groupe in groupes)
            {
                IRetourAvecErreur retour = ImporterUtilisateurGroupe(projet, groupe, langueParDfaut);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();
            }
            return RetourAvecErreur.OperationReussie;
        }

        private IRetourAvecErreur ImporterUtilisateurGroupe(Projet projet, UtilisateurGroupe groupe, EnumLangue langueParDefaut)
        {
            // A group is matched only among groups of the same product key and by identifier; no
            // match adds it as new.
            UtilisateurGroupe? groupeBd = projet.GestionUtilisateurs.GetGroupesExtension(groupe.InfoExtension.CleProduit).GetByIdentifiant(groupe.Identifiant);
            if (groupeBd == null)
                return AjouterGroupe(projet, groupe, langueParDefaut);
            return AjouterFiltreEtAutorisation(groupe, groupeBd);
        }

        /// <summary>
        /// The parameter names are swapped relative to the caller: correspondantBd receives the
        /// imported group and utilisateurGroupe the client's group. A locked import merges its
        /// filters, attributes and rights into the client group, keeping the client's changeable
        /// entries; an unlocked import overwrites the client group.
        /// </summary>
        private static IRetourAvecErreur AjouterFiltreEtAutorisation(UtilisateurGroupe correspondantBd, UtilisateurGroupe utilisateurGroupe)
        {
            if (correspondantBd.InfoExtension.IsVerrouilled)
            {
                var filtreWhereGroupe = PersistanceMySystemClientLectureEcriture.SynchroFiltresWhereParEcrasementVerrouilled(correspondantBd.FiltreWhere, utilisateurGroupe.FiltreWhere, utilisateurGroupe);
                utilisateurGroupe.FiltreWhere = filtreWhereGroupe;

                //Il faut prendre tous les attributs valeurs qui n'existe pas dans l'utilisateur groupe et les ajouter tous dans leur attributs correspondant
                SynchroAttributGroupe(correspondantBd, utilisateurGroupe);

                SynchroListeAutorisation(correspondantBd.Autorisations, utilisateurGroupe.Autorisations);
                SynchroListeAutorisation(correspondantBd.AutorisationsChamp, utilisateurGroupe.AutorisationsChamp);
                SynchroListeAutorisation(correspondantBd.AutorisationsEtl, utilisateurGroupe.AutorisationsEtl);
                SynchroListeAutorisation(correspondantBd.AutorisationsDiffusions, utilisateurGroupe.AutorisationsDiffusions);
            }
            else
                utilisateurGroupe.Copy(correspondantBd, CopyArgs.Defaut);
            return RetourAvecErreur.OperationReussie;
        }
#endif



        private IRetourAvecErreur AjouterGroupe(Projet projet, UtilisateurGroupe groupe, EnumLangue langueParDefaut)
        {
            //le groupe n'existe pas dans la base
            if (groupe.InfoExtension.IsVerrouilled)
            {
                groupe.InfoExtension.Heritage.AugmenterHeritage();
                groupe.AugmenterHeritageItemGroupe();
                groupe.InfoExtension.IsVerrouilled = false;
            }
            projet.GestionUtilisateurs.Groupes.Add(groupe);

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The group's attributes are replaced by the imported ones, each value moved one
        /// inheritance level down. The group's former locked values are then added back under their
        /// key.
        /// </summary>
        private static void SynchroAttributGroupe(UtilisateurGroupe correspondantBd, UtilisateurGroupe groupe)
        {
            var anciennePartieItem = groupe.Attributs.ToList();
            groupe.Attributs.Clear();
            correspondantBd.Attributs.ForEach(x => x.Value.ForEach(v => v.Heritage.AugmenterHeritage()));
            groupe.Attributs.AddRange(correspondantBd.Attributs);
            foreach (var item in anciennePartieItem)
            {
                if (groupe.Attributs.ContainsKey(item.Key))
                    groupe.Attributs[item.Key].AddRange(item.Value.Where(x => x.Heritage.IsItemVerrouilled));
                else
                    groupe.Attributs.Add(item.Key, item.Value.Where(x => x.Heritage.IsItemVerrouilled).ToList());
            }
        }

        /// <summary>
        /// The destination, here the imported list, is moved one level down and copied into source;
        /// entries of source that were modifiable before are then added back. Example: with 3
        /// imported rights and 1 modifiable local right, source ends with 4 entries.
        /// </summary>
        private static void SynchroListeAutorisation<T>(List<T> destination, List<T> source) where T : IHeritable, ICopyable
        {
            List<T> sourceNonMod = source.Where(x => x.Heritage.IsItemModifiable).ToList();
            destination.ForEach(x => x.Heritage.AugmenterHeritage());
            source.Clear();
            Cloneur.CopyList(source, destination);
            source.AddRange(sourceNonMod);
        }

        private IRetourAvecErreur ImporterDashboards(ProjetPage projet, List<DashboardBase> listDashBoard, EnumLangue langueParDefaut)
        {
            foreach (var dashboard in listDashBoard)
            {
                IRetourAvecErreur retour = ImporterDashboard(projet, dashboard, null, langueParDefaut);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();
            }
            return RetourAvecErreur.OperationReussie;
        }
        /// <summary>
        /// Matching looks only at dashboards or folders with the same product key: first by
        /// identifier, then by full name. An empty identifier matches by full name only.
        /// </summary>
        private IRetourAvecErreur ImporterDashboard(ProjetPage projet, DashboardBase dashboardBase, DashboardGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            List<DashboardBase> dashBoardsTous;
            if (dashboardBase is DashboardGroupe gr)
            {
                dashBoardsTous = new List<DashboardBase>(projet.Dashboards.EnumererDashboardGroupeExtension(dashboardBase.InfoExtension.CleProduit));

            }
            else
            {
                dashBoardsTous = new List<DashboardBase>(projet.Dashboards.EnumererDashboardsExtension(dashboardBase.InfoExtension.CleProduit));
            }

            DashboardBase? correspondantDb;
            if (string.IsNullOrEmpty(dashboardBase.Identifiant))
                correspondantDb = dashBoardsTous.GetByNomCompletOrDefault(dashboardBase.NomComplet);
            else
                correspondantDb = dashBoardsTous.GetByIdentifiant(dashboardBase.Identifiant) ?? dashBoardsTous.GetByNomCompletOrDefault(dashboardBase.NomComplet);

            if (correspondantDb == null)
                return AjouterNouveauDashboard(projet, dashboardBase, groupeParent, langueParDefaut);
            else
                return AjouterDashboard(projet, dashboardBase, correspondantDb, groupeParent, langueParDefaut);
        }

        private IRetourAvecErreur AjouterDashboard(ProjetPage projet, DashboardBase dashboardBase, DashboardBase correspondant, DashboardGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            if (correspondant is Dashboard dashboard)
            {
                return AjouterDashboard(projet, (Dashboard)dashboardBase, dashboard, groupeParent, langueParDefaut);
            }
            else if (correspondant is DashboardGroupe groupe)
            {
                return AjouterDashboard(projet, (DashboardGroupe)dashboardBase, groupe, groupeParent, langueParDefaut);
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Children are merged into the existing folder. When the identifier differs, the stored
        /// folder is deleted from a snapshot taken before the merge, and the folder takes the
        /// imported identifier.
        /// </summary>
        private IRetourAvecErreur AjouterDashboard(ProjetPage projet, DashboardGroupe importedDashboard, DashboardGroupe correspondantBd, DashboardGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            DashboardGroupe copieDashboardBd = correspondantBd.Cloner();
            foreach (var item in importedDashboard.Liste)
            {
                IRetourAvecErreur retour = ImporterDashboard(projet, item, correspondantBd, langueParDefaut);
                if (!retour.IsOperationReussie)
                    return retour;
            }
            if (correspondantBd.Identifiant != importedDashboard.Identifiant)
            {
                IRetourAvecErreur retourSuppression = InterfacePersistanceMySystemClientDashboardHelper.SupprimerDashboardDossier(this, copieDashboardBd);
                if (!retourSuppression.IsOperationReussie)
                    return retourSuppression;
                correspondantBd.SetIdentifiant(importedDashboard.Identifiant);
            }

            correspondantBd.Parent = groupeParent!;

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The existing dashboard is updated in place: locked imports keep local rights, unlocked
        /// imports overwrite it. It is moved under the new parent, and the old stored version,
        /// taken from a snapshot, is deleted before saving again.
        /// </summary>
        private IRetourAvecErreur AjouterDashboard(ProjetPage projet, Dashboard importedDashboard, Dashboard correspondantBd, DashboardGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            Dashboard copieDashboardBd = correspondantBd.Cloner();
            if (importedDashboard.InfoExtension.IsVerrouilled)
                ForceCopyDashboard(projet, importedDashboard, correspondantBd);
            else
                ForceCopyDashboard(importedDashboard, correspondantBd);

            // The snapshot's parent is used because Copy may already have changed the live
            // dashboard's parent.
            if (copieDashboardBd.Parent != null)
                copieDashboardBd.Parent.Liste.Remove(correspondantBd);
            else
                projet.Dashboards.Remove(correspondantBd);

            correspondantBd.Parent = groupeParent!;
            if (groupeParent == null)
                projet.Dashboards.AddIfNotContains(correspondantBd);
            else
                groupeParent.Liste.AddIfNotContains(correspondantBd);

            IRetourAvecErreur retour = InterfacePersistanceMySystemClientDashboardHelper.SupprimerDashboard(this, copieDashboardBd);
            if (!retour.IsOperationReussie)
                return retour;

            return AjouterDashboard(correspondantBd);
        }

        /// <summary>
        /// A locked new dashboard is added through an inherited copy; an unlocked one is added as
        /// it is. Folders are cloned, then emptied, and each child is imported again into the
        /// clone, so children already present in the client are merged rather than duplicated.
        /// </summary>
        private IRetourAvecErreur AjouterNouveauDashboard(ProjetPage projet, DashboardBase dashboardBase, DashboardGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            if (dashboardBase is Dashboard dashboard)
            {
                if (dashboard.InfoExtension.IsVerrouilled)
                {
                    IRetourAvecErreur retour = CreerDashboardHerite(dashboard, projet, groupeParent, langueParDefaut);
                    if (!retour.IsOperationReussie)
                        return retour;
                }
                else
                {
                    if (groupeParent == null)
                        projet.Dashboards.Add(dashboard);
                    else
                        groupeParent.Liste.Add(dashboard);
                    dashboard.Parent = groupeParent!;
                }
                AjouterDashboard(dashboard);
            }
            else if (dashboardBase is DashboardGroupe groupe)
            {
                DashboardGroupe copieGroupe = groupe.Cloner();
                if (groupeParent == null)
                    projet.Dashboards.Add(copieGroupe);
                else
                    groupeParent.Liste.Add(copieGroupe);
                copieGroupe.Parent = groupeParent!;
                List<DashboardBase> enfants = copieGroupe.ToList();
                copieGroupe.Liste.Clear();
                foreach (var enfant in enfants)
                {
                    IRetourAvecErreur retour = ImporterDashboard(projet, enfant, copieGroupe, langueParDefaut);
                    if (!retour.IsOperationReussie)
                        return retour;
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Only serialises the dashboard into a local dictionary and discards it; nothing is
        /// written to the store.
        /// </summary>
        public IRetourAvecErreur AjouterDashboard(DashboardBase dahsboardBase)
        {
            GroupePersistantDico dico = new GroupePersistantDico(dahsboardBase.Cle);
            dahsboardBase.Enregistrer(dico, EnumEnregistrerArgs.ChargementLocal);
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Rebuilds the dashboard from its serialised form against the client's builder, palettes
        /// and theme. The dashboard and its user rights are moved one inheritance level down and
        /// unlocked, then imported again as an unlocked dashboard.
        /// </summary>
        private IRetourAvecErreur CreerDashboardHerite(Dashboard importedDashboard, ProjetPage projet, DashboardGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            if (sourceProjetChargement == null)
                return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_SystemError);
            ManagerProjetBuilderPourPage managerProjetBuilder = new ManagerProjetBuilderPourPage(EnumProduit.Center, sourceProjetChargement, true);
            Dashboard dashboard = new Dashboard(importedDashboard.Nom, importedDashboard.Parent, managerProjetBuilder, projet.PalettesManager, projet.Theme);
            GroupePersistantDico dico = new GroupePersistantDico(importedDashboard.Cle);
            importedDashboard.Enregistrer(dico); ;
            dashboard.Charger(dico);
            dashboard.InfoExtension.Heritage.AugmenterHeritage();
            foreach (var dashItem in dashboard.Droit.DroitUtilisateursBase)
            {
                dashItem.Heritage.AugmenterHeritage();
            }
            dashboard.InfoExtension.IsVerrouilled = false;
            return ImporterDashboard(projet, dashboard, groupeParent, langueParDefaut);
        }

        private static void ForceCopyDashboard(Dashboard autoImport, Dashboard autoBd)
        {
            autoBd.Copy(autoImport, CopyArgs.Defaut);
        }

        /// <summary>
        /// Keeps the client's overridable rights and the dashboard's own inheritance level while
        /// taking everything else from the import. Imported rights go one level down.
        /// </summary>
        private void ForceCopyDashboard(ProjetPage projet, Dashboard autoImport, Dashboard autoBd)
        {
            var droitAExporter = autoBd.Droit.DroitUtilisateursBase.Where(x => x.Heritage.IsItemModifiable).Select(x => x).ToList();
            Heritage heritBd = autoBd.InfoExtension.Heritage.Cloner();
            autoBd.Copy(autoImport, CopyArgs.Defaut);
            foreach (var item in autoBd.Droit.DroitUtilisateursBase)
            {
                item.Heritage.AugmenterHeritage();
            }
            autoBd.InfoExtension.Heritage = heritBd;
            autoBd.InfoExtension.IsVerrouilled = false;
            autoBd.Droit.DroitUtilisateursBase.AddRange(droitAExporter);
        }

        /// <summary>
        /// After the mailing trees are merged, each imported mailing is sent by and created for the
        /// logged-in client user, and its files are uploaded to the server.
        /// </summary>
        private RetourAvecErreur ImporterDiffusions(Utilisateur utilisateurClient, PersistanceMySystemClientAdministrator persistZip, ProjetMessenger pro, List<DiffusionBase> listDiff, EnumLangue langueParDefaut)
        {
            foreach (var diffusion in listDiff)
            {
                IRetourAvecErreur retour = ImporterDiffusion(pro, diffusion, null, langueParDefaut);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();
            }
            List<DiffusionLocal> DiffusionsLocales = listDiff.EnumererDiffusion().ToList();
            ManagerProjetBuilder managerProjet = new ManagerProjetBuilder(EnumProduit.Administrator, true);
            IRetourAvecErreur retourServ = managerProjet.ChargerServeurs();
            if (!retourServ.IsOperationReussie)
                return retourServ.ToRetourAvecErreur();

            foreach (DiffusionLocal div in pro.Diffusions.EnumererDiffusion().Where(x => DiffusionsLocales.Any(y => y.Identifiant == x.Identifiant)))
            {
                div.Expediteur = utilisateurClient;
                div.Createur = utilisateurClient;
                string nomDossierDiffusion = div.GetNomDossierDiffusionUnique();
                foreach (FichierDiffused file in div.ListeFichierDiffused)
                {
                    // Assumes a server configuration; a local configuration makes this cast throw.
                    RetourAvecErreur retService = persistZip.ImporterFichierDiffused(managerProjet, sourceProjetChargement!.Configuration, nomDossierDiffusion, file, sourceProjetChargement.Nom);
                    if (!retService.IsOperationReussie)
                        return retService;
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Extracts one mailing file from the extension into the temporary folder and uploads it to
        /// the server's mailing data folder. Spreadsheet files have their reports updated before
        /// upload.
        /// </summary>
        private RetourAvecErreur ImporterFichierDiffused(ManagerProjetBuilder managerProjet, ConfigurationServeur configServeur, string nomDossier, FichierDiffused fichier, string nomSource)
        {
            string nomFichier = PathHelper.GetNomFichier(fichier.Source, true);
            string dossierTemporaire = PathHelper.GetDossierTemporaire();
            string pathFichier = Path.Join(dossierTemporaire, nomDossier, nomFichier);
            if (FileHelper.IsFichierExiste(pathFichier))
                FileHelper.SupprimerFichier(pathFichier);

            RetourAvecErreur retourImport = _ServicePersistanceMySystem.ImporterFichierDiffused(dossierTemporaire, nomDossier, nomFichier);
            if (!retourImport.IsOperationReussie)
                return retourImport;

            if (FichierExcelHelper.IsPathFichierExcel(pathFichier))
            {
                RetourAvecErreur retourTableur = MettreAJourReportsTableur(managerProjet, pathFichier);
                if (!retourTableur.IsOperationReussie)
                    return retourTableur;
            }

            using StreamingClient streamingClient = new StreamingClient(configServeur, nomSource);
            Task<MyMessageRetour> envoi = streamingClient.EnvoyerFichier(nomDossier, pathFichier, EnumEmplacementFichier.Messenger, false);
            // Blocks until the upload finishes.
            envoi.Wait();
            return envoi.Result.ToRetourAvecErreur();
        }

        private RetourAvecErreur MettreAJourReportsTableur(ManagerProjetBuilder managerProjet, string path)
        {
            try
            {
                using var result = MyTableur.FW.FW.Classe.FabriqueTableur.OuvrirClasseur(MyTableur.FW.FW.Classe.TableurApplication.Tableur, path, false, false, EnumFiger.ValeurTextuellesEtFiger, true);
                if (!result.TryGetRetour(out var tableur))
                    return new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_IncidentAvecTableur, Path.GetFileName(path)), result.DetailErreur);

                MyBuilder.BI.BI.Helper.ModificationParLotHelper.Execute(MyBuilder.BI.BI.Helper.ModificationParLotHelper.InitialiserReports(tableur), managerProjet, sourceProjetChargement!.Configuration.Serveur,
                                                        sourceProjetChargement.Nom, string.Empty, string.Empty, string.Empty, false);
                tableur.Enregistrer();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e, string.Format(MyTranslation.FW.Traduction.rs_IncidentAvecTableur, Path.GetFileName(path)));
                return new(false, string.Format(MyTranslation.FW.Traduction.rs_IncidentAvecTableur, Path.GetFileName(path)), e.StackTrace!);
            }
        }

        /// <summary>
        /// At root level the fallback match is by name among same-key mailings; inside a folder it
        /// is by full name among that folder's children.
        /// </summary>
        private IRetourAvecErreur ImporterDiffusion(ProjetMessenger projetImport, DiffusionBase diffusionImport, DiffusionGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            List<DiffusionBase> diffsTous = projetImport.Diffusions.EnumererDiffusionBaseExtension(diffusionImport.InfoExtension.CleProduit).ToList();

            DiffusionBase? correspondantDb;
            if (groupeParent == null)
            {
                if (!string.IsNullOrEmpty(diffusionImport.Identifiant))
                    correspondantDb = diffsTous.GetByIdentifiant(diffusionImport.Identifiant) ?? diffsTous.GetByNomOrDefault(diffusionImport.Nom);
                else
                    correspondantDb = diffsTous.GetByNomOrDefault(diffusionImport.Nom);
            }
            else
            {
                if (!string.IsNullOrEmpty(diffusionImport.Identifiant))
                    correspondantDb = diffsTous.GetByIdentifiant(diffusionImport.Identifiant) ?? groupeParent.Liste.GetByNomCompletOrDefault(diffusionImport.NomComplet);
                else
                    correspondantDb = groupeParent.Liste.GetByNomCompletOrDefault(diffusionImport.NomComplet);
            }
            if (correspondantDb == null)
                return AjouterNouvelleDiffusion(projetImport, diffusionImport, groupeParent, langueParDefaut);
            else
                return AjouterDiffusion(projetImport, diffusionImport, correspondantDb, groupeParent, langueParDefaut);
        }
        private IRetourAvecErreur AjouterDiffusion(ProjetMessenger projet, DiffusionBase diffusionImport, DiffusionBase correspondant, DiffusionGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            if (correspondant is DiffusionLocal diffusionLocal)
                return AjouterDiffusion(projet, (DiffusionLocal)diffusionImport, diffusionLocal, groupeParent, langueParDefaut);
            else if (correspondant is DiffusionGroupe divGroup)
                return AjouterDiffusion(projet, (DiffusionGroupe)diffusionImport, divGroup, groupeParent, langueParDefaut);

            return RetourAvecErreur.OperationReussie;
        }

        private IRetourAvecErreur AjouterDiffusion(ProjetMessenger projet, DiffusionGroupe importedDiffusion, DiffusionGroupe correspondantBd, DiffusionGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            foreach (var item in importedDiffusion.Liste)
            {
                IRetourAvecErreur retour = ImporterDiffusion(projet, item, correspondantBd, langueParDefaut);
                if (!retour.IsOperationReussie)
                    return retour;
            }

            correspondantBd.Parent = groupeParent!;
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// A copy of the client mailing is taken before the merge so the old stored version can be
        /// deleted after the item has been moved.
        /// </summary>
        private IRetourAvecErreur AjouterDiffusion(ProjetMessenger projet, DiffusionLocal importedDiffusion, DiffusionLocal correspondantBd, DiffusionGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            DiffusionLocal diffBdCopie = new DiffusionLocal(correspondantBd.Nom, correspondantBd.Parent);
            diffBdCopie.Copy(correspondantBd, CopyArgs.Defaut);
            if (importedDiffusion.InfoExtension.IsVerrouilled)
                ForceCopyDiffusionVerrouillee(importedDiffusion, correspondantBd);
            else
                ForceCopyDiffusion(importedDiffusion, correspondantBd);

            if (correspondantBd.Parent != null)
                diffBdCopie.Parent?.Liste.Remove(correspondantBd);
            else
                projet.Diffusions.Remove(correspondantBd);

            correspondantBd.Parent = groupeParent!;
            if (groupeParent == null)
                projet.Diffusions.AddIfNotContains(correspondantBd);
            else
                groupeParent.Liste.AddIfNotContains(correspondantBd);

            IRetourAvecErreur retourSuppr = InterfacePersistanceMySystemClientLectureMessengerHelper.SupprimerDiffusion(this, diffBdCopie, false);
            if (!retourSuppr.IsOperationReussie)
                return retourSuppr;

            return AjouterDiffusion(correspondantBd);
        }

        private IRetourAvecErreur AjouterNouvelleDiffusion(ProjetMessenger projet, DiffusionBase diffusionImport, DiffusionGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            if (diffusionImport is DiffusionLocal diffusionLocal)
            {
                if (diffusionLocal.InfoExtension.IsVerrouilled)
                {
                    IRetourAvecErreur retour = CreerDiffusionHeritee(diffusionLocal, projet, groupeParent, langueParDefaut);
                    if (!retour.IsOperationReussie)
                        return retour;
                }
                else
                {
                    if (groupeParent == null)
                        projet.Diffusions.Add(diffusionLocal);
                    else
                        groupeParent.Liste.Add(diffusionLocal);
                    diffusionLocal.Parent = groupeParent!;
                }
                AjouterDiffusion(diffusionLocal);
            }
            else if (diffusionImport is DiffusionGroupe groupe)
            {
                DiffusionGroupe copieGroupe = groupe.Cloner();
                if (groupeParent == null)
                    projet.Diffusions.Add(copieGroupe);
                else
                    groupeParent.Liste.Add(copieGroupe);
                copieGroupe.Parent = groupeParent!;
                List<DiffusionBase> enfants = copieGroupe.ToList();
                // Children are detached and imported again so existing client mailings are merged
                // rather than duplicated.
                copieGroupe.Liste.Clear();
                AjouterDiffusion(copieGroupe);
                foreach (var enfant in enfants)
                {
                    IRetourAvecErreur retour = ImporterDiffusion(projet, enfant, copieGroupe, langueParDefaut);
                    if (!retour.IsOperationReussie)
                        return retour;
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Only serialises into a local dictionary; nothing is written to the store.
        /// </summary>
        private IRetourAvecErreur AjouterDiffusion(DiffusionBase diffusion)
        {
            GroupePersistantDico dico = new GroupePersistantDico(diffusion.Cle);
            diffusion.Enregistrer(dico, EnumEnregistrerArgs.ChargementLocal);
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Rebuilds the mailing from its serialised form and moves it and its recipient groups one
        /// inheritance level down, then imports it again unlocked.
        /// </summary>
        private IRetourAvecErreur CreerDiffusionHeritee(DiffusionLocal item, ProjetMessenger projetItem, DiffusionGroupe? groupeParent, EnumLangue langueParDefaut)
        {
            DiffusionCenterBE diffusion = new DiffusionCenterBE(item.Nom, groupeParent);
            GroupePersistantDico dico = new GroupePersistantDico(item.Cle);
            item.Enregistrer(dico, EnumEnregistrerArgs.ExportExtension);
            diffusion.Charger(dico, EnumEnregistrerArgs.ExportExtension, false);

            diffusion.InfoExtension.Heritage.AugmenterHeritage();
            diffusion.InfoExtension.IsCreeParClient = false;

            foreach (IdDestinataireGroup idGr in diffusion.IdDestinatairesGroupes)
            {
                idGr.Heritage.AugmenterHeritage();
            }
            diffusion.InfoExtension.IsVerrouilled = false;
            return ImporterDiffusion(projetItem, diffusion, groupeParent, langueParDefaut);
        }

        private static void ForceCopyDiffusion(DiffusionLocal projetItem, DiffusionLocal diffusionLocal)
        {
            projetItem.IdCreateur = diffusionLocal.IdCreateur;// il faut set la variable expediteur avant de faire la copie sinon les fichiers diffuseds ne seront pas correctement creer
            projetItem.IdExpediteur = diffusionLocal.IdExpediteur;
            diffusionLocal.Copy(projetItem, CopyArgs.Defaut);
        }

        /// <summary>
        /// Keeps the client's user recipients, its overridable group recipients and its inheritance
        /// level; everything else comes from the import, and imported recipient groups go one level
        /// down.
        /// </summary>
        private void ForceCopyDiffusionVerrouillee(DiffusionLocal projetItem, DiffusionLocal diffusionLocal)
        {
            // il faut set la variable expediteur avant de faire la copie sinon les fichiers diffuseds ne seront pas correctement creer
            projetItem.IdCreateur = diffusionLocal.IdCreateur;
            projetItem.IdExpediteur = diffusionLocal.IdExpediteur;

            //Export des destinataires
            var listeDestUtilisateurs = diffusionLocal.IdDestinatairesUtilisateurs.Select(x => x.Cloner()).ToList();
            var listeDestGroupe = diffusionLocal.IdDestinatairesGroupes.Where(x => x.Heritage.IsItemModifiable).Select(x => x.Cloner()).ToList();

            //Export des heritage

            Heritage heritBd = diffusionLocal.InfoExtension.Heritage.Cloner();
            diffusionLocal.Copy(projetItem, CopyArgs.Defaut);
            foreach (IdDestinataireGroup idGr in diffusionLocal.IdDestinatairesGroupes)
            {
                idGr.Heritage.AugmenterHeritage();
            }
            diffusionLocal.InfoExtension.Heritage = heritBd;
            diffusionLocal.InfoExtension.IsCreeParClient = false;


            diffusionLocal.InfoExtension.IsVerrouilled = false;

            //Rajout des destinataires

            diffusionLocal.IdDestinatairesUtilisateurs.AddRange(listeDestUtilisateurs);
            diffusionLocal.IdDestinatairesGroupes.AddRange(listeDestGroupe);

        }
        private RetourAvecErreur ImporterETLs(ProjetData projet, List<ProgrammeEtl> etlsImports)
        {
            foreach (ProgrammeEtl etlImport in etlsImports)
            {
                IRetourAvecErreur ret = ImporterETL(projet, etlImport);
                if (!ret.IsOperationReussie)
                    return ret.ToRetourAvecErreur();
            }
            return RetourAvecErreur.OperationReussie;
        }
        private IRetourAvecErreur ImporterETL(ProjetData projet, ProgrammeEtl etlImport)
        {
            List<ProgrammeEtl> programmeEtls = projet.GetProgrammesETLsExtension(etlImport.InfoExtension.CleProduit).ToList();
            ProgrammeEtl? etl = programmeEtls.GetByIdentifiant(etlImport.Identifiant) ?? programmeEtls.GetByNomOrDefault(etlImport.Nom);
            if (etl == null)
                return AjouterEtl(projet, etlImport);
            else
                return AjouterEtl(etlImport, etl);
        }

        /// <summary>
        /// Updates the matching client job, then deletes its stored version from a clone taken
        /// before the copy.
        /// </summary>
        private IRetourAvecErreur AjouterEtl(ProgrammeEtl etlImport, ProgrammeEtl etl)
        {
            ProgrammeEtl copieAutoEtlBd = etl.Cloner();
            ForceCopyEtlClient(etlImport, etl, etlImport.InfoExtension.IsVerrouilled);
            return SupprimerETL(copieAutoEtlBd);
        }

        /// <summary>
        /// A locked job updates only its definition and licence fields, so local settings such as
        /// inheritance stay; an unlocked one is fully overwritten.
        /// </summary>
        private static void ForceCopyEtlClient(ProgrammeEtl etlOrigine, ProgrammeEtl etlDest, bool isVerrouilled)
        {
            if (isVerrouilled)
            {
                etlDest.Nom = etlOrigine.Nom;
                etlDest.Description = etlOrigine.Description;
                etlDest.DateDerniereExecution = etlOrigine.DateDerniereExecution;
                etlDest.Etat = etlOrigine.Etat;
                etlDest.ModelesACharger = etlOrigine.ModelesACharger.ToList();
                etlDest.ModelesAEnlever = etlOrigine.ModelesAEnlever.ToList();
                etlDest.TypeExecution = etlOrigine.TypeExecution;
                etlDest.InfoExtension.CleProduitCommericalCrypted = etlOrigine.InfoExtension.CleProduitCommericalCrypted;
                etlDest.InfoExtension.CoordonneesContactExtension = etlOrigine.InfoExtension.CoordonneesContactExtension;
                etlDest.InfoExtension.NomExtension = etlOrigine.InfoExtension.NomExtension;
                etlDest.InfoExtension.IsLicenceCommerciale = etlOrigine.InfoExtension.IsLicenceCommerciale;
                ((IIdentifiableModifiable)etlDest).SetIdentifiant(etlOrigine.Identifiant);
            }
            else
            {
                // Etl sans verrouillage, copie en écrasant tous les éléments (localisation des models surtout)
                etlDest.Copy(etlOrigine, CopyArgs.Defaut);
            }

        }

        private IRetourAvecErreur AjouterEtl(ProjetData projet, ProgrammeEtl etlImport)
        {
            if (etlImport.InfoExtension.IsVerrouilled)
            {
                IRetourAvecErreur retour = ImporterETL(etlImport, projet);
                if (!retour.IsOperationReussie)
                    return retour;
            }
            else
                projet.ProgrammesETLs.Add(etlImport);
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// A locked new job is rebuilt from its serialised form one inheritance level down and
        /// unlocked, then imported again, where it is added as an unlocked job.
        /// </summary>
        private IRetourAvecErreur ImporterETL(ProgrammeEtl etl, ProjetData projet)
        {
            //Les etl sont forcement ajouté en dernier donc les modeles ont déja été mis à jours

            ProgrammeEtl autoImporter = new ProgrammeEtl(etl.Nom);
            GroupePersistantDico dico = new GroupePersistantDico(etl.Cle);
            etl.Enregistrer(dico, EnumEnregistrerArgs.EnregistrementPropre); ;
            autoImporter.Charger(dico);
            autoImporter.InfoExtension.Heritage.AugmenterHeritage();
            autoImporter.InfoExtension.IsVerrouilled = false;

            return ImporterETL(projet, autoImporter);
        }

        private RetourAvecErreur ImporterProgrammations(ProjetData projet, List<Programmation> programmations)
        {
            foreach (Programmation programmation in programmations)
            {
                IRetourAvecErreur ret = ImporterProgrammation(projet, programmation);
                if (!ret.IsOperationReussie)
                    return ret.ToRetourAvecErreur();
            }
            return RetourAvecErreur.OperationReussie;
        }

        private IRetourAvecErreur ImporterProgrammation(ProjetData projet, Programmation progToExport)
        {
            Programmation? prog = projet.GetProgrammationsExtension(progToExport.InfoExtension.CleProduit).GetByIdentifiant(progToExport.Identifiant) ??
                              projet.GetProgrammationsExtension(progToExport.InfoExtension.CleProduit).GetByNomOrDefault(progToExport.Nom);
            if (prog == null)
                return AjouterProgrammation(projet, progToExport);
            else
                return AjouterProgrammation(progToExport, prog);
        }
        private IRetourAvecErreur AjouterProgrammation(Programmation importeProg, Programmation progBd)
        {

            Programmation copieProgBd = progBd.Cloner();
            ForceCopyProg(importeProg, progBd, importeProg.InfoExtension.IsVerrouilled);
            return SupprimerProgrammation(copieProgBd);

        }

        private static void ForceCopyProg(Programmation origine, Programmation dest, bool isVerrouilled)
        {
            if (isVerrouilled)
            {
                dest.Nom = origine.Nom;
                dest.DateDerniereExecution = origine.DateDerniereExecution;
                dest.Frequence = origine.Frequence;
                dest.EmailErreur = origine.EmailErreur;
                dest.IsArretSiErreur = origine.IsArretSiErreur;
                dest.IsPublic = origine.IsPublic;
                dest.Programmes = origine.Programmes.ToList();
                dest.InfoExtension.CleProduitCommericalCrypted = origine.InfoExtension.CleProduitCommericalCrypted;
                dest.InfoExtension.CoordonneesContactExtension = origine.InfoExtension.CoordonneesContactExtension;
                dest.InfoExtension.NomExtension = origine.InfoExtension.NomExtension;
                dest.InfoExtension.IsLicenceCommerciale = origine.InfoExtension.IsLicenceCommerciale;
                ((IIdentifiableModifiable)dest).SetIdentifiant(origine.Identifiant);
            }
            else
            {
                // Programmation sans verrouillage, copie en écrasant tous les éléments (localisation des models surtout)
                dest.Copy(origine, CopyArgs.Defaut);
            }

        }

        private IRetourAvecErreur AjouterProgrammation(ProjetData projet, Programmation progImport)
        {
            // Programmes that are client jobs are replaced by the client's job object with that
            // identifier; ToList lets the list change inside the loop.
            foreach (IProgrammable programme in progImport.Programmes.ToList())
            {
                ProgrammeEtl? etl = projet.GetByIdentifiant(programme.Identifiant, (ProgrammeEtl?)null);
                if (etl != null)
                {
                    progImport.Programmes.Remove(programme);
                    progImport.Programmes.Add(etl);
                }
            }
            if (progImport.InfoExtension.IsVerrouilled)
            {
                IRetourAvecErreur retour = ImporterProgrammation(progImport, projet);
                if (!retour.IsOperationReussie)
                    return retour;
            }
            else
                projet.Programmations.Add(progImport);
            return RetourAvecErreur.OperationReussie;
        }

        private IRetourAvecErreur ImporterProgrammation(Programmation autoImporter, ProjetData projet)
        {
            Programmation autoProg = new Programmation(autoImporter.Nom, projet);
            GroupePersistantDico dico = new GroupePersistantDico(autoImporter.Cle);
            autoImporter.Enregistrer(dico); ;
            autoProg.Charger(dico);
            autoProg.InfoExtension.Heritage.AugmenterHeritage();
            autoProg.InfoExtension.IsVerrouilled = false;

            return ImporterProgrammation(projet, autoProg);
        }

        private RetourAvecErreur ImporterAttributs(ProjetData projet, List<Attribut> attributsImport)
        {
            foreach (Attribut attribut in attributsImport)
            {
                IRetourAvecErreur retour = ImporterAttribut(projet, attribut);
                if (!retour.IsOperationReussie)
                    return retour.ToRetourAvecErreur();
            }
            return RetourAvecErreur.OperationReussie;
        }
        /// <summary>
        /// Attributes are matched by name only. A locked attribute updates only its licence fields;
        /// an unlocked one overwrites the client's. A name with no match is added.
        /// </summary>
        private IRetourAvecErreur ImporterAttribut(ProjetData projet, Attribut attributToExport)
        {
            Attribut? attCorrespondant = projet.Attributs.GetByNomOrDefault(attributToExport.Nom);

            if (attCorrespondant != null)
            {
                if (attributToExport.InfoExtension.IsVerrouilled)
                {
                    attCorrespondant.InfoExtension.CleProduitCommericalCrypted = attributToExport.InfoExtension.CleProduitCommericalCrypted;
                    attCorrespondant.InfoExtension.CoordonneesContactExtension = attributToExport.InfoExtension.CoordonneesContactExtension;
                    attCorrespondant.InfoExtension.NomExtension = attributToExport.InfoExtension.NomExtension;
                    attCorrespondant.InfoExtension.IsLicenceCommerciale = attributToExport.InfoExtension.IsLicenceCommerciale;
                }
                else
                    attCorrespondant.Copy(attributToExport);
            }

            if (projet.Attributs.GetByNomOrDefault(attributToExport.Nom) == null)
                projet.Attributs.Add(attributToExport);

            return RetourAvecErreur.OperationReussie;
        }
        #endregion Chargement

        #region Enregistrement

        /// <summary>
        /// For folders of this product key: an empty folder is stored and detached through
        /// EnregistrerItemParCleProduitCommerciale. A folder whose children no longer carry the key
        /// has its extension info cleared and is saved again as a local folder.
        /// </summary>
        private IRetourAvecErreur EnregistrerElementExtension<T>(List<T> elements, ProjetExtension projetExtension, List<T> listeSupport, Func<T, IRetourAvecErreur> func, Func<IMyGroupe, IRetourAvecErreur> funcGr) where T : IMyComposite, INom, IInfoExtension
        {
            foreach (IMyGroupe groupe in elements.OfType<IMyGroupe>())
            {
                IInfoExtension infoGr = (IInfoExtension)groupe;
                if (string.IsNullOrEmpty(infoGr.InfoExtension.CleProduit) || infoGr.InfoExtension.CleProduit != projetExtension.CleProduit)
                    continue;
                if (groupe.Liste.Count == 0)
                {
                    IRetourAvecErreur retourToSuppress = EnregistrerItemParCleProduitCommerciale<T, IMyGroupe>(projetExtension.CleProduit, (T)groupe, listeSupport, func, funcGr);
                    if (!retourToSuppress.IsOperationReussie)
                        return retourToSuppress;
                }
                else if (!groupe.Liste.OfType<IInfoExtension>().Any(x => !string.IsNullOrEmpty(x.InfoExtension.CleProduit) && x.InfoExtension.CleProduit == projetExtension.CleProduit))
                {
                    infoGr.InfoExtension.Copy(new InfoExtension(), CopyArgs.Defaut);
                    IRetourAvecErreur retour = funcGr.Invoke(groupe);
                    if (!retour.IsOperationReussie)
                        return retour;
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Applies func to the item, removes it from listeSupport and from its parent, and climbs
        /// while the parent becomes empty and carries the same key. The first parent still holding
        /// same-key children stops the climb; a parent with none is cleared and saved as a local
        /// group. The climb stops at the project root.
        /// </summary>
        private static IRetourAvecErreur EnregistrerItemParCleProduitCommerciale<T, U>(string cleProduitCom, T item, List<T>? listeSupport, Func<T, IRetourAvecErreur> func, Func<U, IRetourAvecErreur> funcGr) where T : IMyComposite, INom, IInfoExtension where U : IMyGroupe
        {
            IRetourAvecErreur ret = func.Invoke(item);
            if (!ret.IsOperationReussie)
                return ret;
            listeSupport?.Remove(item);
            IMyGroupe? itemPatterne = item.Parent;
            if (itemPatterne != null)
            {
                itemPatterne.Liste.Remove(item);
                InfoExtension infoExtensionParent = ((IInfoExtension)itemPatterne).InfoExtension;
                if (itemPatterne.Liste.Count == 0 && !string.IsNullOrEmpty(infoExtensionParent.CleProduit) && infoExtensionParent.CleProduit == cleProduitCom)
                    return EnregistrerItemParCleProduitCommerciale<T, U>(cleProduitCom, (T)itemPatterne, listeSupport, func, funcGr);
                if (itemPatterne is Projet)
                    return RetourAvecErreur.OperationReussie;
                bool isToOverride = true;
                foreach (var itemSupport in itemPatterne.Liste)
                {
                    InfoExtension infoExt = ((IInfoExtension)itemSupport).InfoExtension;
                    if (!string.IsNullOrEmpty(infoExt.CleProduit) && infoExt.CleProduit == cleProduitCom)
                    {
                        isToOverride = false;
                        break;
                    }
                }
                if (isToOverride)
                {
                    ((IInfoExtension)itemPatterne).InfoExtension.Copy(new InfoExtension(), CopyArgs.Defaut);
                    // The result of saving the parent group is not checked.
                    funcGr.Invoke((U)itemPatterne);
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        public IRetourAvecErreur SupprimerDiffusionBase(DiffusionBase diffusion)
        {
            if (diffusion is DiffusionCenterBE divLocal)
            {
                // The mailing is removed from the distribution service before its local deletion;
                // this needs FabriquerPersistanceDiffusion to have been called first.
                persistanceCenter.SupprimerDiffusionCenter(divLocal.Identifiant);
                return InterfacePersistanceMySystemClientLectureMessengerHelper.SupprimerDiffusion(this, divLocal, true);
            }

            else if (diffusion is DiffusionGroupe divGr)
                return InterfacePersistanceMySystemClientLectureMessengerHelper.SupprimerDiffusionGroupe(this, divGr, true);
            return RetourAvecErreur.OperationReussie;

        }

        #region Dashboard
        Jeton IPersistanceMySystemClientLectureMessenger.Jeton => Jeton;
        Jeton IPersistanceMySystemDashboard.Jeton => Jeton;
        private IRetourAvecErreur EnregistrerDossierDashboard(DashboardGroupe dashboardGroupe)
        {
            return InterfacePersistanceMySystemClientDashboardHelper.EnregistrerDashboardDossier(this, dashboardGroupe, 0, true, EnumEnregistrerArgs.ChargementLocal);
        }

        private IRetourAvecErreur EnregistrerDossierDiffusion(DiffusionGroupe divGr)
        {
            return InterfacePersistanceMySystemClientLectureMessengerHelper.EnregistrerDiffusionDossier(this, divGr, EnumEnregistrerArgs.ChargementLocal);
        }
        #endregion

        #endregion Enregistrement

        #region suppression

        private IRetourAvecErreur SupprimerElement(ItemProjetBase itemProjetBase)
        {
            return SupprimerItemProjet(itemProjetBase, itemProjetBase.Nom, true);
        }

        /// <summary>
        /// A folder is "deleted" by marking it modified and saving it again with its remaining
        /// content.
        /// </summary>
        private IRetourAvecErreur SupprimerDossier(Dossier dossier)
        {
            dossier.IsModified = true;
            return EnregistrerItemProjet(dossier, false, true, EnumEnregistrerArgs.ChargementLocal);
        }


        private IRetourAvecErreur SupprimerElementDashboard(IMyGroupe itemProjetBase)
        {
            return InterfacePersistanceMySystemClientDashboardHelper.EnregistrerDashboardDossier(this, (DashboardGroupe)itemProjetBase, 0, true, EnumEnregistrerArgs.ChargementLocal);
        }

        private IRetourAvecErreur SupprimerElementDiffsuion(IMyGroupe item)
        {
            return InterfacePersistanceMySystemClientLectureMessengerHelper.EnregistrerDiffusionDossier(this, (DiffusionGroupe)item, EnumEnregistrerArgs.ChargementLocal);
        }

        private IRetourAvecErreur SupprimerElementItemProjet(ItemProjetBase itemProjetBase)
        {
            return SupprimerItemProjet(itemProjetBase, itemProjetBase.Nom, true);
        }

        private IRetourAvecErreur SupprimerDossier(IMyGroupe dossier)
        {
            ((Dossier)dossier).IsModified = true;
            return EnregistrerItemProjet((Dossier)dossier, false, true, EnumEnregistrerArgs.ChargementLocal);
        }
        #endregion
        #endregion
    }
}
