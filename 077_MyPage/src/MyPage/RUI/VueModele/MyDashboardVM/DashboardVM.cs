/*
 * Presents one dashboard of the dashboard tree as a bindable item, next to its groups. It can hold
 * an attached construction view model. ResetConstruction marks the dashboard as not loaded, drops
 * that view model and re-notifies the opacity, which dims unloaded dashboards only while the
 * diagnostic flag is on. The icon brush is worked out from the dashboard's theme at construction
 * and then cached. GererDroit sets visibility from the user's rights and the licence.
 */
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows.Media;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme.Nuancier;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Interface;
using MyPage.RUI.VueModele.Regles;
using GalroVik.RUI.Vue.Resources;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele.MyDashboardVM
{
    [DebuggerDisplay("Nom : {Nom}")]
    public sealed class DashboardVM : DashboardBaseVM<Dashboard>, IMyFeuille<IDashboardBaseVM, DashboardGroupeVM, MyObservableDashboardCollection>
    {
        #region Fields

        /// <summary>
        /// Kept because GererDroit reads the source project's logged licence through it.
        /// </summary>
        private readonly ProjetPageDC _projetPageDc;

        /// <summary>
        /// Null when no construction view model is attached, which is exactly what
        /// HasConstructionDashboard tests.
        /// </summary>
        private ConstructionDashboardVM _dashboardEmbdedded;

        #endregion

        #region Property

        /// <summary>
        /// Worked out on each read, so it raises no change by itself. When IsCharged changes,
        /// callers raise it through NotifyIsChargedOpacityChanged. Example: with the diagnostic
        /// flag on and IsCharged false it gives 0.61, in every other case 1.
        /// </summary>
        public double IsChargedOpacity => 
            GalroVik.FW.Diagnostics.Diagnostics.IsGriserModeleNonCharged && !ObjetBinded.IsCharged ? 0.61 : 1;

        /// <summary>
        /// Start value only, because the constructor replaces it with the theme colour through
        /// UpdateCouleurIconeDashboard.
        /// </summary>
        private SolidColorBrush _couleurIconeDashboard = CouleursProduit.SolidColorBrushProduit;

        public SolidColorBrush CouleurIconeDashboard
        {
            get { return _couleurIconeDashboard; }
            private set
            {
                _couleurIconeDashboard = value;
                OnPropertyChanged(CouleurIconeDashboardName);
            }
        }

        private static readonly string IsChargedOpacityName = ReflexionHelper<DashboardVM>.GetNomMembreAvecAjout(e => e.IsChargedOpacity);

        private static readonly string CouleurIconeDashboardName = ReflexionHelper<DashboardVM>.GetNomMembreAvecAjout(e => e.CouleurIconeDashboard);

        public RegleObsolescenceDashboardVM RegleObsolescenceDashboardVM { get; }

        #endregion

        #region Constructor

        internal DashboardVM(Dashboard dashboard, DashboardGroupeVM parent, ProjetPageDC projetPageDc, ISelecteur selecteur) : base(dashboard, parent, projetPageDc, selecteur)
        {
            _projetPageDc = projetPageDc;
            Collaboratif = new ConteneurCollaboratifClientPageVM(this, dashboard);

            // Registers a rule that fails with a translated message while the bound dashboard's
            // model is in error and succeeds otherwise.
            Regles.Add(new RegleLambda(DashboardChargeSupprimerGet));

            RegleObsolescenceDashboardVM = new RegleObsolescenceDashboardVM(this);

            UpdateCouleurIconeDashboard();
        }

        #endregion

        #region Methods

        internal bool HasConstructionDashboard() => GetConstructionDashboard() != null;
        internal ConstructionDashboardVM GetConstructionDashboard() => _dashboardEmbdedded;
        internal void SetConstructionDashboard(ConstructionDashboardVM dashboardEmbdedded) => _dashboardEmbdedded = dashboardEmbdedded;

        internal void UpdateCouleurIconeDashboard()
        {
            // The brush is cached in CouleurIconeDashboard, so a theme change only shows once this
            // method runs again.
            NuancierIconeDashboard nuancierIconeDashboard = new NuancierIconeDashboard(ObjetBinded.Theme);

            CouleurIconeDashboard = nuancierIconeDashboard.GetCouleur(ObjetBinded.Theme.IconeTableauDeBord).ToSolidColorBrush();
        }

        internal void NotifyIsChargedOpacityChanged()
        {
            OnPropertyChanged(IsChargedOpacityName);
        }

        private IRetourAvecErreur DashboardChargeSupprimerGet()
        {
            if (ObjetBinded.IsEnErreurModele)
                return new MyException.FW.Classe.RetourAvecErreur(false, Traduction.rs_RapportDashboardErreurChargementCarModeleSupprimed);

            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Case-insensitive substring match on the name or on the text form of the embedded
        /// dashboard Guid, so typing part of that Guid finds the dashboard even when its name does
        /// not contain it.
        /// </summary>
        public override bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false) =>
            Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase ) || ObjetBinded.EmbeddedDashboardGuid.ToSecureString().Contains(recherche, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Runs only the obsolescence rule, not the rules added to Regles.
        /// </summary>
        internal void VerifierRegles() => RegleObsolescenceDashboardVM.Verifier();

        #endregion

        /// <inheritdoc />
        public override void GererDroit(MyKernel.BI.BI.Classe.GestionUtilisateurs gestionUtilisateur, MyKernel.BI.Securite.Classe.Utilisateur utilisateur)
        {
            // Visible when the user is admin, when the right returned for the user is Aucun, or
            // when the extension is inside and a logged licence allows the element. The
            // null-conditional check stops a missing source project or licence from throwing.
            IsVisible = gestionUtilisateur.IsUtilisateurAdmin(utilisateur) ||
                        ObjetBinded.Droit.GetDroitUtilisateur(gestionUtilisateur, utilisateur) == MyKernel.BI.BI.MyEnum.EnumDroit.Aucun ||
                        (ItemExtensionVM.InfoExtension.IsInside &&
                        _projetPageDc.GetSourceProjet()?.LicenceLogged != null &&
                        _projetPageDc.GetSourceProjet().LicenceLogged.IsAutoriserAfficherElement(ItemExtensionVM));
        }

        /// <summary>
        /// IsCharged is cleared before the notification so the bound opacity reads the new state.
        /// </summary>
        internal void ResetConstruction()
        {
            ObjetBinded.IsCharged = false;
            SetConstructionDashboard(null);
            NotifyIsChargedOpacityChanged();
        }
    }
}
