/*
 * Wraps a project connection for binding to the view. The constructor creates a configuration
 * rule, adds it to Regles and checks it once. For CData REST and OData database connections, it
 * also adds a warning rule that fails while the connection lists no database. RefreshState raises
 * change notifications for the bound properties and checks both rules again, so it is the call to
 * make after the underlying connection changes. CanCurrentUserEdit decides editing from the lock
 * state, the logged user, admin status and the user's write right.
 */
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;

namespace App.Views
{
    /// <summary>
    /// Exposes a project connection to the view, with its configuration rule always checked and,
    /// for CData REST and OData database connections, a warning when no database is listed.
    /// </summary>
    internal sealed class ConnexionItemVM : ProjetItemVM<ConnexionBase>
    {
        /// <summary>
        /// These names are computed once per type from member expressions and reused by
        /// RefreshState on every refresh.
        /// </summary>
        private static readonly string DescriptionPropertyName = ReflexionHelper<ConnexionItemVM>.GetNomMembreAvecAjout(x => x.Description);
        private static readonly string IsChargedPropertyName = ReflexionHelper<ConnexionItemVM>.GetNomMembreAvecAjout(x => x.IsCharged);
        private static readonly string IsChargedOpacityPropertyName = ReflexionHelper<ConnexionItemVM>.GetNomMembreAvecAjout(x => x.IsChargedOpacity);
        private static readonly string NbBaseDeDonneesPropertyName = ReflexionHelper<ConnexionItemVM>.GetNomMembreAvecAjout(x => x.NbBaseDeDonnees);

        #region constructeur
        internal ConnexionItemVM(ConnexionBase connexion, ProjetDataDC projet, SourceProjetClient OwnerSourceProjet, UndoRedoManager undoRedoManager, IDossierVM<Dossier> dossiervm, ProjetData pro, ISelecteur parent)
            : base(connexion, projet, OwnerSourceProjet, undoRedoManager, dossiervm, pro, parent)
        {
            // This readonly field can only be assigned here, and it must be set before the next
            // two lines read it through GetConnexionRules.
            mConnexionRules = new ConnectionConfigurationRule(connexion);
            Regles.Add(GetConnexionRules());
            // The rule is checked at once, so its state matches the connection from creation
            // rather than from the first RefreshState.
            GetConnexionRules().Verifier();

            var ConnexionDB = connexion as ConnexionBaseDeDonnee;
            // The warning rule is built only for a ConnexionBaseDeDonnee whose type is CData REST
            // or CData OData; for every other connection RegleTokensConnexionValide stays null.
            if (ConnexionDB != null && ConnexionDB.ConnexionType.IsIn(EnumConnexion.CDataRest, EnumConnexion.CDataOData))
            {
                // The lambda captures ConnexionDB, so each Verifier reads the current count: with
                // 0 databases it returns a failed result whose message is formatted with the
                // connection name, and with 1 or more it returns OperationReussie.
                RegleTokensConnexionValide = new RegleLambda(() => ConnexionDB.BaseDeDonnees.Count < 1 ? new MyException.FW.Classe.RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_Connexion0PossedeZeroBDD, ConnexionDB.Nom)) : MyException.FW.Classe.RetourAvecErreur.OperationReussie, EnumRegleIcone.Warning);
                // It goes into Avertissements with a Warning icon, not into Regles beside the
                // configuration rule.
                Avertissements.Add(RegleTokensConnexionValide);
            }
        }

        #region membres
        private readonly ConnectionConfigurationRule mConnexionRules;

        internal ConnectionConfigurationRule GetConnexionRules()
        {
            return mConnexionRules;
        }

        /// <summary>
        /// Get-only, so it is assigned only in the constructor; it is null unless the connection is
        /// a CData REST or OData database connection.
        /// </summary>
        public RegleLambda RegleTokensConnexionValide { get; }
        #endregion membres
        #endregion constructeur
        #region methode
        /// <summary>
        /// Renaming only assigns Nom; no rule is checked again here.
        /// </summary>
        public override void SetNom(string pNouveauNom)
        {
            Nom = pNouveauNom;
        }
        #endregion methode

        #region MiseAJourEspionTokenConnexion
        /// <summary>
        /// Notifications are raised first so bindings read fresh values, then the configuration
        /// rule and the optional warning rule are checked again.
        /// </summary>
        internal void RefreshState()
        {
            this.OnPropertyChanged(IsChargedOpacityPropertyName);
            this.OnPropertyChanged(IsChargedPropertyName);
            this.OnPropertyChanged(NbBaseDeDonneesPropertyName);
            this.OnPropertyChanged(NomPropertyName);
            this.OnPropertyChanged(DescriptionPropertyName);

            GetConnexionRules().Verifier();
            // Null-conditional because the warning rule exists only for CData REST and OData database
            // connections.
            RegleTokensConnexionValide?.Verifier();
        }
        #endregion
        #region ObjetBinded
        #region public
        public string  Description { get { return ObjetBinded.Description; } }
        public bool    IsCharged { get { return ObjetBinded.IsCharged; } }
        /// <summary>
        /// Returns 0.61 only when the diagnostics flag IsGriserModeleNonCharged is set and the
        /// connection is not loaded; otherwise it returns 1.
        /// </summary>
        public double  IsChargedOpacity { get { return GalroVik.FW.Diagnostics.Diagnostics.IsGriserModeleNonCharged && !ObjetBinded.IsCharged ? 0.61 : 1; } }
        /// <summary>
        /// The cast to ConnexionBaseDeDonnee happens only when IsConnexionDatabase is true; any
        /// other connection reports 0.
        /// </summary>
        public int     NbBaseDeDonnees { get { return ObjetBinded.IsConnexionDatabase ? ((ConnexionBaseDeDonnee)ObjetBinded).BaseDeDonnees.Count : 0; } }
        public bool    IsDatawarehouse { get { return ObjetBinded.IsDatawarehouse; } }
        public bool    IsConnexionDatabase { get { return ObjetBinded.IsConnexionDatabase; } }
        #endregion public
        #region private
        #region Tokens
        /// <summary>
        /// The checks run in order: locked gives false, no logged user gives false, an admin gives
        /// true before any right is checked, and anyone else depends on the write right.
        /// </summary>
        internal bool CanCurrentUserEdit()
        {
            if (IsVerrouilled)
            {
                return false;
            }

            //Si Utilisateur non identifié, pas besoin de vérifier la validité de la connexion en cours
            if (ProjetDataDC.GetSourceProjetClient().UtilisateurLogged == null)
            {
                return false;
            }
            //Si l'utilisateur est admin, on peut charger la connexion (car il n'a pas de token) ou la décharger
            if (ProjetDataDC.GetSourceProjetClient().IsUtilisateurLoggedAdmin)
            {
                return true;
            }
            // Reached only for an unlocked item with a logged non-admin user.
            return DroitChecker.CanEcriture(DroitUtilisateurLogued);
        }
        #endregion tokens
        #endregion
        #endregion ObjetBinded
    }
}
