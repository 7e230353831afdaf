internal static class AttributResolver {
}
internal sealed class UserGroupTitleConverter : System.Windows.Data.IValueConverter {
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        if (!(value != System.Windows.DependencyProperty.UnsetValue) || !(value is MyKernel.RUI.VueModele.Interface.IUtilisateurBaseVM vm))
            return null;
        string message = value is MyKernel.RUI.VueModele.UtilisateurVM ? MyTranslation.FW.Traduction.rs_AfficherUtilisateurXEtSesGroupes : MyTranslation.FW.Traduction.rs_AfficherGroupeXEtSesUtilisateurs;
        return string.Format(message, vm.Nom);
    }
    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        throw new System.NotSupportedException();
    }
}
internal sealed partial class SelectionUtilisateursAutorisationUndo : MyKernel.RUI.UndoRedo.UndoRedoBase {
    private readonly MyAdministrator.RUI.VueModele.ProjetAdministratorDC m_ProjetAdministratorDC;
    private readonly System.Collections.Generic.List<MyAdministrator.RUI.VueModele.TagUtilisateurAutorisationVM> m_ListeSelectedPrecedente;
    private readonly System.Collections.Generic.List<MyAdministrator.RUI.VueModele.TagUtilisateurAutorisationVM> m_ListeSelectedApres;
    private readonly MyAdministrator.RUI.VueModele.MyEnum.EnumTypeAutorisationAdministrator m_Type;
    public SelectionUtilisateursAutorisationUndo(MyAdministrator.RUI.VueModele.ProjetAdministratorDC projetAdministratorDC, System.Collections.Generic.IEnumerable<MyAdministrator.RUI.VueModele.TagUtilisateurAutorisationVM> tagsSelected) { this.m_ProjetAdministratorDC = projetAdministratorDC; this.m_ListeSelectedPrecedente = System.Linq.Enumerable.ToList(projetAdministratorDC.SelectedUtilisateursAutorisationsTags); this.m_ListeSelectedApres = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(tagsSelected, tag => tag, new iw())); this.m_Type = projetAdministratorDC.SelectedTypeAutorisationUndoRedo.Valeur; }
    protected override void InternalDo() {
        this.SelectUtilisateur(this.m_ListeSelectedApres);
    }

    protected override void InternalUnDo() {
        this.SelectUtilisateur(this.m_ListeSelectedPrecedente);
    }

    protected override bool InternalIsUtile() {
        return !MyCore.FW.Helper.EnumerableHelper.AreListPareil<MyAdministrator.RUI.VueModele.TagUtilisateurAutorisationVM>((System.Collections.Generic.IReadOnlyList<MyAdministrator.RUI.VueModele.TagUtilisateurAutorisationVM>)this.m_ListeSelectedApres, (System.Collections.Generic.IReadOnlyList<MyAdministrator.RUI.VueModele.TagUtilisateurAutorisationVM>)this.m_ListeSelectedPrecedente, (System.Collections.Generic.IEqualityComparer<MyAdministrator.RUI.VueModele.TagUtilisateurAutorisationVM>)null);
    }

    public override string GetLibelle() {
        return MyTranslation.FW.Traduction.rs_AutorisationsSelectionUtilisateursGroupes;
    }
}
[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[System.Diagnostics.DebuggerNonUserCode]
internal sealed class RessourcesAdministrator
{

    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal RessourcesAdministrator()
    {
    }
}
internal sealed class RemoveValeurAttributUndo : MyKernel.RUI.UndoRedo.UndoRedoBase {
    private readonly MyAdministrator.RUI.VueModele.ProprieteAttributsVM m_ProprieteAttributsVM;
    private readonly MyAdministrator.RUI.VueModele.AttributEtValeursVM m_AttributEtValeursVM;
    private readonly System.Collections.Generic.List<MyKernel.BI.BI.Classe.ValeurAttribut> m_ValeursPrecedentes;
    private readonly System.Collections.Generic.List<MyKernel.BI.BI.Classe.ValeurAttribut> m_ValeursApres;

    internal RemoveValeurAttributUndo(
        MyAdministrator.RUI.VueModele.ProprieteAttributsVM _proprieteAttributsVM,
        MyAdministrator.RUI.VueModele.AttributEtValeursVM _attributEtValeursVM,
        System.Collections.Generic.IEnumerable<MyKernel.BI.BI.Classe.ValeurAttribut> _valeursApres
    ) {
        this.m_ProprieteAttributsVM = _proprieteAttributsVM;
        this.m_AttributEtValeursVM = _attributEtValeursVM;
        this.m_ValeursPrecedentes = System.Linq.Enumerable.ToList<MyKernel.BI.BI.Classe.ValeurAttribut>(_proprieteAttributsVM.ObjetBinded.Attributs[_attributEtValeursVM.Cle]);
        this.m_ValeursApres = System.Linq.Enumerable.ToList<MyKernel.BI.BI.Classe.ValeurAttribut>(_valeursApres);
    }

    protected override void InternalDo() {
        this.m_ProprieteAttributsVM.ObjetBinded.Attributs[this.m_AttributEtValeursVM.Cle].Clear();
        this.m_ProprieteAttributsVM.ObjetBinded.Attributs[this.m_AttributEtValeursVM.Cle].AddRange((System.Collections.Generic.IEnumerable<MyKernel.BI.BI.Classe.ValeurAttribut>)this.m_ValeursApres);
        foreach (MyAdministrator.RUI.VueModele.ValeurAttributVM valeurAttributVm in System.Linq.Enumerable.ToList<MyAdministrator.RUI.VueModele.ValeurAttributVM>(System.Linq.Enumerable.Where<MyAdministrator.RUI.VueModele.ValeurAttributVM>(this.m_AttributEtValeursVM.Valeurs, (valeursV1i => this.m_ValeursPrecedentes.Contains(valeursV1i.Valeur))))) {
            MyAdministrator.RUI.VueModele.ValeurAttributVM attributVmDelete = valeurAttributVm;
            this.m_AttributEtValeursVM.Valeurs.Remove(attributVmDelete);
        }

        MyCore.FW.Helper.EnumerableHelper.AddRange<MyAdministrator.RUI.VueModele.ValeurAttributVM>((System.Collections.Generic.ICollection<MyAdministrator.RUI.VueModele.ValeurAttributVM>)this.m_AttributEtValeursVM.Valeurs, System.Linq.Enumerable.Select<MyKernel.BI.BI.Classe.ValeurAttribut, MyAdministrator.RUI.VueModele.ValeurAttributVM>((System.Collections.Generic.IEnumerable<MyKernel.BI.BI.Classe.ValeurAttribut>)this.m_ValeursApres, (valeursV1i => new MyAdministrator.RUI.VueModele.ValeurAttributVM(valeursV1i, this.m_AttributEtValeursVM, this.m_ProprieteAttributsVM.ObjetBinded))));
    }

    protected override void InternalUnDo() {
        this.m_ProprieteAttributsVM.ObjetBinded.Attributs[this.m_AttributEtValeursVM.Cle].Clear();
        this.m_ProprieteAttributsVM.ObjetBinded.Attributs[this.m_AttributEtValeursVM.Cle].AddRange((System.Collections.Generic.IEnumerable<MyKernel.BI.BI.Classe.ValeurAttribut>)this.m_ValeursPrecedentes);
        foreach (MyAdministrator.RUI.VueModele.ValeurAttributVM valeurAttributVm in System.Linq.Enumerable.ToList<MyAdministrator.RUI.VueModele.ValeurAttributVM>(System.Linq.Enumerable.Where<MyAdministrator.RUI.VueModele.ValeurAttributVM>(this.m_AttributEtValeursVM.Valeurs, (valeursV1i => this.m_ValeursPrecedentes.Contains(valeursV1i.Valeur))))) {
            MyAdministrator.RUI.VueModele.ValeurAttributVM attributVmDelete = valeurAttributVm;
            this.m_AttributEtValeursVM.Valeurs.Remove(attributVmDelete);
        }

        MyCore.FW.Helper.EnumerableHelper.AddRange<MyAdministrator.RUI.VueModele.ValeurAttributVM>((System.Collections.Generic.ICollection<MyAdministrator.RUI.VueModele.ValeurAttributVM>)this.m_AttributEtValeursVM.Valeurs, System.Linq.Enumerable.Select<MyKernel.BI.BI.Classe.ValeurAttribut, MyAdministrator.RUI.VueModele.ValeurAttributVM>((System.Collections.Generic.IEnumerable<MyKernel.BI.BI.Classe.ValeurAttribut>)this.m_ValeursPrecedentes, (valeursV1i => new MyAdministrator.RUI.VueModele.ValeurAttributVM(valeursV1i, this.m_AttributEtValeursVM, this.m_ProprieteAttributsVM.ObjetBinded))));
    }

    protected override bool InternalIsUtile() {
        if (this.m_ValeursPrecedentes.Count != this.m_ValeursApres.Count)
            return true;

        return System.Linq.Enumerable.Any<MyKernel.BI.BI.Classe.ValeurAttribut>(System.Linq.Enumerable.Where<MyKernel.BI.BI.Classe.ValeurAttribut>(this.m_ValeursPrecedentes, (valeursV1i => !this.m_ValeursApres.Contains(valeursV1i))));
    }

    public override string GetLibelle() {
        return string.Format(MyTranslation.FW.Traduction.rs_ModificationValeursAttributXUutilisateurY, (object)this.m_AttributEtValeursVM.Cle, ((object)MyKernel.BI.Helper.GestionUtilisateursHelper.GetNomAffiched(this.m_ProprieteAttributsVM.ObjetBinded)));
    }
}
namespace App.Views {
    internal sealed class FolderNodeVM : MyKernel.RUI.VueModele.SelectedBaseVM<MyKernel.BI.BI.Classe.DossierPublied>, MyKernel.BI.BI.Interface.INom, GalroVik.RUI.VueModele.Interface.IMyGroupeVM, GalroVik.RUI.VueModele.Interface.IMyCompositeVM, GalroVik.FW.Interface.IMyComposite, GalroVik.RUI.VueModele.Interface.IOuvrable, GalroVik.FW.Interface.IMyGroupe, GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable, GalroVik.RUI.Composant.Interface.IElementBringIntoView, GalroVik.RUI.Composant.Interface.IElementRecherchable, GalroVik.RUI.VueModele.Interface.IRecherchable {
        private readonly string m_Nom;
        private readonly System.Collections.ObjectModel.ObservableCollection<ModelItemVM> m_Liste;
        private readonly GalroVik.FW.Interface.IMyGroupe m_Parent;
        private bool m_IsTrouved = true;
        private bool m_IsTrouvedOuEnfantIsTrouved = true;
        private static readonly string NomProprieteIsTrouved = MyCore.FW.Helper.ReflexionHelper<FolderNodeVM>.GetNomMembreSansAjout<bool>(dossier => dossier.IsTrouved);
        private static readonly string NomProprieteIsTrouvedOuEnfantIsTrouved = MyCore.FW.Helper.ReflexionHelper<FolderNodeVM>.GetNomMembreSansAjout<bool>(dossier => dossier.IsTrouvedOuEnfantIsTrouved);

        #region Construtor
        internal FolderNodeVM(
            MyKernel.BI.BI.Classe.DossierPublied _currentDossierPublished,
            GalroVik.RUI.VueModele.Interface.ISelecteur _selecteurUnique,
            MyKernel.BI.BI.Classe.SourceProjetClient sourceProjetClient) : base(_currentDossierPublished, _selecteurUnique) {
            this.m_Nom = _currentDossierPublished.Nom;
            this.m_Parent = null;
            this.m_Liste = new System.Collections.ObjectModel.ObservableCollection<ModelItemVM>();
            foreach (MyKernel.BI.BI.Classe.Modele modeleA in _currentDossierPublished.Modeles)
                this.Liste.Add(new ModelItemVM(modeleA, _selecteurUnique, this, sourceProjetClient));

            MyKernel.RUI.VueModele.ObservableCollectionHelper.Sort<ModelItemVM, string>(this.Liste, (modeleA => modeleA.Nom), true);
        }
        #endregion
        #region Propriétés
        #region Public
        public string Nom => this.m_Nom;

        public System.Collections.ObjectModel.ObservableCollection<ModelItemVM> Liste => this.m_Liste;

        System.Collections.IList GalroVik.FW.Interface.IMyGroupe.Liste => (System.Collections.IList)this.m_Liste;
        #endregion
        #region Protected
        public override bool IsSelected {
            get { return base.IsSelected; }
            set {
                base.IsSelected = value;

                if (!value)
                    return;

                this.IsOuvert = true;
            }
        }

        GalroVik.FW.Interface.IMyGroupe GalroVik.FW.Interface.IMyComposite.Parent => this.m_Parent;

        GalroVik.RUI.Composant.Interface.IElementBringIntoView GalroVik.RUI.Composant.Interface.IElementBringIntoView.ParentBringIntoView => (GalroVik.RUI.Composant.Interface.IElementBringIntoView)null;

        System.Collections.Generic.IEnumerable<GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable> GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable.ElementArbreEnfants => (System.Collections.Generic.IEnumerable<GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable>)this.m_Liste;

        bool GalroVik.RUI.Composant.Interface.IElementBringIntoView.IsExpanded {
            set { this.IsOuvert = value; }
        }
        #endregion
        #region Public
        public bool IsTrouved {
            get { return this.m_IsTrouved; }
            set {
                if (this.m_IsTrouved == value)
                    return;

                this.m_IsTrouved = value;
                this.OnPropertyChanged(FolderNodeVM.NomProprieteIsTrouved);
            }
        }
        public bool IsTrouvedOuEnfantIsTrouved {
            get { return this.m_IsTrouvedOuEnfantIsTrouved; }
            set {
                if (this.m_IsTrouvedOuEnfantIsTrouved == value)
                    return;

                this.m_IsTrouvedOuEnfantIsTrouved = value;
                this.OnPropertyChanged(FolderNodeVM.NomProprieteIsTrouvedOuEnfantIsTrouved);
            }
        }
        #endregion
        #endregion
        #region Methodes
        #region Public
        public bool IsMatchRecherche(string recherche, bool isRecursive = false) {
            if (string.IsNullOrEmpty(recherche))
                return true;

            return isRecursive && this.Nom.Contains(recherche, System.StringComparison.OrdinalIgnoreCase);
        }
        #endregion
        #endregion
    }
    internal sealed partial class InfoWindow : GalroVik.RUI.Vue.Fenetres.MyWindow {
        public InfoWindow(CleDialogueVM _user) {
            this.InitializeComponent();
            this.DataContext = (object)_user;
        }

        public override string NomUniquePourSizeForm => "__FenetreMotDePasseOublie";

        private void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            GalroVik.FW.Helper.ProcessHelper.Start(((System.Windows.Documents.Run)sender).Text, string.Empty, true, false, false);
        }
    }
    internal sealed partial class LoginWindow : GalroVik.RUI.Vue.Fenetres.MyWindow {
        private readonly LocalNetworkVM m_CompteSMTP;

        public LoginWindow(LocalNetworkVM _compteSMTP) {
            this.InitializeComponent();
            this.m_CompteSMTP = _compteSMTP;
        }

        public override string NomUniquePourSizeForm => "FenetreCompteSMTP";

        protected override void OnActivated(System.EventArgs e) {
            if (this.m_CompteSMTP == null)
                return;

            this.DataContext = (object)this.m_CompteSMTP;
            this.PasswordInput.Password = GalroVik.FW.Cryptage.MyDES.DeCrypter(this.m_CompteSMTP.PasswordCrypted, this.m_CompteSMTP.Login);
        }

        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e) {
            if (!(sender is System.Windows.Controls.PasswordBox passwordBox))
                return;

            this.m_CompteSMTP.PasswordCrypted = GalroVik.FW.Cryptage.MyDES.Crypter(passwordBox.Password, this.m_CompteSMTP.Login);
        }
    }
    internal sealed partial class HostWindow : GalroVik.RUI.Vue.Fenetres.MyWindow {
        #region Constructeurs
        #region Public
        public HostWindow(DriveOwnerVM serveursEditor) {
            this.DataContext = (object)serveursEditor;
            this.InitializeComponent();
        }
        #endregion
        #endregion
        #region Méthodes
        #region publics
        public override string NomUniquePourSizeForm => "FenetreConnexionEditorFromLancementMyAdministrator";
        #endregion
        #endregion
    }
    internal static class Converters2 {
        public static readonly UserGroupTitleConverter UserGroupTitle = new UserGroupTitleConverter();

        public static readonly MyAdministrator.RUI.Vue.Converters.ConverterBoolToDxFixedStyle BoolToDxFixedStyle = new MyAdministrator.RUI.Vue.Converters.ConverterBoolToDxFixedStyle();

        public static readonly ToolTipElementConverter SizeConverter = new ToolTipElementConverter();
    }
    internal sealed class ServerProjectAccountVM : MyKernel.RUI.VueModele.ServeurProjetVM {
        private static readonly string NomProprieteIsCompteAffected = MyCore.FW.Helper.ReflexionHelper<ServerProjectAccountVM>.GetNomMembreAvecAjout<bool>(serveur => serveur.IsCompteAffected);

        #region Construtor
        #region Internals

        internal ServerProjectAccountVM(
            MyKernel.BI.BI.Classe.ServeurProjet _serveurProjetBase,
            MyAdministrator.RUI.VueModele.ManagerConfigurationAdministratorVM _managerConfigurationAdministratorVMC,
            MyKernel.RUI.VueModele.SelecteurUnique<MyKernel.RUI.VueModele.Interface.ISelectableProjetSourceVM> _selecteurUnique) : base(_serveurProjetBase, (MyKernel.RUI.VueModele.ManagerConfigurationBaseVM)_managerConfigurationAdministratorVMC, _selecteurUnique) {
        }
        #endregion
        #endregion
        #region Propriétés

        #region Publics

        public MyAdministrator.RUI.VueModele.ManagerConfigurationAdministratorVM ManagerConfigurationAdministratorVM => this.Manager as MyAdministrator.RUI.VueModele.ManagerConfigurationAdministratorVM;

        public override string NomCompte {
            get {
                if (!this.IsCompteAffected)
                    return MyTranslation.FW.Traduction.rs_PasDeCompte;

                return this.ObjetBinded.Compte.Nom;
            }
        }

        public bool IsCompteAffected => this.ObjetBinded.IsCompteAffected;
        #endregion
        #endregion
        #region Methodes
        #region Internal

        public override void UpdateAffectationCompte() {
            base.UpdateAffectationCompte();
            this.OnPropertyChanged(ServerProjectAccountVM.NomProprieteIsCompteAffected);
        }
        #endregion
        #endregion
    }
}
