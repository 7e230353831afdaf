/*
 * Holds the view-side pieces behind the CData connection editor and its model fields.
 * ConnexionCDataVM copies a CData database's authentication settings into bindable properties and
 * builds one validation rule per required field. It registers those rules with the editor
 * view-model. Each setter re-runs its own rule, and changing the authentication type re-runs all
 * of them, because every rule first checks which type is selected. A value converter shows a field
 * as its table alias joined to the field name, and the remaining classes are undo/redo actions for
 * ETL model lists, destination-field quality and table-field deletion.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using App.Views;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyDatabase.Interface.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using Properties = MyData.RUI.Properties;

/// <summary>
/// One-way converter that turns a NommableChampVM into a display label made of the owning table's
/// alias, a separator string and the field's name.
/// </summary>
internal sealed class ChampTableNameConverter : System.Windows.Data.IValueConverter
{
    public ChampTableNameConverter()
    {
    }

    public object Convert(object eSender, System.Type eTargetType, object eParameter, System.Globalization.CultureInfo eCulture)
    {
        var lChamp = eSender as MyKernel.RUI.VueModele.NommableChampVM;

        // Covers both a value that is not a NommableChampVM (the `as` cast yields null) and a
        // field with no Valeur; both show as an empty label instead of throwing.
        if (lChamp?.Valeur == null)
        {
            return string.Empty;
        }

        // Casts Owner to Table directly, so any other owner type makes the cast throw here rather
        // than producing a label.
        return ((MyKernel.BI.BI.Classe.Table)lChamp.Valeur.Owner).Alias + StringDecoder.GetText(-1034664065) + lChamp.Valeur.Nom;
    }

    public object ConvertBack(object eSender, System.Type eTargetType, object eParameter, System.Globalization.CultureInfo eCulture)
    {
        // Only display bindings are supported; any attempt to push a label back into the source
        // throws.
        throw new System.NotSupportedException();
    }
}

internal sealed partial class ConnexionCDataVM : GalroVik.RUI.VueModele.VueModeleBase
{
    private readonly MyKernel.BI.BI.Classe.BaseDeDonneeCDataBase _BaseDeDonneeCData;
    private readonly System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.ParametreSupplementaireCDataVM> _ParametreSupplementaireOAuthParams;
    private readonly MyKernel.RUI.VueModele.RegleBase _RegleLogin;
    private readonly MyKernel.RUI.VueModele.RegleBase _ReglePasswordCrypted;
    private readonly MyKernel.RUI.VueModele.RegleBase _RegleCliendId;
    private readonly MyKernel.RUI.VueModele.RegleBase _RegleClientSecret;
    private readonly MyKernel.RUI.VueModele.RegleBase _RegleAccessTokenURL;
    private readonly MyKernel.RUI.VueModele.RegleBase _RegleRefreshTokenURL;
    private readonly MyKernel.RUI.VueModele.RegleBase _RegleOAuthURLAuthentification;
    private readonly MyKernel.RUI.VueModele.RegleBase _RegleOAuthURLRetour;
    private readonly MyKernel.RUI.VueModele.RegleBase _RegleTesterLaConnexion;
    private bool _IsConnexionTestee;
    private string _Login;
    private static readonly string NomLogin;
    private string _PasswordCrypted;
    private static readonly string NomPasswordCrypted;
    private string _ClientId;
    private static readonly string NomClientId;
    private string _ClientSecret;
    private static readonly string NomClientSecret;
    private string _URLAccessToken;
    private static readonly string NomURLAccessToken;
    private string _URLRefreshToken;
    private static readonly string NomURLRefreshToken;
    private string _URLRetour;
    private static readonly string NomURLRetour;
    private string _URLAuthentification;
    private static readonly string NomURLAuthentification;
    /// <summary>
    /// Day-of-week choices for the weekly recurrence, each wrapping a DayOfWeek with a selectable
    /// flag; selection state lives on the items themselves.
    /// </summary>
    private readonly MyKernel.RUI.VueModele.MyObservableNommableValeurCollection<System.DayOfWeek> _ListJourSemaine;
    private int _Recurrence;
    private static readonly string NomRecurrence;
    private static readonly string NomIsOAuth2;
    private static readonly string NomIsAuthCode;
    private static readonly string NomIsLoginMotDePasse;
    /// <summary>
    /// The chosen authentication type is stored as the enum value; SelectedTypeAuthentification
    /// looks up the matching list item from it on each read.
    /// </summary>
    private MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCData _TypeAuthentification;
    private readonly System.Collections.ObjectModel.ObservableCollection<MyKernel.RUI.VueModele.ItemListeVM<MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCData>> _TypeAuthentificationsCData;
    private static readonly string NomSelectedTypeAuthentification;
    private ICommand _AjouterParametreCommand;
    private ICommand _SupprimerParametreCommand;

    /// <summary>
    /// Copies each setting out of the base object into the view-model's fields, which the
    /// properties below then read and write. It also builds the day list and authentication choices
    /// and registers the validation rules with the editor passed in.
    /// </summary>
    internal ConnexionCDataVM(ConnexionEditorVM eOptionCreateDataTable, MyKernel.BI.BI.Classe.BaseDeDonneeCDataBase eBaseDeDonneeCData)
    {
        _BaseDeDonneeCData = eBaseDeDonneeCData;
        _TypeAuthentification = eBaseDeDonneeCData.TypeAuthentification;
        _Login = eBaseDeDonneeCData.Login;
        _PasswordCrypted = eBaseDeDonneeCData.PasswordCrypted;
        _ClientId = eBaseDeDonneeCData.OAuthClientId;
        _ClientSecret = eBaseDeDonneeCData.OAuthClientSecret;
        _URLAccessToken = eBaseDeDonneeCData.OAuthAccessTokenUrl;
        _URLRefreshToken = eBaseDeDonneeCData.OAuthRefreshTokenURL;
        _URLRetour = eBaseDeDonneeCData.CallbackUrl;
        _URLAuthentification = eBaseDeDonneeCData.OAuthAuthorizationURL;

        _Recurrence = eBaseDeDonneeCData.Recurrence;

        // Shared multi-selector for the day list, created with an empty name, so several days can
        // be selected at once.
        var lSelecteurJours = new SelecteurMultiple<NommableValeurVM<System.DayOfWeek>>(string.Empty);

        _ListJourSemaine = new MyObservableNommableValeurCollection<System.DayOfWeek>(JourSemaineHelper.GetJours().ToList(), JourSemaineHelper.GetLibelleMaj, lSelecteurJours);

        foreach (var lJourSemaine in eBaseDeDonneeCData.RecurrenceHebdomadaire)
        {
            // Marks each saved recurrence day as selected. First throws if a saved day is not in
            // the helper's list; a day saved twice is just set to true twice.
            ListJourSemaine.First(eJour => eJour.Valeur == lJourSemaine).IsSelected = true;
        }

        // Wraps each stored extra OAuth parameter in its own view-model, keeping the stored order.
        _ParametreSupplementaireOAuthParams = new ObservableCollection<ParametreSupplementaireCDataVM>(eBaseDeDonneeCData.ParametreSupplementaireOAuthParams.Select(eParametre=>new ParametreSupplementaireCDataVM(eParametre)));

        // The allowed authentication types depend on the editor's connection kind. A missing
        // connection falls back to EnumConnexion.Undefined.
        _TypeAuthentificationsCData = new ObservableCollection<MyKernel.RUI.VueModele.ItemListeVM<MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCData>>(MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCDataHelper.ToTypesAuthentificationCData(eOptionCreateDataTable.Connexion?.Valeur ?? MyDatabase.Interface.MyEnum.EnumConnexion.Undefined).Select(eS=>new ItemListeVM<EnumTypeAuthentificationCData>(eS, () => eS.GetLibelle())));

        // Each rule reads the Is* properties, which go through SelectedTypeAuthentification and so
        // need the type list built above; this is why the list is created before any rule is
        // verified. The login rule is skipped unless the selected type uses login and password.
        _RegleLogin = new RegleLambda(() =>
        {
            if (!IsLoginMotDePasse)
            {
                return RetourAvecErreur.RetourOk;
            }

            return string.IsNullOrEmpty(Login) ? new RetourAvecErreur(Properties.Resources.ValidationLoginObligatoire) : RetourAvecErreur.RetourOk;
        });

        // Same pattern as the login rule: the password is required only for the login/password
        // authentication type, otherwise the rule always passes.
        _ReglePasswordCrypted = new RegleLambda(() =>
        {
            if (!IsLoginMotDePasse)
                return RetourAvecErreur.RetourOk;

            return string.IsNullOrEmpty(PasswordCrypted) ? new RetourAvecErreur(Properties.Resources.ValidationMotDePasseObligatoire) : RetourAvecErreur.RetourOk;

        });

        // Client id and client secret are required for both OAuth flows (client credentials and
        // authorization code), since IsOAuth2 covers both.
        _RegleCliendId = new RegleLambda(() =>
        {
            if (!IsOAuth2)
            {
                return RetourAvecErreur.RetourOk;
            }

            return string.IsNullOrEmpty(ClientId) ? new RetourAvecErreur(Properties.Resources.ValidationIdClientObligatoire) : RetourAvecErreur.RetourOk;
        });

        _RegleClientSecret = new RegleLambda(() =>
        {
            if(!IsOAuth2) 
            {
                return RetourAvecErreur.RetourOk;
            }

            return string.IsNullOrEmpty(ClientSecret) ? new RetourAvecErreur(Properties.Resources.ValidationSchretClientObligatoire) : RetourAvecErreur.RetourOk;
        });

        // Required only for client credentials. With OAuth20, IsOAuth2 and IsAuthCode are both
        // true, so the rule passes. With ClientCredentials, IsOAuth2 is true and IsAuthCode false,
        // so an empty URLAccessToken fails.
        _RegleAccessTokenURL = new RegleLambda(() =>
        {
            if(!IsOAuth2 || IsAuthCode)
            {
                return RetourAvecErreur.RetourOk;
            }

            return string.IsNullOrEmpty(URLAccessToken) ? new RetourAvecErreur(Properties.Resources.ValidationUrlTokenObligatoire) : RetourAvecErreur.RetourOk;
        });

        // Required whenever either OAuth flow is selected, so for ClientCredentials and OAuth20
        // alike.
        _RegleRefreshTokenURL = new RegleLambda(() =>
        {
            if(!IsOAuth2)
            {
                return RetourAvecErreur.RetourOk;
            }

            return string.IsNullOrEmpty(URLRefreshToken) ? new RetourAvecErreur(Properties.Resources.ValidationUrlTokenObligatoire) : RetourAvecErreur.RetourOk;
        });

        // The authorization URL and the return URL are required only for the OAuth20 flow, where
        // IsAuthCode is true.
        _RegleOAuthURLAuthentification = new RegleLambda(() =>
        {
            if(!IsAuthCode)
            {
                return RetourAvecErreur.RetourOk;
            }

            return string.IsNullOrEmpty(URLAuthentification) ? new RetourAvecErreur(Properties.Resources.ValidationUrlAuthObligatoire) : RetourAvecErreur.RetourOk;
        });

        _RegleOAuthURLRetour = new RegleLambda(() =>
        {
            if(!IsAuthCode)
            {
                return RetourAvecErreur.RetourOk;
            }

            return string.IsNullOrEmpty(URLRetour) ? new RetourAvecErreur(Properties.Resources.ValidationUrlRetourObligatoire) : RetourAvecErreur.RetourOk;
        });

        // Always passes; it is registered with the editor and re-verified when the authentication
        // type changes, but never fails.
        _RegleTesterLaConnexion = new RegleLambda(() => RetourAvecErreur.RetourOk);

        // The login rule goes into the editor's warnings list, while the password and OAuth rules
        // go into its rules list.
        eOptionCreateDataTable.Avertissements.Add(_RegleLogin);
        // Verifying right after registration evaluates the rule against the values loaded above,
        // so the editor starts with the correct state.
        _RegleLogin.Verifier();

        eOptionCreateDataTable.Regles.Add(_ReglePasswordCrypted);
        _ReglePasswordCrypted.Verifier();

        // Only REST and OData connections register the OAuth rules with the editor. For other
        // kinds those rules still exist and are re-verified by the setters, but the editor does
        // not hold them.
        if (eBaseDeDonneeCData is MyKernel.BI.BI.Classe.BaseDeDonneeCDataRest or MyKernel.BI.BI.Classe.BaseDeDonneeCDataOdata)
        {
            eOptionCreateDataTable.Regles.Add(_RegleCliendId);
            _RegleCliendId.Verifier();

            eOptionCreateDataTable.Regles.Add(_RegleClientSecret);
            _RegleClientSecret.Verifier();

            eOptionCreateDataTable.Regles.Add(_RegleAccessTokenURL);
            _RegleAccessTokenURL.Verifier();

            eOptionCreateDataTable.Regles.Add(_RegleRefreshTokenURL);
            _RegleRefreshTokenURL.Verifier();

            eOptionCreateDataTable.Regles.Add(_RegleOAuthURLAuthentification);
            _RegleOAuthURLAuthentification.Verifier();

            eOptionCreateDataTable.Regles.Add(_RegleOAuthURLRetour);
            _RegleOAuthURLRetour.Verifier();
        }

        // Added without an initial Verifier call; its first check happens when the authentication
        // type changes.
        eOptionCreateDataTable.Avertissements.Add(_RegleTesterLaConnexion);

        NotifierModification();
    }

    /// <summary>
    /// Resolves every property name once per type, from lambda expressions over the properties
    /// rather than string literals, so the change notifications raised below use names taken from
    /// the properties themselves.
    /// </summary>
    static ConnexionCDataVM()
    {
        NomLogin = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.Login);
        NomPasswordCrypted = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.PasswordCrypted);
        NomClientId = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.ClientId);
        NomClientSecret = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.ClientSecret);
        NomURLAccessToken = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.URLAccessToken);
        NomURLRefreshToken = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.URLRefreshToken);
        NomURLRetour = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.URLRetour);
        NomURLAuthentification = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.URLAuthentification);
        NomRecurrence = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.Recurrence);
        NomIsOAuth2 = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.IsOAuth2);
        NomIsAuthCode = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.IsAuthCode);
        NomIsLoginMotDePasse = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.IsLoginMotDePasse);
        NomSelectedTypeAuthentification = ReflexionHelper<ConnexionCDataVM>.GetNomMembreAvecAjout(eVM => eVM.SelectedTypeAuthentification);
    }

    public ObservableCollection<ParametreSupplementaireCDataVM> ParametreSupplementaireOAuthParams => _ParametreSupplementaireOAuthParams;

    public RegleBase RegleLogin => _RegleLogin;

    public RegleBase ReglePasswordCrypted => _ReglePasswordCrypted;

    public RegleBase RegleCliendId => _RegleCliendId;

    public RegleBase RegleClientSecret => _RegleClientSecret;

    public RegleBase RegleAccessTokenURL => _RegleAccessTokenURL;

    public RegleBase RegleRefreshTokenURL => _RegleRefreshTokenURL;

    public RegleBase RegleOAuthURLAuthentification => _RegleOAuthURLAuthentification;

    public RegleBase RegleOAuthURLRetour => _RegleOAuthURLRetour;

    public RegleBase RegleTesterLaConnexion => _RegleTesterLaConnexion;

    /// <summary>
    /// Each setter follows the same order: store the value, re-run the rule for that field (the
    /// rule reads the property, so it must see the new value), signal a modification, then raise
    /// PropertyChanged.
    /// </summary>
    public string Login
    {
        get => _Login;
        set
        {
            _Login = value;
            RegleLogin.Verifier();
            NotifierModification();
            base.OnPropertyChanged(NomLogin);

        }
    }

    public string PasswordCrypted
    {
        get => _PasswordCrypted;
        set
        {
            _PasswordCrypted = value;
            ReglePasswordCrypted.Verifier();
            NotifierModification();
            base.OnPropertyChanged(NomPasswordCrypted);
        }
    }

    public string ClientId
    {
        get => _ClientId;
        set
        {
            _ClientId = value;
            RegleCliendId.Verifier();
            NotifierModification();
            base.OnPropertyChanged(NomClientId);
        }
    }

    public string ClientSecret
    {
        get => _ClientSecret;
        set
        {
            _ClientSecret = value;
            RegleClientSecret.Verifier();
            NotifierModification();
            base.OnPropertyChanged(NomClientSecret);
        }
    }

    public string URLAccessToken
    {
        get => _URLAccessToken;
        set
        {
            _URLAccessToken = value;
            RegleAccessTokenURL.Verifier();
            NotifierModification();
            base.OnPropertyChanged(NomURLAccessToken);
        }
    }

    public string URLRefreshToken
    {
        get => _URLRefreshToken;
        set
        {
            _URLRefreshToken = value;
            RegleRefreshTokenURL.Verifier();
            NotifierModification();
            base.OnPropertyChanged(NomURLRefreshToken);
        }
    }

    public string URLRetour
    {
        get => _URLRetour;
        set
        {
            _URLRetour = value;
            RegleOAuthURLRetour.Verifier();
            NotifierModification();
            base.OnPropertyChanged(NomURLRetour);
        }
    }

    public string URLAuthentification
    {
        get => _URLAuthentification;
        set
        {
            _URLAuthentification = value;
            RegleOAuthURLAuthentification.Verifier();
            NotifierModification();
            base.OnPropertyChanged(NomURLAuthentification);
        }
    }

    public MyObservableNommableValeurCollection<System.DayOfWeek> ListJourSemaine => _ListJourSemaine;

    /// <summary>
    /// Stores the interval and raises PropertyChanged only; no rule covers this value.
    /// </summary>
    public int Recurrence
    {
        get => _Recurrence;
        set
        {
            _Recurrence = value;
            base.OnPropertyChanged(NomRecurrence);
        }
    }

    /// <summary>
    /// The extra OAuth parameters are shown for every database kind except ConnectCloud.
    /// </summary>
    public bool IsAfficherParamSuppOAuth => !(_BaseDeDonneeCData is MyKernel.BI.BI.Classe.BaseDeDonneeCDataConnectCloud);

    /// <summary>
    /// True for both ClientCredentials and OAuth20; every other authentication type leaves the
    /// OAuth fields unvalidated.
    /// </summary>
    public bool IsOAuth2 => SelectedTypeAuthentification.Item.IsIn(MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCData.ClientCredentials, MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCData.OAuth20);

    public bool IsAuthCode => SelectedTypeAuthentification.Item == MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCData.OAuth20;

    /// <summary>
    /// Delegates to the enum helper to decide whether the selected type uses login and password.
    /// </summary>
    public bool IsLoginMotDePasse => MyKernel.BI.BI.MyEnum.EnumTypeAuthentificationCDataHelper.IsLoginMotDePasse(SelectedTypeAuthentification.Item);

    public ObservableCollection<ItemListeVM<EnumTypeAuthentificationCData>> TypeAuthentificationsCData => _TypeAuthentificationsCData;

    /// <summary>
    /// Found by matching the stored enum against the list; First throws if the stored type is not
    /// among the types allowed for this connection.
    /// </summary>
    public ItemListeVM<EnumTypeAuthentificationCData> SelectedTypeAuthentification
    {
        get => TypeAuthentificationsCData.First(eTypeAuthentificationCData => eTypeAuthentificationCData.Item == _TypeAuthentification);

        // Only the enum is kept from the chosen item, so the getter returns the list item that
        // carries that enum.
        set
        {
            _TypeAuthentification = value.Item;
            base.OnPropertyChanged(NomSelectedTypeAuthentification);
            // IsOAuth2, IsAuthCode and IsLoginMotDePasse are computed from the selection, so each
            // gets its own notification to refresh bindings that show or hide fields.
            base.OnPropertyChanged(NomIsOAuth2);
            base.OnPropertyChanged(NomIsAuthCode);
            base.OnPropertyChanged(NomIsLoginMotDePasse);
  
            // Every rule is re-run because each one starts by testing the selected type: a field
            // that was required may now pass, or a field that passed may now fail.
            RegleLogin.Verifier();
            ReglePasswordCrypted.Verifier();
            RegleCliendId.Verifier();
            RegleClientSecret.Verifier();
            RegleAccessTokenURL.Verifier();
            RegleRefreshTokenURL.Verifier();
            RegleOAuthURLAuthentification.Verifier();
            RegleOAuthURLRetour.Verifier();
            RegleTesterLaConnexion.Verifier();
            NotifierModification();
        }
    }

    /// <summary>
    /// Created on first access and cached in the field, so bindings always get the same command
    /// instance.
    /// </summary>
    public ICommand AjouterParametreCommand => _AjouterParametreCommand ?? (_AjouterParametreCommand = new DelegateCommand(AjouterParametre));

    public ICommand SupprimerParametreCommand => _SupprimerParametreCommand ?? (_SupprimerParametreCommand = new DelegateCommand<ParametreSupplementaireCDataVM>(SupprimerParametre));
}

/// <summary>
/// Undoable step that moves a model's identifier from the ETL program's load list to its remove
/// list, and puts it back at its old position on undo.
/// </summary>
internal sealed class ModeleEtlUndoAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly MyKernel.BI.BI.Classe.ProgrammeEtl _ProgrammeEtl;
    private readonly MyData.RUI.VueModele.ItemModeleDataVM _ItemModele;
    private readonly int _Index;
    private readonly System.Nullable<bool> _IsCheckedForEtl;

    /// <summary>
    /// Captures the model's checked state and, when it is checked, the position of its identifier
    /// in ModelesACharger before any change is made, so undo can restore the same order.
    /// </summary>
    public ModeleEtlUndoAction(MyKernel.BI.BI.Classe.ProgrammeEtl programmeEtl, MyData.RUI.VueModele.ItemModeleDataVM itemModele)
    {
        _ProgrammeEtl = programmeEtl;
        _ItemModele = itemModele;
        _IsCheckedForEtl = _ItemModele.IsCheckedForEtl;

        // A null or false IsCheckedForEtl leaves _Index at zero; it is then never used, because
        // undo skips the reinsertion in that case.
        if(_IsCheckedForEtl.HasValue && _IsCheckedForEtl.Value)
            _Index = _ProgrammeEtl.ModelesACharger.IndexOf(((MyKernel.BI.BI.Classe.ItemProjetBase)((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.Modele>)_ItemModele).ObjetBinded).Identifiant);
    }

    protected override void InternalDo()
    {
        // The identifier is taken from the Modele bound to the item view-model, the same
        // expression used by undo, so both directions act on one identifier.
        _ProgrammeEtl.ModelesACharger.Remove(((MyKernel.BI.BI.Classe.ItemProjetBase)((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.Modele>)_ItemModele).ObjetBinded).Identifiant);
        _ProgrammeEtl.ModelesAEnlever.Add(((MyKernel.BI.BI.Classe.ItemProjetBase)((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.Modele>)_ItemModele).ObjetBinded).Identifiant);
    }

    protected override void InternalUnDo()
    {
        // Undo first drops the identifier from the remove list, then reinserts it into the load
        // list only if it was checked when the action was built.
        _ProgrammeEtl.ModelesAEnlever.Remove(((MyKernel.BI.BI.Classe.ItemProjetBase)((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.Modele>)_ItemModele).ObjetBinded).Identifiant);
        if(_IsCheckedForEtl.HasValue && _IsCheckedForEtl.Value)
            _ProgrammeEtl.ModelesACharger.Insert(_Index, ((MyKernel.BI.BI.Classe.ItemProjetBase)((MyKernel.RUI.VueModele.VueModeleBase<MyKernel.BI.BI.Classe.Modele>)_ItemModele).ObjetBinded).Identifiant);
    }

    /// <summary>
    /// Reports itself as useful unconditionally, whatever the captured state.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    /// <summary>
    /// Returns an empty label.
    /// </summary>
    public override string GetLibelle() => string.Empty;
}

/// <summary>
/// Undoable step whose only effect, both on do and on undo, is to make the destination field
/// re-notify its data quality, so bound displays refresh in either direction.
/// </summary>
internal sealed class ChampDestinationUndoAction : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    private readonly MyData.RUI.VueModele.ChampDestinationVM _Champ;

    internal ChampDestinationUndoAction(MyData.RUI.VueModele.ChampDestinationVM eChamp)
    {
        _Champ = eChamp;
    }

    /// <summary>
    /// Holds no before or after value; the actual data change is made elsewhere, and this only
    /// refreshes the quality display.
    /// </summary>
    protected override void InternalDo()
    {
        _Champ.NotifierQualiteDonnee();
    }

    protected override void InternalUnDo()
    {
        _Champ.NotifierQualiteDonnee();
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => string.Empty;
}

/// <summary>
/// Deletes a table field through the shared field-deletion base, typed for table field view-models,
/// group fields and the table's attribute collection; the constructor only forwards its arguments.
/// </summary>
internal sealed class SupprimerChampTableAction : MyKernel.RUI.UndoRedo.SupprimerChampBase<MyData.RUI.VueModele.ChampBaseTableBaseVM, MyData.RUI.VueModele.ChampGroupeTableVM, MyKernel.RUI.VueModele.ObservableCollectionAddRange<MyData.RUI.VueModele.ChampBaseTableBaseVM>>
{
    public SupprimerChampTableAction(MyData.RUI.VueModele.ChampBaseTableBaseVM eChampTableVM, MyKernel.RUI.VueModele.ObservableCollectionAddRange<MyData.RUI.VueModele.ChampBaseTableBaseVM> eCollectionAttributeSource, MyKernel.BI.BI.Interface.IChampOwner eIChampOwner, MyKernel.BI.BI.Interface.IModeleEtTableDW eIModeleEtTableDW) : base(eChampTableVM, eCollectionAttributeSource, eIChampOwner, eIModeleEtTableDW)
    {
    }
}

/// <summary>
/// Property modifier for a destination field's flag that says whether its quality lies within
/// range.
/// </summary>
internal sealed class ChampDestinationQualiteAction2 : DelegatePropertyModifier<bool>
{
    /// <summary>
    /// Reads the current flag from the Champ bound to the field view-model.
    /// </summary>
    protected override bool GetPropriete() => ((IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)_Champ).ObjetBinded.QualiteIsDansPlage;

    public ChampDestinationQualiteAction2(
        MyData.RUI.VueModele.ChampDestinationVM eChamp,
        Action<MyData.RUI.VueModele.IChampModeleVM, bool> eActionModifierEtatPropriete,
        bool eNouvelleValeur,
        bool eAnciennePropriete, 
        string eTexte,
        MyData.RUI.VueModele.ConstructionModeleVM eTable) : base(eChamp, eActionModifierEtatPropriete, eNouvelleValeur, eAnciennePropriete, eTexte, eTable)
    {
    }

    /// <summary>
    /// Factory used by the base class to build the same kind of action for a given field, passing
    /// this instance's Setter along.
    /// </summary>
    protected override MyData.RUI.UndoRedo.ModifierProprieteChampBase<bool> GetActionModifierProprieteChampData(MyData.RUI.VueModele.IChampModeleVM eChamp, bool eNouvelleValeur, bool eAnciennePropriete, string eTexte, MyData.RUI.VueModele.ConstructionModeleVM eConstructionModeleVM, bool eOnModifieValeur)
    {
        if (eChamp is MyData.RUI.VueModele.ChampDestinationVM lChampDestinationData)
        {
            return new ChampDestinationQualiteAction2(lChampDestinationData, Setter, eNouvelleValeur, eAnciennePropriete,
                eTexte, eConstructionModeleVM);
        }

        // Any field that is not a ChampDestinationVM is rejected with an internal exception whose
        // message includes the field name, the expected type and the actual type.
        throw new MyCore.FW.Classe.InterneException($"{StringDecoder.GetText(-1034665184)}{eChamp.Nom}{StringDecoder.GetText(-1034665008)}{typeof(MyData.RUI.VueModele.ChampDestinationVM)}{StringDecoder.GetText(-1034664962)}{eChamp.GetType()}");
    }
}
