/*
 * View model behind the editor of one alert on a report field. The constructor copies the alert's
 * settings into fields and builds the choice lists: where the alert applies, alert types grouped
 * by category, formats, date and duplicate options, and worksheet zones. Visibility properties are
 * derived from the selected type. The AppliquerA choice drives the filter on the type list.
 * Commands and IsAnnulerSelection open modal editors (format, icon thresholds, two-value bounds,
 * sheet range) and write their results back into this state. Zone lists stay in sync through the
 * ElementsChanged event, which an owner must unhook with DetachElementsChanged.
 */
using System;
using App.Views;
using MyBuilder.RUI.VueModele.Regles;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Moteur.Helper;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;

namespace MyBuilder.RUI.VueModele
{
    public partial class AlerteVM : ProprieteSelectedBase, ISelectionAnnulable
    { 
        /// <summary>
        /// Alert types still allowed once AppliquerA targets a row or column. Filled once in the
        /// static constructor and read by FilterAlerte.
        /// </summary>
        private static readonly List<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced> LigneColonneAlertes;

        internal EventHandler elementsChangedHandler;

        /// <summary>
        /// Validation rule for the first value. The constructor registers it in the base Regles
        /// list and runs it once at the end. It is run again on every Valeur change, and its
        /// IsRespected flag is read when the type combo box closes.
        /// </summary>
        private readonly MyBuilder.RUI.VueModele.Regles.ValeurAlerteValide valeur1Valide;

        /// <summary>
        /// Source of the worksheet zones. Its ElementsChanged event is subscribed in the
        /// constructor and must be removed with DetachElementsChanged so this object is no longer
        /// reachable from it.
        /// </summary>
        private readonly MyKernel.RUI.VueModele.ElementsTableur elementsTableur;

        /// <summary>
        /// Working format of the alert. It is set only when the field's owner is a ReportBuilder,
        /// so it stays null otherwise. ShowFormatEditor dereferences it without a check.
        /// </summary>
        private readonly PodiumFormatViewModel formatAlerte;

        /// <summary>
        /// Grouped, filtered view over every alert type built by AddCategories. The filter is
        /// FilterAlerte and grouping is by the Categorie property.
        /// </summary>
        private readonly ListCollectionView categoriesTypeAlertesView;

        private readonly MyKernel.RUI.VueModele.MyObservableCollectionSimple<MyKernel.RUI.VueModele.NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>> listeAppliquerA;

        private readonly MyKernel.RUI.VueModele.MyObservableCollectionSimple<MyKernel.RUI.VueModele.NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>> formats;

        private readonly MyKernel.RUI.VueModele.MyObservableCollectionSimple<MyKernel.RUI.VueModele.NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>> dates;

        private readonly MyKernel.RUI.VueModele.MyObservableCollectionSimple<MyKernel.RUI.VueModele.NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>> enDouble;

        /// <summary>
        /// Each static name field holds a property name computed once in the static constructor,
        /// then passed to OnPropertyChanged to tell bindings which property changed.
        /// </summary>
        private static readonly string selectedTypeAlerteName;

        private NommableAlerteAvancedVM selectedTypeAlerte;

        private bool isComboBoxTypesAlerteOpened;

        private static readonly string isComboBoxTypesAlerteOpenedName;

        /// <summary>
        /// Backing list of zone view models for the Zones view. OnElementsChanged clears and
        /// refills it in place, so a view already wrapping it keeps working after a Refresh.
        /// </summary>
        private readonly List<NommableCategorisedZoneVM> zonesCategorisees;

        /// <summary>
        /// Created lazily the first time IsZonesOuvert becomes true, so it is null until the zone
        /// list is first opened.
        /// </summary>
        private ListCollectionView zones;

        private static readonly string zonesName;

        private bool isZonesOuvert;

        private static readonly string isZonesOuvertName;

        private static readonly string appliquerAName;

        private NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA> appliquerA;

        private static readonly string isValeurVisibleName;

        private static readonly string isZoneExcelVisibleName;

        private static readonly string valeurName;

        private string valeur;

        /// <summary>
        /// Set to true when the type combo box closes while the first value breaks its rule, so the
        /// view can return the user to that value.
        /// </summary>
        private bool isValeurEnEdition;

        private static readonly string isValeurEnEditionName;

        private static readonly string isValeur2VisibleName;

        private static readonly string valeur2Name;

        private string valeur2;

        private static readonly string isAfficherEnteteName;

        private bool isAfficherEntete;

        private static readonly string isAfficherEnteteVisibleName;

        private static readonly string isLigneFormatVisibleName;

        private static readonly string formatExcelName;

        private NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte> formatExcel;

        private bool isFormatAutomatique;

        private static readonly string isFormatAutomatiqueName;

        private static readonly string isInverseIconeName;

        private bool isInverseIcone;

        private static readonly string isAfficherIconeName;

        private static readonly string is4Name;

        private static readonly string is5Name;

        /// <summary>
        /// The four operators, icon types and labels mirror Propriete1 to Propriete4 of the alert.
        /// They are read and written only through the Get/Set methods below, which raise no change
        /// notification.
        /// </summary>
        private MyTableur.FW.FW.MyEnum.EnumOperateurTableur operateur1;

        private MyTableur.FW.FW.MyEnum.EnumOperateurTableur operateur2;

        private MyTableur.FW.FW.MyEnum.EnumOperateurTableur operateur3;

        private MyTableur.FW.FW.MyEnum.EnumOperateurTableur operateur4;

        private MyBuilder.BI.BI.MyEnum.EnumTypeProprieteJeuIcone typeIcone1;

        private MyBuilder.BI.BI.MyEnum.EnumTypeProprieteJeuIcone typeIcone2;

        private MyBuilder.BI.BI.MyEnum.EnumTypeProprieteJeuIcone typeIcone3;

        private MyBuilder.BI.BI.MyEnum.EnumTypeProprieteJeuIcone typeIcone4;

        private string libelleValeurIcone1;

        private string libelleValeurIcone2;

        private string libelleValeurIcone3;

        private string libelleValeurIcone4;

        private static readonly string libelleValeurIcone1Name;

        private static readonly string libelleValeurIcone2Name;

        private static readonly string libelleValeurIcone3Name;

        private static readonly string libelleValeurIcone4Name;

        private static readonly string dateSelectedName;

        private NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate> dateSelected;

        private static readonly string isComboDateVisibleName;

        private static readonly string doubleSelectedName;

        private NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble> doubleSelected;

        private static readonly string isComboDoubleVisibleName;

        /// <summary>
        /// Command instances are created on first read of their property and then reused, so every
        /// binding gets the same object.
        /// </summary>
        private ICommand modifierFormatCommand;

        private ICommand modifierSeuilsIconesCommand;

        private ICommand selectionnerPlageValeur1Command;

        private ICommand modifier2ValeursCommand;

        protected internal AlerteVM(Alerte alerte, ISelecteur selecteur, ElementsTableur elementsTableur, bool isCreation) : 
            base(selecteur)
        {
            // The scope objects carry the alert and the resolved type into the Matches predicates
            // used by the FirstOrDefault searches below.
            AlerteVM.AlerteScope alerteScope = new AlerteVM.AlerteScope();
            alerteScope.Alerte = alerte;
            AlerteVM.TypeScope typeScope = new AlerteVM.TypeScope();
            this.elementsTableur = elementsTableur;
            // Zone view models are built once from the current zones through a lazily cached
            // delegate. Later changes arrive through OnElementsChanged.
            zonesCategorisees = new List<NommableCategorisedZoneVM>(Enumerable.Select<Zone, NommableCategorisedZoneVM>((IEnumerable<Zone>)this.GetElementsTableur().Zones, AlerteVM.DelegateCache.ZoneToCategorisedVM ?? (AlerteVM.DelegateCache.ZoneToCategorisedVM = new Func<Zone, NommableCategorisedZoneVM>(AlerteVM.DelegateCache.Instance.CreateZoneVM))));
            // The subscription keeps this view model reachable from elementsTableur until
            // DetachElementsChanged removes it.
            this.GetElementsTableur().ElementsChanged += new EventHandler<MyKernel.RUI.VueModele.ElementsTableurEventArgs>(this.OnElementsChanged);
            // The targets offered depend on the field's Fonction. Every branch of
            // GetAlertesAppliquerA yields at least one value, so this list is never empty.
            listeAppliquerA = new MyObservableCollectionSimple<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>>(Enumerable.Select<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>>(AlerteVM.GetAlertesAppliquerA(alerteScope.Alerte.Champ.Fonction), AlerteVM.DelegateCache.AppliquerAToVM ?? (AlerteVM.DelegateCache.AppliquerAToVM = new Func<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>>(AlerteVM.DelegateCache.Instance.CreateValeurVM))));
            // Formats, dates and duplicate options list every value of their enum, each wrapped by
            // a cached converter delegate.
            formats = new MyObservableCollectionSimple<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>>(Enumerable.Select<MyTableur.FW.FW.MyEnum.EnumFormatAlerte, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>>(EnumHelper.GetValeurs<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>(), AlerteVM.DelegateCache.FormatToVM ?? (AlerteVM.DelegateCache.FormatToVM = new Func<MyTableur.FW.FW.MyEnum.EnumFormatAlerte, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>>(AlerteVM.DelegateCache.Instance.CreateValeurVM))));
            dates = new MyObservableCollectionSimple<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>>(Enumerable.Select<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>>(EnumHelper.GetValeurs<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>(), AlerteVM.DelegateCache.DateToVM ?? (AlerteVM.DelegateCache.DateToVM = new Func<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>>(AlerteVM.DelegateCache.Instance.CreateValeurVM))));
            enDouble = new MyObservableCollectionSimple<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>>(Enumerable.Select<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>>(EnumHelper.GetValeurs<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>(), AlerteVM.DelegateCache.DoubleToVM ?? (AlerteVM.DelegateCache.DoubleToVM = new Func<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>>(AlerteVM.DelegateCache.Instance.CreateValeurVM))));
            List<NommableAlerteAvancedVM> typesAlertes = new List<NommableAlerteAvancedVM>();
            // AddCategories is virtual and runs here, so an override executes before any derived
            // constructor body has run.
            this.AddCategories(typesAlertes);
            // The type list is copied into a new list for the view. The local typesAlertes list is
            // still searched below for the initial selection.
            categoriesTypeAlertesView = new ListCollectionView((IList)Enumerable.ToList<NommableAlerteAvancedVM>((IEnumerable<NommableAlerteAvancedVM>)typesAlertes));
            ((CollectionView)this.CategoriesTypeAlertes).GroupDescriptions.Add((GroupDescription)new PropertyGroupDescription(NommableCategorieValeurBaseVM<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced>.CategorieName));
            // The rule receives this instance and is added to the base rules before any value is
            // copied in. Verifier is deferred to the last line of the constructor.
            valeur1Valide = new MyBuilder.RUI.VueModele.Regles.ValeurAlerteValide(this);
            base.Regles.Add(this.Valeur1Valide);
            // The stored target is looked up in the offered list. If the field's function no
            // longer offers it, the first offered target is used instead.
            this.appliquerA = Enumerable.FirstOrDefault<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>>((IEnumerable<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>>)this.ListeAppliquerA, new Func<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>, bool>(alerteScope.Matches));
            if (this.appliquerA == null)
            {
                this.appliquerA = Enumerable.First<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>>((IEnumerable<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>>)this.ListeAppliquerA);
            }
            // A new alert aimed at a row or column starts as Superieur. Otherwise the alert's
            // stored type is kept. Example: isCreation true with Colonne gives Superieur;
            // isCreation false keeps TypeAlerteAvancee whatever the target.
            typeScope.TypeAlerteResult = (isCreation && ExtensionsHelper.IsIn<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>(this.appliquerA.Valeur, new MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA[]
            {
                MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Ligne,
                MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Colonne
            }) ? MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Superieur : alerteScope.Alerte.TypeAlerteAvancee);
            // If no type matches, the first entry of the first category is used. First throws if
            // AddCategories produced no entries.
            this.selectedTypeAlerte = Enumerable.FirstOrDefault<NommableAlerteAvancedVM>((IEnumerable<NommableAlerteAvancedVM>)typesAlertes, new Func<NommableAlerteAvancedVM, bool>(typeScope.Matches));
            if (this.selectedTypeAlerte == null)
            {
                this.selectedTypeAlerte = Enumerable.First<NommableAlerteAvancedVM>((IEnumerable<NommableAlerteAvancedVM>)typesAlertes);
            }
            ((CollectionView)this.CategoriesTypeAlertes).Filter = new Predicate<object>(this.FilterAlerte);
            // For Date and Doublon alerts, Detail1 is not copied into the first value, so valeur
            // keeps its default of null.
            if (!ExtensionsHelper.IsIn<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced>(alerteScope.Alerte.TypeAlerteAvancee, new MyTableur.FW.FW.MyEnum.EnumAlerteAvanced[]
            {
                MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Date,
                MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Doublon
            }))
            {
                this.valeur = alerteScope.Alerte.Detail1;
            }
            // Detail2 is copied whatever the type. It is only shown for Entre and NonEntre (see
            // IsValeur2Visible).
            this.valeur2 = alerteScope.Alerte.Detail2;
            // A Date alert restores its stored option. Any other type preselects the entry
            // accepted by IsDefaultDate, so switching to Date later starts from that default.
            if (alerteScope.Alerte.TypeAlerteAvancee == MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Date)
            {
                this.dateSelected = Enumerable.FirstOrDefault<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>>((IEnumerable<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>>)this.Dates, new Func<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>, bool>(alerteScope.Matches));
            }
            else
            {
                this.dateSelected = Enumerable.FirstOrDefault<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>>((IEnumerable<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>>)this.Dates, AlerteVM.DelegateCache.IsDateSelected ?? (AlerteVM.DelegateCache.IsDateSelected = new Func<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>, bool>(AlerteVM.DelegateCache.Instance.IsDefaultDate)));
            }
            // The duplicate option is matched for Doublon alerts. Otherwise it falls back to the
            // first enum entry, and First throws if the enum has no values.
            if (alerteScope.Alerte.TypeAlerteAvancee == MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Doublon)
            {
                this.doubleSelected = Enumerable.FirstOrDefault<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>>((IEnumerable<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>>)this.EnDouble, new Func<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>, bool>(alerteScope.Matches));
            }
            else
            {
                this.doubleSelected = Enumerable.First<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>>((IEnumerable<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>>)this.EnDouble);
            }
            this.isAfficherEntete = alerteScope.Alerte.IsAfficherEntete;
            // FormatExcel stays null if no format entry matches the alert.
            this.formatExcel = Enumerable.FirstOrDefault<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>>((IEnumerable<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>>)this.Formats, new Func<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>, bool>(alerteScope.Matches));
            // A working format exists only for report builders. The parent format it inherits from
            // depends on whether the report type is a cross-tab (DonneesTableauCroise) or a list
            // (DonneesListe).
            ReportBuilder builder = ((ChampBase)alerteScope.Alerte.Champ).Owner as ReportBuilder;
            if (builder != null)
            {
                FusionneurFormat helper = new FusionneurFormat();
                MyTableur.FW.FW.MyEnum.EnumDisposition disposition = TypeReportHelper.IsFormatTableauCroise(builder.TypeReport) ? MyTableur.FW.FW.MyEnum.EnumDisposition.DonneesTableauCroise : MyTableur.FW.FW.MyEnum.EnumDisposition.DonneesListe;
                IReadOnlyFormat format = (MyTableur.FW.FW.Interface.IReadOnlyFormat)FormatHelper.GetFormat(builder, disposition, true, helper, builder.TypeReport);
                this.formatAlerte = new PodiumFormatViewModel(alerteScope.Alerte.FormatAlerte, format, string.Empty);
            }
            // These two go through the public setters, so they raise PropertyChanged while the
            // object is still being built.
            this.IsFormatAutomatique = alerteScope.Alerte.IsFormatAutomatique;
            this.IsInverseIcone = alerteScope.Alerte.IsInverseIcone;
            // The four icon properties of the alert are copied in order: operators, then types,
            // then labels. The Set methods only assign fields.
            this.SetOperateur1(alerteScope.Alerte.Propriete1.Operateur);
            this.SetOperateur2(alerteScope.Alerte.Propriete2.Operateur);
            this.SetOperateur3(alerteScope.Alerte.Propriete3.Operateur);
            this.SetOperateur4(alerteScope.Alerte.Propriete4.Operateur);
            this.SetTypeIcone1(alerteScope.Alerte.Propriete1.Type);
            this.SetTypeIcone2(alerteScope.Alerte.Propriete2.Type);
            this.SetTypeIcone3(alerteScope.Alerte.Propriete3.Type);
            this.SetTypeIcone4(alerteScope.Alerte.Propriete4.Type);
            this.SetLibelleValeurIcone1(alerteScope.Alerte.Propriete1.Valeur);
            this.SetLibelleValeurIcone2(alerteScope.Alerte.Propriete2.Valeur);
            this.SetLibelleValeurIcone3(alerteScope.Alerte.Propriete3.Valeur);
            this.SetLibelleValeurIcone4(alerteScope.Alerte.Propriete4.Valeur);
            // Runs the rule once so IsRespected reflects the value just loaded before any binding
            // reads it.
            this.Valeur1Valide.Verifier();
        }

        static AlerteVM()
        {
            // Every advanced alert type, used by FilterAlerte for row and column targets.
            LigneColonneAlertes = Enumerable.ToList<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced>(EnumAlerteAvancedHelper.GetToutesValeurs());
            // Property names are taken from lambda expressions, so a rename of a property moves
            // its notification name with it.
            selectedTypeAlerteName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<NommableAlerteAvancedVM>(vm => vm.SelectedTypeAlerte);
            isComboBoxTypesAlerteOpenedName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsComboBoxTypesAlerteOpened);
            zonesName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<ListCollectionView>(vm => vm.Zones);
            isZonesOuvertName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsZonesOuvert);
            appliquerAName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>>(vm => vm.AppliquerA);
            isValeurVisibleName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsValeurVisible);
            isZoneExcelVisibleName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsZoneExcelVisible);
            valeurName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<string>(vm => vm.Valeur);
            isValeurEnEditionName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsValeurEnEdition);
            isValeur2VisibleName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsValeur2Visible);
            valeur2Name = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<string>(vm => vm.Valeur2);
            isAfficherEnteteName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsAfficherEntete);
            isAfficherEnteteVisibleName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsAfficherEnteteVisible);
            isLigneFormatVisibleName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsLigneFormatVisible);
            formatExcelName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>>(vm => vm.FormatExcel);
            isFormatAutomatiqueName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsFormatAutomatique);
            isInverseIconeName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsInverseIcone);
            isAfficherIconeName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsAfficherIcone);
            is4Name = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.Is4);
            is5Name = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.Is5);
            libelleValeurIcone1Name = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<string>(vm => vm.LibelleValeurIcone1);
            libelleValeurIcone2Name = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<string>(vm => vm.LibelleValeurIcone2);
            libelleValeurIcone3Name = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<string>(vm => vm.LibelleValeurIcone3);
            libelleValeurIcone4Name = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<string>(vm => vm.LibelleValeurIcone4);
            dateSelectedName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>>(vm => vm.DateSelected);
            isComboDateVisibleName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsComboDateVisible);
            doubleSelectedName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>>(vm => vm.DoubleSelected);
            isComboDoubleVisibleName = ReflexionHelper<AlerteVM>.GetNomMembreAvecAjout<bool>(vm => vm.IsComboDoubleVisible);
        }

        
        /// <summary>
        /// Exposed so bindings and the constructor can reach the rule's state and Verifier.
        /// </summary>
        public MyBuilder.RUI.VueModele.Regles.ValeurAlerteValide Valeur1Valide
        {
            get
            {
                return this.valeur1Valide;
            }
        }

        
        /// <summary>
        /// CanSelectionnerPlageValeur1 returns this value. It is true here, and a subclass can
        /// override it to disable the range command.
        /// </summary>
        public virtual bool IsBuilder
        {
            get
            {
                return true;
            }
        }

        
        /// <summary>
        /// Accessor for the zone source. Also used by DetachElementsChanged to remove the same
        /// handler.
        /// </summary>
        internal MyKernel.RUI.VueModele.ElementsTableur GetElementsTableur()
        {
            return this.elementsTableur;
        }

        
        /// <summary>
        /// May return null when the field's owner is not a ReportBuilder (see the constructor).
        /// </summary>
        internal PodiumFormatViewModel GetFormatAlerte()
        {
            return this.formatAlerte;
        }

        
        /// <summary>
        /// Bound to the type combo box. Filtered by FilterAlerte and refreshed whenever AppliquerA
        /// changes.
        /// </summary>
        public ListCollectionView CategoriesTypeAlertes
        {
            get
            {
                return this.categoriesTypeAlertesView;
            }
        }

        
        public MyObservableCollectionSimple<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>> ListeAppliquerA
        {
            get
            {
                return this.listeAppliquerA;
            }
        }

        
        public MyObservableCollectionSimple<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>> Formats
        {
            get
            {
                return this.formats;
            }
        }

        
        public MyObservableCollectionSimple<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>> Dates
        {
            get
            {
                return this.dates;
            }
        }

        
        public MyObservableCollectionSimple<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>> EnDouble
        {
            get
            {
                return this.enDouble;
            }
        }

        
        public NommableAlerteAvancedVM SelectedTypeAlerte
        {
            get
            {
                return this.selectedTypeAlerte;
            }
        }

        
        /// <summary>
        /// Closing the combo box while the first value fails its rule switches IsValeurEnEdition
        /// on. Opening it, or closing it with a valid value, leaves that flag unchanged.
        /// </summary>
        public bool IsComboBoxTypesAlerteOpened
        {
            get
            {
                return this.isComboBoxTypesAlerteOpened;
            }
            set
            {
                // The field is stored and announced before the rule check, so the view sees the
                // closed state first.
                this.isComboBoxTypesAlerteOpened = value;
                this.OnPropertyChanged(AlerteVM.isComboBoxTypesAlerteOpenedName);
                if (!value && !this.Valeur1Valide.IsRespected)
                {
                    this.IsValeurEnEdition = true;
                }
            }
        }

        
        /// <summary>
        /// Null until IsZonesOuvert first turns true. The setter is private, so only that lazy
        /// creation assigns it.
        /// </summary>
        public ListCollectionView Zones
        {
            get
            {
                return this.zones;
            }
            private set
            {
                this.zones = value;
                this.OnPropertyChanged(AlerteVM.zonesName);
            }
        }

        
        /// <summary>
        /// The first open builds the grouped view over zonesCategorisees. Later opens reuse it, and
        /// OnElementsChanged refreshes it in place.
        /// </summary>
        public bool IsZonesOuvert
        {
            get
            {
                return this.isZonesOuvert;
            }
            set
            {
                this.isZonesOuvert = value;
                this.OnPropertyChanged(AlerteVM.isZonesOuvertName);
                if (value && this.Zones == null)
                {
                    this.Zones = new ListCollectionView((IList)this.zonesCategorisees);
                    this.Zones.GroupDescriptions.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Zone>.CategorieName));
                }
            }
        }

        
        /// <summary>
        /// Changing the target can change which types FilterAlerte lets through, so the type view
        /// is refreshed before the change is announced.
        /// </summary>
        public NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA> AppliquerA
        {
            get
            {
                return this.appliquerA;
            }
            set
            {
                this.appliquerA = value;
                this.CategoriesTypeAlertes.Refresh();
                this.OnPropertyChanged(AlerteVM.appliquerAName);
            }
        }

        
        /// <summary>
        /// Hidden only when the selected type's icon kind is Valeur. It is also false while no type
        /// is selected.
        /// </summary>
        public bool IsZoneExcelVisible
        {
            get
            {
                return this.selectedTypeAlerte != null && !ExtensionsHelper.IsIn<AlerteIconKind>(AlerteIconHelper.GetIconKind(this.selectedTypeAlerte.Valeur), new AlerteIconKind[]
                {
                    AlerteIconKind.Valeur
                });
            }
        }

        
        /// <summary>
        /// Every write re-runs the rule before notifying, so bindings that read Valeur1Valide after
        /// this change see the updated state. OnSelectionnerPlageValeur1 writes through this setter
        /// too.
        /// </summary>
        public string Valeur
        {
            get
            {
                return this.valeur;
            }
            set
            {
                this.valeur = value;
                this.Valeur1Valide.Verifier();
                this.OnPropertyChanged(AlerteVM.valeurName);
            }
        }

        
        public bool IsValeurEnEdition
        {
            get
            {
                return this.isValeurEnEdition;
            }
            set
            {
                this.isValeurEnEdition = value;
                this.OnPropertyChanged(AlerteVM.isValeurEnEditionName);
            }
        }

        
        /// <summary>
        /// A second value is shown only for the range types Entre and NonEntre. It is false with no
        /// selection.
        /// </summary>
        public bool IsValeur2Visible
        {
            get
            {
                if (this.selectedTypeAlerte == null)
                {
                    return false;
                }
                return ExtensionsHelper.IsIn<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced>(this.selectedTypeAlerte.Valeur, new MyTableur.FW.FW.MyEnum.EnumAlerteAvanced[]
                {
                    MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Entre,
                    MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.NonEntre
                });
            }
        }

        
        public string Valeur2
        {
            get
            {
                return this.valeur2;
            }
            set
            {
                this.valeur2 = value;
                this.OnPropertyChanged(AlerteVM.valeur2Name);
            }
        }

        
        public bool IsAfficherEntete
        {
            get
            {
                return this.isAfficherEntete;
            }
            set
            {
                this.isAfficherEntete = value;
                this.OnPropertyChanged(AlerteVM.isAfficherEnteteName);
            }
        }

        
        /// <summary>
        /// The format line is shown for the Surbrillance and Valeur icon kinds only.
        /// </summary>
        public bool IsLigneFormatVisible
        {
            get
            {
                return this.selectedTypeAlerte != null && ExtensionsHelper.IsIn<AlerteIconKind>(AlerteIconHelper.GetIconKind(this.selectedTypeAlerte.Valeur), new AlerteIconKind[]
                {
                    AlerteIconKind.Surbrillance,
                    AlerteIconKind.Valeur
                });
            }
        }

        
        public NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte> FormatExcel
        {
            get
            {
                return this.formatExcel;
            }
            set
            {
                this.formatExcel = value;
                this.OnPropertyChanged(AlerteVM.formatExcelName);
            }
        }

        
        public bool IsFormatAutomatique
        {
            get
            {
                return this.isFormatAutomatique;
            }
            set
            {
                this.isFormatAutomatique = value;
                this.OnPropertyChanged(AlerteVM.isFormatAutomatiqueName);
            }
        }

        
        public bool IsInverseIcone
        {
            get
            {
                return this.isInverseIcone;
            }
            set
            {
                this.isInverseIcone = value;
                this.OnPropertyChanged(AlerteVM.isInverseIconeName);
            }
        }

        
        /// <summary>
        /// True only for types whose icon kind is Icone.
        /// </summary>
        public bool IsAfficherIcone
        {
            get
            {
                return this.selectedTypeAlerte != null && AlerteIconHelper.GetIconKind(this.selectedTypeAlerte.Valeur) == AlerteIconKind.Icone;
            }
        }

        
        /// <summary>
        /// Read without a null check, so selectedTypeAlerte must be set. The constructor sets it,
        /// and First throws if no type exists. Example: a type with 4 elements makes Is4 true and
        /// Is5 false.
        /// </summary>
        public bool Is4
        {
            get
            {
                return EnumAlerteAvancedHelper.GetNbElement(this.selectedTypeAlerte.Valeur) >= 4;
            }
        }

        
        public bool Is5
        {
            get
            {
                return EnumAlerteAvancedHelper.GetNbElement(this.selectedTypeAlerte.Valeur) >= 5;
            }
        }

        
        /// <summary>
        /// The operator, type and label accessors are plain field reads and writes used by the
        /// constructor, OnTypeAlerteChanged and the editors that receive this instance. After
        /// changing labels or types, RaiseFormatPropertiesChanged must be called so the computed
        /// LibelleValeurIcone properties are re-read.
        /// </summary>
        internal EnumOperateurTableur GetOperateur1()
        {
            return this.operateur1;
        }

        
        internal void SetOperateur1(EnumOperateurTableur operateur)
        {
            this.operateur1 = operateur;
        }

        
        internal EnumOperateurTableur GetOperateur2()
        {
            return this.operateur2;
        }

        
        internal void SetOperateur2(EnumOperateurTableur operateur)
        {
            this.operateur2 = operateur;
        }

        
        internal EnumOperateurTableur GetOperateur3()
        {
            return this.operateur3;
        }

        
        internal void SetOperateur3(EnumOperateurTableur operateur)
        {
            this.operateur3 = operateur;
        }

        
        internal EnumOperateurTableur GetOperateur4()
        {
            return this.operateur4;
        }

        
        internal void SetOperateur4(EnumOperateurTableur operateur)
        {
            this.operateur4 = operateur;
        }

        
        internal EnumTypeProprieteJeuIcone GetTypeIcone1()
        {
            return this.typeIcone1;
        }

        
        internal void SetTypeIcone1(EnumTypeProprieteJeuIcone type)
        {
            this.typeIcone1 = type;
        }

        
        internal EnumTypeProprieteJeuIcone GetTypeIcone2()
        {
            return this.typeIcone2;
        }

        
        internal void SetTypeIcone2(EnumTypeProprieteJeuIcone type)
        {
            this.typeIcone2 = type;
        }

        
        internal EnumTypeProprieteJeuIcone GetTypeIcone3()
        {
            return this.typeIcone3;
        }

        
        internal void SetTypeIcone3(EnumTypeProprieteJeuIcone type)
        {
            this.typeIcone3 = type;
        }

        
        internal EnumTypeProprieteJeuIcone GetTypeIcone4()
        {
            return this.typeIcone4;
        }

        
        internal void SetTypeIcone4(EnumTypeProprieteJeuIcone type)
        {
            this.typeIcone4 = type;
        }

        
        internal string GetLibelleValeurIcone1()
        {
            return this.libelleValeurIcone1;
        }

        
        internal void SetLibelleValeurIcone1(string libelle)
        {
            this.libelleValeurIcone1 = libelle;
        }

        
        internal string GetLibelleValeurIcone2()
        {
            return this.libelleValeurIcone2;
        }

        
        internal void SetLibelleValeurIcone2(string libelle)
        {
            this.libelleValeurIcone2 = libelle;
        }

        
        internal string GetLibelleValeurIcone3()
        {
            return this.libelleValeurIcone3;
        }

        
        internal void SetLibelleValeurIcone3(string libelle)
        {
            this.libelleValeurIcone3 = libelle;
        }

        
        internal string GetLibelleValeurIcone4()
        {
            return this.libelleValeurIcone4;
        }

        
        internal void SetLibelleValeurIcone4(string libelle)
        {
            this.libelleValeurIcone4 = libelle;
        }

        
        /// <summary>
        /// Computed, read-only label: the stored label followed by the result of a conditional on
        /// whether the type is Pourcentage. It has no setter, so changes surface only through
        /// RaiseFormatPropertiesChanged.
        /// </summary>
        public string LibelleValeurIcone1
        {
            get
            {
                return this.GetLibelleValeurIcone1() + ((this.GetTypeIcone1() == EnumTypeProprieteJeuIcone.Pourcentage) ? "" : string.Empty);
            }
        }

        
        public string LibelleValeurIcone2
        {
            get
            {
                return this.GetLibelleValeurIcone2() + ((this.GetTypeIcone2() == EnumTypeProprieteJeuIcone.Pourcentage) ? "" : string.Empty);
            }
        }

        
        public string LibelleValeurIcone3
        {
            get
            {
                return this.GetLibelleValeurIcone3() + ((this.GetTypeIcone3() == EnumTypeProprieteJeuIcone.Pourcentage) ? "" : string.Empty);
            }
        }

        
        public string LibelleValeurIcone4
        {
            get
            {
                return this.GetLibelleValeurIcone4() + ((this.GetTypeIcone4() == EnumTypeProprieteJeuIcone.Pourcentage) ? "" : string.Empty);
            }
        }

        
        public NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate> DateSelected
        {
            get
            {
                return this.dateSelected;
            }
            set
            {
                this.dateSelected = value;
                this.OnPropertyChanged(AlerteVM.dateSelectedName);
            }
        }

        
        /// <summary>
        /// The date combo box is shown only when the selected type is Date.
        /// </summary>
        public bool IsComboDateVisible
        {
            get
            {
                return this.selectedTypeAlerte != null && ExtensionsHelper.IsIn<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced>(this.selectedTypeAlerte.Valeur, new MyTableur.FW.FW.MyEnum.EnumAlerteAvanced[]
                {
                    MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Date
                });
            }
        }

        
        public NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble> DoubleSelected
        {
            get
            {
                return this.doubleSelected;
            }
            set
            {
                this.doubleSelected = value;
                this.OnPropertyChanged(AlerteVM.doubleSelectedName);
            }
        }

        
        /// <summary>
        /// The duplicate combo box is shown only when the selected type is Doublon.
        /// </summary>
        public bool IsComboDoubleVisible
        {
            get
            {
                return this.selectedTypeAlerte != null && ExtensionsHelper.IsIn<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced>(this.selectedTypeAlerte.Valeur, new MyTableur.FW.FW.MyEnum.EnumAlerteAvanced[]
                {
                    MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Doublon
                });
            }
        }

        
        /// <summary>
        /// Opens the custom format editor. The boolean result of ShowFormatEditor is ignored here.
        /// </summary>
        public ICommand ModifierFormatPersonnalisedCommand
        {
            get
            {
                if (this.modifierFormatCommand == null)
                    this.modifierFormatCommand = new DelegateCommand(new Action(this.OnModifierFormatPersonnalised));
                return this.modifierFormatCommand;
            }
        }

        
        private void OnModifierFormatPersonnalised()
        {
            this.ShowFormatEditor();
        }

        
        /// <summary>
        /// Opens the icon threshold editor for the selected type.
        /// </summary>
        public ICommand ModifierSeuilsIconesCommand
        {
            get
            {
                if (this.modifierSeuilsIconesCommand == null)
                {
                    this.modifierSeuilsIconesCommand = new DelegateCommand(new Action(this.OnModifierSeuilsIcones));
                }
                return this.modifierSeuilsIconesCommand;
            }
        }

        
        private void OnModifierSeuilsIcones()
        {
            this.ShowAlerteTypeEditor(this.SelectedTypeAlerte.Valeur);
        }

        
        /// <summary>
        /// Created with a CanExecute callback, so the button is enabled according to IsBuilder.
        /// </summary>
        public ICommand SelectionnerPlageValeur1Command
        {
            get
            {
                if (this.selectionnerPlageValeur1Command == null)
                {
                    this.selectionnerPlageValeur1Command = new DelegateCommand(new Action(this.OnSelectionnerPlageValeur1), new Func<bool>(this.CanSelectionnerPlageValeur1));
                }
                return this.selectionnerPlageValeur1Command;
            }
        }

        
        /// <summary>
        /// The wait cursor is reset in finally on every path, including the early return after a
        /// failed connection.
        /// </summary>
        private void OnSelectionnerPlageValeur1()
        {
            WindowHelper.SetCursorWait();
            try
            {
                // The connection result is disposable, so the spreadsheet link is released when
                // the using block ends, before the cursor is reset.
                using (RetourAvecErreurDisposable<TableurBase> retourAvecErreurDisposable = FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.Aucun, true, false))
                {
                    // On failure the error is shown and the method returns, which skips the window
                    // reactivation at the end.
                    if (!retourAvecErreurDisposable.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourAvecErreurDisposable, string.Empty);
                        return;
                    }
                    else
                    {
                        retourAvecErreurDisposable.Retour.AfficherTableur();
                        FormPlageExcel formPlageExcel = new FormPlageExcel((TableurBase)retourAvecErreurDisposable.Retour, (string)null, true);
                        retourAvecErreurDisposable.Retour.SetFocus();
                        // Only a confirmed dialog changes the value. Cancelling leaves Valeur
                        // untouched.
                        if (WindowManager.ShowWindow((Window)formPlageExcel, null, true, true))
                        {
                            // A chosen named zone wins over the raw range text. Example: selecting
                            // the zone named Ventes gives "=Ventes"; with no zone and Plage A1:B4
                            // it gives "=A1:B4". Either way the setter re-runs the rule.
                            string valeur = (formPlageExcel.SelectedZone == null) ? formPlageExcel.Plage : formPlageExcel.SelectedZone.Valeur.Nom;
                            this.Valeur = "=" + valeur;
                        }
                    }
                }
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
            // After the spreadsheet had focus, the last window in the application's window
            // collection is brought back to the front.
            Window window = Application.Current.Windows[Application.Current.Windows.Count - 1];
            if (window == null)
                return;
            window.Activate();
        }

        
        /// <summary>
        /// Opens the two-value bounds editor for the selected type. The result is ignored here.
        /// </summary>
        public ICommand Modifier2ValeursCommand
        {
            get
            {
                if (this.modifier2ValeursCommand == null)
                {
                    this.modifier2ValeursCommand = new DelegateCommand(new Action(this.OnModifier2Valeurs));
                }
                return this.modifier2ValeursCommand;
            }
        }

        
        private void OnModifier2Valeurs()
        {
            this.ShowThresholdEditor(this.SelectedTypeAlerte.Valeur);
        }

        
        /// <summary>
        /// Keeps every type while no target is chosen or the target is not a row or column. For
        /// Ligne or Colonne, only types listed in LigneColonneAlertes pass.
        /// </summary>
        private bool FilterAlerte(object item)
        {
            NommableAlerteAvancedVM NommableAlerteAvancedVM = (NommableAlerteAvancedVM)item;
            return this.AppliquerA == null || !ExtensionsHelper.IsIn<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>(this.AppliquerA.Valeur, new MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA[]
            {
                MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Ligne,
                MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Colonne
            }) || LigneColonneAlertes.Contains(NommableAlerteAvancedVM.Valeur);
        }

        
        /// <summary>
        /// Values are produced lazily by the iterator each time the sequence is enumerated. The
        /// constructor enumerates it once to build ListeAppliquerA.
        /// </summary>
        private static IEnumerable<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA> GetAlertesAppliquerA(MyBuilder.Engine.MyEnum.EnumFonction fonction)
        {
            // The allowed targets depend on the field's function: a row or column field's own cells
            // or header, an indicator's values or totals, any other field's values.
            switch (fonction)
            {
                case MyBuilder.Engine.MyEnum.EnumFonction.Ligne:
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Ligne;
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.LigneEnTete;
                    break;
                case MyBuilder.Engine.MyEnum.EnumFonction.Colonne:
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Colonne;
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.ColonneEnTete;
                    break;
                case MyBuilder.Engine.MyEnum.EnumFonction.Indicateur:
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Valeur;
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Lignes;
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Colonnes;
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Totaux;
                    break;
                default:
                    yield return MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA.Valeur;
                    break;
            }
        }

        
        /// <summary>
        /// The category name is captured in a scope object so CreateNommable can tag each type it
        /// wraps. The entries are appended after whatever owner already holds.
        /// </summary>
        protected static void AddCategory(List<NommableAlerteAvancedVM> owner, string categorie, IEnumerable<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced> liste)
        {
            AlerteVM.CategoryScope categoryScope = new AlerteVM.CategoryScope();
            categoryScope.Categorie = categorie;
            owner.AddRange(Enumerable.Select<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced, NommableAlerteAvancedVM>(liste, new Func<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced, NommableAlerteAvancedVM>(categoryScope.CreateNommable)));
        }

        
        /// <summary>
        /// Five groups are added in a fixed order, and the first entry of the first group is the
        /// constructor's fallback selection. Subclasses can override this to change the groups.
        /// </summary>
        protected virtual void AddCategories(List<NommableAlerteAvancedVM> categoriesAlertes)
        {
            AlerteVM.AddCategory(categoriesAlertes, MyTranslation.FW.Traduction.rs_AlerteSurbrillance, EnumAlerteAvancedHelper.GetValeurs(false));
            AlerteVM.AddCategory(categoriesAlertes, MyTranslation.FW.Traduction.rs_AlerteValeur, EnumAlerteAvancedHelper.GetDivers());
            AlerteVM.AddCategory(categoriesAlertes, MyTranslation.FW.Traduction.rs_AlerteBarre, EnumAlerteAvancedHelper.GetBarres());
            AlerteVM.AddCategory(categoriesAlertes, MyTranslation.FW.Traduction.rs_AlerteNuance, EnumAlerteAvancedHelper.GetNuances());
            AlerteVM.AddCategory(categoriesAlertes, MyTranslation.FW.Traduction.rs_AlerteIcone, EnumAlerteAvancedHelper.GetIcones());
        }

        
        /// <summary>
        /// The editor works on a copy built from the current format, its parent and five style
        /// values, so cancelling leaves formatAlerte untouched. Returns true only when the dialog
        /// is confirmed.
        /// </summary>
        private bool ShowFormatEditor()
        {
            PodiumFormatViewModel podiumFormat = new PodiumFormatViewModel(this.GetFormatAlerte().GetFormat(), this.GetFormatAlerte().GetFormatParent(), string.Empty);
            podiumFormat.BackColor = this.GetFormatAlerte().BackColor;
            podiumFormat.ForeColor = this.GetFormatAlerte().ForeColor;
            podiumFormat.IsGras = this.GetFormatAlerte().IsGras;
            podiumFormat.IsItalic = this.GetFormatAlerte().IsItalic;
            podiumFormat.IsSouligne = this.GetFormatAlerte().IsSouligne;
            FormatEditorVM formatEditor = new FormatEditorVM(podiumFormat, false, null);
            // Only on confirmation are the five style values copied back onto the working format.
            // Other properties changed in the editor are not copied.
            if (WindowManager.ShowWindow((Window)new ReportSettingsWindow(formatEditor), formatEditor, true, true))
            {
                this.GetFormatAlerte().BackColor = podiumFormat.BackColor;
                this.GetFormatAlerte().ForeColor = podiumFormat.ForeColor;
                this.GetFormatAlerte().IsGras = podiumFormat.IsGras;
                this.GetFormatAlerte().IsItalic = podiumFormat.IsItalic;
                this.GetFormatAlerte().IsSouligne = podiumFormat.IsSouligne;
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// The editor receives this view model and may change the icon operators, types and labels
        /// through the internal setters. On confirmation the four labels are announced again.
        /// </summary>
        private void ShowAlerteTypeEditor(MyTableur.FW.FW.MyEnum.EnumAlerteAvanced typeAlerte)
        {
            AdvancedAlerteVM advancedAlerteVM = new AdvancedAlerteVM(this, typeAlerte);
            if (WindowManager.ShowWindow((Window)new ComboBoxWindow(advancedAlerteVM), advancedAlerteVM, true, true))
            {
                this.RaiseFormatPropertiesChanged();
            }
        }

        
        /// <summary>
        /// Only the four computed labels are announced. The operator and type fields have no public
        /// property to notify.
        /// </summary>
        private void RaiseFormatPropertiesChanged()
        {
            this.OnPropertyChanged(AlerteVM.libelleValeurIcone1Name);
            this.OnPropertyChanged(AlerteVM.libelleValeurIcone2Name);
            this.OnPropertyChanged(AlerteVM.libelleValeurIcone3Name);
            this.OnPropertyChanged(AlerteVM.libelleValeurIcone4Name);
        }

        
        /// <summary>
        /// The bounds editor also receives this instance. The return value tells IsAnnulerSelection
        /// whether the user confirmed.
        /// </summary>
        private bool ShowThresholdEditor(MyTableur.FW.FW.MyEnum.EnumAlerteAvanced typeAlerte)
        {
            AlerteBornesProprieteVM bornesVM = new AlerteBornesProprieteVM(this, typeAlerte);
            if (WindowManager.ShowWindow((Window)new ContextWindow(bornesVM), bornesVM, true, true))
            {
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Resets icon settings only when the old and new types differ in element count. Example:
        /// switching from a 3-element to a 5-element type assigns the 5-element labels, Nombre
        /// types and SuperieurOuEgal operators. Two types with the same count keep the current
        /// settings.
        /// </summary>
        private void OnTypeAlerteChanged(MyTableur.FW.FW.MyEnum.EnumAlerteAvanced ancienType, MyTableur.FW.FW.MyEnum.EnumAlerteAvanced nouveauType)
        {
            if (EnumAlerteAvancedHelper.GetNbElement(ancienType) != EnumAlerteAvancedHelper.GetNbElement(nouveauType))
            {
                // Labels are reassigned only for counts 3, 4 and 5. Any other count keeps the
                // labels, but types and operators are still reset below.
                switch (EnumAlerteAvancedHelper.GetNbElement(nouveauType))
                {
                    case 3:
                        this.SetLibelleValeurIcone1("");
                        this.SetLibelleValeurIcone2("");
                        this.SetLibelleValeurIcone3(string.Empty);
                        this.SetLibelleValeurIcone4(string.Empty);
                        break;
                    case 4:
                        this.SetLibelleValeurIcone1("");
                        this.SetLibelleValeurIcone2(">");
                        this.SetLibelleValeurIcone3("");
                        this.SetLibelleValeurIcone4(string.Empty);
                        break;
                    case 5:
                        this.SetLibelleValeurIcone1(">");
                        this.SetLibelleValeurIcone2("");
                        this.SetLibelleValeurIcone3(">");
                        this.SetLibelleValeurIcone4("");
                        break;
                }
                // All four slots get the same type and operator, whatever the element count.
                this.SetTypeIcone1(EnumTypeProprieteJeuIcone.Nombre);
                this.SetTypeIcone2(EnumTypeProprieteJeuIcone.Nombre);
                this.SetTypeIcone3(EnumTypeProprieteJeuIcone.Nombre);
                this.SetTypeIcone4(EnumTypeProprieteJeuIcone.Nombre);
                this.SetOperateur1(MyTableur.FW.FW.MyEnum.EnumOperateurTableur.SuperieurOuEgal);
                this.SetOperateur2(MyTableur.FW.FW.MyEnum.EnumOperateurTableur.SuperieurOuEgal);
                this.SetOperateur3(MyTableur.FW.FW.MyEnum.EnumOperateurTableur.SuperieurOuEgal);
                this.SetOperateur4(MyTableur.FW.FW.MyEnum.EnumOperateurTableur.SuperieurOuEgal);
                this.RaiseFormatPropertiesChanged();
            }
        }

        
        /// <summary>
        /// Only zone changes matter here. The list is refilled in place through a separate cached
        /// delegate, and the view is refreshed only if it has been created.
        /// </summary>
        private void OnElementsChanged(object sender, MyKernel.RUI.VueModele.ElementsTableurEventArgs e)
        {
            if (e.IsZonesChanged)
            {
                this.zonesCategorisees.Clear();
                this.zonesCategorisees.AddRange(Enumerable.Select<Zone, NommableCategorisedZoneVM>((IEnumerable<Zone>)this.GetElementsTableur().Zones, AlerteVM.DelegateCache.ZoneToCategorisedVMChanged ?? (AlerteVM.DelegateCache.ZoneToCategorisedVMChanged = new Func<Zone, NommableCategorisedZoneVM>(AlerteVM.DelegateCache.Instance.CreateChangedZoneVM))));
                this.Zones?.Refresh();
            }
        }

        
        /// <summary>
        /// A new delegate for the same instance and method compares equal to the one added in the
        /// constructor, so this removes that subscription.
        /// </summary>
        internal void DetachElementsChanged()
        {
            this.GetElementsTableur().ElementsChanged -= new EventHandler<MyKernel.RUI.VueModele.ElementsTableurEventArgs>(this.OnElementsChanged);
        }

        
        /// <summary>
        /// Returning true asks the caller to undo the selection. Only a single-item selection is
        /// examined. Choosing the Personnalise format or an Entre or NonEntre type opens its
        /// editor, and dismissing that editor cancels the selection. Example: picking Entre then
        /// closing the bounds dialog without confirming returns true. Any other item returns false.
        /// </summary>
        public bool IsAnnulerSelection(IList nouveauxItems)
        {
            if (nouveauxItems.Count == 1)
            {
                // The item is tested as a format entry first. The type entry is tried only when it
                // is not a format.
                NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte> nommableValeurVM = nouveauxItems[0] as NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>;
                if (nommableValeurVM != null)
                {
                    if (nommableValeurVM.Valeur == MyTableur.FW.FW.MyEnum.EnumFormatAlerte.Personnalise)
                    {
                        return !this.ShowFormatEditor();
                    }
                }
                else
                {
                    NommableAlerteAvancedVM nommableAlerteAvancedVM = nouveauxItems[0] as NommableAlerteAvancedVM;
                    if (nommableAlerteAvancedVM != null)
                    {
                        if (ExtensionsHelper.IsIn<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced>(nommableAlerteAvancedVM.Valeur, new MyTableur.FW.FW.MyEnum.EnumAlerteAvanced[]
                        {
                            MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.Entre,
                            MyTableur.FW.FW.MyEnum.EnumAlerteAvanced.NonEntre
                        }))
                        {
                            return !this.ShowThresholdEditor(nommableAlerteAvancedVM.Valeur);
                        }
                    }
                }
            }
            return false;
        }

        
        /// <summary>
        /// Enables the range command according to IsBuilder, which is true in this class.
        /// </summary>
        private bool CanSelectionnerPlageValeur1()
        {
            return this.IsBuilder;
        }

        
        [Serializable]
        private sealed partial class DelegateCache
        {
            
            /// <summary>
            /// Each delegate field is filled on first use by a ?? assignment in the constructor or
            /// OnElementsChanged and reused afterwards, avoiding a new delegate per call.
            /// </summary>
            public static Func<Zone, NommableCategorisedZoneVM> ZoneToCategorisedVM;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA, string> AppliquerAToString;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteAppliqueA>> AppliquerAToVM;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumFormatAlerte, string> FormatToString;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumFormatAlerte, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumFormatAlerte>> FormatToVM;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate, string> DateToString;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>> DateToVM;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble, string> DoubleToString;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble, NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDouble>> DoubleToVM;

            
            public static Func<NommableValeurVM<MyTableur.FW.FW.MyEnum.EnumAlerteSurbrillanceDate>, bool> IsDateSelected;

            
            public static Func<MyTableur.FW.FW.MyEnum.EnumAlerteAvanced, string> TypeToString;

            
            /// <summary>
            /// Separate from ZoneToCategorisedVM. It builds zone view models through
            /// CreateChangedZoneVM when the zone list changes.
            /// </summary>
            public static Func<Zone, NommableCategorisedZoneVM> ZoneToCategorisedVMChanged;

            
            /// <summary>
            /// The single instance that supplies the methods behind the cached delegates.
            /// </summary>
            public static readonly AlerteVM.DelegateCache Instance = new AlerteVM.DelegateCache();
        }

        private sealed partial class CategoryScope
        {
            
            public CategoryScope()
            {
            }

            
            /// <summary>
            /// The category name tagged onto every type created by CreateNommable for one
            /// AddCategory call.
            /// </summary>
            public string Categorie;
        }

        private sealed partial class AlerteScope
        {
            
            public AlerteScope()
            {
            }

            
            /// <summary>
            /// The alert being edited, shared by the constructor's Matches predicates.
            /// </summary>
            public Alerte Alerte;
        }

        private sealed partial class TypeScope
        {
            
            public TypeScope()
            {
            }

            
            /// <summary>
            /// The type chosen in the constructor (Superieur for new row or column alerts,
            /// otherwise the stored type), matched by TypeScope.Matches.
            /// </summary>
            public MyTableur.FW.FW.MyEnum.EnumAlerteAvanced TypeAlerteResult;
        }
    }
}
