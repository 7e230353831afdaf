/*
 * View model for an embedded dashboard's settings. It exposes the center and authentication
 * addresses, the client id and secret, a fixed grant type and scope, the dashboard's embedded
 * GUID, an optional login, and an access-token lifetime given as a count and a time unit. The
 * constructor loads the project's text attributes and the day-based period list, then sets the
 * unit to Day, so the lifetime starts as 1 Day. Changing either the count or the unit re-runs all
 * rules before notifying the view. Appliquer has an empty body.
 */
namespace MyPage.RUI.VueModele;

using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Dialogs;

using Microsoft.Web.WebView2.Core;

using MyBuilder.RUI.Helper;

using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;

using MyCore.FW.Helper;

using MyException.FW;

using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;

using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.User.Classe;
using MyIdentity.BI.User.MyEnum;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.FW.Ancetre;
using MyKernel.FW.Helper;
using MyKernel.RUI.Builder;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Persistance;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

using MyPage.RUI.VueModele.MyDashboardVM;

using MyTableur.FW;

using MyTranslation.FW;


using Attribut = MyKernel.BI.BI.Classe.Attribut;
using RegleBase = MyKernel.RUI.VueModele.RegleBase;

internal sealed partial class EmbeddedDashboardSettings : ProprieteVueModeleDCBaseBase
{
    #region Fields

    private readonly ProjetPageDC       _projetPageDC;
    private readonly CoreWebView2Environment _coreWebView2Environment;
    private readonly DashboardVM        _dashboardVM;
    private readonly RegleLambda        _regleDashboard;
    private readonly MyObservableNommableValeurTraduisibleCollection<EnumPeriode> _listUnitesTemps;
    public MyObservableNommableValeurTraduisibleCollection<EnumPeriode> ListUnitesTemps => _listUnitesTemps;

    /// <summary>
    /// The notification names are resolved once from member expressions and stored statically, so
    /// every instance shares them.
    /// </summary>
    private static readonly string _nomClientSecret = ReflexionHelper<EmbeddedDashboardSettings>.GetNomMembreAvecAjout(x => x.ClientSecret);
    private static readonly string _nomDashboardGuid = ReflexionHelper<EmbeddedDashboardSettings>.GetNomMembreAvecAjout(x => x.DashboardGuid);
    private static readonly string _nomIsAuthentificationRequise = ReflexionHelper<EmbeddedDashboardSettings>.GetNomMembreAvecAjout(x => x.IsAuthentificationRequise);
    private static readonly string _nomLogin = ReflexionHelper<EmbeddedDashboardSettings>.GetNomMembreAvecAjout(x => x.Login);
    private static readonly string _nomAccessToken = ReflexionHelper<EmbeddedDashboardSettings>.GetNomMembreAvecAjout(x => x.AccessToken);
    private static readonly string _nomPeriodeAccessToken = ReflexionHelper<EmbeddedDashboardSettings>.GetNomMembreAvecAjout(x => x.PeriodeAccessToken);

    #endregion Fields

    internal EmbeddedDashboardSettings(ProjetPageDC projetPageDC,
        DashboardVM dashboardVM,
        InfosCenterDTO infoCenter,
        string clientId,
        string clientSecret,
        CoreWebView2Environment webView2Environment)
    {
        _projetPageDC = projetPageDC;
        _dashboardVM = dashboardVM;

        AdresseCenter     = infoCenter.AdresseCenter;
        AdresseAuthentification = infoCenter.AdresseAuthentification;
        _clientId = clientId;
        ClientSecret = clientSecret;
        // The cast requires the project's bound object to be a Projet, or it throws. Only
        // attributes of type Texte are listed, each wrapped in its own AttributeItemVM.
        _attributs = new ObservableCollection<AttributeItemVM>(((Projet)projetPageDC.ObjetBinded).Attributs.Where(x => x.Type == EnumChamp.Texte).Select(x => new AttributeItemVM(x)));

        _coreWebView2Environment = webView2Environment;
        // The unit list comes from GetPeriodesJour, and each entry is labelled by its GetLibelle
        // text.
        _listUnitesTemps  = new MyObservableNommableValeurTraduisibleCollection<EnumPeriode>(AnMoisJourHelper.GetPeriodesJour().ToList(), x => x.GetLibelle());

        // The excess check is exposed through RegleAccessTokenExcessif for binding, while the
        // negative check is kept in _regleDashboard.
        _regleAccessTokenExcessif  = new RegleLambda(RegleAccessTokenExcessifVerification);
        _regleDashboard            = new RegleLambda(RegleAccessTokenNegatifVerification);

        // In the constructor, only the rule returned by RegleNom is added to Regles.
        Regles.Add(RegleNom());

        // First throws if the period list has no Day entry. Assigning through the property runs
        // CheckAllRegles and raises the change notification, so the rules see the starting pair of
        // 1 and Day.
        PeriodeAccessToken = _listUnitesTemps.First(x => x.Valeur == EnumPeriode.Jour);
    }

    /// <summary>
    /// The count starts at 1 and pairs with the Day unit chosen in the constructor.
    /// </summary>
    private int _accessToken = 1;

    #region Properties

    private readonly RegleLambda _regleAccessTokenExcessif;
    public RegleLambda RegleAccessTokenExcessif => _regleAccessTokenExcessif;

    public string AdresseCenterLabel => string.Format(MyTranslation.FW.Traduction.rs_ServeurX, Editeur.GetNomProduit(EnumProduit.Center, true));
    public string AdresseCenter  { get; }
    public string AdresseAuthentification  { get; }
    public string ClientIdLabel => MyTranslation.FW.Traduction.rs_ClientId;

    private readonly string _clientId;
    public string ClientId => _clientId;

    public string ClientSecretLabel => MyTranslation.FW.Traduction.rs_ClientSecret;

    private string _clientSecret;
    public string ClientSecret
    {
        get => _clientSecret;
        // The setter is private, so the secret is only set by the constructor.
        private set
        {
            _clientSecret = value;
            OnPropertyChanged(_nomClientSecret);
        }
    }

    public string GrantTypeLabel => ConstantesEmbedded.GRANT_TYPE_KEY;
    public string GrantType => ConstantesEmbedded.GRANT_TYPE_VALUE;

    /// <summary>
    /// Unlike the other labels, this one is a fixed literal and is not translated.
    /// </summary>
    public string ScopeLabel => "Scope";
    public string Scope => ConstantesEmbedded.SCOPE_VALUE_EMBEDDED;

    public string DashboardGuidLabel => Traduction.rs_DashboardGuid;
    /// <summary>
    /// The GUID is read live from the bound dashboard each time, not copied into this view model.
    /// </summary>
    public string DashboardGuid => _dashboardVM.ObjetBinded.EmbeddedDashboardGuid;

    private ICommand? _reinitialiserDashboardGuidCommand;
    /// <summary>
    /// The command is created on first access and reused afterwards.
    /// </summary>
    public ICommand ReinitialiserDashboardGuidCommand => _reinitialiserDashboardGuidCommand ??= new DelegateCommand(ReinitialiserDashboardGuid);

    private bool _isAuthentificationRequise;
    public bool IsAuthentificationRequise
    {
        get => _isAuthentificationRequise;
        set
        {
            _isAuthentificationRequise = value;
            OnPropertyChanged(_nomIsAuthentificationRequise);
        }
    }
    public string LoginLabel => Traduction.rs_Login;

    private string _login;
    public string Login
    {
        get => _login;
        set
        {
            _login = value;
            OnPropertyChanged(_nomLogin);
        }
    }

    /// <summary>
    /// The setter accepts any integer. Invalid values are reported by re-running the rules, not
    /// rejected, and the rules run before the notification is raised.
    /// </summary>
    public int AccessToken
    {
        get => _accessToken;
        set
        {
            _accessToken = value;
            CheckAllRegles();
            OnPropertyChanged(_nomAccessToken);
        }
    }

    private NommableValeurTraduisibleVM<EnumPeriode>? _periodeAccessToken;
    public NommableValeurTraduisibleVM<EnumPeriode> PeriodeAccessToken
    {
        get => _periodeAccessToken;
        set
        {
            _periodeAccessToken = value;
            CheckAllRegles();
            OnPropertyChanged(_nomPeriodeAccessToken);
        }
    }

    /// <summary>
    /// The null! starting value is always replaced in the constructor.
    /// </summary>
    private readonly ObservableCollection<AttributeItemVM> _attributs = null!;
    public ObservableCollection<AttributeItemVM> Attributs => _attributs;

    private ICommand? _apercuCommand;
    /// <summary>
    /// Execution of Apercu is gated by CanApercu.
    /// </summary>
    public ICommand ApercuCommand => _apercuCommand ??= new DelegateCommand(Apercu, CanApercu);
    #endregion Properties

    #region Methods

    /// <inheritdoc />
    protected override void Appliquer()
    {
    }
    #endregion Methods
}
