/*
 * View model for one link detail: it wraps a LiaisonDetail, holds the field choices supplied by
 * the table link provider, and exposes the chosen field with values derived from it. Setting Champ
 * writes the domain field and raises a notification for every derived property. It then has the
 * parent LiaisonVM regenerate its field formula and re-check its rules. RefreshChamps reloads the
 * choices and re-selects the previous field by identifier. When no field is chosen, TypeChamp
 * borrows the type of the first sibling detail that has one.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.Interface;
using MyBuilder.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using System.Linq;
using MyCore.FW.Helper;


namespace MyBuilder.RUI.VueModele
{
    public sealed partial class LiaisonDetailVM : SelectedBaseVM<LiaisonDetail>, IElementBringIntoView, ILiaisonVM
    {
        #region Fields

        private readonly ITableLiaisonProvider _au;
        private readonly LiaisonVM liaisonVM;
              private readonly ObservableCollectionAddRange<NommableChampVM> champs;
        /// <summary>
        /// Property names are resolved once per type and reused by every OnPropertyChanged call
        /// below.
        /// </summary>
        private static readonly string _ChampUtilisateur_PropertyName = ReflexionHelper<LiaisonDetailVM>.GetNomMembreAvecAjout(c=>c.Champ);
        private static readonly string _TypeChampUtilisateur_PropertyName = ReflexionHelper<LiaisonDetailVM>.GetNomMembreAvecAjout(c=>c.TypeChamp);
        private static readonly string _QualificationChampUtilisateur_PropertyName = ReflexionHelper<LiaisonDetailVM>.GetNomMembreAvecAjout(c=>c.QualificationChamp);
        private static readonly string _IsChampEnabledUtilisateur_PropertyName = ReflexionHelper<LiaisonDetailVM>.GetNomMembreAvecAjout(c=>c.IsChampEnabled);
        private static readonly string _IdentifiantChamp_PropertyName = ReflexionHelper<LiaisonDetailVM>.GetNomMembreAvecAjout(c => c.IdentifiantChamp);
        private static readonly string _NomChamp_PropertyName = ReflexionHelper<LiaisonDetailVM>.GetNomMembreAvecAjout(c => c.NomChamp);
        private readonly ReportExecutableBase reportExecutableBase;
        #endregion Fields

        #region Constructors

        internal LiaisonDetailVM(LiaisonVM liaisonVM, LiaisonDetail liaisonDetail, ITableLiaisonProvider au, ISelecteur selecteur) : base(liaisonDetail, selecteur)
        {
            this.liaisonVM = liaisonVM;
            _au              = au;
            // The report is fetched once here; Report keeps returning it even after RefreshChamps.
            reportExecutableBase = _au.GetTable(liaisonDetail);
            champs           = new ObservableCollectionAddRange<NommableChampVM>(_au.MiseAJourChamps(liaisonDetail));
            if(Champ !=null)
                Champ.IsSelected = true;
        }

        internal LiaisonVM GetParentLiaison()
        {
            return liaisonVM;
        }

        #endregion Constructors

        #region Properties

        public ObservableCollectionAddRange<NommableChampVM> Champs => champs;

        public NommableChampVM Champ
        {
                       get
            {
                // With no stored field, the getter returns the first choice only if it is the
                // empty one: choices [empty, A] give the empty choice, while [A, B] give null.
                if (ObjetBinded.Champ == null)
                {
                    if (Champs.Count == 0) return null;
                    var nc =Champs.First();
                    return (nc.Valeur == null)? nc : null;


                }
                else
                    return Champs.FirstOrDefault(V_ObjetBinded_GetChamp_IsEqual);
            }
            set
            {
                // A choice with a null value or an empty name stores null, so picking the empty
                // choice clears the field.
                ObjetBinded.Champ = ((value?.Valeur == null || string.IsNullOrEmpty(value.Nom)) ? null : value.Valeur);
                OnPropertyChanged(_ChampUtilisateur_PropertyName);
                OnPropertyChanged(_IsChampEnabledUtilisateur_PropertyName);
                OnPropertyChanged(_IdentifiantChamp_PropertyName);
                OnPropertyChanged(_NomChamp_PropertyName);
                OnPropertyChanged(_TypeChampUtilisateur_PropertyName);
                OnPropertyChanged(_QualificationChampUtilisateur_PropertyName);
                // Runs after the notifications, so the formula and the rules see the newly stored
                // field.
                liaisonVM.ObjetBinded.RegenererFormuleChamp();
                liaisonVM.Regles.Verifier();
            }
        }
        public EnumTypeComposeChampVM TypeChamp
        {
            get
            {
                if (Champ?.Valeur != null)
                {
                    return TypeComposeChampVMHelper.ConvertTypeToVM(this.Champ.Valeur.TypeAvecAgregation, this.Champ.Valeur.ReferentielLocalisation);
                }
                // The chosen sibling has a field, so its own getter returns directly instead of
                // falling back again; with no such sibling the default enum value is returned.
                var firstchamp = liaisonVM.LiaisonDetails.FirstOrDefault(ld => ld.Champ?.Valeur != null);
                return firstchamp?.TypeChamp ?? default(EnumTypeComposeChampVM);
            }
        }
        public EnumQualification QualificationChamp => Champ?.Valeur != null ? Champ.Valeur.Qualification : default(EnumQualification);

        public bool IsChampEnabled => Champ != null && Champ.IsEnabled;

        public string IdentifiantChamp
        {
            get { return Champ?.Valeur?.Identifiant; }
        }
        public string NomChamp => Champ?.Nom;

        public ReportExecutableBase Report => reportExecutableBase;
        #endregion Properties

        #region Methods

        internal void RefreshChamps()
        {
            // The value is captured before Clear, because the Champ getter searches Champs and
            // would find nothing afterwards.
            Champ champ = null;
            if(Champ != null)
                champ = Champ.Valeur;
            
            Champs.Clear();
            Champs.AddRange(_au.MiseAJourChamps(ObjetBinded));
            if (champ != null)
            {
                // Goes through the setter, so the domain and the parent's formula are updated; if
                // the identifier is gone from the new list, null is stored and the field is
                // cleared.
                Champ = Champs.FirstOrDefault(c => c.Valeur != null && c.Valeur.Identifiant == champ.Identifiant);
            }
            // Raised even when nothing was reselected and the setter did not run.
            OnPropertyChanged(_NomChamp_PropertyName);

        }

        #endregion Methods

        #region IElementBringIntoView

        IElementBringIntoView IElementBringIntoView.ParentBringIntoView => null;

        public bool IsExpanded
        {
            // The value is ignored; a detail has nothing to expand.
            set { }
        }

        public IMyGroupe Parent => liaisonVM;

        private bool V_ObjetBinded_GetChamp_IsEqual(NommableChampVM c)
        {
            // Only reached from the Champ getter's branch where ObjetBinded.Champ is non-null.
            return c.Valeur != null && c.Valeur.Identifiant == ObjetBinded.Champ.Identifiant;
        }

        #endregion IElementBringIntoView
    }
}
