/*
 * View model for one database entry in a connection editor. The constructor copies the entry's
 * name, connection parameters and variables from a BaseDeDonnee into bindable collections. For
 * CData entries it also copies the URI, a token cloned with Cloneur, an authentication
 * sub-view-model and extra connection-string parameters. Every instance works against the shared
 * ConnexionEditorVM: name uniqueness, variable renames, resets and deletions are checked against,
 * or pushed to, the editor's list of entries, its variables dictionary, its rules and the bound
 * connection's custom table names. Commands are created lazily and route to private handlers, and
 * the async ones toggle the editor's PartageItemDC loading indicator around their worker-thread
 * work. Connect Cloud entries also register a data source selection rule with the editor and run
 * an authenticate, reload and record-undo sequence.
 */
using MyCData.Data.Factory;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.Helper;
using MyDatabase.Interface.MyEnum;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using GalroVik.RUI.VueModele;
using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Helper.ParamsCDATA;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Projets.NetworkDefinitions;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.CData.OData;
using System.Data.CData.REST;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace App.Views
{
    internal sealed partial class DatabaseSettingsVM : ProprieteVueModeleIsValideBase
    {
        /// <summary>
        /// Owning editor, shared with every sibling DatabaseSettingsVM in its BaseDeDonnees list;
        /// it supplies the connection type, hostnames, variables dictionary, rules, loading
        /// indicator and bound connection.
        /// </summary>
        private readonly ConnexionEditorVM connexionEditor;

        /// <summary>
        /// Model this view model was built from; edits are held in the fields below, and only the
        /// Connect Cloud token and data source list are written back to it by code here.
        /// </summary>
        private readonly BaseDeDonnee baseDeDonnee;

        /// <summary>
        /// Property name strings like this one are resolved once in the static constructor and
        /// passed to OnPropertyChanged by the matching setters.
        /// </summary>
        private static readonly string nomPropertyName;

        private string nom;

        private bool isInEdition;

        private static readonly string isInEditionPropertyName;

        private bool isSelected;

        private static readonly string isSelectedPropertyName;

        private string uri;

        private static readonly string uriPropertyName;

        private string selectedSourceDonneesConnectCloud;

        private static readonly string selectedSourceDonneesConnectCloudPropertyName;

        /// <summary>
        /// Each item carries a UniqueKeyRule over the current keys and has ClefChanged wired to
        /// OnVariableClefChanged; the constructor, SynchroniserVariables and AjouterVariable all
        /// wire both before adding an item.
        /// </summary>
        private readonly ObservableCollection<MyItemAvecUneRegleVM> variables;

        private readonly ObservableCollection<ConnectionParameterViewModel> parametres;

        /// <summary>
        /// Built only when the model is a BaseDeDonneeCDataBase; otherwise it stays null for the
        /// life of the instance.
        /// </summary>
        private readonly ObservableCollection<ParametreSupplementaireCDataVM> parametreSupplementaireConnecString;

        /// <summary>
        /// Null for non-CData entries; CanTesterConnexion uses that null to choose between the
        /// editor's warnings and its full rule set.
        /// </summary>
        private readonly ConnexionCDataVM authentificationCDataVM;

        private readonly ObservableCollection<string> listeNomConnexionConnectCloudObservable;

        /// <summary>
        /// Created only for Connect Cloud entries, which is why the
        /// SelectedSourceDonneesConnectCloud setter checks it for null before verifying.
        /// </summary>
        private readonly RegleLambda regleSelectionDataSourceConnectCloudValide;

        /// <summary>
        /// Extra URL part for REST tests; it has no change notification and is updated from the
        /// input dialog in TesterConnexion.
        /// </summary>
        private string complementURL;

        private ICommand reinitParametreCommand;

        private ICommand reinitVariablesCommand;

        private ICommand testerConnexionCommand;

        /// <summary>
        /// Set once from Cloneur.Cloner of the model's token; AuthentifierConnectCloud and
        /// DeconnecterConnectCloud update both this and the model's token separately.
        /// </summary>
        private readonly TokenCData tokenOAuth;

        private ICommand refreshDataSourcesConnectCloudCommand;

        private ICommand supprimerBaseCommand;

        private ICommand ajouterVariableCommand;

        private ICommand supprimerVariableCommand;

        private ICommand ajouterParametreCommand;

        private ICommand supprimerParametreCommand;

        private ICommand deconnecterConnectCloudCommand;

        private ICommand authentifierConnectCloudCommand;

        /// <summary>
        /// kg is dereferenced immediately, so it must be non-null; a null ky throws
        /// ArgumentNullException before any field except the data source list is set.
        /// </summary>
        internal DatabaseSettingsVM(BaseDeDonnee kg, ConnexionEditorVM ky)
        {
            this.listeNomConnexionConnectCloudObservable = new ObservableCollection<string>();
            this.connexionEditor = ky ?? throw new ArgumentNullException(StringDecoder.GetText(-1034680181));
            this.baseDeDonnee = kg;
            this.nom = kg.Nom;
            // With no connection chosen in the editor, every parameter view model gets
            // default(EnumConnexion) as its type.
            EnumConnexion connexionType = ky.Connexion?.Valeur ?? default(EnumConnexion);
            this.parametres = new ObservableCollection<ConnectionParameterViewModel>(from KeyValuePair<string, string> parametre in kg.Parametre
                                                                                      select new ConnectionParameterViewModel(connexionType, parametre.Key, parametre.Value));
            // Each loaded parameter reports value changes to OnParametreValueChanged, which reacts
            // to only one key.
            foreach (ConnectionParameterViewModel parametre in this.Parametres)
            {
                parametre.AddValueChanged(new EventHandler(this.OnParametreValueChanged));
            }
            // A model with no parameters gets the defaults for the current connection type
            // instead; LoadDefaultParametres clears Parametres first, so the empty projection
            // above is simply replaced.
            bool any = kg.Parametre.Any<KeyValuePair<string, string>>();
            if (!any)
            {
                this.LoadDefaultParametres();
            }
            this.variables = new ObservableCollection<MyItemAvecUneRegleVM>(from KeyValuePair<string, string> variable in kg.Variables
                                                                            select new MyItemAvecUneRegleVM(variable.Key, variable.Value));
            // The foreach variable is fresh on each iteration, so each rule's lambda reads its own
            // item's key rather than the last one.
            foreach (MyItemAvecUneRegleVM item in this.Variables)
            {
                item.Regle = new UniqueKeyRule(this.GetClefsVariables, () => item.Clef);
                item.ClefChanged += this.OnVariableClefChanged;
            }
            // REST models give URI and ComplementURL, OData models give URL into URI; any other
            // CData subtype leaves both null.
            BaseDeDonneeCDataBase baseDeDonneeCDataBase = this.BaseDeDonnee as BaseDeDonneeCDataBase;
            if (baseDeDonneeCDataBase != null)
            {
                BaseDeDonneeCDataRest baseDeDonneeCDataRest = baseDeDonneeCDataBase as BaseDeDonneeCDataRest;
                BaseDeDonneeCDataOdata baseDeDonneeCDataOdata;
                if (baseDeDonneeCDataRest != null)
                {
                    this.URI = baseDeDonneeCDataRest.URI;
                    this.ComplementURL = baseDeDonneeCDataRest.ComplementURL;
                }
                else
                {
                    baseDeDonneeCDataOdata = baseDeDonneeCDataBase as BaseDeDonneeCDataOdata;
                    if (baseDeDonneeCDataOdata != null)
                    {
                        this.URI = baseDeDonneeCDataOdata.URL;
                    }
                }
                // Assigned through the init accessor, which is allowed only here in the
                // constructor.
                this.TokenOAuth = Cloneur.Cloner<TokenCData>(baseDeDonneeCDataBase.TokenOAuth);
                // Must be created before the next line, because CreerParametreSupplementaireVM
                // binds each parameter to this object's NotifierModification.
                this.authentificationCDataVM = new ConnexionCDataVM(ky, baseDeDonneeCDataBase);
                this.parametreSupplementaireConnecString = new ObservableCollection<ParametreSupplementaireCDataVM>(baseDeDonneeCDataBase.ParametreSupplementaireConnecString.Select(new Func<ParametreSupplementaireCData, ParametreSupplementaireCDataVM>(this.CreerParametreSupplementaireVM)));
                BaseDeDonnee baseDeDonnee = this.BaseDeDonnee;
                // This check sits inside the CData branch, so a Connect Cloud model is handled
                // here only when it is also a BaseDeDonneeCDataBase.
                BaseDeDonneeCDataConnectCloud connectCloudDb = baseDeDonnee as BaseDeDonneeCDataConnectCloud;
                if (connectCloudDb != null)
                {
                    // Selection becomes the list entry equal to the model's NomDataSource, or null
                    // if it is absent; the setter skips its rule check here because the rule is
                    // only created on the next line.
                    this.ListeNomConnexionConnectCloudObservable.AddRange(connectCloudDb.DataSourceListe);
                    this.SelectedSourceDonneesConnectCloud = this.ListeNomConnexionConnectCloudObservable.FirstOrDefault((string k) => k == connectCloudDb.NomDataSource);
                    // The rule is verified at once so its state is known before the editor sees
                    // it, and adding it to ky.Regles makes CanTesterConnexion depend on a valid
                    // data source choice.
                    this.regleSelectionDataSourceConnectCloudValide = new RegleLambda(() => this.RegleSelectionDataSourceConnectCloudValide_RegleValide(), default(EnumRegleIcone));
                    this.RegleSelectionDataSourceConnectCloudValide.Verifier();
                    ky.Regles.Add(this.RegleSelectionDataSourceConnectCloudValide);
                }
            }
        }

        /// <summary>
        /// Resolves the property name strings from expressions, so the names passed to
        /// OnPropertyChanged follow the property names in the code.
        /// </summary>
        static DatabaseSettingsVM()
        {
            DatabaseSettingsVM.nomPropertyName = ReflexionHelper<DatabaseSettingsVM>.GetNomMembreAvecAjout<string>(k => k.Nom);
            DatabaseSettingsVM.isInEditionPropertyName = ReflexionHelper<DatabaseSettingsVM>.GetNomMembreAvecAjout<bool>(k => k.IsInEdition);
            DatabaseSettingsVM.isSelectedPropertyName = ReflexionHelper<DatabaseSettingsVM>.GetNomMembreAvecAjout<bool>(k => k.IsSelected);
            DatabaseSettingsVM.uriPropertyName = ReflexionHelper<DatabaseSettingsVM>.GetNomMembreAvecAjout<string>(k => k.URI);
            DatabaseSettingsVM.selectedSourceDonneesConnectCloudPropertyName = ReflexionHelper<DatabaseSettingsVM>.GetNomMembreAvecAjout<string>(k => k.SelectedSourceDonneesConnectCloud);
        }

        public BaseDeDonnee BaseDeDonnee
        {
            get
            {
                return this.baseDeDonnee;
            }
        }

        /// <summary>
        /// Handles a variable key rename. An empty old key, as when a new variable from
        /// AjouterVariable is first named, is ignored entirely. Otherwise the editor's dictionary
        /// is updated, siblings are rebuilt from this list, rules are rechecked and custom table
        /// names are rewritten. Example: renaming A to B with the editor dictionary holding key A
        /// sets variables[A] = "B".
        /// </summary>
        private void OnVariableClefChanged(object sender, EventArgsValue<string> eventArgs)
        {
            if (!string.IsNullOrEmpty(eventArgs.OldValue))
            {
                if (this.connexionEditor.variables.ContainsKey(eventArgs.OldValue))
                {
                    this.connexionEditor.variables[eventArgs.OldValue] = eventArgs.NewValue;
                }
                else if (this.connexionEditor.variables.ContainsValue(eventArgs.OldValue))
                {
                    KeyValuePair<string, string> keyValuePair = this.connexionEditor.variables.First((KeyValuePair<string, string> k) => k.Value == eventArgs.OldValue);
                    this.connexionEditor.variables[keyValuePair.Key] = eventArgs.NewValue;
                }
                // Sauf excludes this instance; each sibling is rebuilt with this list's keys in
                // this order and keeps its own values for keys it already had.
                foreach (DatabaseSettingsVM autreBase in this.connexionEditor.BaseDeDonnees.Sauf(this))
                {
                    autreBase.SynchroniserVariables(this.Variables);
                }
                // Rechecked after the rename because every rule reads the full key list, so a
                // rename can make a different item's key unique or duplicated.
                foreach (MyItemAvecUneRegleVM myItemAvecUneRegleVM in this.Variables)
                {
                    myItemAvecUneRegleVM.Regle.Verifier();
                }
                this.connexionEditor.GetCleUniqueRegle().Verifier();
                // Table names are rewritten only for database connections that have at least one
                // custom table name.
                if (this.connexionEditor.GetConnexion().ObjetBinded.IsConnexionDatabase && ((ConnexionBaseDeDonnee)this.connexionEditor.GetConnexion().ObjetBinded).NomTablesPersonnalisees.Any<string>())
                {
                    this.RemplacerVariablesNomTables();
                }
            }
        }

        /// <summary>
        /// Only a change to the parameter whose key equals one specific decoded text asks the
        /// editor's data view model to refresh its parameter list; other keys are ignored.
        /// </summary>
        private void OnParametreValueChanged(object sender, EventArgs eventArgs)
        {
            if (((ConnectionParameterViewModel)sender).Cle == StringDecoder.GetText(-1034680186))
            {
                this.connexionEditor.GetDataVM().UpdateParamsList();
            }
        }

        /// <summary>
        /// Names are unique across the editor's entries by case-sensitive comparison; a clash shows
        /// a warning and keeps the old name without raising a change notification.
        /// </summary>
        public string Nom
        {
            get
            {
                return this.nom;
            }
            set
            {
                // An unchanged value returns here first, so the uniqueness scan below never
                // matches this instance's own current name.
                if (this.nom == value)
                {
                    return;
                }
                if (this.connexionEditor.BaseDeDonnees.Any((DatabaseSettingsVM k) => k.Nom == value))
                {
                    Prompt.ShowWarning(Traduction.rs_NomDoiventEtreUniques);
                    return;
                }
                this.nom = value;
                base.OnPropertyChanged(DatabaseSettingsVM.nomPropertyName);
            }
        }

        public bool IsInEdition
        {
            get
            {
                return this.isInEdition;
            }
            set
            {
                this.isInEdition = value;
                base.OnPropertyChanged(DatabaseSettingsVM.isInEditionPropertyName);
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                base.OnPropertyChanged(DatabaseSettingsVM.isSelectedPropertyName);
            }
        }

        public string URI
        {
            get
            {
                return this.uri;
            }
            set
            {
                this.uri = value;
                base.OnPropertyChanged(DatabaseSettingsVM.uriPropertyName);
            }
        }

        /// <summary>
        /// An empty string is ignored and the previous choice kept, but null is accepted; the rule
        /// check and notification run in both cases.
        /// </summary>
        public string SelectedSourceDonneesConnectCloud
        {
            get
            {
                return this.selectedSourceDonneesConnectCloud;
            }
            set
            {
                if (value != string.Empty)
                {
                    this.selectedSourceDonneesConnectCloud = value;
                }
                RegleBase regleSelectionDataSourceConnectCloudValide = this.RegleSelectionDataSourceConnectCloudValide;
                if (regleSelectionDataSourceConnectCloudValide != null)
                {
                    regleSelectionDataSourceConnectCloudValide.Verifier();
                }
                base.OnPropertyChanged(DatabaseSettingsVM.selectedSourceDonneesConnectCloudPropertyName);
            }
        }

        public ObservableCollection<MyItemAvecUneRegleVM> Variables
        {
            get
            {
                return this.variables;
            }
        }

        public ObservableCollection<ConnectionParameterViewModel> Parametres
        {
            get
            {
                return this.parametres;
            }
        }

        public ObservableCollection<ParametreSupplementaireCDataVM> ParametreSupplementaireConnecString
        {
            get
            {
                return this.parametreSupplementaireConnecString;
            }
        }

        public ConnexionCDataVM AuthentificationCDataVM
        {
            get
            {
                return this.authentificationCDataVM;
            }
        }

        /// <summary>
        /// Computed from the editor's current connection on every read; nothing here raises a
        /// change notification for it.
        /// </summary>
        public bool IsConnexionCData
        {
            get
            {
                return this.connexionEditor.Connexion != null && EnumConnexionHelper.IsCData(this.connexionEditor.Connexion.Valeur);
            }
        }

        /// <summary>
        /// True only for the REST and OData connection types, the two whose model carries a URI
        /// shown by this view model.
        /// </summary>
        public bool IsCDataUri
        {
            get
            {
                return this.connexionEditor.Connexion != null && this.connexionEditor.Connexion.Valeur.IsIn<EnumConnexion>(new EnumConnexion[]
                {
                    EnumConnexion.CDataRest,
                    EnumConnexion.CDataOData
                });
            }
        }

        public bool IsConnexionCDataCloudConnect
        {
            get
            {
                return this.connexionEditor.Connexion != null && EnumConnexionHelper.IsCDataConnectCloud(this.connexionEditor.Connexion.Valeur);
            }
        }

        /// <summary>
        /// Reads the editor's GetConnexion directly, without the null check the other type flags do
        /// on Connexion.
        /// </summary>
        public bool IsDatawarehouse
        {
            get
            {
                return this.connexionEditor.GetConnexion().IsDatawarehouse;
            }
        }

        public ObservableCollection<string> ListeNomConnexionConnectCloudObservable
        {
            get
            {
                return this.listeNomConnexionConnectCloudObservable;
            }
        }

        public RegleLambda RegleSelectionDataSourceConnectCloudValide
        {
            get
            {
                return this.regleSelectionDataSourceConnectCloudValide;
            }
        }

        /// <summary>
        /// The setter raises no change notification, so bindings see a new value only when they
        /// re-read it.
        /// </summary>
        public string ComplementURL
        {
            get
            {
                return this.complementURL;
            }
            private set
            {
                this.complementURL = value;
            }
        }

        /// <summary>
        /// Commands are created on the first read and cached in their fields, so every later read
        /// returns the same instance.
        /// </summary>
        public ICommand ReinitParametreCommand
        {
            get
            {
                ICommand result;
                if ((result = this.reinitParametreCommand) == null)
                {
                    result = (this.reinitParametreCommand = new DelegateCommand(new Action(this.ReinitParametre)));
                }
                return result;
            }
        }

        /// <summary>
        /// Any answer other than No, including a closed dialog, resets the parameters to the
        /// defaults.
        /// </summary>
        private void ReinitParametre()
        {
            if (Prompt.ShowQuestion(string.Format(Traduction.rs_VoulezVousReinitParamBdd0, this.Nom), null) != EnumDialogResult.No)
            {
                this.LoadDefaultParametres();
            }
        }

        /// <summary>
        /// Replaces every parameter with the defaults for the editor's current connection type; a
        /// hostname parameter takes the editor's first hostname, and First requires at least one.
        /// Each new parameter is wired to OnParametreValueChanged, matching the constructor's
        /// wiring.
        /// </summary>
        internal void LoadDefaultParametres()
        {
            this.Parametres.Clear();
            EnumConnexion enumConnexion = this.connexionEditor.Connexion?.Valeur ?? default(EnumConnexion);
            foreach (KeyValuePair<string, string> keyValuePair in ParametreParDefautConnexionBdd.GetParametreParDefaut(enumConnexion))
            {
                string text = keyValuePair.Value;
                if (ParametreBaseDeDonneeHelper.IsParametreHostname(keyValuePair.Key, enumConnexion))
                {
                    text = this.connexionEditor.Hostnames.First<string>();
                }
                ConnectionParameterViewModel parametre = new ConnectionParameterViewModel(enumConnexion, keyValuePair.Key, text);
                parametre.AddValueChanged(new EventHandler(this.OnParametreValueChanged));
                this.Parametres.Add(parametre);
            }
        }

        public ICommand ReinitVariablesCommand
        {
            get
            {
                ICommand result;
                if ((result = this.reinitVariablesCommand) == null)
                {
                    result = (this.reinitVariablesCommand = new DelegateCommand(new Action(this.ReinitVariables)));
                }
                return result;
            }
        }

        /// <summary>
        /// After anything but an explicit No, clears the variables of every entry in the editor,
        /// this one included.
        /// </summary>
        private void ReinitVariables()
        {
            if (Prompt.ShowQuestion(Traduction.rs_VoulezVousReinitVariablesConnexion, null) == EnumDialogResult.No)
            {
                return;
            }
            foreach (DatabaseSettingsVM databaseSettings in this.connexionEditor.BaseDeDonnees)
            {
                databaseSettings.ClearVariables();
            }
        }

        /// <summary>
        /// The editor's unique key rule is rechecked because it depends on this entry's keys; the
        /// editor's variables dictionary is not touched here.
        /// </summary>
        private void ClearVariables()
        {
            this.Variables.Clear();
            this.connexionEditor.GetCleUniqueRegle().Verifier();
        }

        /// <summary>
        /// Rebuilds this entry's variables to match env's keys and order while keeping this entry's
        /// own values. Example: current {X: 1, Y: 2}, env keys [Y, Z] gives [Y: 2, Z: empty]. A
        /// duplicate key keeps the first matching old value.
        /// </summary>
        internal void SynchroniserVariables(IEnumerable<MyItemAvecUneRegleVM> env)
        {
            // A snapshot is taken before Clear, because the old values are looked up in it while
            // the list is being refilled.
            List<MyItemAvecUneRegleVM> list = this.Variables.ToList<MyItemAvecUneRegleVM>();
            this.Variables.Clear();
            foreach (MyItemAvecUneRegleVM myItemAvecUneRegleVM in env)
            {
                string variableKey = myItemAvecUneRegleVM.Clef;
                string text = string.Empty;
                MyItemAvecUneRegleVM myItemAvecUneRegleVM2 = list.FirstOrDefault((MyItemAvecUneRegleVM k) => k.Clef == variableKey);
                if (myItemAvecUneRegleVM2 != null)
                {
                    text = myItemAvecUneRegleVM2.Valeur;
                }
                MyItemAvecUneRegleVM variableItem = new MyItemAvecUneRegleVM(variableKey, text);
                variableItem.ClefChanged += this.OnVariableClefChanged;
                // Here the uniqueness rule reads the variable keys, like the rule used in the
                // constructor and in AjouterVariable.
                variableItem.Regle = new UniqueKeyRule(this.GetClefsVariables, () => variableItem.Clef);
                this.Variables.Add(variableItem);
            }
        }

        /// <summary>
        /// Rewrites the bound connection's custom table names through the editor's variables
        /// dictionary, matching keys case-insensitively and skipping entries with empty values.
        /// Example: dictionary {A: B} turns T_A into T_B. A name matched by two entries yields two
        /// names, each with only its own replacement, and an unmatched name is kept. The list is
        /// cleared and refilled in the same order.
        /// </summary>
        private void RemplacerVariablesNomTables()
        {
            if (!this.connexionEditor.GetConnexion().ObjetBinded.IsConnexionDatabase)
            {
                return;
            }
            List<string> list = new List<string>();
            foreach (string text2 in ((ConnexionBaseDeDonnee)this.connexionEditor.GetConnexion().ObjetBinded).NomTablesPersonnalisees)
            {
                bool flag = false;
                foreach (KeyValuePair<string, string> keyValuePair in this.connexionEditor.variables)
                {
                    if (text2.Contains(keyValuePair.Key, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(keyValuePair.Value))
                    {
                        string text = text2.Remplacer(keyValuePair.Key, keyValuePair.Value, StringComparison.OrdinalIgnoreCase);
                        list.Add(text);
                        flag = true;
                    }
                }
                if (!flag)
                {
                    list.Add(text2);
                }
            }
            ((ConnexionBaseDeDonnee)this.connexionEditor.GetConnexion().ObjetBinded).NomTablesPersonnalisees.Clear();
            ((ConnexionBaseDeDonnee)this.connexionEditor.GetConnexion().ObjetBinded).NomTablesPersonnalisees.AddRange(list);
        }

        public ICommand TesterConnexionCommand
        {
            get
            {
                ICommand result;
                if ((result = this.testerConnexionCommand) == null)
                {
                    result = (this.testerConnexionCommand = new DelegateCommand(new Action(this.TesterConnexion), () => this.CanTesterConnexion()));
                }
                return result;
            }
        }

        /// <summary>
        /// Non-CData entries need only the editor's warnings respected; CData entries need every
        /// editor rule respected, which for Connect Cloud includes the data source rule added in
        /// the constructor.
        /// </summary>
        private bool CanTesterConnexion()
        {
            if (this.AuthentificationCDataVM == null)
            {
                return this.connexionEditor.Avertissements.All((RegleBase k) => k.IsRespected);
            }
            return this.connexionEditor.Regles.All((RegleBase k) => k.IsRespected);
        }

        /// <summary>
        /// Built on each read from the token's Identifiant and the current project name between two
        /// decoded texts; it reads TokenOAuth, so it needs a CData entry.
        /// </summary>
        public string OAuthSettingsLocation
        {
            get
            {
                return StringDecoder.GetText(-1034680144) + this.TokenOAuth.Identifiant + StringDecoder.GetText(-1034679973) + this.connexionEditor.GetProjetData().ObjetBinded.Nom;
            }
        }

        /// <summary>
        /// The init accessor limits assignment to construction; the property stays null for entries
        /// whose model is not a BaseDeDonneeCDataBase.
        /// </summary>
        public TokenCData TokenOAuth
        {
            get
            {
                return this.tokenOAuth;
            }
            private init
            {
                this.tokenOAuth = value;
            }
        }

        /// <summary>
        /// Tests the current edits rather than the stored model. A missing connection type shows a
        /// message, and a non-database connection returns silently. For CData types that support
        /// testing, a fresh REST or OData model is built from these fields and tested on a worker
        /// thread. Any other type opens a ConnectionTestVM window with a plain BaseDeDonnee.
        /// </summary>
        private async void TesterConnexion()
        {
            EnumConnexion connexionType = this.connexionEditor.Connexion?.Valeur ?? default(EnumConnexion);
            if (connexionType == default(EnumConnexion))
            {
                Prompt.ShowInformation(Traduction.rs_UnTypeDeConnexionDoitEtreSpecifie);
                return;
            }
            if (!this.connexionEditor.GetConnexion().ObjetBinded.IsConnexionDatabase)
            {
                return;
            }
            if (EnumConnexionHelper.IsSupporteTestConnexionCData(connexionType))
            {
                BaseDeDonneeCDataBase baseDeDonneeCDataBase;
                if (this.BaseDeDonnee is BaseDeDonneeCDataRest)
                {
                    // The token store factory is set through a static method on the connection
                    // type, not on this instance; its delegate ignores its argument and returns
                    // this entry's TokenOAuth.
                    RESTConnection.SetTokenStoreFactory(new MyTokenStoreFactory(new Func<string, ITokenWebService>(this.GetTokenRest)));
                    BaseDeDonneeCDataRest baseDeDonneeCDataRest = new BaseDeDonneeCDataRest(this.Nom, EnumConnexion.CDataRest);
                    baseDeDonneeCDataRest.URI = this.URI;
                    baseDeDonneeCDataRest.TypeAuthentification = this.AuthentificationCDataVM.SelectedTypeAuthentification.Item;
                    baseDeDonneeCDataRest.OAuthClientId = this.AuthentificationCDataVM.ClientId;
                    baseDeDonneeCDataRest.OAuthClientSecret = this.AuthentificationCDataVM.ClientSecret;
                    baseDeDonneeCDataRest.OAuthAccessTokenUrl = this.AuthentificationCDataVM.URLAccessToken;
                    baseDeDonneeCDataRest.OAuthRefreshTokenURL = this.AuthentificationCDataVM.URLRefreshToken;
                    baseDeDonneeCDataRest.CallbackUrl = this.AuthentificationCDataVM.URLRetour;
                    baseDeDonneeCDataRest.OAuthAuthorizationURL = this.AuthentificationCDataVM.URLAuthentification;
                    baseDeDonneeCDataRest.Recurrence = this.AuthentificationCDataVM.Recurrence;
                    baseDeDonneeCDataRest.Login = this.AuthentificationCDataVM.Login;
                    baseDeDonneeCDataRest.PasswordCrypted = this.AuthentificationCDataVM.PasswordCrypted;
                    baseDeDonneeCDataRest.OAuthSettingsLocation = this.OAuthSettingsLocation;
                    baseDeDonneeCDataRest.InitiateOAuth = StringDecoder.GetText(-1034680286);
                    baseDeDonneeCDataBase = baseDeDonneeCDataRest;
                    string complementURL;
                    // Cancelling the dialog stops the test before the token is cleaned or the
                    // loading indicator shown; an entered value is kept in ComplementURL for the
                    // next test even if the test fails.
                    if (!Prompt.ShowInputDialog(Traduction.rs_ComplementURLAcceesDonnees, Traduction.rs_SaisieComplementURL, this.ComplementURL, out complementURL, null, null))
                    {
                        return;
                    }
                    this.ComplementURL = complementURL;
                    baseDeDonneeCDataRest.ComplementURL = complementURL;
                }
                else if (this.BaseDeDonnee is BaseDeDonneeCDataOdata)
                {
                    // Mirrors the REST branch, except that the URI goes to URL and no extra URL
                    // part is asked for.
                    ODataConnection.SetTokenStoreFactory(new MyTokenStoreFactory(new Func<string, ITokenWebService>(this.GetTokenOData)));
                    BaseDeDonneeCDataOdata baseDeDonneeCDataOdata = new BaseDeDonneeCDataOdata(this.Nom, EnumConnexion.CDataOData);
                    baseDeDonneeCDataOdata.URL = this.URI;
                    baseDeDonneeCDataOdata.TypeAuthentification = this.AuthentificationCDataVM.SelectedTypeAuthentification.Item;
                    baseDeDonneeCDataOdata.OAuthClientId = this.AuthentificationCDataVM.ClientId;
                    baseDeDonneeCDataOdata.OAuthClientSecret = this.AuthentificationCDataVM.ClientSecret;
                    baseDeDonneeCDataOdata.OAuthAccessTokenUrl = this.AuthentificationCDataVM.URLAccessToken;
                    baseDeDonneeCDataOdata.OAuthRefreshTokenURL = this.AuthentificationCDataVM.URLRefreshToken;
                    baseDeDonneeCDataOdata.CallbackUrl = this.AuthentificationCDataVM.URLRetour;
                    baseDeDonneeCDataOdata.OAuthAuthorizationURL = this.AuthentificationCDataVM.URLAuthentification;
                    baseDeDonneeCDataOdata.Recurrence = this.AuthentificationCDataVM.Recurrence;
                    baseDeDonneeCDataOdata.Login = this.AuthentificationCDataVM.Login;
                    baseDeDonneeCDataOdata.PasswordCrypted = this.AuthentificationCDataVM.PasswordCrypted;
                    baseDeDonneeCDataOdata.OAuthSettingsLocation = this.OAuthSettingsLocation;
                    baseDeDonneeCDataOdata.InitiateOAuth = StringDecoder.GetText(-1034680286);
                    baseDeDonneeCDataBase = baseDeDonneeCDataOdata;
                }
                else
                {
                    // Reached for a CData model that is neither REST nor OData, even when its type
                    // supports testing.
                    throw new InterneException(StringDecoder.GetText(-1034680106));
                }
                // The same TokenOAuth instance that the factory delegates return is cleaned and
                // attached to the test model.
                this.TokenOAuth.Clean();
                baseDeDonneeCDataBase.SetToken(this.TokenOAuth);
                // The bound objects themselves are added to the test model, not copies.
                foreach (ParametreSupplementaireCDataVM parametreSupplementaireCDataVM in this.ParametreSupplementaireConnecString)
                {
                    baseDeDonneeCDataBase.ParametreSupplementaireConnecString.Add(parametreSupplementaireCDataVM.ObjetBinded);
                }
                foreach (ParametreSupplementaireCDataVM parametreSupplementaireCDataVM2 in this.AuthentificationCDataVM.ParametreSupplementaireOAuthParams)
                {
                    baseDeDonneeCDataBase.ParametreSupplementaireOAuthParams.Add(parametreSupplementaireCDataVM2.ObjetBinded);
                }
                // The loading indicator is turned on before the await and off after it; the test
                // runs on the thread pool while the continuation resumes on the UI context.
                this.connexionEditor.PartageItemDC.IsChargementEnCours = true;
                this.connexionEditor.PartageItemDC.LibelleChargementEnCours = Traduction.rs_TestConnexionEnCours;
                RetourAvecErreur retourAvecErreur;
                // The second type check repeats the first so the right Tester overload runs inside
                // Task.Run.
                BaseDeDonneeCDataRest restDb = baseDeDonneeCDataBase as BaseDeDonneeCDataRest;
                if (restDb != null)
                {
                    retourAvecErreur = await Task.Run(() => restDb.Tester());
                }
                else
                {
                    BaseDeDonneeCDataOdata odataDb = baseDeDonneeCDataBase as BaseDeDonneeCDataOdata;
                    if (odataDb == null)
                    {
                        throw new InterneException(StringDecoder.GetText(-1034680106));
                    }
                    retourAvecErreur = await Task.Run(() => odataDb.Tester());
                }
                this.connexionEditor.PartageItemDC.IsChargementEnCours = false;
                WindowHelper.BringToFront(Application.Current.MainWindow);
                // Only a successful test marks the authentication as tested; failures show the
                // translated errors.
                if (retourAvecErreur.IsOperationReussie)
                {
                    this.AuthentificationCDataVM.MarquerConnexionTestee();
                    Prompt.ShowInformation(Traduction.rs_ConnexionRealiseeAvecSucces);
                }
                else
                {
                    Prompt.ShowRetourAvecErreur(ConnexionHelper.TraduireLesErreurs(retourAvecErreur), string.Empty);
                }
            }
            else
            {
                // The test model gets every parameter and every variable with a non-empty key, so
                // blank rows added with AjouterVariable are left out.
                BaseDeDonnee baseDeDonnee = new BaseDeDonnee(this.Nom, ((ConnexionBaseDeDonnee)this.connexionEditor.GetConnexion().ObjetBinded).ConnexionType);
                foreach (ConnectionParameterViewModel item in this.Parametres)
                {
                    baseDeDonnee.Parametre.Add(item.Cle, item.Valeur);
                }
                foreach (MyItemAvecUneRegleVM myItemAvecUneRegleVM in from k in this.Variables
                                                                      where !string.IsNullOrEmpty(k.Clef)
                                                                      select k)
                {
                    baseDeDonnee.Variables.Add(myItemAvecUneRegleVM.Clef, myItemAvecUneRegleVM.Valeur);
                }
                // A missing editor timeout is passed as TimeSpan.Zero.
                TimeSpan? timeOut = this.connexionEditor.TimeOut;
                TimeSpan timeSpan;
                if (timeOut == null)
                {
                    timeSpan = TimeSpan.Zero;
                }
                else
                {
                    timeSpan = timeOut.GetValueOrDefault();
                }
                ConnectionTestVM connectionTest = new ConnectionTestVM(this.connexionEditor.GetProjetData().GetSourceProjetClient().Configuration, new ParametresConnexion(connexionType, timeSpan), baseDeDonnee);
                WindowManager.ShowWindow(connectionTest, connectionTest, true, true);
            }
        }

        public ICommand RefreshDataSourcesConnectCloudCommand
        {
            get
            {
                ICommand result;
                if ((result = this.refreshDataSourcesConnectCloudCommand) == null)
                {
                    result = (this.refreshDataSourcesConnectCloudCommand = new DelegateCommand(new Action(this.RefreshDataSourcesConnectCloud)));
                }
                return result;
            }
        }

        /// <summary>
        /// async void wrapper so the command can start the Task-returning loader.
        /// </summary>
        private async void RefreshDataSourcesConnectCloud()
        {
            await this.LoadDataSourcesConnectCloud();
        }

        /// <summary>
        /// Does nothing for non-Connect-Cloud entries and asks for authentication when TokenOAuth
        /// is null. Otherwise it loads the list on a worker thread, refreshes the bindable list on
        /// the UI context, rechecks the selection rule, and clears the loading state and cursor.
        /// </summary>
        private async Task LoadDataSourcesConnectCloud()
        {
            BaseDeDonnee baseDeDonnee = this.BaseDeDonnee;
            BaseDeDonneeCDataConnectCloud connectCloudDb = baseDeDonnee as BaseDeDonneeCDataConnectCloud;
            if (connectCloudDb == null)
            {
                return;
            }
            if (this.TokenOAuth == null)
            {
                Prompt.ShowInformation(Traduction.rs_AuthentificationNecessairePourActualiser);
                return;
            }
            WindowHelper.SetCursorWait();
            this.connexionEditor.PartageItemDC.IsChargementEnCours = true;
            this.connexionEditor.PartageItemDC.LibelleChargementEnCours = Traduction.rs_RecuperationDesSourcesDeDonnees;
            await Task.Run(() => connectCloudDb.ChargerDataSourceListe());
            this.UpdateListeDataSources(connectCloudDb.DataSourceListe);
            this.RegleSelectionDataSourceConnectCloudValide.Verifier();
            this.connexionEditor.PartageItemDC.IsChargementEnCours = false;
            this.connexionEditor.PartageItemDC.LibelleChargementEnCours = string.Empty;
            WindowHelper.SetCursorNull();
        }

        /// <summary>
        /// Refills the list but keeps the previous selection even when the service no longer
        /// returns it. Example: selection S1 with new data [S2, S3] gives [S2, S3, S1] with S1
        /// still selected. Reassigning the selection rechecks the rule and notifies.
        /// </summary>
        private void UpdateListeDataSources(IEnumerable<string> eny)
        {
            string selectedSourceDonneesConnectCloud = this.SelectedSourceDonneesConnectCloud;
            this.ListeNomConnexionConnectCloudObservable.Clear();
            this.ListeNomConnexionConnectCloudObservable.AddRangeIfNotContains(eny);
            this.ListeNomConnexionConnectCloudObservable.AddIfNotContains(selectedSourceDonneesConnectCloud);
            this.SelectedSourceDonneesConnectCloud = selectedSourceDonneesConnectCloud;
        }

        public ICommand SupprimerBaseCommand
        {
            get
            {
                ICommand result;
                if ((result = this.supprimerBaseCommand) == null)
                {
                    result = (this.supprimerBaseCommand = new DelegateCommand(new Action(this.SupprimerBase), () => this.CanSupprimerBase()));
                }
                return result;
            }
        }

        /// <summary>
        /// The last remaining entry cannot be deleted, so the editor always keeps at least one.
        /// </summary>
        private bool CanSupprimerBase()
        {
            return this.connexionEditor.BaseDeDonnees.Count > 1;
        }

        /// <summary>
        /// Only an explicit Yes deletes. The index is taken before removal and moved one back,
        /// clamped at 0. Example: with [A, B, C], deleting B selects A, and deleting A selects B,
        /// which has moved to index 0.
        /// </summary>
        private void SupprimerBase()
        {
            if (Prompt.ShowQuestion(string.Format(Traduction.rs_validationSuppresionBaseDeDonnee, this.Nom), null) == EnumDialogResult.Yes)
            {
                int num = this.connexionEditor.BaseDeDonnees.IndexOf(this) - 1;
                if (num < 0)
                {
                    num = 0;
                }
                this.connexionEditor.BaseDeDonnees.Remove(this);
                this.connexionEditor.SelectedBaseDeDonnee = this.connexionEditor.BaseDeDonnees[num];
            }
        }

        public ICommand AjouterVariableCommand
        {
            get
            {
                ICommand result;
                if ((result = this.ajouterVariableCommand) == null)
                {
                    result = (this.ajouterVariableCommand = new DelegateCommand(new Action(this.AjouterVariable)));
                }
                return result;
            }
        }

        /// <summary>
        /// The new variable starts with empty key and value; since OnVariableClefChanged ignores an
        /// empty old key, its first name is not pushed to sibling entries or the editor dictionary.
        /// </summary>
        private void AjouterVariable()
        {
            MyItemAvecUneRegleVM newVariable = new MyItemAvecUneRegleVM(string.Empty, string.Empty);
            newVariable.Regle = new UniqueKeyRule(() => this.GetClefsVariables(), () => newVariable.Clef);
            newVariable.ClefChanged += this.OnVariableClefChanged;
            this.Variables.Add(newVariable);
        }

        public ICommand SupprimerVariableCommand
        {
            get
            {
                ICommand result;
                if ((result = this.supprimerVariableCommand) == null)
                {
                    result = (this.supprimerVariableCommand = new DelegateCommand<MyItemAvecUneRegleVM>(new Action<MyItemAvecUneRegleVM>(this.SupprimerVariable)));
                }
                return result;
            }
        }

        /// <summary>
        /// Acts only for database connections. It removes the variable from this entry alone,
        /// rechecks key rules, then drops the first custom table name containing the key wrapped in
        /// two decoded texts.
        /// </summary>
        private void SupprimerVariable(MyItemAvecUneRegleVM env)
        {
            if (!this.connexionEditor.GetConnexion().ObjetBinded.IsConnexionDatabase)
            {
                return;
            }
            this.Variables.Remove(env);
            foreach (MyItemAvecUneRegleVM myItemAvecUneRegleVM in this.Variables)
            {
                myItemAvecUneRegleVM.Regle.Verifier();
            }
            this.connexionEditor.GetCleUniqueRegle().Verifier();
            string tableName = StringDecoder.GetText(-1034665156) + env.Clef + StringDecoder.GetText(-1034665176);
            string text = ((ConnexionBaseDeDonnee)this.connexionEditor.GetConnexion().ObjetBinded).NomTablesPersonnalisees.Find((string k) => k.Contains(tableName));
            if (!string.IsNullOrEmpty(text))
            {
                ((ConnexionBaseDeDonnee)this.connexionEditor.GetConnexion().ObjetBinded).NomTablesPersonnalisees.Remove(text);
            }
        }

        public ICommand AjouterParametreCommand
        {
            get
            {
                ICommand result;
                if ((result = this.ajouterParametreCommand) == null)
                {
                    result = (this.ajouterParametreCommand = new DelegateCommand(new Action(this.AjouterParametre)));
                }
                return result;
            }
        }

        /// <summary>
        /// A new empty connection-string parameter reports its changes to the authentication view
        /// model, like those built by CreerParametreSupplementaireVM.
        /// </summary>
        private void AjouterParametre()
        {
            ParametreSupplementaireCDataVM parametreSupplementaireCDataVM = new ParametreSupplementaireCDataVM(new ParametreSupplementaireCData(), new Action(this.AuthentificationCDataVM.NotifierModification), EnumTypeParamCDATA.ConnectionString);
            this.ParametreSupplementaireConnecString.Add(parametreSupplementaireCDataVM);
        }

        public ICommand SupprimerParametreCommand
        {
            get
            {
                ICommand result;
                if ((result = this.supprimerParametreCommand) == null)
                {
                    result = (this.supprimerParametreCommand = new DelegateCommand<ParametreSupplementaireCDataVM>(new Action<ParametreSupplementaireCDataVM>(this.SupprimerParametre)));
                }
                return result;
            }
        }

        /// <summary>
        /// Items not in this entry's list are ignored.
        /// </summary>
        private void SupprimerParametre(ParametreSupplementaireCDataVM env)
        {
            if (!this.ParametreSupplementaireConnecString.Contains(env))
            {
                return;
            }
            this.ParametreSupplementaireConnecString.Remove(env);
        }

        public ICommand DeconnecterConnectCloudCommand
        {
            get
            {
                ICommand result;
                if ((result = this.deconnecterConnectCloudCommand) == null)
                {
                    result = (this.deconnecterConnectCloudCommand = new DelegateCommand(new Action(this.DeconnecterConnectCloud)));
                }
                return result;
            }
        }

        /// <summary>
        /// Logs the user out of a Connect Cloud entry; other entries return at once. A cleaned
        /// clone of the model token is recorded through UndoRedoManager before the model token and
        /// this entry's token are cleaned directly. A decoded property name is then notified, the
        /// connection's token rule rechecked and the authentication view model notified.
        /// </summary>
        private void DeconnecterConnectCloud()
        {
            BaseDeDonneeCDataConnectCloud baseDeDonneeCDataConnectCloud = this.BaseDeDonnee as BaseDeDonneeCDataConnectCloud;
            if (baseDeDonneeCDataConnectCloud == null)
            {
                return;
            }
            TokenCData tokenCData = Cloneur.Cloner<TokenCData>(baseDeDonneeCDataConnectCloud.TokenOAuth);
            tokenCData.Clean();
            UndoRedoManager.Do(new UpdateTokenAction(this.connexionEditor.GetProjetData(), baseDeDonneeCDataConnectCloud.TokenOAuth, tokenCData, false));
            baseDeDonneeCDataConnectCloud.TokenOAuth.Clean();
            this.TokenOAuth.Clean();
            base.OnPropertyChanged(StringDecoder.GetText(-1034680259));
            this.connexionEditor.GetConnexion().RegleTokensConnexionValide.Verifier();
            this.AuthentificationCDataVM.NotifierModification();
        }

        /// <summary>
        /// Unlike the other commands, this one builds a new DelegateCommand on every read.
        /// </summary>
        public ICommand AfficherInfoDeconnectionCommand
        {
            get
            {
                return new DelegateCommand(new Action(this.AfficherInfoDeconnection));
            }
        }

        private void AfficherInfoDeconnection()
        {
            Prompt.ShowInformation(Traduction.rs_InfoDeconnexionCData);
        }

        public ICommand AuthentifierConnectCloudCommand
        {
            get
            {
                ICommand result;
                if ((result = this.authentifierConnectCloudCommand) == null)
                {
                    result = (this.authentifierConnectCloudCommand = new DelegateCommand(new Action(this.AuthentifierConnectCloud)));
                }
                return result;
            }
        }

        /// <summary>
        /// The direct cast requires a Connect Cloud model. It waits on a worker thread for any
        /// earlier attempt, then requests a token. Cancellation returns at once, and a failure
        /// shows errors and resets the loading state. On success it copies the token into both
        /// token objects, reloads data sources, records an undo action and marks the connection
        /// tested.
        /// </summary>
        private async void AuthentifierConnectCloud()
        {
            BaseDeDonneeCDataConnectCloud connectCloudDb = (BaseDeDonneeCDataConnectCloud)this.BaseDeDonnee;
            WindowHelper.SetCursorWait();
            this.connexionEditor.PartageItemDC.IsChargementEnCours = true;
            this.connexionEditor.PartageItemDC.IsAfficherChargementBoutonAnnuler = true;
            if (TokenConnectionInitializer.IsTentativeEnCours())
            {
                this.connexionEditor.PartageItemDC.LibelleChargementEnCours = Traduction.rs_PrecedenteTentativeConnexionAnnuleeOuEchoueeVeuillezPatienterConnectCloud;
                await Task.Run(delegate ()
                {
                    TokenConnectionInitializer.AttendreFinTentative();
                });
            }
            this.connexionEditor.PartageItemDC.LibelleChargementEnCours = Traduction.rs_AuthentificationEnCours;
            RetourAvecErreur<TokenCData> retourAvecErreur = await TokenConnectionInitializer.ObtenirTokenAsync();
            if (retourAvecErreur.IsAnnuled)
            {
                return;
            }
            WindowHelper.BringToFront(Application.Current.MainWindow);
            TokenCData retour;
            if (!RetourAvecErreurHelper.TryGetRetour<TokenCData>(retourAvecErreur, out retour))
            {
                Prompt.ShowRetourAvecErreur(ConnexionHelper.TraduireLesErreurs(retourAvecErreur), string.Empty);
                this.TerminerChargement();
                return;
            }
            // The token text is copied into both objects because they are updated separately
            // rather than sharing one instance.
            connectCloudDb.TokenOAuth.Token = retour.Token;
            this.TokenOAuth.Token = retour.Token;
            this.connexionEditor.PartageItemDC.LibelleChargementEnCours = Traduction.rs_RecuperationDesSourcesDeDonnees;
            // Data sources are loaded only after the token is stored, since
            // LoadDataSourcesConnectCloud refuses to run without TokenOAuth; it also clears the
            // loading flag and cursor.
            await this.LoadDataSourcesConnectCloud();
            TokenCData tokenCData = Cloneur.Cloner<TokenCData>(retour);
            // The undo action receives the returned token and a clone of it, recorded after the
            // reload completes.
            UndoRedoManager.Do(new UpdateTokenAction(this.connexionEditor.GetProjetData(), retour, tokenCData, false));
            this.AuthentificationCDataVM.MarquerConnexionTestee();
            this.OnPropertyChanged(StringDecoder.GetText(-1034680259));
        }

        /// <summary>
        /// Resets every loading-state field that AuthentifierConnectCloud sets, including the
        /// cancel button flag.
        /// </summary>
        private void TerminerChargement()
        {
            WindowHelper.SetCursorNull();
            this.connexionEditor.PartageItemDC.IsChargementEnCours = false;
            this.connexionEditor.PartageItemDC.IsAfficherChargementBoutonAnnuler = false;
            this.connexionEditor.PartageItemDC.LibelleChargementEnCours = string.Empty;
        }

        /// <summary>
        /// Builds a new key list on each call, so each UniqueKeyRule sees the keys as they are when
        /// it verifies, including its own item's key.
        /// </summary>
        private List<string> GetClefsVariables()
        {
            return (from myItemAvecUneRegleVM in this.Variables
                    select myItemAvecUneRegleVM.Clef).ToList<string>();
        }

        /// <summary>
        /// Wraps the result of Cloneur.Cloner of each model parameter and binds it to
        /// NotifierModification, so authentificationCDataVM must already exist.
        /// </summary>
        private ParametreSupplementaireCDataVM CreerParametreSupplementaireVM(ParametreSupplementaireCData eo1)
        {
            return new ParametreSupplementaireCDataVM(Cloneur.Cloner<ParametreSupplementaireCData>(eo1), new Action(this.AuthentificationCDataVM.NotifierModification), EnumTypeParamCDATA.ConnectionString);
        }

        /// <summary>
        /// Builds a new list of the variable values in list order, parallel to GetClefsVariables.
        /// </summary>
        private List<string> GetValeursVariables()
        {
            return (from myItemAvecUneRegleVM in this.Variables
                    select myItemAvecUneRegleVM.Valeur).ToList<string>();
        }

        /// <summary>
        /// The token store factory passes a string argument that is ignored; both REST and OData
        /// delegates return the same TokenOAuth instance.
        /// </summary>
        private ITokenWebService GetTokenRest(string es)
        {
            return this.TokenOAuth;
        }

        private ITokenWebService GetTokenOData(string et)
        {
            return this.TokenOAuth;
        }
    }
}
