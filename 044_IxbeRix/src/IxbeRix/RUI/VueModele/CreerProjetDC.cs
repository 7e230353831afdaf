/*
 * A two-step dialog view model that creates a new project on a chosen project server. On the first
 * step the user picks a server and types a project name, and two rule objects decide whether the
 * Next command is enabled. Next then initialises an authentication service, reads the user's
 * licence and checks that the user may create projects. From there it either signs in at once with
 * the stored password or moves to the Connexion step. Signing in goes through the base class's
 * Valider, which calls InnerValider to create the project remotely, add a local project source,
 * save the server configuration and close the window. Selecting a server copies its account and
 * sign-in settings, then loads its project sources in the background before re-checking both
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyData.BI.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using static MyKernel.RUI.VueModele.AuthentificationProjetBaseVM;

namespace IxbeRix.RUI.VueModele
{
    /// <summary>
    /// Etape drives the dialog: Titre, both button labels and the Next command's enabled state are
    /// all computed from it.
    /// </summary>
    public sealed class CreerProjetDC : AuthentificationProjetBaseVM
    {
        /// <summary>
        /// Used only by InnerValider, to find the server view model bound to the selected server
        /// and to save the server list.
        /// </summary>
        private readonly ManagerConfigurationBaseVM _managerConfigurationVM;
        /// <summary>
        /// Fails when no server is selected, or when the account's edition limits the project count
        /// and the selected server already holds at least one source project.
        /// </summary>
        private readonly RegleBase _regleServeurProjetCompteSelectionned;
        public RegleBase RegleServeurCompteSelectionned => this._regleServeurProjetCompteSelectionned;
        private readonly RegleNomProjet _regleNomProjet;
        public RegleNomProjet RegleNomProjet => this._regleNomProjet;
        /// <summary>
        /// Filled by Rafraichir once the licence lookup succeeds; InnerValider throws
        /// InterneException while it has no value, so validation must follow a successful
        /// Rafraichir.
        /// </summary>
        private InfoUserLicenceDTO? _infoUserLicenceDTO;
        /// <summary>
        /// The property names passed to OnPropertyChanged are resolved once, in the static
        /// constructor.
        /// </summary>
        private static readonly string _nomPropriete_Titre;
        /// <summary>
        /// Yields null for any step other than the two handled here.
        /// </summary>
        public string? Titre =>
            this.Etape switch
        {
            EnumEtapeCreerProjet.ChoixDuServeurNomProjet => Traduction.rs_AjouterUnProjet,
            EnumEtapeCreerProjet.Connexion => Traduction.rs_Connexion,
            _ => null
        };

        private EnumEtapeCreerProjet _etape;
        private static readonly string _nomPropriete_Etape;
        public EnumEtapeCreerProjet Etape
        {
            get => this._etape;
            // Also notifies the three properties derived from the step; there is no equality
            // check, so assigning the current step still raises every notification.
            private set
            {
                this._etape = value;
                this.OnPropertyChanged(_nomPropriete_Etape);
                this.OnPropertyChanged(_nomPropriete_Titre);
                this.OnPropertyChanged(_nomPropriete_LibelleBoutonPrecedent);
                this.OnPropertyChanged(_nomPropriete_LibelleBoutonSuivant);
            }
        }

        private static readonly string _nomPropriete_LibelleBoutonPrecedent;
        /// <summary>
        /// On the first step the label reads Cancel because EtapePrecedente closes the window
        /// there.
        /// </summary>
        public string LibelleBoutonPrecedent => this._etape switch
        {
            EnumEtapeCreerProjet.ChoixDuServeurNomProjet => Traduction.rs_Annuler,
            _ => Traduction.rs_Precedent
        };

        private static readonly string _nomPropriete_LibelleBoutonSuivant;
        /// <summary>
        /// On Connexion the label reads Validate because that step signs in.
        /// </summary>
        public string LibelleBoutonSuivant => this.Etape switch
        {
            EnumEtapeCreerProjet.Connexion => Traduction.rs_Valider,
            _ => Traduction.rs_Suivant
        };

        /// <summary>
        /// Items are named by ServeurProjet.Nom.
        /// </summary>
        private readonly MyObservableNommableValeurCollection<ServeurProjet> _serveurs;
        public MyObservableNommableValeurCollection<ServeurProjet> Serveurs => this._serveurs;

        private NommableValeurVM<ServeurProjet>? _selectedServeur;
        private static readonly string _nomPropriete_SelectedServeur;
        public NommableValeurVM<ServeurProjet>? SelectedServeur
        {
            get => this._selectedServeur;
            // A non-null server copies its account name, login and stay-connected flag into the
            // base-class fields; null leaves those fields as they were. LoadSelectedServeur runs
            // in both cases, so the rules are re-checked on clear too.
            set
            {
                this._selectedServeur = value;
                this.OnPropertyChanged(_nomPropriete_SelectedServeur);
                if (value is not null)
                {
                    this.Compte = value.Valeur.Compte.Nom;
                    this.Login = value.Valeur.ConfigurationServeur.Login;
                    this.IsResterConnected = value.Valeur.ConfigurationServeur.IsResterConnected;
                }

                //Load SourceProjet
                this.LoadSelectedServeur(value?.Valeur);
            }
        }
        /// <summary>
        /// Fire-and-forget load that keeps IsValidating true meanwhile; the rules are verified only
        /// after the sources are loaded, so the edition limit and the name rule see the current
        /// source projects.
        /// </summary>
        private async void LoadSelectedServeur(ServeurProjet? e)
        {
            this.IsValidating = true;
            if (e is not null)
                await this.InnerLoadSelectedServeur(e);

            this._regleServeurProjetCompteSelectionned.Verifier();
            this._regleNomProjet.Verifier();
            this.IsValidating = false;
        }
        private async Task InnerLoadSelectedServeur(ServeurProjet e)
        {
            // The load runs on the thread pool so the UI stays responsive.
            var reussi = await Task.Run(() =>
            {
                return MyKernel.BI.Helper.ServeurProjetHelper.Load(e.SourceProjets, e.ConfigurationServeur);
            });
            if (!reussi.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(reussi);
                // Clearing re-enters the setter, which starts a second LoadSelectedServeur with
                // null; that call only re-checks the rules before this one finishes.
                this.SelectedServeur = null;
            }
        }

        private string? _NomProjet;
        private static readonly string _nomPropriete_NomProjet;
        public string? NomProjet
        {
            get => this._NomProjet;
            set
            {
                this._NomProjet = value;
                this.OnPropertyChanged(_nomPropriete_NomProjet);
                // The name rule is re-evaluated on every keystroke-level change.
                this._regleNomProjet.Verifier();
            }
        }

        private ICommand? _etapeSuivanteCommand;
        /// <summary>
        /// Created lazily on first access, with CanEtapeSuivante as its enabled test.
        /// </summary>
        public ICommand EtapeSuivanteCommand => this._etapeSuivanteCommand ??= new DelegateCommand(this.EtapeSuivante, this.CanEtapeSuivante);
        /// <summary>
        /// The first step needs both rules respected; Connexion is always enabled; any other step
        /// disables the command.
        /// </summary>
        private bool CanEtapeSuivante() => this.Etape switch
        {
            EnumEtapeCreerProjet.ChoixDuServeurNomProjet => this._regleServeurProjetCompteSelectionned.IsRespected && this._regleNomProjet.IsRespected,
            EnumEtapeCreerProjet.Connexion => true,
            _ => false,
        };
        /// <summary>
        /// On the first step Next runs Rafraichir; on Connexion it signs in with the credentials
        /// typed by the user and closes the dialog only if Valider succeeds.
        /// </summary>
        private async void EtapeSuivante()
        {
            switch (this.Etape)
            {
                case EnumEtapeCreerProjet.ChoixDuServeurNomProjet:
                await this.Rafraichir();
                break;

                case EnumEtapeCreerProjet.Connexion:
                var (infoAuth, serviceAuth) = this.GetServiceAuthentification(this.SelectedServeur!.Valeur.ConfigurationServeur);
                // Only an Exception result aborts; any other result carries on to Valider.
                if (infoAuth.Resultat == EnumRetour.Exception)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(infoAuth);
                    return;
                }

                // The service is disposed after Valider whether sign-in succeeds or not.
                using(var s = serviceAuth)
                {
                    var r = await this.Valider(s, false, false, false);
                    if (r.IsOperationReussie)
                        WindowManager.CloseWindow(this, false, true);
                }
                break;
            }
        }

        private ICommand? _etapePrecedenteCommand;
        public ICommand EtapePrecedenteCommand => this._etapePrecedenteCommand ??= new DelegateCommand(this.EtapePrecedente);
        /// <summary>
        /// Back returns from any later step to the first one; on the first step it closes the
        /// window instead.
        /// </summary>
        private void EtapePrecedente()
        {
            if (this.Etape != EnumEtapeCreerProjet.ChoixDuServeurNomProjet)
                this.Etape = EnumEtapeCreerProjet.ChoixDuServeurNomProjet;
            else
                WindowManager.CloseWindow(this, false, true);
        }

        /// <summary>
        /// Checks that the user may create a project on the selected server, then either signs in
        /// directly or moves to the Connexion step.
        /// </summary>
        private async Task Rafraichir()
        {
            var (infoAuth, serviceAuth) = this.GetServiceAuthentification(this.SelectedServeur!.Valeur.ConfigurationServeur);
            if (infoAuth.Resultat == EnumRetour.Exception)
            {
                Prompt.ShowRetourAvecErreurEtWarning(infoAuth);
                return;
            }

            using (serviceAuth)
            {
                // An OperationEchouee result only sets TexteErreur and processing continues; only
                // an Exception result aborts.
                var initialisation = serviceAuth.Initialiser(true);
                if (initialisation.Resultat == EnumRetour.OperationEchouee)
                    this.TexteErreur = initialisation.Message;
                if (initialisation.Resultat == EnumRetour.Exception)
                {
                    Prompt.ShowRetourAvecErreurEtWarning(initialisation);
                    return;
                }

                // The lookup uses the login stored in the server configuration, not the Login
                // field the user may edit later.
                var resultat = serviceAuth.GetInfoUserLicence(this.SelectedServeur!.Valeur.Compte.Nom, this.SelectedServeur!.Valeur.ConfigurationServeur.Login, false);
                if (!resultat.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(resultat);
                    return;
                }

                this.Nom = resultat.Retour.Nom;
                this.Prenom = resultat.Retour.Prenom;
                // The DTO is kept for InnerValider, which passes it to CreerProjetHelper.Creer.
                this._infoUserLicenceDTO = resultat.Retour;

                // Creator right, active profile and lock state are checked in that order; the
                // first failure shows its warning and the dialog stays on the first step.
                if (!resultat.Retour.IsProjectCreator)
                {
                    Prompt.ShowWarning(Traduction.rs_VousEtesPasAutoriedCreerProjet + "\n" + Traduction.rs_VotreProfilPasDefiniCommeCreateurProjetParAdministrateurCompte);
                    return;
                }

                if (!resultat.Retour.IsActive)
                {
                    Prompt.ShowWarning(Traduction.rs_VousEtesPasAutoriedCreerProjet + "\n" + Traduction.rs_VotreProfilActiveDirectoryEstDesactived);
                    return;
                }

                if (resultat.Retour.IsLocked)
                {
                    Prompt.ShowWarning(Traduction.rs_VousEtesPasAutoriedCreerProjet + "\n" + Traduction.rs_VotreProfilBloquedParAdministrateurCompte);
                    return;
                }

                // With "stay connected" the stored encrypted password is reused and sign-in
                // happens at once through a fresh service instance, skipping the Connexion step;
                // as there, the dialog closes only when Valider succeeds.
                if (this.SelectedServeur!.Valeur.ConfigurationServeur.IsResterConnected)
                {
                    // The stored encrypted password is put into the base-class field that Valider
                    // reads.
                    this.PasswordCrypted = this.SelectedServeur!.Valeur.ConfigurationServeur.PasswordCrypted;
                    // A separate service instance is created and disposed by its own using block.
                    var (infoAuth2, serviceAuth2) = this.GetServiceAuthentification(this.SelectedServeur!.Valeur.ConfigurationServeur);
                    if (infoAuth2.Resultat == EnumRetour.Exception)
                    {
                        Prompt.ShowRetourAvecErreurEtWarning(infoAuth2);
                        return;
                    }

                    using(serviceAuth2)
                    {
                        var r = await this.Valider(serviceAuth2, false, false, false);
                        if (r.IsOperationReussie)
                            WindowManager.CloseWindow(this, false, true);
                    }
                }
                else
                    this.Etape = EnumEtapeCreerProjet.Connexion;
            }
        }

        /// <summary>
        /// Called through the base class's Valider; it creates the project remotely, registers a
        /// local source for it and saves the configuration.
        /// </summary>
        protected override async Task<IRetourAvecErreur> InnerValider(ServiceAuthentificationClient serviceAuthentification)
        {
            if (!this._infoUserLicenceDTO.HasValue)
                throw new MyCore.FW.Classe.InterneException();

            // The wait cursor is set before the try, and the finally block resets it on every exit
            // path.
            GalroVik.RUI.Helper.WindowHelper.SetCursorWait();
            try
            {
                // Creation runs on the thread pool with the trimmed name, the account id and the
                // licence DTO, and warnings are routed through
                // Prompt.ShowRetourAvecErreurEtWarning; a failed result is returned unchanged.
                var creerProjet = await Task.Run(() => CreerProjetHelper.Creer(this.SelectedServeur!.Valeur.ConfigurationServeur, EditeurRUI.Produit, Prompt.ShowRetourAvecErreurEtWarning, this.NomProjet!.Trim(), this.SelectedServeur.Valeur.Compte.Id, this._infoUserLicenceDTO.Value));
                if (!creerProjet.IsOperationReussie)
                    return creerProjet;

                // First throws if no view model is bound to the selected server; the catch below
                // then logs the exception and returns it as an error result.
                var s = this._managerConfigurationVM.ServeursProjets.First(this.LambdaServeurProjet);
                // The persistence file name is the trimmed name plus ".myProjet_" and a new GUID,
                // for example "Alpha.myProjet_" followed by a GUID, so two projects with the same
                // name get different files.
                var sourceProjet = new SourceProjetClient(EditeurRUI.Produit, s.ObjetBinded, this.NomProjet!.Trim()) { NomFichierPersistance = this.NomProjet!.Trim() + ".myProjet" + "_" + Guid.NewGuid().ToString() };
                // Every module flag on the new source is switched on.
                sourceProjet.IsMessenger = sourceProjet.IsPage = sourceProjet.IsData = sourceProjet.IsBuilder = sourceProjet.IsAdministrator = sourceProjet.IsCyritia = true;
                // The add runs through the application dispatcher at Send priority, the highest
                // standard WPF priority.
                MyAppDispatcherHelper.Invoquer(() => s.ObjetBinded.SourceProjets.Add(sourceProjet), System.Windows.Threading.DispatcherPriority.Send);
            
                // The sign-in choices of this session are written back into the server
                // configuration before it is saved.
                this.SelectedServeur!.Valeur.ConfigurationServeur.IsResterConnected = this.IsResterConnected;
                this.SelectedServeur!.Valeur.ConfigurationServeur.Login = this.Login;
                this.SelectedServeur!.Valeur.ConfigurationServeur.PasswordCrypted = this.PasswordCrypted;
                // Saving runs on the thread pool; a failure is shown here and also returned to the
                // caller.
                var resultatSerializer = await Task.Run(this.EnregistrerServeurProjet);
                if (!resultatSerializer.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(resultatSerializer);
                    return resultatSerializer;
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is logged and turned into a failed result
                // instead of propagating.
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
            finally
            {
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// No extra check is applied after authentication; the result is always success.
        /// </summary>
        protected override Task<RetourAvecErreurEtWarning> InnerVerifierAuthentification(ServiceAuthentificationClient serviceAuthentification, RetourAuthentificationClient resultat)
        {
            return Task.FromResult(RetourAvecErreurEtWarning.OperationReussie);
        }

        #region Regle
        /// <summary>
        /// Supplies the current project name to RegleNomProjet.
        /// </summary>
        private string? GetNomProjet() => this._NomProjet;
        #endregion Regle

        #region ServeurProjet
        /// <summary>
        /// Gives RegleNomProjet the names of the selected server's source projects, or null when no
        /// server is selected; the sequence is lazy and reflects the collection when it is
        /// enumerated.
        /// </summary>
        private IEnumerable<string>? GetNomSourceProjet()
        {
            var vm = this._selectedServeur;
            if (vm == null)
                return null;

            return vm.Valeur.SourceProjets.Select(e => e.Nom);
        }
        #endregion ServeurProjet
        /// <summary>
        /// Matches the view model whose bound object is the selected server; SelectedServeur must
        /// be set when this runs.
        /// </summary>
        private bool LambdaServeurProjet(ServeurProjetVM e) => e.ObjetBinded == this._selectedServeur!.Valeur;

        /// <summary>
        /// Persists every project server through the manager's project configuration.
        /// </summary>
        private RetourAvecErreur EnregistrerServeurProjet() => this._managerConfigurationVM.ManagerConfigurationProjet!.EnregistrerServeursProjets();

        /// <summary>
        /// Builds a getter lambda for each notified property and lets the helper extract its name;
        /// if a property is renamed without updating its string, GetMethod returns null and
        /// Expression.Property throws while the type initialises.
        /// </summary>
        static CreerProjetDC()
        {
			var p = System.Linq.Expressions.Expression.Parameter(typeof(CreerProjetDC));
            _nomPropriete_Titre = ReflexionHelper<CreerProjetDC>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<CreerProjetDC, string?>>(System.Linq.Expressions.Expression.Property(p, typeof(CreerProjetDC).GetMethod("get_Titre")!), p));
			p = System.Linq.Expressions.Expression.Parameter(typeof(CreerProjetDC));
            _nomPropriete_Etape = ReflexionHelper<CreerProjetDC>.GetNomMembreAvecAjout<EnumEtapeCreerProjet>(System.Linq.Expressions.Expression.Lambda<Func<CreerProjetDC, EnumEtapeCreerProjet>>(System.Linq.Expressions.Expression.Property(p, typeof(CreerProjetDC).GetMethod("get_Etape")!), p));
			p = System.Linq.Expressions.Expression.Parameter(typeof(CreerProjetDC));
            _nomPropriete_LibelleBoutonPrecedent = ReflexionHelper<CreerProjetDC>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<CreerProjetDC, string>>(System.Linq.Expressions.Expression.Property(p, typeof(CreerProjetDC).GetMethod("get_LibelleBoutonPrecedent")!), p));
			p = System.Linq.Expressions.Expression.Parameter(typeof(CreerProjetDC));
            _nomPropriete_LibelleBoutonSuivant = ReflexionHelper<CreerProjetDC>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<CreerProjetDC, string>>(System.Linq.Expressions.Expression.Property(p, typeof(CreerProjetDC).GetMethod("get_LibelleBoutonSuivant")!), p));
			p = System.Linq.Expressions.Expression.Parameter(typeof(CreerProjetDC));
            _nomPropriete_SelectedServeur = ReflexionHelper<CreerProjetDC>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<CreerProjetDC, NommableValeurVM<ServeurProjet>?>>(System.Linq.Expressions.Expression.Property(p, typeof(CreerProjetDC).GetMethod("get_SelectedServeur")!), p));
			p = System.Linq.Expressions.Expression.Parameter(typeof(CreerProjetDC));
            _nomPropriete_NomProjet = ReflexionHelper<CreerProjetDC>.GetNomMembreAvecAjout(System.Linq.Expressions.Expression.Lambda<Func<CreerProjetDC, string?>>(System.Linq.Expressions.Expression.Property(p, typeof(CreerProjetDC).GetMethod("get_NomProjet")!), p));
        }
        /// <summary>
        /// The rules must exist before SelectedServeur is assigned, because its setter starts
        /// LoadSelectedServeur, which verifies both rules.
        /// </summary>
        public CreerProjetDC(ManagerConfigurationBaseVM managerConfigurationVM, List<ServeurProjet> serveurs)
        {
            this._managerConfigurationVM = managerConfigurationVM;
            this.Etape = EnumEtapeCreerProjet.ChoixDuServeurNomProjet;
            this._serveurs = new MyObservableNommableValeurCollection<ServeurProjet>(serveurs, e => e.Nom, null);
            // The lambda reads _selectedServeur each time Verifier runs, so it always judges the
            // current selection.
            this._regleServeurProjetCompteSelectionned = new RegleLambda(() =>
            {
                if (this._selectedServeur is null)
                    return new RetourAvecErreur(false, Traduction.rs_UnServeurDoitEtreSelectionned);

                // With a limited edition and one existing source project the rule fails; with an
                // unlimited edition any number of sources is accepted.
                if (!this._selectedServeur.Valeur.Compte.Edition.IsNombreProjetsIllimited() && this._selectedServeur.Valeur.SourceProjets.Count > 0)
                    return new RetourAvecErreur(false, Traduction.rs_BridagePlusieursProjetsStarter);

                return RetourAvecErreur.OperationReussie;
            });
            this._regleServeurProjetCompteSelectionned.Verifier();

            this._regleNomProjet = new RegleNomProjet(this.GetNomProjet, this.GetNomSourceProjet);
            this._regleNomProjet.Verifier();

            // With exactly one server it is preselected, which copies its settings and loads its
            // sources; with zero or several servers the user must choose.
            if (this._serveurs.Count == 1)
                this.SelectedServeur = this._serveurs.First();
        }
    }
}
