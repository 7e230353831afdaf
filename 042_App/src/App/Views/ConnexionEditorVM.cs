/*
 * View model for a dialog that creates or edits a database connection item. The constructor copies
 * the bound connection's name, description, timeout, type, close delay and databases into local
 * fields and wraps each database in a DatabaseSettingsVM. It also registers rules for forbidden
 * names, valid file names and unique variable keys. Bound properties edit only these copies, and
 * changing the connection type resets the parameters of every database and refreshes dataVM.
 * CurrentMode switches the dialog between this properties view and partageItem for sharing. The
 * undo/redo builders turn the edited values into grouped rename, edit and sharing actions.
 */
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Regles;
using MyDatabase.Interface.MyEnum;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.CustomControl;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MyDatabase.Interface;
using GalroVik.FW.Win;
using GalroVik.RUI.Vue;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;

namespace App.Views
{
    internal sealed partial class ConnexionEditorVM : ProprieteVueModeleDCBase
    {
        /// <summary>
        /// The connection being edited or created, returned by GetConnexion; the constructor reads
        /// all initial values from its bound object.
        /// </summary>
        private readonly ConnexionItemVM connexionVM;
        private readonly IDossierVM<Dossier> dossierVM;
        private readonly NomInterdit nomInterditRegle;
        private readonly NomFichierValide nomFichierRegle;
        /// <summary>
        /// Not readonly: CreerUndoRedoPourCreation replaces it with the item produced by the add
        /// command before ConnexionEditUndoRedo and the undo groups receive it.
        /// </summary>
        private ConnexionItemVM connexionModifiable;
        private readonly ProjetDataDC projetData;
        private readonly RegleClesUniqueDansListe cleUniqueRegle;
        private readonly bool canModifierNom;
        private readonly List<string> hostnames;
        private readonly ConnectionSettingsVM dataVM;
        private readonly PartageItemDC partageItem;
        private readonly EnumSSLMode[] sslModes;
        /// <summary>
        /// Property names for OnPropertyChanged are computed once per type from member expressions
        /// instead of being written as literals; the other static *Name fields follow the same
        /// pattern.
        /// </summary>
        private static readonly string isModePartageName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsModePartage);
        private readonly bool hasAccesPartage;
        /// <summary>
        /// Holds either this instance (properties view) or partageItem (sharing view); it starts as
        /// this.
        /// </summary>
        private VueModeleBase currentMode;
        private static readonly string currentModeName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.CurrentMode);
        private static readonly string nomName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.Nom);
        private string nom;
        private static readonly string descriptionName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.Description);
        private string description;
        private readonly ObservableCollection<NommableValeurVM<EnumConnexion>> connexions;
        private static readonly string connexionName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.Connexion);
        private EnumConnexion connexionType;
        private static readonly string typeConnexionName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.TypeConnexion);
        private static readonly string actualiserTablesName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsActualiserTablesAutomatiquement);
        private bool actualiserTables;
        private readonly ObservableCollection<DatabaseSettingsVM> baseDeDonnees;
        private DatabaseSettingsVM selectedBaseDeDonnee;
        private static readonly string selectedBaseDeDonneeName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.SelectedBaseDeDonnee);
        private static readonly string droitEcritureName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsDroitEcriture);
        private bool droitEcriture;
        private bool isOdbc;
        private static readonly string isOdbcName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsOdbc);
        /// <summary>
        /// Kept in step with delaiApresFermeture, where -1 means no delay after closing.
        /// </summary>
        private bool avecTempoFermeture;
        private static readonly string avecTempoFermetureName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsAvecTempoFermeture);
        private int delaiApresFermeture;
        private static readonly string delaiApresFermetureName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.DelaiApresFermeture);
        private TimeSpan? timeOut;
        private static readonly string timeOutName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.TimeOut);
        private static readonly string creationConnexionName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsCreationConnexion);
        private static readonly string cDataRestName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsCDataRest);
        private static readonly string oDataName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsOData);
        private static readonly string bddSupprimableName = ReflexionHelper<ConnexionEditorVM>.GetNomMembreAvecAjout(_ => _.IsBddSupprimable);
        private ICommand syntaxeSqlCommand;
        private ICommand passerModePartageCmd;
        private ICommand passerModeProprietesCmd;
        private ICommand newBddCmd;
        private ICommand dupliquerBddCmd;
        private ICommand adminOdbcCmd;
        private ICommand modifierTypeCmd;
        private ICommand naviguerAideCmd;
        /// <summary>
        /// Set to true by PrecedentAction and to false by AnnulerExecute, so after the window
        /// closes IsPrecedentDemande tells a Back click apart from a cancel.
        /// </summary>
        private bool precedentDemande;
        private ICommand precedentCmd;
        private ICommand annulerChargementCmd;

        /// <summary>
        /// Filled only when editing, with the keys of the first database's variables mapped to
        /// empty strings; in creation mode it stays empty.
        /// </summary>
        internal readonly Dictionary<string, string> variables = new Dictionary<string, string>();

        /// <summary>
        /// The order of steps matters: connexionVM must be assigned before GetConnexion or
        /// MettreAJourDroits is called, connexionType before the Connexion getter is read, and the
        /// database list must be filled before First() is called on it.
        /// </summary>
        internal ConnexionEditorVM(bool p_IsModeCreation, ConnexionItemVM p_Connexion, IDossierVM<Dossier> p_Dossier, ConnexionItemVM p_ConnexionModifiable, UndoRedoManager p_UndoRedoManager, ProjetDataDC p_Projet, bool p_CanModifierNom = true)
            : base(p_IsModeCreation, p_UndoRedoManager, true)
        {
            currentMode = this;
            connexionVM = p_Connexion;
            dossierVM = p_Dossier;
            connexionModifiable = p_ConnexionModifiable;
            projetData = p_Projet;
            // A datawarehouse connection never allows renaming, whatever p_CanModifierNom says.
            canModifierNom = p_CanModifierNom && !GetConnexion().ObjetBinded.IsDatawarehouse;
            if (!p_IsModeCreation)
            {
                // Reads BaseDeDonnees[0], so an edited connection must hold at least one database.
                foreach (KeyValuePair<string, string> l_BdVar in ((ConnexionBaseDeDonnee)p_Connexion.ObjetBinded).BaseDeDonnees[0].Variables)
                {
                    variables.Add(l_BdVar.Key, string.Empty);
                }
            }
            // Sets IsDroitEcriture from the user's rights and lock state before any command reads
            // it.
            MettreAJourDroits();

            // Datawarehouse connections offer only the types returned by
            // GetConnexionsCompatiblesDW; the others offer every configurable type. Either way the
            // list is sorted by display name.
            IEnumerable<NommableValeurVM<EnumConnexion>> l_NommableValeurVMs = (GetConnexion().ObjetBinded.IsDatawarehouse ? EnumConnexionHelper.GetConnexionsCompatiblesDW() : EnumConnexionHelper.GetConnexionsConfigurables()).Select(_ => new NommableValeurVM<EnumConnexion>(_, EnumConnexionHelper.GetLibelle));
            connexions = new ObservableCollection<NommableValeurVM<EnumConnexion>>(l_NommableValeurVMs.OrderBy(_ => _.Nom));

            connexionType = ((ConnexionBaseDeDonnee)p_Connexion.ObjetBinded).ConnexionType;

            // The sharing view model shares this editor's undo/redo manager, so its changes can go
            // into the same undo group.
            partageItem = new PartageItemDC(p_Projet.ObjetBinded, p_Connexion, p_Projet.GetPartageSource(), _UndoRedoManager, true, null);

            hasAccesPartage = ComputeHasAccesPartage();

            nom = GetConnexion().Nom;
            description = GetConnexion().ObjetBinded.Description;
            timeOut = GetConnexion().ObjetBinded.TimeOut;

            actualiserTables = ((ConnexionBaseDeDonnee)p_Connexion.ObjetBinded).IsActualiserTablesAutomatiquement;
            delaiApresFermeture = ((ConnexionBaseDeDonnee)p_Connexion.ObjetBinded).DelaiApresFermeture;
            // Any stored delay other than -1, including 0, turns on the close-delay option.
            if (delaiApresFermeture != -1)
            {
                avecTempoFermeture = true;
            }
            hostnames = GetHostNamesAndAddresses().ToList();

            sslModes = EnumSSLPemModeHelper.PossibleSSLMode;

            baseDeDonnees = new ObservableCollection<DatabaseSettingsVM>();
            // Ordinal sort is case-sensitive, so a database named "Zeta" comes before one named
            // "alpha".
            foreach (BaseDeDonnee l_BaseDeDonnee in ((ConnexionBaseDeDonnee)p_Connexion.ObjetBinded).BaseDeDonnees.OrderBy(_ => _.Nom, StringComparer.Ordinal))
            {
                DatabaseSettingsVM l_Object_ConnexionConfiguration = new DatabaseSettingsVM(l_BaseDeDonnee, this);
                BaseDeDonnees.Add(l_Object_ConnexionConfiguration);
            }
            // First() throws on an empty list; the initial selection is the first database after
            // the ordinal sort.
            selectedBaseDeDonnee = BaseDeDonnees.First();

            dataVM = new ConnectionSettingsVM(this, p_Connexion);

            // Connexion is null when the stored type is not among the offered types, and IsOdbc
            // then stays false.
            if (Connexion != null)
            {
                (DatabaseType, DataProviderKind) l_EnumBaseDeDonnee = DatabaseProviders.GetProviderInfo(Connexion.Valeur);
                // The ODBC flag depends on the provider kind mapped from the connection type, not
                // on the type itself.
                IsOdbc = l_EnumBaseDeDonnee.Item2 == DataProviderKind.ODBC;
            }

            // Names that the connection may not take: its siblings in its parent folder, or in the
            // project root when it has no parent or the parent is the project. The connection
            // itself is excluded, so keeping its current name passes.
            IEnumerable<string> l_Names = GetConnexion().Parent != null && GetConnexion().Parent != p_Projet
                ? ((IVueModeleBase<Dossier>)GetConnexion().Parent).ObjetBinded.Liste.Sauf(GetConnexion().ObjetBinded).Select(_ => _.Nom)
                : ((Dossier)p_Projet.ObjetBinded).Liste.Sauf(GetConnexion().ObjetBinded).Select(_ => _.Nom);
            nomInterditRegle = new NomInterdit(GetNomForNomInterdit, l_Names, true);
            Regles.Add(nomInterditRegle);

            nomFichierRegle = new NomFichierValide(GetNomForFichierRegle, false);
            Regles.Add(nomFichierRegle);
            // Only the file-name rule is checked at once, so an invalid initial name is flagged
            // when the dialog opens; the forbidden-name rule is first checked when Nom changes.
            nomFichierRegle.Verifier();

            //Key
            cleUniqueRegle = new RegleClesUniqueDansListe(GetVariableNoms);
            // The rule calls GetVariableNoms each time it checks, so it always sees the current
            // keys of the first database.
            Regles.Add(cleUniqueRegle);
        }
        #region Proprietes

        internal ConnexionItemVM GetConnexion() => connexionVM;
        internal ProjetDataDC GetProjetData() => projetData;
        internal RegleClesUniqueDansListe GetCleUniqueRegle() => cleUniqueRegle;

        public bool IsCanModifierNom => canModifierNom;
        public List<string> Hostnames => hostnames;

        internal ConnectionSettingsVM GetDataVM() => dataVM;

        #region Partage
        public PartageItemDC PartageItemDC => partageItem;
        public EnumSSLMode[] SSLMode => sslModes;
        /// <summary>
        /// Reference comparison: true only while CurrentMode is the partageItem instance.
        /// </summary>
        public bool IsModePartage => CurrentMode == PartageItemDC;
        public bool HasAccesPartage => hasAccesPartage;

        private bool ComputeHasAccesPartage()
        {
            // Checks for a missing connection; it is computed once in the constructor and cached
            // in hasAccesPartage.
            if (null == GetConnexion())
            {
                return false;
            }
            return GetConnexion().CanCurrentUserEdit();
        }
        #endregion Partage

        #region Mode et contr√¥leur en cours
        public VueModeleBase CurrentMode
        {
            get => currentMode;
            private set
            {
                // Also raises notifications for IsModePartage and IsCreationConnexion, since both
                // derive from CurrentMode.
                currentMode = value;

                OnPropertyChanged(currentModeName);
                OnPropertyChanged(isModePartageName);
                OnPropertyChanged(creationConnexionName);

                // User management is reloaded each time the sharing view is entered, not only the
                // first time.
                if (currentMode == PartageItemDC)
                {
                    PartageItemDC.ChargerGestionUtilisateurs();
                }
            }
        }
        #endregion Mode en cours
        #endregion Proprietes
        #region Proprietes Binding

        #region Connexion
        public string Nom
        {
            get => nom;
            set
            {
                // With exactly one database whose name matches the old connection name ignoring
                // case, the database is renamed too. Example: connection "Sales" with single
                // database "sales", new Nom "Orders" renames the database to "Orders"; with two
                // databases, neither is renamed.
                if (BaseDeDonnees.Count == 1)
                {
                    DatabaseSettingsVM l_Object_ConnexionConfiguration = BaseDeDonnees.First();

                    if (string.Equals(l_Object_ConnexionConfiguration.Nom, nom, StringComparison.OrdinalIgnoreCase))
                    {
                        l_Object_ConnexionConfiguration.Nom = value;
                    }
                }

                nom = value;
                // Both rules are checked again after the field changes because they read the name
                // through GetNomForNomInterdit and GetNomForFichierRegle.
                nomInterditRegle.Verifier();
                nomFichierRegle.Verifier();
                OnPropertyChanged(nomName);
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged(descriptionName);
            }
        }

        public ObservableCollection<NommableValeurVM<EnumConnexion>> Connexions => connexions;

        public NommableValeurVM<EnumConnexion> Connexion
        {
            // Looks up the offered entry whose value equals connexionType; returns null when that
            // type is not offered.
            get => Connexions.FirstOrDefault(IsConnexionSelectionnee);
            set
            {
                // Choosing null stores EnumConnexion.Undefined. Every database's parameters are then
                // reset to the defaults of the new type, so values already entered are lost.
                connexionType = value?.Valeur ?? EnumConnexion.Undefined;

                foreach (DatabaseSettingsVM l_Configuration in BaseDeDonnees)
                {
                    l_Configuration.LoadDefaultParametres();
                }

                // The settings view model is refreshed only after every database has reloaded its
                // defaults.
                GetDataVM().UpdaterUserParams();
                GetDataVM().UpdateParamsList();

                OnPropertyChanged(connexionName);
                OnPropertyChanged(typeConnexionName);
            }
        }

        public string TypeConnexion
        {
            get
            {
                NommableValeurVM<EnumConnexion> l_TypeDeConnexion = Connexion;
                // For the ConnectCloud type the label joins the type name and the data source
                // label of the first database (not the selected one) with a decoded separator.
                if (l_TypeDeConnexion?.Valeur == EnumConnexion.CDataConnectCloud)
                {
                    DatabaseSettingsVM l_SelectedBaseDeDonnee = BaseDeDonnees.First();
                    if (l_SelectedBaseDeDonnee.BaseDeDonnee is BaseDeDonneeCDataConnectCloud l_BaseDeDonneeCDataConnectCloud)
                    {
                        return string.Join(StringDecoder.GetText(-1034651423), Connexion.Nom, TypeConnexionConnectCloudVMHelper.GetLibelle(l_BaseDeDonneeCDataConnectCloud.SourceDeDonneeConnectCloud));
                    }
                }

                // Returns null when no offered type matches connexionType.
                return Connexion?.Nom;
            }
        }
        #endregion Connexion

        #region ActualiserTableAutomatiquement
        public bool IsActualiserTablesAutomatiquement
        {
            get => actualiserTables;
            set
            {
                actualiserTables = value;
                OnPropertyChanged(actualiserTablesName);
            }
        }
        #endregion ActualiserTableAutomatiquement

        #region Collection BaseDeDonnees
        public ObservableCollection<DatabaseSettingsVM> BaseDeDonnees => baseDeDonnees;
        public DatabaseSettingsVM SelectedBaseDeDonnee
        {
            get => selectedBaseDeDonnee;
            set
            {
                selectedBaseDeDonnee = value;
                OnPropertyChanged(selectedBaseDeDonneeName);
            }
        }
        #endregion

        #region Droit ecriture 
        public bool IsDroitEcriture
        {
            get => droitEcriture;
            set
            {
                droitEcriture = value;
                OnPropertyChanged(droitEcritureName);
            }
        }
        #endregion Droit ecriture

        #region Is Base de donnÈes ODBC
        public bool IsOdbc
        {
            get => isOdbc;
            set
            {
                isOdbc = value;
                OnPropertyChanged(isOdbcName);
            }
        }
        #endregion Is Base de donnÈes ODBC

        #region Action sur Fermeture
        public bool IsAvecTempoFermeture
        {
            get => avecTempoFermeture;
            set
            {
                avecTempoFermeture = value;
                OnPropertyChanged(avecTempoFermetureName);
                // Turning the option off stores -1 through the property so that a notification is
                // raised. Turning it on sets 1 only when the delay was -1; a delay of 5 that is
                // already stored is kept.
                if (!value)
                {
                    DelaiApresFermeture = -1;
                }
                else
                {
                    if (delaiApresFermeture == -1)
                    {
                        DelaiApresFermeture = 1;
                    }
                }
            }
        }

        public int DelaiApresFermeture
        {
            get => delaiApresFermeture;
            set
            {
                delaiApresFermeture = value;
                OnPropertyChanged(delaiApresFermetureName);
            }
        }
        #endregion Action sur Fermeture

        #region TimeOut

        public TimeSpan? TimeOut
        {
            get => timeOut;
            set
            {
                // A null value leaves the stored timeout unchanged but still raises the
                // notification.
                if (value.HasValue)
                {
                    // Any value of one day or more is clamped to 23 hours: 1 day 2 hours becomes
                    // 23:00:00, while 4:30:00 is stored as it is.
                    if (value.Value.Days > 0)
                    {
                        timeOut = new TimeSpan(23, 0, 0);
                    }
                    else
                    {
                        timeOut = value;
                    }
                }

                OnPropertyChanged(timeOutName);
            }
        }
        #endregion TimeOut

        #region IsCreationConnexion
        /// <summary>
        /// True only while the sharing view is shown during creation of a new connection.
        /// </summary>
        public bool IsCreationConnexion { get => CurrentMode == PartageItemDC && _IsModeCreation; }
        #endregion IsCreationConnexion

        #region IsTypeConnexionModifiable
        /// <summary>
        /// Never modifiable in creation mode. When editing, an unknown type (Connexion null) is
        /// modifiable; otherwise DatabaseProviders decides from the database type and the
        /// datawarehouse flag.
        /// </summary>
        public bool IsTypeConnexionModifiable => !_IsModeCreation && (Connexion is null || DatabaseProviders.IsTypeModifiable(DatabaseProviders.GetProviderInfo(Connexion.Valeur).Item1, GetConnexion().ObjetBinded.IsDatawarehouse));
        #endregion IsTypeConnexionModifiable

        #region IsacData
        public bool IsCDataRest
        {
            get
            {
                NommableValeurVM<EnumConnexion> l_TypeDeConnexion = Connexion;
                return l_TypeDeConnexion is null ? false : l_TypeDeConnexion.Valeur == EnumConnexion.CDataRest;
            }
        }
        #endregion

        #region IsOData
        public bool IsOData
        {
            get
            {
                NommableValeurVM<EnumConnexion> l_TypeDeConnexion = Connexion;
                return l_TypeDeConnexion is null ? false : l_TypeDeConnexion.Valeur == EnumConnexion.CDataOData;
            }
        }
        #endregion

        /// <summary>
        /// Uses connexionType directly, so it stays correct even when that type is not in the
        /// offered list.
        /// </summary>
        public bool IsAfficherMultiConnexion => connexionType != EnumConnexion.CDataConnectCloud;

        /// <summary>
        /// Deleting a database is allowed only when at least two exist, so a connection never loses
        /// its last one.
        /// </summary>
        public bool IsBddSupprimable => BaseDeDonnees.Count > 1;
        #endregion

        #region Binding Command
        /// <summary>
        /// Each command is created on first access and cached in its field.
        /// </summary>
        public ICommand SyntaxeSQLCommand => syntaxeSqlCommand ?? (syntaxeSqlCommand = new DelegateCommand(ShowSyntaxeSql));
        private void ShowSyntaxeSql()
        {
            GalroVik.RUI.Vue.WindowManager.ShowWindow(new SyntaxeSqlView(GetDataVM()), GetDataVM(), true, true);
        }

        public ICommand PasserModePartageCommand => passerModePartageCmd ?? (passerModePartageCmd = new DelegateCommand(PasserModePartage, CanPasserModePartage));

        public ICommand PasserModeProprietesCommand => passerModeProprietesCmd ?? (passerModeProprietesCmd = new DelegateCommand(PasserModeProprietes, CanPasserModeProprietes));

        public ICommand NewBddCommand => newBddCmd ?? (newBddCmd = new DelegateCommand(CreerNouvelleBdd, CanCreerBdd));

        private bool CanCreerBdd()
        {
            // New databases cannot be added to a datawarehouse connection.
            return !GetConnexion().ObjetBinded.IsDatawarehouse;
        }

        private void CreerNouvelleBdd()
        {
            // The new name is made unique among the existing database names from a decoded base
            // label, and the database is built for the current connexionType.
            DatabaseSettingsVM l_Object_ConnexionConfiguration =
                new DatabaseSettingsVM(BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion(
                    NomHelper.NouveauNom(BaseDeDonnees.Select(_ => _.Nom).ToList(), StringDecoder.GetText(-1034679981), true, false, 1), connexionType), this);

            // Copies the first database's variables so that every database shares the key set that
            // cleUniqueRegle checks on the first one.
            l_Object_ConnexionConfiguration.SynchroniserVariables(BaseDeDonnees.First().Variables);

            BaseDeDonnees.Add(l_Object_ConnexionConfiguration);
            SelectedBaseDeDonnee = l_Object_ConnexionConfiguration;
            // The new database becomes the selection and opens in edit state.
            SelectedBaseDeDonnee.IsInEdition = true;
        }

        public ICommand DupliquerBddCommand => dupliquerBddCmd ?? (dupliquerBddCmd = new DelegateCommandAsync(CreerBddAsync, CanDupliquerBdd, null, false, true));

        private bool CanDupliquerBdd()
        {
            // Duplication needs a connection that is not a datawarehouse, not locked and not of
            // the IsCDataRest type, and every ItemModeleDataVM in its flattened child list must be
            // selected.
            return !GetConnexion().ObjetBinded.IsDatawarehouse && !GetConnexion().ObjetBinded.InfoExtension.IsVerrouilled && !IsCDataRest && ItemProjetHelper2.Aplatir(GetConnexion().Liste).OfType<ItemModeleDataVM>().All(_ => _.IsSelected);
        }

        /// <summary>
        /// Builds a fresh database just as CreerNouvelleBdd does, then copies parameter values from
        /// the selected database by key.
        /// </summary>
        private async Task CreerBddAsync(CancellationToken e)
        {
            DatabaseSettingsVM l_Object_ConnexionConfiguration = new DatabaseSettingsVM(
                BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion(
                    NomHelper.NouveauNom(BaseDeDonnees.Select(_ => _.Nom).ToList(), StringDecoder.GetText(-1034679981), true, false, 1), connexionType), this);

            l_Object_ConnexionConfiguration.SynchroniserVariables(BaseDeDonnees.First().Variables);

            // Copying is skipped when the selected database has no stored parameters.
            if (SelectedBaseDeDonnee.BaseDeDonnee.Parametre.Any())
            {
                foreach (ConnectionParameterViewModel l_Parametre in SelectedBaseDeDonnee.Parametres)
                {
                    // One decoded key is never copied, so the new database keeps its own default
                    // for that parameter.
                    if (l_Parametre.Cle == StringDecoder.GetText(-1034679985))
                    {
                        continue;
                    }

                    // Source parameters that have no key match in the new database are ignored.
                    ConnectionParameterViewModel l_ParametreDestination = l_Object_ConnexionConfiguration.Parametres.FirstOrDefault(_ => _.Cle == l_Parametre.Cle);
                    if (l_ParametreDestination != null)
                    {
                        l_ParametreDestination.Valeur = l_Parametre.Valeur;
                    }
                }
            }

            BaseDeDonnees.Add(l_Object_ConnexionConfiguration);
            SelectedBaseDeDonnee = l_Object_ConnexionConfiguration;
            SelectedBaseDeDonnee.IsInEdition = true;
        }

        public ICommand AdminODBCCommand => adminOdbcCmd ?? (adminOdbcCmd = new DelegateCommand(OpenOdbcAdmin));

        private static void OpenOdbcAdmin()
        {
            // Calls the native ODBC data source management dialog, passing the main window's
            // handle as owner; the null-forgiving operator assumes a main window exists.
            MethodesNatives.SQLManageDataSources(new WindowInteropHelper(System.Windows.Application.Current.MainWindow!).Handle);
        }

        public ICommand ModifierTypeConnexionCommand => modifierTypeCmd ?? (modifierTypeCmd = new DelegateCommand(ModifierTypeConnexion));
        public ICommand NaviquerVersAideCData => naviguerAideCmd ?? (naviguerAideCmd = new DelegateCommand(OuvrirAideCData));
        private void OuvrirAideCData()
        {
            string l_Url;
            // Picks one of two decoded help addresses depending on IsCDataRest.
            if (IsCDataRest)
            {
                l_Url = StringDecoder.GetText(-1034679938);
            }
            else
            {
                l_Url = StringDecoder.GetText(-1034680058);
            }

            GalroVik.FW.Helper.ProcessHelper.Start(l_Url, string.Empty, true, false, false);
        }
        private void ModifierTypeConnexion()
        {
            // Changing the type is only offered when editing; in creation mode the command does
            // nothing.
            if (_IsModeCreation)
            {
                return;
            }

            // The dialog is preset with the current type when it is known.
            ConnexionDialogVM l_Vue = new ConnexionDialogVM(GetConnexion().ObjetBinded.IsDatawarehouse, _IsModeCreation, GetProjetData().DataDC.GetBarresLateralesVisibles());

            if (Connexion != null)
            {
                l_Vue.SetTypeConnexion(Connexion.Valeur);
            }

            if (GalroVik.RUI.Vue.WindowManager.ShowWindow(l_Vue, l_Vue, true, true))
            {
                // IsOData is evaluated before connexionType changes, so this branch runs when
                // leaving the OData type as well as when choosing it.
                if (IsOData || l_Vue.GetTypeConnexion() == EnumConnexion.CDataOData)
                {
                    connexionType = l_Vue.GetTypeConnexion();

                    // Iterates over a copy because the loop changes the list. Each database is
                    // removed and its rebuilt version appended, so the final order matches the
                    // original: [A,B] becomes [B,A'] and then [A',B'].
                    foreach (DatabaseSettingsVM l_Item in BaseDeDonnees.ToList())
                    {
                        BaseDeDonnee l_BaseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion(l_Item.Nom, connexionType);
                        // Only names and variables are carried over; parameter values are rebuilt
                        // from scratch for the new type. TryAdd keeps any key the helper already
                        // created.
                        l_Item.Variables.ForEach(p => l_BaseDeDonnee.Variables.TryAdd(p.Clef, p.Valeur));

                        DatabaseSettingsVM l_NouvelleBdd = new DatabaseSettingsVM(l_BaseDeDonnee, this);
                        BaseDeDonnees.Remove(l_Item);
                        BaseDeDonnees.Add(l_NouvelleBdd);
                    }

                    // The old selection no longer exists in the list, so the first rebuilt
                    // database is selected.
                    SelectedBaseDeDonnee = BaseDeDonnees.First();

                    GetDataVM().UpdaterUserParams();
                    GetDataVM().UpdateParamsList();

                    OnPropertyChanged(connexionName);
                    OnPropertyChanged(typeConnexionName);
                    // The IsCDataRest and IsOData notifications are raised explicitly because the
                    // type changed without going through the Connexion setter.
                    OnPropertyChanged(cDataRestName);
                    OnPropertyChanged(oDataName);
                }
                else
                {
                    // Other type changes go through the Connexion setter, which resets parameters
                    // to defaults. First() throws if the chosen type is not in Connexions.
                    Connexion = connexions.First(_ => _.Valeur == l_Vue.GetTypeConnexion());
                }
            }
        }

        /// <summary>
        /// Commande pour le bouton Precedent
        /// </summary>
        public ICommand PrecedentCommand => precedentCmd ?? (precedentCmd = new DelegateCommand(PrecedentAction));

        /// <summary>
        /// Action de la Commande pour le bouton Precedent
        /// </summary>
        private void PrecedentAction()
        {
            // The flag is set before the window closes so that IsPrecedentDemande already reports
            // true afterwards.
            SetPrecedentDemande(true);
            GalroVik.RUI.Vue.WindowManager.CloseWindow(this, false, true);
        }

        /// <summary>
        /// Indique si l'utilsateur a cliquÈ sur le bouton prÈcÈdent
        /// </summary>
        internal bool IsPrecedentDemande() => precedentDemande;
        private void SetPrecedentDemande(bool e)
        {
            precedentDemande = e;
        }

        /// <summary>
        /// Commande pour le bouton pour annuler le chargement en cours
        /// </summary>
        public ICommand AnnulerChargementEnCoursCommand => annulerChargementCmd ?? (annulerChargementCmd = new DelegateCommand(AnnulerChargement));

        /// <summary>
        /// Stop le PleaseWait en cours
        /// </summary>
        private void AnnulerChargement()
        {
            // Clears the wait cursor and every loading indicator of the sharing view, then removes
            // the pending wait display.
            WindowHelper.SetCursorNull();
            PartageItemDC.IsChargementEnCours = false;
            PartageItemDC.LibelleChargementEnCours = string.Empty;
            PartageItemDC.IsAfficherChargementBoutonAnnuler = false;
            TokenConnectionInitializer.RetraitPleaseWait();
        }

        /// <summary>
        /// Met ‡ jour indique si c'est un droit en ecriture ou non
        /// </summary>
        internal void MettreAJourDroits()
        {
            // Writing needs edit authorization and an unlocked connection. CanExecute is then
            // recomputed because commands such as OK depend on this flag.
            IsDroitEcriture = DroitChecker.EstAutoriseEdition(GetConnexion().DroitUtilisateurLogued, null) && !GetConnexion().IsVerrouilled;
            CommandHelper.MettreAJourCanExecute();
        }

        protected override void AnnulerExecute()
        {
            // Cancel clears the Back flag so that a Back click made earlier does not persist.
            SetPrecedentDemande(false);
            GalroVik.RUI.Vue.WindowManager.CloseWindow(this, false, true);
        }

        protected override bool OkCanExecute()
        {
            // For the IsCDataRest type with neither OAuth2 nor login/password authentication, OK
            // is always enabled, ignoring write rights and the base checks.
            if (IsCDataRest && !SelectedBaseDeDonnee.AuthentificationCDataVM.IsOAuth2 && !SelectedBaseDeDonnee.AuthentificationCDataVM.IsLoginMotDePasse)
            {
                return true;
            }

            return IsDroitEcriture && base.OkCanExecute();
        }

        protected override void OkExecute()
        {
            if (IsCDataRest && !SelectedBaseDeDonnee.AuthentificationCDataVM.IsOAuth2 && !SelectedBaseDeDonnee.AuthentificationCDataVM.IsLoginMotDePasse)
            {
                // That same case applies the changes and closes the window with a positive result
                // itself, without base.OkExecute.
                Appliquer();
                GalroVik.RUI.Vue.WindowManager.CloseWindow(this, true, true);
                return;
            }

            base.OkExecute();
        }

        public override UndoRedoBase CreerUndoRedoPourCreation()
        {
            // The trimmed name is written to the connection before the add command is built.
            GetConnexion().Nom = Nom.Trim();

            GetProjetData().GetSelecteurItemsProjet().Deselectionner(true);

            AddItemProjetUndoRedo l_SupprimerDataCommande = new AddItemProjetUndoRedo(GetProjetData(), GetConnexion().ObjetBinded, dossierVM, false, true);
            if (TimeOut != null)
            {

                // A timeout of exactly two minutes is not written, so 00:02:00 leaves the stored
                // value as it is while 00:05:00 is stored.
                if (TimeOut != new TimeSpan(0, 2, 0))
                {
                    GetConnexion().ObjetBinded.TimeOut = TimeOut.Value;
                }
            }
            // connexionModifiable must be replaced here, before CreerUndoRedoPourModification
            // runs, because that method passes it to ConnexionEditUndoRedo.
            connexionModifiable = (ConnexionItemVM)l_SupprimerDataCommande.GetItemAjoute();
            connexionModifiable.DroitUtilisateurLogued = EnumDroit.Modification;
            connexionModifiable.IsVisible = true;

            // The modification undo is nested as a sub-action of the add, so creating and
            // configuring the connection undo as a single step.
            l_SupprimerDataCommande.AddSousAction(CreerUndoRedoPourModification());
            return new ModifiableUndoGroup(l_SupprimerDataCommande, true, new IModifiable[] { connexionModifiable });
        }
        public override UndoRedoBase CreerUndoRedoPourModification()
        {
            // Collects at most three actions in order: a rename, the connection edit, and the
            // sharing changes.
            List<UndoRedoBase> l_ListeUndo = [];

            // The comparison is ordinal, so a change in case alone, such as "sales" to "Sales",
            // still produces a rename action.
            if (!GetConnexion().Nom.Equals(Nom, StringComparison.Ordinal))
            {
                l_ListeUndo.Add(new RenommageUndo(GetConnexion(), Nom, GetProjetData().GetSourceProjetClient(), GetProjetData(), true));
            }

            ConnexionEditUndoRedo l_UndoModifierCommande = new ConnexionEditUndoRedo(GetProjetData(), this, connexionModifiable);
            l_ListeUndo.Add(l_UndoModifierCommande);

            l_ListeUndo.Add(PartageItemDC.CreerUndoRedoPourModification());

            // The composite takes its label from the connection edit action.
            return new ModifiableUndoGroup(new UndoRedoComposite(l_ListeUndo, l_UndoModifierCommande.GetLibelle(), null), true, new IModifiable[] { connexionModifiable });
        }
        #region CommandeBinded
        private string GetNomForNomInterdit() => Nom;
        private string GetNomForFichierRegle() => Nom;
        #endregion

        #region Key
        private List<string> GetVariableNoms()
        {
            // Only the first database's variable keys are checked; the others receive copies of
            // them on creation.
            return BaseDeDonnees.First().Variables.Select(x => x.Clef).ToList();
        }
        #endregion

        #endregion Regles

        /// <summary>
        /// Matches an offered entry against the stored type; used by the Connexion getter.
        /// </summary>
        private bool IsConnexionSelectionnee(NommableValeurVM<EnumConnexion> e) => e.Valeur == connexionType;

        private void PasserModePartage()
        {
            CurrentMode = PartageItemDC;
        }

        /// <summary>
        /// Both view switches are gated by the same access flag computed once in the constructor.
        /// </summary>
        private bool CanPasserModePartage() => HasAccesPartage;

        private void PasserModeProprietes()
        {
            CurrentMode = this;
        }

        private bool CanPasserModeProprietes() => HasAccesPartage;
    }
}
