/*
 * Backs a dialog that edits an item's obsolescence: its date, its substitute field and an optional
 * email to chosen users. The constructor reads the current obsolescence from the item and checks
 * an SMTP rule against the project's server. Setters raise change notifications with property
 * names resolved once in the static constructor. The DateSelected setter sets two flags that
 * OkExecute turns into information prompts after sending the emails and running the base OK.
 * CreerUndoRedoPourModification packages the edited state into a change action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using MyCore.FW.Helper;

using MyData.RUI.VueModele;

using MyException.FW.Classe;

using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;

using MyTranslation.FW;

internal sealed partial class ObsolescenceViewModel : ProprieteVueModeleDCBase
{
  private readonly Func<ItemAnalyseBaseVM> _getItem;
  /// <summary>
  /// Cached once at construction; the getter is still passed on to the change action.
  /// </summary>
  private readonly ItemAnalyseBaseVM _item;
  private readonly ProjetDataDC _projetDataDC;
  private readonly List<AuditUtilisateur> _auditProprietaires;
  private readonly List<AuditUtilisateur> _auditLecteurs;
  private bool _isModification;
  private static readonly string IsModificationPropertyName;
  private bool _isChamp;
  private readonly RegleSMTPValide _regleSmtpValide;
  private DateTime? _dateSelected;
  private static readonly string DateSelectedPropertyName;
  private Champ _champSubstitution;
  private static readonly string LibelleChampSubstitutionPropertyName;
  private bool _isEnvoieMail;
  private static readonly string IsEnvoieMailPropertyName;
  private readonly MyObservableCollectionSimple<UtilisateurVM> _selectedUtilisateurs;
  private string _message;
  private static readonly string MessagePropertyName;
  private ICommand _ajouterDestinataireCommand;
  private ICommand _ajouterProprietairesCommand;
  private ICommand _ajouterLecteursCommand;
  private ICommand _supprimerDestinataireCommand;
  /// <summary>
  /// Set in the DateSelected setter and read only after OK, to show an information prompt.
  /// </summary>
  private bool _verifierVisibilite;
  private bool _champSeraRenduInvisible;
  private ICommand _supprimerObsolescenceCommand;

  internal ObsolescenceViewModel(
    ProjetDataDC projetDataDC,
    Func<ItemAnalyseBaseVM> getItem,
    List<AuditUtilisateur> auditProprietaires,
    List<AuditUtilisateur> auditLecteurs)
    : base(false, projetDataDC.GetContexteDialogue(), true)
  {
    _projetDataDC = projetDataDC;
    _getItem = getItem;
    _item = _getItem();
    // True when the item is not yet obsolete.
    IsModification = !_item.IsObsolete;
    _champSubstitution = _item.ObjetBinded.Obsolescence.ChampSubstitution;
    _dateSelected = _item.ObjetBinded.Obsolescence.DateObsolescence;
    // IsChamp stays false for every other item type.
    if (_item is App.Views.AnalyseItem)
      IsChamp = true;
    _selectedUtilisateurs = new MyObservableCollectionSimple<UtilisateurVM>();
    _regleSmtpValide = new RegleSMTPValide(((Projet)_projetDataDC.ObjetBinded).ServeurSMTP, IsRegleSmtpActive);
    ((RegleBase)RegleSMTPValide).Verifier();
    _auditProprietaires = auditProprietaires;
    _auditLecteurs = auditLecteurs;
  }

  static ObsolescenceViewModel()
  {
    // Names come from lambda expressions, so the notification strings follow the property names.
    IsModificationPropertyName =
      ReflexionHelper<ObsolescenceViewModel>.GetNomMembreAvecAjout<bool>(x => x.IsModification);
    DateSelectedPropertyName =
      ReflexionHelper<ObsolescenceViewModel>.GetNomMembreAvecAjout<DateTime?>(x => x.DateSelected);
    LibelleChampSubstitutionPropertyName =
      ReflexionHelper<ObsolescenceViewModel>.GetNomMembreAvecAjout<string>(x => x.LibelleChampSubstitution);
    IsEnvoieMailPropertyName =
      ReflexionHelper<ObsolescenceViewModel>.GetNomMembreAvecAjout<bool>(x => x.IsEnvoieMail);
    MessagePropertyName =
      ReflexionHelper<ObsolescenceViewModel>.GetNomMembreAvecAjout<string>(x => x.Message);
  }

  public string LibelleObsolete
  {
    get { return _item.GetLibelleObsolete(); }
  }

  public string Nom
  {
    get { return _item.Nom; }
  }

  public bool IsModification
  {
    get { return _isModification; }
    set
    {
      _isModification = value;
      OnPropertyChanged(IsModificationPropertyName);
    }
  }

  public bool IsChamp
  {
    get { return _isChamp; }
    // Raises no change notification, unlike the other setters.
    set { _isChamp = value; }
  }

  public RegleSMTPValide RegleSMTPValide
  {
    get { return _regleSmtpValide; }
  }

  public DateTime? DateSelected
  {
    get { return _dateSelected; }
    set
    {
      // Compared against the previous date, so this must run before the assignment below. For
      // example, an old date of null and a new date of yesterday set the flag. An old date of
      // yesterday and a new date of tomorrow on a hidden item leave it false and set
      // _verifierVisibilite instead.
      _champSeraRenduInvisible =
        (!_dateSelected.HasValue || _dateSelected.Value > DateTime.Now)
        && value.HasValue
        && value.Value < DateTime.Now;
      // Never true together with _champSeraRenduInvisible, so OK shows at most one of the two
      // prompts.
      _verifierVisibilite = !_champSeraRenduInvisible && !_item.ObjetBinded.IsVisible;
      _dateSelected = value;
      OnPropertyChanged(DateSelectedPropertyName);
    }
  }

  public string LibelleChampSubstitution
  {
    // Null when no substitute field is set.
    get { return ((ChampBase)_champSubstitution)?.Nom; }
  }

  public bool IsEnvoieMail
  {
    get { return _isEnvoieMail; }
    set
    {
      _isEnvoieMail = value;
      OnPropertyChanged(IsEnvoieMailPropertyName);
    }
  }

  public MyObservableCollectionSimple<UtilisateurVM> SelectedUtilisateursEnvoiObsolecence
  {
    get { return _selectedUtilisateurs; }
  }

  public string Message
  {
    get { return _message; }
    set
    {
      _message = value;
      OnPropertyChanged(MessagePropertyName);
    }
  }

  public ICommand AjouterDestinataireCommand
  {
    get { return _ajouterDestinataireCommand ?? (_ajouterDestinataireCommand = new DelegateCommand(AjouterDestinataire)); }
  }

  public ICommand AjouterProprietairesCommand
  {
    get { return _ajouterProprietairesCommand ?? (_ajouterProprietairesCommand = new DelegateCommand(AjouterProprietaires)); }
  }

  public ICommand AjouterLecteursCommand
  {
    get { return _ajouterLecteursCommand ?? (_ajouterLecteursCommand = new DelegateCommand(AjouterLecteurs)); }
  }

  public ICommand SupprimerDestinataireCommand
  {
    get
    {
      return _supprimerDestinataireCommand ?? (_supprimerDestinataireCommand =
        new DelegateCommand<UtilisateurVM>(SupprimerDestinataire, (Func<UtilisateurVM, bool>)null, false));
    }
  }

  protected override void OkExecute()
  {
    // Only the result of the last email sent is kept and reported below; it stays null when no
    // email is sent.
    RetourAvecErreurEtWarning retour = null;
    foreach (UtilisateurVM utilisateur in SelectedUtilisateursEnvoiObsolecence)
    {
      // Each recipient gets the project name, then, for analysis items, the model name, then the
      // item name, joined with the same separator text.
      string chemin = ((ItemProjetBase)_projetDataDC.ObjetBinded).Nom;
      if (_item is App.Views.AnalyseItem analyseItem)
        chemin = chemin + StringDecoder.GetText(-1034651423) + ((ItemProjetBase)analyseItem.GetModele()).Nom
                 + StringDecoder.GetText(-1034651423) + _item.Nom;
      else
        chemin = chemin + StringDecoder.GetText(-1034651423) + _item.Nom;
      string objet = string.Format(Traduction.rs_0EstDevenuObsolete, chemin);
      // Emails go out only when a message is written and sending is switched on; otherwise the
      // loop only builds the subject.
      if (!string.IsNullOrEmpty(Message) && IsEnvoieMail)
      {
        retour = ExpediteurEmailInformation.ExpeditionEmailInformation(
          new EmailInformation
          {
            Destinataire = utilisateur.Email,
            Corps = Message,
            Objet = objet
          },
          ((Projet)_projetDataDC.ObjetBinded).ServeurSMTP,
          (Utilisateur)null,
          ((VueModeleBase<Utilisateur>)utilisateur).ObjetBinded,
          _item.Nom,
          string.Empty,
          false,
          string.Empty,
          string.Empty,
          string.Empty,
          (string)null,
          false,
          Array.Empty<Tuple<string, string, bool>>());
      }
    }
    if (retour != null && retour.Resultat != EnumRetour.Ok)
    {
      // A failure matching the invalid-sender text built with the empty label is reported as an
      // unset SMTP server. The match ignores case.
      if (retour.Message.Equals(string.Format(Traduction.rs_AdresseExpediteurInvalide, Traduction.rs_Vide),
            StringComparison.OrdinalIgnoreCase))
        Prompt.ShowRetourAvecErreurEtWarning(
          new RetourAvecErreurEtWarning(EnumRetour.Erreur, Traduction.rs_LeServeurSMTPEstPasRenseigne, (string)null));
      else
        Prompt.ShowRetourAvecErreurEtWarning(retour);
    }
    // Runs after any email error has been shown, and before the visibility prompts.
    base.OkExecute();
    if (_verifierVisibilite)
      Prompt.ShowInformation(Traduction.rs_ModificationDateObsolescenceVerifiezVisibilité);
    if (_champSeraRenduInvisible)
      Prompt.ShowInformation(Traduction.rs_ChampSeraRenduInvisibleProchaineSynchronisation);
  }

  public ICommand SupprimerObsolescenceCommand
  {
    get
    {
      // The command is enabled by CanSupprimerObsolescence.
      return _supprimerObsolescenceCommand ?? (_supprimerObsolescenceCommand =
        new DelegateCommand(SupprimerObsolescence, CanSupprimerObsolescence));
    }
  }

  /// <summary>
  /// An obsolescence is only ever modified here, never created.
  /// </summary>
  public override UndoRedoBase CreerUndoRedoPourCreation() => throw new MyCore.FW.Classe.InterneException(Traduction.rs_FonctionNonSupporte);

  public override UndoRedoBase CreerUndoRedoPourModification()
  {
    _getItem();
    // Passes the item getter rather than the cached item, with the logged-in user's login and the
    // logins of the selected recipients.
    return new ObsolescenceChangeAction(
      _getItem,
      _champSubstitution,
      _projetDataDC.GetSourceProjetClient().UtilisateurLogged.Login,
      DateSelected,
      SelectedUtilisateursEnvoiObsolecence.Select(GetLoginUtilisateur).ToList(),
      Message,
      _projetDataDC);
  }
}
