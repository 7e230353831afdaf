/*
 * Constructor of a partial view model for the properties of several fields, built from a
 * ConstructionModeleVM. It takes that model's undo/redo manager, project data and current field
 * selection. It fills fixed option lists for sorting, non-conforming row handling, quality source
 * ranges, geolocation and countries. It creates the validation and information rules that receive
 * this instance. Last, it builds the composed field type selector and its items, and only then
 * subscribes to that selector's selection changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using MyData.RUI.VueModele.Regles;
using MyData.RUI.VueModele.Validateur.ValidateurNoeud;
using MyData.RUI.VueModele.Validateur.ValidateurNoeud.ChampWXYZ;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Selecteur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UndoRedo.ActionVM.Simple;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.BaseDispatcher;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using static GalroVik.RUI.VueModele.Interface.ISelecteur;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProprieteMultiChampsVM : VueModeleBase, ISelectionAnnulable
    {
        private bool isEnabled = true;

        private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> decimaleMasquesItems = new MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>>();

        private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> deviseMasquesItems = new MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>>();

        private readonly ConstructionModeleVM constructionModele;

        private readonly UndoRedoManager undoRedoManager;
        private readonly ProjetDataDC projetData;
        private bool isLoading;
        private SelecteurUnique<ItemListeSelectableVM<EnumTypeComposeChampVM>>? typeChampSelector;
        private EventHandler? changedHandler;
        /// <summary>
        /// Set in the constructor from the field selector's SelectedItems, so it holds the fields
        /// that were selected when this view model was created.
        /// </summary>
        private List<ChampBaseDestinationBaseVM> destinationChamps;
        private string? changeTypeMessage;
        private bool isSelectionEnabled;
        private readonly ObservableCollection<ItemListeVM<EnumTri>> primarySortOptions;
        private readonly ObservableCollection<ItemListeVM<EnumTri>> secondarySortOptions;
        private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumGeolocalisation>> localisationItems;
        private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumPays>> paysItems;
        private readonly ObservableCollection<NommableChampVM> champItems;
        private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> agregationItems;
        private ChampDestinationVM? selectedChampCache;
        private readonly RegleNomIndexUnique nomIndexRule;
        private readonly RegleQualite qualiteRule;
        private readonly RegleFormuleChampSourceModeleConso champVerifier;
        private NommableValeurVM<TraductionLangue>? selectedLangue;
        private string? nomTraduit;
        private string? descriptionTraduite;
        private readonly RegleInformation<ProprieteMultiChampsVM> informationRule;
        private readonly RegleInformation databaseInformationRule;
        private FormuleLightDC? formulaLight;
        private RegleBase? regleBase;
        private readonly ObservableCollection<ItemListeVM<EnumActionNonConforme>> actionItems;
        private readonly ObservableCollection<ItemListeVM<EnumQualiteSourcePlage>> qualiteSourcePlagesItems;
        private ICommand? addCommand;
        private ICommand? removeCommand;
        private ICommand? appliquerTrimCommand;
        private ICommand? moveDownCommand;
        private ICommand? appliquerNormalizeCommand;
        private ICommand? applyCommand;
        private ICommand? cancelCommand;
        private ICommand? modifierFormuleCommand;
        private ICommand? deleteCommand;
        private ICommand? modifierDescriptionTraduiteCommand;
        private ICommand? editerDescriptionCommand;
        private ICommand? calculerTailleChampTexteCommand;
        private bool isBusy;
        private CancellationTokenSource? cancellationSource;
        private ObservableCollection<ItemListeSelectableVM<EnumTypeComposeChampVM>> selectableTypeChamps;

        internal ProprieteMultiChampsVM(ConstructionModeleVM constructionModeleVM)
        {
            constructionModele = constructionModeleVM;
            // Each instance asks the construction model for a manager once, here, and keeps it in
            // a readonly field.
            undoRedoManager = constructionModeleVM.CreerUndoRedoManager();
            projetData = constructionModeleVM.ProjetDataDC;
            // ToList copies the selected fields into a new list, so later selection changes on
            // SelecteurChamps do not change this list.
            destinationChamps = constructionModeleVM.SelecteurChamps.SelectedItems.ToList();
            // Labels are delegates, so the Traduction text is read each time a label is produced
            // rather than fixed here. The primary sort offers three choices.
            primarySortOptions =
            [
                new(EnumTri.Aucun, () => Traduction.rs_TriValeurNonStoquee),
                new(EnumTri.Decroissant, () => Traduction.rs_TriAlphabetiqueDecroissant),
                new(EnumTri.Croissant, () => Traduction.rs_TriAlphabetiqueCroissant),
            ];
            // The secondary sort has the same Decroissant and Croissant entries plus FixerValeur.
            // Its Aucun entry uses a different label than the primary list.
            secondarySortOptions =
            [
                new(EnumTri.Aucun, () => Traduction.rs_TriAscChargement),
                new(EnumTri.Decroissant, () => Traduction.rs_TriAlphabetiqueDecroissant),
                new(EnumTri.Croissant, () => Traduction.rs_TriAlphabetiqueCroissant),
                new(EnumTri.FixerValeur, () => Traduction.rs_TriAscReferentiel),
            ];
            nomIndexRule = new RegleNomIndexUnique(this, projetData.ObjetBinded);
            // The cast to VueModeleBase<Modele> reaches the construction model's bound object; it
            // throws InvalidCastException if the instance is not of that type.
            champVerifier = new RegleFormuleChampSourceModeleConso(this, ((VueModeleBase<Modele>)constructionModeleVM).ObjetBinded);
            actionItems =
            [
                new(EnumActionNonConforme.MiseDefaut, () => EnumActionNonConforme.MiseDefaut.GetLibelle()),
                new(EnumActionNonConforme.LigneIgnoree, () => EnumActionNonConforme.LigneIgnoree.GetLibelle()),
            ];
            qualiteSourcePlagesItems =
            [
                new(EnumQualiteSourcePlage.Source, () => EnumQualiteSourcePlage.Source.GetLibelle()),
                new(EnumQualiteSourcePlage.Datawarehouse, () => EnumQualiteSourcePlage.Datawarehouse.GetLibelle()),
            ];
            // The quality rule receives the project data, the bound object cast to Projet, the
            // bound model and the read-only client persistence from the construction model.
            qualiteRule = new RegleQualite(this, projetData, (Projet)projetData.ObjetBinded, ((VueModeleBase<Modele>)constructionModeleVM).ObjetBinded, constructionModeleVM.PersistanceMySystemClientLecture);
            agregationItems = new MyObservableCollectionSimple<NommableValeurTraduisibleVM<EnumAgregation>>();
            localisationItems = new MyObservableCollectionSimple<NommableValeurTraduisibleVM<EnumGeolocalisation>>();

            // Adds one translatable item per geolocation value through the
            // ReferentielsLocalisations property, labelled by GetLibelle.
            foreach (var value in EnumGeolocalisationHelper.GetAllEnumChamp())
            {
                ReferentielsLocalisations.Add(new NommableValeurTraduisibleVM<EnumGeolocalisation>(value, (item) => item.GetLibelle()));
            }

            paysItems = new MyObservableCollectionSimple<NommableValeurTraduisibleVM<EnumPays>>();
            foreach (var value in EnumPaysHelper.GetAllEnumChamp())
            {
                // Country items are labelled with the enum name from ToString, not with a
                // translated label as geolocation items are.
                PaysReferencesLocalisation.Add(new NommableValeurTraduisibleVM<EnumPays>(value, (item) => item.ToString()));
            }

            champItems = new MyObservableCollectionSimple<NommableChampVM>();
            // The information rule is given GetChampsLabel as a delegate, so it builds its text
            // from that method when needed.
            informationRule = new(this, GetChampsLabel);
            databaseInformationRule = new(() => Traduction.rs_AideDatabaseName);
            // The selector must exist before the next statement, because every
            // ItemListeSelectableVM is handed this selector instance.
            SelecteurTypeChamp = new SelecteurUnique<ItemListeSelectableVM<EnumTypeComposeChampVM>>(string.Empty);
            // Builds one item for each value returned by EnumHelper.GetValeurs. Each label is the
            // enum name, a colon and a space, then the text from
            // TypeComposeChampVMHelper.GetLibelle, for example "X: its label" for a value named X.
            selectableTypeChamps = [.. from items in EnumHelper.GetValeurs<EnumTypeComposeChampVM>()
                                 select new ItemListeSelectableVM<EnumTypeComposeChampVM>(items, () => $"{items}: {MyKernel.RUI.VueModele.Helper.TypeComposeChampVMHelper.GetLibelle(items)}", SelecteurTypeChamp)];

            // Subscribing last means OnTypeSelectionChanged is not hooked up while the selector
            // and its items are being created.
            SelecteurTypeChamp.SelectionChanged += OnTypeSelectionChanged;
        }
    }
}
