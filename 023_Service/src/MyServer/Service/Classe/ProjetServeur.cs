/*
 * Keeps a server-side project's in-memory state in step with persistence: its dashboard tree, ETL
 * programs, model items, users, diffusions and palettes. SetSourceProjet must run before any
 * method that reads SourceProjet, because the source and its builder manager are only assigned
 * there. The loaders pull users, diffusions and ETLs from persistence. The On* handlers apply one
 * change at a time to the project's collections, and each move is done as a delete followed by a
 * save. LockInstance is public so that other code can take it, but here it only guards the swap of
 * the whole user management.
 */
namespace MyServer.Service.Classe
{
    #region Namespace

    #region Références

    using MyBuilder.BI.BI.Classe;
    using VelmeRex.BI.Classe;
    using VelmeRex.BI.Classe.Theme;
    using MyCore.FW;
    using MyCore.FW.Helper;
    using MyData.BI.Classe;
    using MyException.FW;
    using MyException.FW.Classe;
    using MyException.FW.Interface;
    using GalroVik.FW;
    using GalroVik.FW.Helper;
    using MyIdentity.BI.MyEditeur.MyEnum;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Helper;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.Persistance.Classe;
    using MyKernel.BI.Persistance.Fabrique;
    using MyKernel.BI.Securite.Classe;
    using MyKernel.BI.Service.Persistance;
    using MyMessenger.BI.BI.Classe;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using MyServer.Service.Classe.Scan;
    using MyTranslation.FW;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    #endregion

    #endregion

    #region Classe(s)

    /// <inheritdoc />
    public sealed class ProjetServeur : ProjetPage
    {
        #region Fields

        /// <summary>
        /// La source du portail.
        /// </summary>
        private SourceProjetServeur sourceProjet;

        /// <summary>
        /// le manager de builder pour le portail utilisé pour les projets.
        /// </summary>
        private ManagerProjetBuilderPourCenter s_managerPourDashboards;

        /// <summary>
        /// Le messenger associé au portail.
        /// </summary>
        private readonly ProjetMessenger projetMessenger;

        /// <summary>
        /// Le data associé au portail.
        /// </summary>
        private readonly ProjetData projetData;

        /// <summary>
        /// Le scanneur du portail.
        /// </summary>
        private readonly ScanneurProjet scanProjet;

        /// <summary>
        /// Le verrou.
        /// </summary>
        public readonly object LockInstance = new object();

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur de la classe.
        /// </summary>
        /// <param name="produit">Le produit associé.</param>
        public ProjetServeur(EnumProduit produit)
            : base(produit)
        {
            // The messenger is bound to this project instance, while the data object is built from
            // the product alone.
            this.projetMessenger = new ProjetMessenger(this);
            this.projetData = new ProjetData(produit);

            this.scanProjet = new ScanneurProjet();
            // Nom is read after the base constructor has run, so the scanner takes whatever name
            // the base class set.
            this.scanProjet.SetProjectName(this.Nom);
        }

        #endregion

        #region Properties

        /// <summary>
        /// La source du portail.
        /// </summary>
        public SourceProjetServeur SourceProjet => this.sourceProjet;

        /// <summary>
        /// Définit la source du portail et le manager de builder associé.
        /// </summary>
        /// <param name="sourceProjet">La source du portail.</param>
        public void SetSourceProjet(SourceProjetServeur sourceProjet)
        {
            this.sourceProjet = sourceProjet;
            // The manager is rebuilt on every call, so it always refers to the source passed most
            // recently.
            this.ManagerPourDashboards = new ManagerProjetBuilderPourCenter(sourceProjet);
        }

        /// <summary>
        /// Le manager de builder pour le portail utilisé pour les projets.
        /// </summary>
        public ManagerProjetBuilderPourCenter ManagerPourDashboards
        {
            get => this.s_managerPourDashboards;
            // The setter is private, so only SetSourceProjet replaces the manager.
            private set => this.s_managerPourDashboards = value;
        }

        /// <summary>
        /// Le messenger associé au portail.
        /// </summary>
        public ProjetMessenger ProjetMessenger => this.projetMessenger;

        /// <summary>
        /// Le data associé au portail.
        /// </summary>
        public ProjetData ProjetData => this.projetData;

        /// <summary>
        /// Le scanneur du projet.
        /// </summary>
        public ScanneurProjet ScanProjet => this.scanProjet;

        #endregion

        #region Methods

        /// <summary>
        /// Recharge la gestiond'utilisateur
        /// </summary>
        /// <returns> Le retour</returns>
        public IRetourAvecErreur RechargerGestionUtilisateur()
        {
            // A new GestionUtilisateurs is filled while the current one stays in use, so readers
            // keep a complete set until the swap below.
            GestionUtilisateurs gestionUtilisateurs = new GestionUtilisateurs(this);
            IRetourAvecErreur retour = this.SourceProjet.PersistanceProjet.ChargerGestionUtilisateursComplete(gestionUtilisateurs, null, true, false);
            // If loading fails, the error is returned and the current user management is left
            // untouched.
            if (!retour.IsOperationReussie) return retour;

            // Authorizations are completed against the ETL programs and diffusions currently held
            // by ProjetData and ProjetMessenger, so what those hold at this point decides what
            // gets resolved.
            gestionUtilisateurs.FinirChargementAutorisationsEtl(this.ProjetData);
            gestionUtilisateurs.FinirChargementAutorisationsDiffusions(this.ProjetMessenger);

            // Only the swap happens under the lock; the slow loading above runs without holding
            // it.
            lock (this.LockInstance)
            {
                this.SetGestionUtilisateur(gestionUtilisateurs);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Récupère un utilisateur par login, dans GetByLogin et si pas trouvé, recharge de la persistance
        /// </summary>
        /// <param name="login"> Le login</param>
        /// <param name="idLicence"> L'identifiant de licence</param>
        /// <returns> Le retour</returns>
        public RetourAvecErreur<Utilisateur> GetOuRechargerUtilisateurByLogin(string login, int idLicence)
        {
            if (string.IsNullOrWhiteSpace(login))
            {
                // Empty or whitespace logins get the same loading-problem message as an unknown
                // user, formatted with the login as given.
                return new RetourAvecErreur<Utilisateur>(string.Format(Traduction.rs_ProblemeChargementUtilisateurX, login));
            }

            Utilisateur utilisateur = this.GestionUtilisateurs.Utilisateurs.GetByLogin(login);

            // A cached non-AD user is returned as is; an AD user is always reloaded from
            // persistence, even when already cached.
            if (utilisateur != null && !utilisateur.IsAD)
            {
                return utilisateur;
            }

            // The result of this load is not checked; the second lookup below decides success
            // instead.
            this.SourceProjet.PersistanceProjet.ChargerUtilisateurAvecGroupes(this.SourceProjet.GetPersistance(), login, idLicence, null);

            utilisateur = this.GestionUtilisateurs.Utilisateurs.GetByLogin(login);
            if (utilisateur == null)
            {
                return new RetourAvecErreur<Utilisateur>(string.Format(Traduction.rs_ProblemeChargementUtilisateurX, login));
            }

            // Completion runs on the whole current user management in place, not only on the
            // reloaded user.
            this.GestionUtilisateurs.FinirChargementAutorisationsEtl(this.ProjetData);
            this.GestionUtilisateurs.FinirChargementAutorisationsDiffusions(this.ProjetMessenger);

            return utilisateur;
        }

        /// <summary>
        /// Charger les diffusions du projet.
        /// </summary>
        public IRetourAvecErreur ChargerDiffusionsProjet()
        {
            return ChargerDiffusionsProjet(this.SourceProjet, this.ProjetMessenger);
        }

        private static IRetourAvecErreur ChargerDiffusionsProjet(SourceProjetServeur sourceProjet, ProjetMessenger projetMessenger)
        {
            // A persistence service is built from the configuration on each call.
            ServicePersistanceMySystemFichierBase persistance = FabriquePersistanceMySystem.Fabriquer(sourceProjet.Configuration);

            // Diffusion names are loaded first so the messenger can build its list; each diffusion
            // is then filled in the loop.
            RetourAvecErreur<GroupePersistantBinaire> retour = persistance.ChargerNomsDiffusions();

            if (!retour.IsOperationReussie) return retour;

            projetMessenger.ChargerMessenger(retour.Retour, sourceProjet.PersistanceProjet);
            foreach (DiffusionLocal diffusion in projetMessenger.Diffusions.EnumererDiffusion())
            {
                var path = diffusion.GetPathParent();
                // For each inheritance level, the first delegate reads the diffusion by its name
                // and parent path, and the second loads one level into another with default save
                // args.
                IRetourAvecErreur retourChargement = diffusion.ChargerAvecHeritage(niveau => persistance.ChargerDiffusion(diffusion.Nom, path, niveau), (x, y) => x.Charger(y, EnumEnregistrerArgs.Default, true), true);
                // The first failure stops the loop; diffusions already loaded stay loaded.
                if (!retourChargement.IsOperationReussie) return retourChargement;
            }

            return RetourAvecErreur.OperationReussie;
        }

        public IRetourAvecErreur ChargerEtlDansProjetData()
        {
            return ChargerEtlDansProjetData(this.SourceProjet, this.ProjetData);
        }

        private static IRetourAvecErreur ChargerEtlDansProjetData(SourceProjetServeur sourceProjet, ProjetData projetData)
        {
            // The cast throws InvalidCastException unless the project persistence is a
            // PersistanceMySystemClientProgramation. On success the shared success value is
            // returned; otherwise the result is converted to a RetourAvecErreur.
            IRetourAvecErreur retour = ((PersistanceMySystemClientProgramation)sourceProjet.PersistanceProjet.GetPersistance()).ChargerETLs(projetData.ProgrammesETLs);

            return retour.IsOperationReussie ? RetourAvecErreur.OperationReussie : RetourAvecErreurHelper.ToRetourAvecErreur(retour);
        }

        /// <summary>
        /// Supprimer dashboard from projet.
        /// </summary>
        /// <param name="identifiant"> The identifiant.</param>
        public void OnSupprimerDashboard(string identifiant)
        {
            // Matches on full name or identifier and takes only the first hit. If nothing matches,
            // the method does nothing and the scanner is not called.
            Dashboard dashboard = this.Dashboards.EnumererDashboards().FirstOrDefault(d => d.NomComplet == identifiant || d.Identifiant == identifiant);
            if (dashboard == null)
            {
                return;
            }

            // Root dashboards live in the project collection and children live in their parent's
            // Liste, so removal must target the right one.
            if (dashboard.Parent == null)
            {
                this.Dashboards.Remove(dashboard);
            }
            else
            {
                dashboard.Parent.Liste.Remove(dashboard);
            }

            // The scanner is told of the removal only after the dashboard is detached.
            this.ScanProjet.DeleteDashboard(dashboard);
        }

        /// <summary>
        /// Supprimer dashboard groupe from projet.
        /// </summary>
        /// <param name="identifiant"> The identifiant.</param>
        /// <param name="parent"> The parent.</param>
        /// <param name="listIdentifiants"> The identifiants.</param>
        public void OnSupprimerDashboardGroupe(string identifiant, string parent, List<string> listIdentifiants)
        {
            DashboardGroupe dashboard = this.Dashboards.EnumererDashboardGroupe().FirstOrDefault(d => (d.NomComplet == identifiant) || d.Identifiant == identifiant);
            if (dashboard == null)
            {
                return;
            }

            // The group is taken out of its parent's list when it has one and, in every case, out
            // of the project collection. No scanner call is made for groups.
            if (dashboard.Parent != null) dashboard.Parent.Liste.Remove(dashboard);

            this.Dashboards.Remove(dashboard);
        }

        public void OnEnregistrerDashboardGroupe(DashboardGroupe dashboardGroupeModifiedOuAjouted)
        {
            string identifiant = dashboardGroupeModifiedOuAjouted.Identifiant;
            // When the identifier is empty, the full name is used as the lookup key instead.
            if (identifiant.IsStringNullOrEmpty())
            {
                identifiant = dashboardGroupeModifiedOuAjouted.NomComplet;
            }

            var scanTemporaire = this.GetByIdentifiantOuNomComplet(identifiant);
            // The parent declared on the incoming object is captured before any change and decides
            // where the group ends up.
            DashboardGroupe oldParent = dashboardGroupeModifiedOuAjouted.Parent;
            var dashboardGroupe = scanTemporaire as DashboardGroupe;

            if (dashboardGroupe == null)
            {
                // If the group is unknown, the incoming object itself is inserted.
                dashboardGroupe = dashboardGroupeModifiedOuAjouted;
            }
            else
            {
                // The existing group is detached from its current place before it is updated, then
                // reattached below.
                if (dashboardGroupe.Parent != null)
                {
                    dashboardGroupe.Parent.Liste.Remove(dashboardGroupe);
                }
                else
                {
                    this.Dashboards.Remove(dashboardGroupe);
                }

                //on garde temporairement les enfants du dashboardGroupe trouvés dans le scan temporaire.
                List<DashboardBase> helpListDashboardOfDashboard = new List<DashboardBase>();
                // The existing children are kept aside before Copy. For example, with existing
                // children A, B and incoming children B, C, the list after Copy is whatever Copy
                // produced (for example B, C), and AddRangeIfNotContains then appends A, because
                // only children not already present are added back.
                helpListDashboardOfDashboard.AddRange(dashboardGroupe.Liste);
                dashboardGroupe.Copy(dashboardGroupeModifiedOuAjouted, CopyArgs.Defaut);
                //nextly, les enfants du groupe modifié qui ne sont plus dans le dashboard group sont remis ici.
                dashboardGroupe.Liste.AddRangeIfNotContains(helpListDashboardOfDashboard);
            }

            // The group goes under the declared parent, or at the root when there is none. An
            // existing group keeps its object identity, so references to it stay valid.
            if (oldParent != null)
            {
                oldParent.AjouterEnfant(dashboardGroupe);
            }
            else
            {
                this.Dashboards.Add(dashboardGroupe);
            }
        }

        /// <summary>
        /// Enregistre un report ou dashboard  dans le dashboard du projet
        /// </summary>
        public void OnEnregistrerDashboard(Dashboard dashboardModifiedOuAjouted)
        {
            // Deleting by Identifiant first makes saving a replace, and it also removes the old
            // scan entry.
            this.OnSupprimerDashboard(dashboardModifiedOuAjouted.Identifiant);

            DashboardGroupe parentDashboard = dashboardModifiedOuAjouted.Parent;

            if (parentDashboard != null)
            {
                // AjouterEnfant places it under the parent it declares; without a parent it goes
                // to the project root.
                parentDashboard.AjouterEnfant(dashboardModifiedOuAjouted);
            }
            else
            {
                this.Dashboards.Add(dashboardModifiedOuAjouted);
            }

            // The dashboard is rescanned with the current user management after it is inserted.
            this.ScanProjet.ScanDashboard(dashboardModifiedOuAjouted, this.GestionUtilisateurs);
        }

        public void OnDeplacerDashboardGroupe(string identifiantDashboard, string identifiantNouveauParent)
        {
            DashboardBase child = this.GetByIdentifiantOuNomComplet(identifiantDashboard);
            DashboardBase nouveauParent = this.GetByIdentifiantOuNomComplet(identifiantNouveauParent);

            if (child != null)
            {
                // The cast throws if the first identifier does not resolve to a DashboardGroupe. A
                // null new parent stays null, so the group moves to the root; a new parent that is
                // not a group throws. Nothing happens when the child is not found.
                DashboardGroupe newDashboard = (DashboardGroupe)child.Cloner();
                newDashboard.Parent = (DashboardGroupe)nouveauParent;
                // The clone is made before deletion, so the save sees a detached object under its
                // new parent and inserts it where it goes.
                this.OnSupprimerDashboardGroupe(identifiantDashboard, null, null);
                this.OnEnregistrerDashboardGroupe(newDashboard);
            }
        }

        /// <summary>
        /// Déplace un dashboard dans une hiérarchie spécifié du projet
        /// </summary>
        /// <param name="ancienDashboard">Le dashboard qui doit etre déplace</param>
        /// <param name="nouveauParent">La hiérarchie à laquelle le Dashboard doit appartenir.</param>
        public void OnDeplacerDashboard(DashboardBase ancienDashboard, DashboardGroupe nouveauParent)
        {
            // The clone is set up before the original is removed. The cast to Dashboard throws if
            // a group is passed. OnEnregistrerDashboard deletes by the same identifier again,
            // which finds nothing on this second pass, then rescans.
            DashboardBase newDashboard = ancienDashboard.Cloner();
            newDashboard.Parent = nouveauParent;
            this.OnSupprimerDashboard(ancienDashboard.Identifiant);
            this.OnEnregistrerDashboard((Dashboard)newDashboard);
        }

        /// <summary>
        /// Enregistrer ETL
        /// </summary>
        /// <param name="programmeEtl">L'ETL en cours d'enregistrement.</param>
        public void OnEnregistrerETL(ProgrammeEtl programmeEtl)
        {
            // Deleting first makes saving a replace rather than adding a duplicate.
            this.OnSupprimerETL(programmeEtl.Identifiant);
            this.ProjetData.ProgrammesETLs.Add(programmeEtl);
        }

        /// <summary>
        /// Supprimer ETL
        /// </summary>
        /// <param name="identifiant">Le nom de l'etl à supprimer</param>
        public void OnSupprimerETL(string identifiant)
        {
            // Matches on name or identifier and removes only the first match. An unknown
            // identifier is a no-op.
            ProgrammeEtl programmeEtl = this.ProjetData.ProgrammesETLs.FirstOrDefault(etl => etl.Nom == identifiant || etl.Identifiant == identifiant);
            if (programmeEtl == null)
            {
                return;
            }

            this.ProjetData.ProgrammesETLs.Remove(programmeEtl);
        }

        /// <summary>
        /// Enregistrer élément
        /// </summary>
        /// <param name="idItem">The id item.</param>
        /// <param name="nomItem">The nom item.</param>
        /// <param name="itemPersistant">The item persistant.</param>
        /// <exception cref="ArgumentOutOfRangeException">Paramètres invalides</exception>
        public void OnEnregistrerItem(string idItem, string nomItem, ItemPersistantBinaire itemPersistant)
        {
            string nomClasse;
            // The group's Cle names the item class and picks the branch of the switch below.
            GroupePersistantDico groupe = itemPersistant.Groupe.ToGroupePersistantDico();

            string nom = nomItem;
            // The parent is looked up in the whole item tree. It is null when IdParent is empty or
            // not found, and any parent that is not a Dossier puts new items at the project root.
            ItemProjetBase parent = itemPersistant.IdParent.IsStringNullOrEmpty() ? null : this.EnumererArbreItemProjet().GetByIdentifiant(itemPersistant.IdParent);

            // A login property replaces the item name, but only the Modele branch uses this name;
            // the other branches use nomItem.
            if (groupe.Contains(GestionUtilisateurs.IdProprieteLogin))
            {
                nom = groupe.GetPropriete(GestionUtilisateurs.IdProprieteLogin, string.Empty);
            }

            nomClasse = groupe.Cle;

            switch (nomClasse)
            {
                case nameof(Modele):
                    Modele modele = this.EnumererArbreModele().GetByIdentifiant(idItem);
                    // A new model is created under the folder parent or at the root and added to
                    // that owner's Liste.
                    if (modele == null)
                    {
                        if (parent is Dossier dossier)
                        {
                            modele = Dossier.CreerModele(groupe, nom, dossier, false);
                            dossier.Liste.Add(modele);
                        }
                        else
                        {
                            modele = Dossier.CreerModele(groupe, nom, this, false);
                            this.Liste.Add(modele);
                        }

                        // For new models only, the extension block is taken out of the group and
                        // loaded into the model's inheritance.
                        GroupePersistantDico classe = groupe.GetGroupeDicoAndRemove(InfoExtension.BalisePourIdentifiant);
                        if (classe != null)
                        {
                            modele.InfoExtension.Heritage.Charger(classe);
                        }
                    }
                    else
                    {
                        // An existing model is only renamed here; its full reload follows.
                        modele.Nom = nom;
                    }

                    // New and existing models are both reloaded with their connection from
                    // persistence.
                    PersistanceProjetHelper.ChargerModeleEtConnexion(this, this.SourceProjet.GetPersistance(), modele, true);

                    // Every report in every dashboard that points at this model has its field and
                    // filter formulas updated to match the reloaded model.
                    foreach (ReportExecutableBase modeleAssocie in this.Dashboards.EnumererDashboards().SelectMany(d => d.EnumererReports()).Where(m => m.Modele == modele))
                    {
                        modeleAssocie.ModifierFormuleChampsFiltres(modele);
                    }

                    break;
                case nameof(Dossier):
                    Dossier dossierAModifier = this.EnumererArbreDossier().FirstOrDefault(d => d.Identifiant == idItem);

                    if (dossierAModifier == null)
                    {
                        if (parent is Dossier dossier)
                        {
                            dossierAModifier = new Dossier(dossier) { Nom = nomItem };
                            dossier.Liste.Add(dossierAModifier);
                        }
                        else
                        {
                            dossierAModifier = new Dossier(this) { Nom = nomItem };
                            this.Liste.Add(dossierAModifier);
                        }
                    }

                    // The folder name is set again after Charger, so the nomItem passed in wins
                    // over any name held in the group.
                    dossierAModifier.Charger(groupe);
                    dossierAModifier.Nom = nomItem;

                    break;
                case nameof(ExcelConnexionLocal):
                case nameof(ConnexionBaseDeDonnee):
                    // Both connection classes share this branch; an existing connection is reused
                    // whatever its class, and a new one is built to match the class name.
                    ConnexionBase connexion = this.EnumererArbreOfType<ConnexionBase>().FirstOrDefault(c => c.Identifiant == idItem);
                    if (connexion == null)
                    {
                        if (parent is Dossier dossier)
                        {
                            switch (nomClasse)
                            {
                                case nameof(ExcelConnexionLocal):
                                    connexion = new ExcelConnexionLocal(nomItem, dossier);
                                    break;
                                case nameof(ConnexionBaseDeDonnee):
                                    connexion = new ConnexionBaseDeDonnee(nomItem, dossier);
                                    break;
                                default:
                                    connexion = connexion;
                                    break;
                            }

                            dossier.Liste.Add(connexion);
                        }
                        else
                        {
                            switch (nomClasse)
                            {
                                case nameof(ExcelConnexionLocal):
                                    connexion = new ExcelConnexionLocal(nomItem, this);
                                    break;
                                case nameof(ConnexionBaseDeDonnee):
                                    connexion = new ConnexionBaseDeDonnee(nomItem, this);
                                    break;
                                default:
                                    connexion = connexion;
                                    break;
                            }

                            this.Liste.Add(connexion);
                        }
                    }

                    // Loaded from persistence whether the connection is new or existing.
                    PersistanceProjetHelper.ChargerConnexion(this.SourceProjet.GetPersistance(), connexion, true, true);

                    // The token list is rebuilt wholesale from the tokens enumerated for this
                    // project's name.
                    this.Tokens.Clear();
                    this.Tokens.AddRange(ControleurTokenOAuth.EnumerateProjectTokens(this.Nom));
                    break;
                case nameof(DetailsDernierETL):
                    Modele modele1 = this.EnumererArbreModele().GetByIdentifiant(idItem);
                    if (modele1 == null)
                    {
                        // An unknown model is ignored silently here, unlike an unknown class name,
                        // which throws.
                        return;
                    }

                    modele1.ChargerDernierETLFromDico(groupe);
                    break;
                case nameof(TableCorrespondance):
                    TableCorrespondance tableCorrespondance = this.TablesCorrespondance.FirstOrDefault(m => m.Identifiant == idItem);
                    if (tableCorrespondance == null)
                    {
                        // A new table gets only its name from the call and its contents from
                        // persistence; an existing one first loads the group.
                        tableCorrespondance = new TableCorrespondance(nomItem);
                        this.TablesCorrespondance.Add(tableCorrespondance);
                    }
                    else
                    {
                        tableCorrespondance.Charger(groupe);
                    }

                    PersistanceProjetHelper.ChargerTableDeCorrespondance(this.SourceProjet.GetPersistance(), tableCorrespondance);

                    break;
                default:
                    // An unknown class name throws before the project is changed, since the
                    // lookups above only read.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Appelée lors d'un enregistrement sur le projet.
        /// </summary>
        /// <param name="dossiers">La liste des dossiers publiés.</param>
        public void OnModificationModelManagement(GroupePersistantList dossiers)
        {
            // The published folder list is rebuilt from scratch on each call.
            this.DossierPublies.Clear();
            foreach (GroupePersistantDico groupe in dossiers.OfType<GroupePersistantDico>())
            {
                DossierPublied d = new DossierPublied(this, string.Empty);
                d.Charger(groupe);
                // Entries sharing a name are merged: later models are added to the first
                // folder rather than creating a duplicate.
                if (this.DossierPublies.All(x => x.Nom != d.Nom))
                {
                    this.DossierPublies.Add(d);
                }
                else
                {
                    this.DossierPublies.First(x => x.Nom == d.Nom).Modeles.AddRange(d.Modeles);
                }
            }
        }

        /// <summary>
        /// Enregistrer les palettes du projet.
        /// </summary>
        /// <param name="paletteManager">le manager des palettes</param>
        /// <param name="themeProjet">Le thème projet.</param>
        /// <param name="servicePersistance">Le service de persistance MySystemFichier.</param>
        public void OnEnregistrerPalettesProjet(PalettesManager paletteManager, ThemeProjet themeProjet, ServicePersistanceMySystemFichierBase servicePersistance)
        {
            // The asynchronous load is waited on synchronously. The tuple holds an optional
            // palette group and an optional theme group.
            if (!AsyncHelper.CallAndWait(() => servicePersistance.ChargerPalettesProjet()).TryGetRetour(out (GroupePersistantBinaire? GroupeDePalette, GroupePersistantBinaire? themeProjet) r))
            {
                Journal.EcrireErreur("Problème de chargement à l'enregistrement des palettes de couleurs.");
                // On failure the error is logged, the debugger breaks only when one is attached,
                // and palettes and theme stay as they were.
                if (Debugger.IsAttached) Debugger.Break();
                return;
            }

            // Without a palette group, the current palettes are kept.
            if (r.GroupeDePalette != null)
            {
                this.PalettesManager.Charger(r.GroupeDePalette.Value);
            }

            if (r.themeProjet != null)
            {
                this.Theme.Charger(r.themeProjet.Value);
            }
            else
            {
                // Without a theme group, the selected palette is reset rather than left at its
                // previous value.
                this.Theme.ResetPaletteSelectionned();
            }

            // This runs on every successful load, with the project's own palette manager,
            // whichever groups were present.
            this.Theme.OwnerChargementFini(this.PalettesManager);
        }

        #endregion
    }

    #endregion
}
