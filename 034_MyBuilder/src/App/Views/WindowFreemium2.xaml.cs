/*
 * Runs a two-step freemium registration window: a contact form sent to a remote service, then
 * entry of the code that activates the product. On creation it copies the saved registration into
 * the fields, builds one validation rule per required field, and starts loading the distributor
 * name in the background for the thank-you message. Submitting the form encrypts the fields as
 * JSON, sends them, and maps the reply's error and result codes to messages. A reply without error
 * saves the record and switches the window to code entry. A code accepted by the service is saved
 * with machine, user and major version, and the window then closes with a true result.
 */
using MyBuilder.RUI;
using MyBuilder.RUI.Service;
using MyBuilder.RUI.ServiceFreemium;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Markup;

namespace App.Views
{

    internal sealed partial class FreemiumRegistrationWindow : FormVM, IComponentConnector
    {
        /// <summary>
        /// Registration record that is pre-filled into the form, changed in place by both submit
        /// steps, and saved through FreemiumHelper together with the configuration persistence.
        /// </summary>
        private readonly EnregistrementFreemium _enregistrementFreemium;
        private readonly PersistanceConfigurationFichier _persistanceConfiguration;

        /// <summary>
        /// Text file under the user AppData root, named after the launcher application, whose
        /// trimmed content is read as the distributor id.
        /// </summary>
        private static readonly string _cheminFichierDistributeur = PathHelper.Combiner(AppDataHelper.GetCheminAppDataUserRacine(), MyEditeur.Local.Volume.NomAppLanceur + ".txt");
        /// <summary>
        /// Fallback values taken from EnumDistributeur.Aucun: the translated name, and the enum's
        /// integer value as text for the id.
        /// </summary>
        private static readonly string _nomDistributeurDefaut = EnumDistributeur.Aucun.ToTraduction();
        private static readonly string _idDistributeurDefaut = ((int)EnumDistributeur.Aucun).ToString();

        /// <summary>
        /// Set by GetNomDistributeur or Charger, then sent in VerifierMail and copied into the
        /// record when the form is accepted.
        /// </summary>
        private string _idDistributeur;
        private string _nomDistributeur;

        /// <summary>
        /// Drives both IsChampManquant and the full re-check in OnValiderFormulaire, so a new
        /// required field needs its rule added here as well.
        /// </summary>
        private readonly List<RegleBase> _listRegle;

        public FreemiumRegistrationWindow(EnregistrementFreemium enregistrementFreemium, PersistanceConfigurationFichier persistanceConfiguration)
        {
            _enregistrementFreemium = enregistrementFreemium;
            _persistanceConfiguration = persistanceConfiguration;

            // A record whose form was already sent opens directly on code entry instead of the
            // contact form.
            IsFormulaire = !enregistrementFreemium.IsFormulaireEnvoyed;

            Description = Traduction.rs_MessageFreemiumDemandeCode;

            // Backing fields are written directly because the property setters call the Regle
            // objects, which are only created further down and would still be null here.
            _nom = enregistrementFreemium.Nom;
            _prenom = enregistrementFreemium.Prenom;
            // First throws if no civility entry matches the saved value.
            SelectedCivilite = ListCivilite.First(p => p.Valeur == enregistrementFreemium.Civilite);
            _tel = enregistrementFreemium.Tel;
            _mail = enregistrementFreemium.Mail;
            _nomSociete = enregistrementFreemium.NomSociete;

            // Async void: it runs until its first await and then returns, so the constructor goes
            // on while the distributor lookup is still pending.
            Charger();

            // Each rule checks one field with a translated message; the contract rule checks the
            // boolean itself rather than a non-empty string.
            RegleNom = new RegleLambda(() => Nom.VerifierChaineNonVide(Traduction.rs_LeNomDuFormulaireEstVide));
            ReglePrenom = new RegleLambda(() => Prenom.VerifierChaineNonVide(Traduction.rs_LePrenomDuFormulaireEstVide));
            RegleTel = new RegleLambda(() => Tel.VerifierChaineNonVide(Traduction.rs_LeTelephoneDuFormulaireEstVide));
            RegleMail = new RegleLambda(() => Mail.VerifierChaineNonVide(Traduction.rs_LeMailDuFormulaireEstVide));
            RegleNomSociete = new RegleLambda(() => NomSociete.VerifierChaineNonVide(Traduction.rs_LeNomSocieteDuFormulaireEstVide));
            RegleIsAccepteContrat = new RegleLambda(() => IsAccepteContrat.Verifier(Traduction.rs_LeContratDoitEtreAccepteDuFormulaire));

            _listRegle = new() {
                RegleNom,
                ReglePrenom,
                RegleTel,
                RegleMail,
                RegleNomSociete,
                RegleIsAccepteContrat,
            };

            // Loads the XAML and connects its bindings to the properties and commands of this
            // object.
            InitializeComponent();

            // Resizes to the width of the current view and shifts the window to keep it centred.
            CentrerFenetre();
        }

        /// <summary>
        /// Fixed key returned to the base form; the GUID suffix keeps it apart from the keys of
        /// other windows.
        /// </summary>
        public override string NomUniquePourSizeForm => "WindowFreemium2_8F0DC705-A6AE-46E3-A368-A89FFEAE33C6";

        /// <summary>
        /// Shows the busy state, resolves the distributor name off the UI thread, and builds the
        /// thank-you message from it; the finally block clears the busy state even when the lookup
        /// throws.
        /// </summary>
        private async void Charger()
        {
            try
            {
                IsTravailEnCours = true;
                LibelleTravailEnCours = Traduction.rs_ChargementEnCours;
                WindowHelper.SetCursorWait();

                // Chargement du Nom du distributeur.
                string? nomDistributeur = await Task.Run(() => GetNomDistributeur());

                // Null comes back when the lookup failed at any step or the service gave no name;
                // the id is reset as well, because GetNomDistributeur may already have taken it
                // from the file before failing.
                if (nomDistributeur != null)
                {
                    _nomDistributeur = nomDistributeur;
                }
                else
                {
                    _idDistributeur = _idDistributeurDefaut;
                    _nomDistributeur = _nomDistributeurDefaut;
                }

                // The distributor name is inserted into the translated thank-you text, which shows
                // the fallback name when the lookup failed.
                MessageRemerciement = string.Format(Traduction.rs_MessageRemerciementFreemium, _nomDistributeur);
            }
            finally
            {
                IsTravailEnCours = false;
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Gets the id from the distributor file, falling back to the default when the file is
        /// missing or its text is not an integer (" 12\n" trims to "12" and is kept, "abc" is
        /// replaced), then asks the service for the matching name.
        /// </summary>
        private async Task<string?> GetNomDistributeur()
        {
            try
            {
                // Si distributeur déjà renseigné, on récupère à partir de cette valeur.
                if (File.Exists(_cheminFichierDistributeur))
                {
                    string idDistributeur = File.ReadAllText(_cheminFichierDistributeur).Trim();

                    if (int.TryParse(idDistributeur, out _))
                        _idDistributeur = idDistributeur;
                    else
                        _idDistributeur = _idDistributeurDefaut;
                }
                else
                {
                    _idDistributeur = _idDistributeurDefaut;
                }

                // The request is JSON encrypted with MyRijndael and sent with the application
                // version; the reply is decrypted and read back as JSON the same way.
                string entree = MyRijndael.Crypter(JsonHelper.EcrireJSon(new EntreeDistributorName { IdDistributeur = _idDistributeur }));
                var reponse = await ServiceProxyFactory.CbxSpecifiqueBuilder().GetDistributorNameByIdAsync(entree, Editeur.Version.ToString());

                return JsonHelper.LireJSon<SortieDistributorName>(MyRijndael.DeCrypter(reponse.@return)).NomDistributeur;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the width for the current view (1100 for the form, 800 for code entry) and moves
        /// Left by half the change: going from 800 to 1100 moves it 150 to the left so the centre
        /// stays put. Top is shifted by the difference in ActualHeight read before and after the
        /// width change.
        /// </summary>
        private void CentrerFenetre()
        {
            double largeurActuelle = ActualWidth;
            double hauteurActuelle = ActualHeight;

            Width = IsFormulaire ? 1100 : 800;
            Left += (largeurActuelle - Width) / 2d;
            Top += (hauteurActuelle - ActualHeight) / 2d;
        }

        /// <summary>
        /// Marks the mouse event as handled so it goes no further; this handler does not close the
        /// window.
        /// </summary>
        private void HandleBoutonFermer(object sender, MouseButtonEventArgs e) => e.Handled = true;
        /// <summary>
        /// UseShellExecute lets the system open the freemium site URL with the default browser.
        /// </summary>
        private void HandleClickHyperLink(object sender, MouseButtonEventArgs e) => new Process() { StartInfo = { FileName = Url.UrlFreemium.SiteFreemium, UseShellExecute = true } }.Start();
        #region RegleDeValidation

        /// <summary>
        /// Each rule is re-checked by its field's setter and read through IsRespected by
        /// IsChampManquant.
        /// </summary>
        public RegleLambda RegleIsAccepteContrat { get; set; }
        public RegleLambda RegleNomSociete { get; set; }
        public RegleLambda RegleMail { get; set; }
        public RegleLambda RegleTel { get; set; }
        public RegleLambda ReglePrenom { get; set; }
        public RegleLambda RegleNom { get; set; }

        #endregion RegleDeValidation

        #region Description

        /// <summary>
        /// Fixed text set once in the constructor; it never raises a change notification.
        /// </summary>
        public string Description { get; }
        private string _messageRemerciement;
        /// <summary>
        /// The property name is resolved once from the expression, so a rename of
        /// MessageRemerciement carries over to the notification.
        /// </summary>
        private static readonly string _nomProprieteMessageRemerciement = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.MessageRemerciement);
        public string? MessageRemerciement { get { return _messageRemerciement; } private set { _messageRemerciement = value; OnPropertyChanged(_nomProprieteMessageRemerciement); } }

        #endregion Description

        /// <summary>
        /// True shows the contact form, false shows code entry; CentrerFenetre also reads it to
        /// choose the width.
        /// </summary>
        public bool IsFormulaire
        {
            get { return _isFormulaire; }
            set { _isFormulaire = value; OnPropertyChanged(_nomProprieteIsFormulaire); }
        }
        private bool _isFormulaire;
        private static readonly string _nomProprieteIsFormulaire = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.IsFormulaire);

        /// <summary>
        /// Set to true only after a form submission is accepted and saved; OnDemanderCode sets it
        /// back to false.
        /// </summary>
        public bool IsFormulaireValided
        {
            get { return _isFormulaireValided; }
            set { _isFormulaireValided = value; OnPropertyChanged(_nomProprieteIsFormulaireValided); }
        }
        private bool _isFormulaireValided;
        private static readonly string _nomProprieteIsFormulaireValided = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.IsFormulaireValided);

        /// <summary>
        /// The setter stores, notifies, re-checks its rule, and only then raises IsChampManquant,
        /// because that computed value reads the rule states just updated.
        /// </summary>
        public string Nom
        {
            get { return _nom; }
            set
            {
                _nom = value;
                OnPropertyChanged(_nomProprieteNom);
                RegleNom.Verifier();
                OnPropertyChanged(_nomProprieteIsChampManquant);
            }
        }
        private string _nom;
        private static readonly string _nomProprieteNom = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.Nom);

        public string Prenom
        {
            get { return _prenom; }
            set { _prenom = value; OnPropertyChanged(_nomProprietePrenom); ReglePrenom.Verifier(); OnPropertyChanged(_nomProprieteIsChampManquant); }
        }
        private string _prenom;
        private static readonly string _nomProprietePrenom = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.Prenom);

        /// <summary>
        /// One translatable entry for each EnumCivilite value, built once per window.
        /// </summary>
        public ObservableCollection<NommableValeurTraduisibleVM<EnumCivilite>> ListCivilite { get; } = new MyObservableCollectionSimple<NommableValeurTraduisibleVM<EnumCivilite>>(EnumHelper.GetValeurs<EnumCivilite>().Select(p => new NommableValeurTraduisibleVM<EnumCivilite>(p)));

        public NommableValeurTraduisibleVM<EnumCivilite> SelectedCivilite
        {
            get { return _selectedCivilite; }
            set { _selectedCivilite = value; OnPropertyChanged(_nomProprieteSelectedCivilite); }
        }
        private NommableValeurTraduisibleVM<EnumCivilite> _selectedCivilite;
        private static readonly string _nomProprieteSelectedCivilite = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.SelectedCivilite);

        public string Tel
        {
            get { return _tel; }
            set { _tel = value; OnPropertyChanged(_nomProprieteTel); RegleTel.Verifier(); OnPropertyChanged(_nomProprieteIsChampManquant); }
        }
        private string _tel;
        private static readonly string _nomProprieteTel = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.Tel);

        public string Mail
        {
            get { return _mail; }
            set
            {
                // Surrounding whitespace is removed before the rule check, so the check, the
                // request and the confirmation message all use the trimmed address.
                _mail = value.Trim();
                OnPropertyChanged(_nomProprieteMail);
                RegleMail.Verifier();
                OnPropertyChanged(_nomProprieteIsChampManquant);
            }
        }
        private string _mail;
        private static readonly string _nomProprieteMail = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.Mail);

        public string NomSociete
        {
            get { return _nomSociete; }
            set { _nomSociete = value; OnPropertyChanged(_nomProprieteNomSociete); RegleNomSociete.Verifier(); OnPropertyChanged(_nomProprieteIsChampManquant); }
        }
        private string _nomSociete;
        private static readonly string _nomProprieteNomSociete = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.NomSociete);

        public bool IsAccepteContrat
        {
            get { return _isAccepteContrat; }
            // Unlike the other setters, the rule is checked before this property's own change is
            // raised.
            set { _isAccepteContrat = value; RegleIsAccepteContrat.Verifier(); OnPropertyChanged(_nomProprieteIsAccepteContrat); OnPropertyChanged(_nomProprieteIsChampManquant); }
        }
        private bool _isAccepteContrat;
        private static readonly string _nomProprieteIsAccepteContrat = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.IsAccepteContrat);

        /// <summary>
        /// Bound to the busy display; each async handler sets it on entry and clears it in its
        /// finally block.
        /// </summary>
        public bool IsTravailEnCours
        {
            get { return _isTravailEnCours; }
            set { _isTravailEnCours = value; OnPropertyChanged(_nomProprieteIsTravailEnCours); }
        }
        private bool _isTravailEnCours;
        private static readonly string _nomProprieteIsTravailEnCours = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.IsTravailEnCours);

        public string LibelleTravailEnCours
        {
            get { return _libelleTravailEnCours; }
            set { _libelleTravailEnCours = value; OnPropertyChanged(_nomProprieteLibelleTravailEnCours); }
        }
        private string _libelleTravailEnCours;
        private static readonly string _nomProprieteLibelleTravailEnCours = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.LibelleTravailEnCours);

        private static readonly string _nomProprieteIsChampManquant = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.IsChampManquant);
        /// <summary>
        /// Computed from the rules with no backing field, so every field setter and the submit
        /// handler raise its change by name.
        /// </summary>
        public bool IsChampManquant => _listRegle.Any(p => !p.IsRespected);

        #region Confirmation

        /// <summary>
        /// Filled only after a form submission is accepted, with text chosen by the reply's Result
        /// code.
        /// </summary>
        public string? MessageConfirmation { get { return _messageConfirmation; } private set { _messageConfirmation = value; OnPropertyChanged(_nomProprieteMessageConfirmation); } }
        private string? _messageConfirmation;
        private static readonly string _nomProprieteMessageConfirmation = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.MessageConfirmation);

        #endregion Confirmation

        #region Code

        /// <summary>
        /// Its setter raises no command update, so ValiderCodeCanExecute is read whenever the
        /// command system re-queries it.
        /// </summary>
        public string CodeFreemium
        {
            get { return _codeFreemium; }
            set { _codeFreemium = value; OnPropertyChanged(_nomProprieteCodeFreemium); }
        }
        private string _codeFreemium;
        private static readonly string _nomProprieteCodeFreemium = ReflexionHelper<FreemiumRegistrationWindow>.GetNomMembreAvecAjout(p => p.CodeFreemium);

        #endregion Code

        private ICommand _annulerCommand;
        private ICommand _validerFormulaireClicCommand;
        private ICommand _demanderCodeCommand;
        private ICommand _validerCodeCommand;

        /// <summary>
        /// Each command is created on first access and reused afterwards.
        /// </summary>
        public ICommand AnnulerCommand => _annulerCommand ?? (_annulerCommand = new DelegateCommand(OnAnnuler));
        private void OnAnnuler()
        {
            // Closes the window with a false result and saves nothing.
            WindowManager.CloseWindow(this, false);
        }

        public ICommand ValiderFormulaireCommand => _validerFormulaireClicCommand ?? (_validerFormulaireClicCommand = new DelegateCommand(OnValiderFormulaire));
        /// <summary>
        /// Re-checks every rule, calls the service only when none fails, then reports errors by
        /// code or saves the record and switches to code entry; unexpected exceptions are shown to
        /// the user, and the finally block always clears the busy state.
        /// </summary>
        private async void OnValiderFormulaire()
        {
            try
            {
                IsTravailEnCours = true;
                LibelleTravailEnCours = Traduction.rs_EnvoiEnCours;
                WindowHelper.SetCursorWait();

                // Checking every rule, not only edited ones, makes fields the user never touched
                // show their error as well.
                foreach (var item in _listRegle)
                    item.Verifier();

                // The loop changed rule states without going through any setter, so the computed
                // flag is raised here by hand.
                OnPropertyChanged(_nomProprieteIsChampManquant);

                if (!IsChampManquant)
                {
                    RetourAvecErreur<SortieVerificationMail> retourVerificationMail = await Task.Run(() => VerifierMail());

                    // False only when VerifierMail caught an exception; the user is then sent to
                    // the freemium site instead of seeing the raw error.
                    if (!retourVerificationMail.IsOperationReussie)
                    {
                        Prompt.ShowInformation(string.Format(Traduction.rs_MessageErreurActivationFreemium, Url.UrlFreemium.SiteFreemium));
                        return;
                    }

                    switch (retourVerificationMail.Retour.Erreur)
                    {
                        // Erreur 1 is a decryption failure, 2 an address already used by another
                        // user, 3 an invalid address; any other value counts as acceptance.
                        case 1:
                            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_ErreurLorsDuDecryptage), string.Empty);
                            break;
                        case 2:
                            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_CeMailDejaUtilisedParAutreUtilisateur), string.Empty);
                            break;
                        case 3:
                            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_EmailNonValide), string.Empty);
                            break;
                        default:
                            // Once saved, IsFormulaireEnvoyed makes the next opening start on code
                            // entry.
                            _enregistrementFreemium.IsFormulaireEnvoyed = true;
                            _enregistrementFreemium.Nom = Nom;
                            _enregistrementFreemium.Prenom = Prenom;
                            _enregistrementFreemium.Civilite = SelectedCivilite.Valeur;
                            _enregistrementFreemium.Tel = Tel;
                            _enregistrementFreemium.NomSociete = NomSociete;
                            _enregistrementFreemium.Distributeur = _nomDistributeur;
                            _enregistrementFreemium.IdDistributeur = _idDistributeur;

                            // If the save fails, the break leaves the form on screen, though the
                            // record already holds the new values in memory.
                            RetourAvecErreur retourSauvegarde = FreemiumHelper.SaveFreemiumRecord(_enregistrementFreemium, _persistanceConfiguration);
                            if (!retourSauvegarde.IsOperationReussie)
                            {
                                Prompt.ShowRetourAvecErreur(retourSauvegarde, string.Empty);
                                break;
                            }

                            // Switching the flags changes the view, and re-centring applies the
                            // narrower code-entry width.
                            IsFormulaire = false;
                            IsFormulaireValided = true;
                            CentrerFenetre();

                            // Result 1 means the key was mailed and 2 means a validation mail was
                            // sent; any other value leaves the confirmation message unchanged.
                            switch (retourVerificationMail.Retour.Result)
                            {
                                case 1:
                                    MessageConfirmation = string.Format(Traduction.rs_VousAvezRecuVotreCleEnregistrementParMail, Mail);
                                    break;
                                case 2:
                                    MessageConfirmation = string.Format(Traduction.rs_VousavezRecuMailValidation, Mail);
                                    break;
                            }
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                Prompt.ShowException(ex);
            }
            finally
            {
                IsTravailEnCours = false;
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Sends the form fields with machine name, user name and operating system to the
        /// mail-check service. Exceptions are logged and come back as a failed result instead of
        /// being thrown, which is what OnValiderFormulaire tests with IsOperationReussie.
        /// </summary>
        private async Task<RetourAvecErreur<SortieVerificationMail>> VerifierMail()
        {
            try
            {
                string entree = MyRijndael.Crypter(JsonHelper.EcrireJSon(new EntreeVerificationMail
                {
                    Machine = Environment.MachineName,
                    Session = Environment.UserName,
                    VersionSystemeExploitation = SystemeExploitationHelper.NomSystemeExploitation,
                    Nom = Nom,
                    Prenom = Prenom,
                    Civilite = SelectedCivilite.Valeur,
                    Tel = Tel,
                    Mail = Mail,
                    NomSociete = NomSociete,
                    Distributeur = _nomDistributeur,
                    IdDistributeur = _idDistributeur,
                }));

                var reponse = await ServiceProxyFactory.CbxSpecifiqueBuilder().FreemiumVerifyMailAsync(entree, Editeur.Version.ToString());

                return new RetourAvecErreur<SortieVerificationMail>(JsonHelper.LireJSon<SortieVerificationMail>(MyRijndael.DeCrypter(reponse.@return)), true);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieVerificationMail>(ex, false);
            }
        }

        /// <summary>
        /// Goes back from code entry to the contact form at its wider size without clearing the
        /// entered values.
        /// </summary>
        public ICommand DemanderCodeCommand => _demanderCodeCommand ?? (_demanderCodeCommand = new DelegateCommand(OnDemanderCode));
        private void OnDemanderCode()
        {
            // Setting the two flags back switches the view to the form, and re-centring applies
            // the 1100 width.
            IsFormulaire = true;
            IsFormulaireValided = false;
            CentrerFenetre();
        }

        /// <summary>
        /// The command is enabled only while ValiderCodeCanExecute finds a code in CodeFreemium.
        /// </summary>
        public ICommand ValiderCodeCommand => _validerCodeCommand ?? (_validerCodeCommand = new DelegateCommand(OnValiderCode, ValiderCodeCanExecute));
        private async void OnValiderCode()
        {
            try
            {
                IsTravailEnCours = true;
                LibelleTravailEnCours = Traduction.rs_EnvoiEnCours;
                WindowHelper.SetCursorWait();

                // The request object is built on the UI thread and read from inside Task.Run.
                EntreeValidationCode entreeValidationCode = new EntreeValidationCode
                {
                    Machine = Environment.MachineName,
                    Session = Environment.UserName,
                    Code = CodeFreemium,
                };

                // The service call and decryption run off the UI thread; any exception is logged
                // there and turned into a failed result, so only the checks below decide what the
                // user sees.
                RetourAvecErreur<SortieValidationCode> retourAvecErreurValidationCode = await Task.Run<RetourAvecErreur<SortieValidationCode>>(async () =>
                {
                    try
                    {
                        string entree = MyRijndael.Crypter(JsonHelper.EcrireJSon(entreeValidationCode));
                        var reponse = await ServiceProxyFactory.CbxSpecifiqueBuilder().FreemiumValidCodeAsync(entree, Editeur.Version.ToString());

                        // The decoded reply is turned into the result type through a conversion
                        // from SortieValidationCode.
                        return (RetourAvecErreur<SortieValidationCode>)JsonHelper.LireJSon<SortieValidationCode>(MyRijndael.DeCrypter(reponse.@return));
                    }
                    catch (Exception ex)
                    {
                        Journal.EcrireException(ex);
                        return new RetourAvecErreur<SortieValidationCode>(ex, false);
                    }
                });

                // A failed call, as opposed to a rejected code, sends the user to the freemium
                // site, the same as a failed form submission.
                if (!retourAvecErreurValidationCode.IsOperationReussie)
                {
                    Prompt.ShowInformation(string.Format(Traduction.rs_MessageErreurActivationFreemium, Url.UrlFreemium.SiteFreemium));
                    return;
                }

                // Erreur 1 is a decryption failure; otherwise a Result other than exactly 1 means
                // the code is invalid or expired.
                if (retourAvecErreurValidationCode.Retour.Erreur == 1)
                {
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_ErreurLorsDuDecryptage), string.Empty);
                    return;
                }

                if (retourAvecErreurValidationCode.Retour.Result != 1)
                {
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_CodeInvalideOuPerime), string.Empty);
                    return;
                }

                // Only an accepted code is stored, along with the current machine, user and the
                // major version alone (version 5.2.1 stores "5").
                _enregistrementFreemium.CodeFreemium = CodeFreemium;
                _enregistrementFreemium.Machine = Environment.MachineName;
                _enregistrementFreemium.Session = Environment.UserName;
                _enregistrementFreemium.Version = Editeur.Version.Major.ToString();

                RetourAvecErreur retourSauvegarderCodeFreemium = FreemiumHelper.SaveFreemiumRecord(_enregistrementFreemium, _persistanceConfiguration);
                if (!retourSauvegarderCodeFreemium.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourSauvegarderCodeFreemium, string.Empty);
                    return;
                }

                // The success message shows the expiration date from FreemiumHelper in short date
                // format.
                Prompt.ShowMessage(string.Format(Traduction.rs_ProduitFreemiumActived, FreemiumHelper.ExpirationDate.ToShortDateString()), EnumCustomDialogIcons.Love);

                // A true result tells the caller that activation succeeded.
                WindowManager.CloseWindow(this, true);
            }
            catch (Exception ex)
            {
                Prompt.ShowException(ex);
            }
            finally
            {
                IsTravailEnCours = false;
                WindowHelper.SetCursorNull();
            }
        }
        /// <summary>
        /// Null or empty codes disable the command; whitespace alone still enables it.
        /// </summary>
        private bool ValiderCodeCanExecute()
        {
            return !string.IsNullOrEmpty(CodeFreemium);
        }
    }
}
