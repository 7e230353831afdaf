/*
 * Wraps one report field model (ObjetBinded, a ChampReport) for UI binding inside its owning
 * ReportVM. It exposes the field's name, formula, type, aggregation, display mask, sort,
 * visibility, activation, totals and chart settings. Most user edits go through an "UndoRedo"
 * property whose setter wraps a private Set method in ChangerPropriete or a composite action, and
 * hands it to the shared UndoRedoManager, which runs it and records it. After each change the code
 * raises PropertyChanged using static member-name strings and re-verifies the field's own rules,
 * the rules of the fields the report reports as used, and report-level rules. The constructor
 * stores the report first, then builds these rules, because the aggregation, sort and rule setup
 * all read Report.
 */
using MyBuilder.RUI.VueModele.Regles;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using GalroVik.FW.Helper;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Ribbon;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyTranslation.FW.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    [DebuggerDisplay("Nom = {Nom}")]
    public sealed partial class ChampReportVM : SelectedBaseVM<ChampReport>, IProprieteChampCalculedVM<ChampReport>
        , IChampCalculeModele, IRecherchable, IElementObsoleteRemplacable
    {
        /// <summary>
        /// Every "UndoRedo" setter sends its action here through AjouterEtDo, so the change is
        /// applied and recorded in one step.
        /// </summary>
        private readonly UndoRedoManager undoRedoManager;
        /// <summary>
        /// Read once from the report's bound object in the constructor; passed to
        /// MoteurTraductionChampFormule whenever formula text is converted between field
        /// identifiers and field names.
        /// </summary>
        private readonly Projet projet;

        /// <summary>
        /// Order matters here: report must be assigned before BuildFormuleValide and the rules,
        /// because they read Report. Fonction must be set before InitialiserAgregations, which
        /// reads it. Setting Fonction also runs ReinitialiserFonction, and that can change TypeTri
        /// and the aggregation before any rule exists. InitialiserTriVM therefore runs while
        /// regleChampUtilise is still null, which is why it calls that rule with ?.
        /// </summary>
        public ChampReportVM(ChampReport champ, EnumFonction fonction, UndoRedoManager undoRedoManager, MyObservableChampReportCollection listeOwner, ISelecteur selecteur, bool isClone, ReportVM report)
            : base(champ, selecteur)
        {
            this.undoRedoManager = undoRedoManager;
            projet = report.ObjetBinded.GetProjet();
            this.report = report;
            // Built before the other rules, because GetRegleFormule returns this field and the
            // formula-related setters verify it.
            regleFormuleValide = BuildFormuleValide();
            if (GetRegleFormule() != null)
            {
                Regles.Add(GetRegleFormule());
            }
            Fonction = fonction;
            InitialiserTriVM();
            InitialiserAgregations();

            // Rules added to Regles are run by VerifierRegles. Only some of them are verified at
            // once here. The others keep their initial state until a later Verifier call.
            regleChamp = new UniqueNameRule();
            Regles.Add(GetRegleChamp());
            var regleAvertissement = new ChampReportWarningRule(ObjetBinded);
            Regles.Add(regleAvertissement);
            regleAlerteValide = new AlerteValideChampReport(ObjetBinded);
            Regles.Add(regleAlerteValide);
            regleFormuleUtilisee = new CalculatedFieldRule(Report.ObjetBinded, ObjetBinded, Report?.SelectedComplementModeleVM?.ObjetBinded?.Modele as Modele);
            Regles.Add(GetRegleFormuleUtilisee());
            // Receives the BuildFormuleExecution method itself, not its result, so the rule can
            // generate the formula when it checks instead of at construction time.
            regleZoneChampExiste = new RegleZoneChampExiste(BuildFormuleExecution, Report.BuilderDC.ElementsTableur, false);
            Regles.Add(GetRegleZoneChampExiste());
            regleChampUtilise = new TriZoneExistsRule(this, Report.BuilderDC.ElementsTableur);
            GetRegleChampUtilise().Verifier();
            Regles.Add(GetRegleChampUtilise());
            // RegleLambda wraps ValiderTypeLocalisation and reports a failure with the error icon.
            // It is verified right away so the error shows as soon as the field appears in a map
            // report's rows.
            var regleTypeLocalisation = new RegleLambda(ValiderTypeLocalisation, EnumRegleIcone.Erreur);
            regleTypeLocalisation.Verifier();
            Regles.Add(regleTypeLocalisation);
            // Neither the localisation data-quality rule nor the name rule is added to Regles or
            // Avertissements. They are exposed as properties, and RegleNomChampValide is verified
            // in Renommer, where it reads the pending name through GetNomEnCoursRenommage.
            regleQualiteDonneesLocalisation = new RegleQualiteDonneesLocalisation(ObjetBinded, Report);
            regleUtiliseChampObsolete = new MyKernel.RUI.VueModele.Regle.RegleUtiliseChampObsolete(ObjetBinded, this, undoRedoManager, true);
            RegleUtiliseChampObsolete.Verifier();
            // The obsolete-field rule goes into Avertissements, not Regles. VerifierRegles checks
            // both lists.
            Avertissements.Add(RegleUtiliseChampObsolete);
            regleNomChampValide = new RegleNomChampValide(GetNomEnCoursRenommage);

            // A new field placed in an owner list gets a name from NomHelper.NouveauNom, computed
            // from that list and the current name. When that name differs, IsInEdition turns on so
            // the field opens in rename mode. Clones and fields without a list keep their name.
            if (!isClone && listeOwner != null)
            {
                string nouveauNom = NomHelper.NouveauNom<ChampReportVM>(listeOwner, Nom, false, false, 1);
                if (nouveauNom != Nom)
                {
                    Nom = nouveauNom;
                    IsInEdition = true;
                }
            }
            // Uses exact string equality, so a field renamed away from its source field's name
            // gets IsNomOrigine = false. Fields without a source field leave the flag untouched.
            if (ObjetBinded.ChampSource != null)
            {
                ObjetBinded.IsNomOrigine = ObjetBinded.ChampSource.Nom == ObjetBinded.Nom;
            }
            // Offers every EnumRupture value, labelled through GetLibelle. The Disposition getter
            // picks the entry matching the model's Rupture.
            listeDisposition = new MyObservableNommableValeurCollection<EnumRupture>(EnumHelper.GetValeurs<EnumRupture>().ToList(), x => x.GetLibelle(), null);
            // Fills the decimal and currency choice lists for the mask the field has at
            // construction.
            UpdateMasqueListes(ObjetBinded.Masque);
        }

        public ReportVM Report
        {
            get
            {
                return report;
            }
        }

        private readonly ReportVM report;

        /// <summary>
        /// A report field is never a model-level calculated field, so this is always false.
        /// </summary>
        public bool IsChampCalculedModele
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The report tells which of its lists holds this field. Many members compare the result by
        /// reference with a specific list, such as ListeChampsColonnes, to learn which zone the
        /// field sits in.
        /// </summary>
        internal MyObservableChampReportCollection GetListeChamps()
        {
            return Report.GetListeChamps(ObjetBinded);
        }

        public bool IsPage
        {
            get
            {
                return Report.IsPage;
            }
        }

        public string Identifiant
        {
            get
            {
                return ObjetBinded.Identifiant;
            }
        }

        /// <summary>
        /// The member name is resolved once from an expression and passed to OnPropertyChanged.
        /// Renaming the property then keeps the notification string in step.
        /// </summary>
        private static readonly string NomEnCoursRenommageName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.NomEnCoursRenommage);
        private string nomEnCoursRenommage;

        /// <summary>
        /// The getter falls back to Nom when the pending value is null, empty or whitespace.
        /// Renommer sets it to string.Empty, so for a field named "Total" the next read returns
        /// "Total" again.
        /// </summary>
        public string NomEnCoursRenommage
        {
            get
            {
                if (string.IsNullOrWhiteSpace(nomEnCoursRenommage))
                {
                    nomEnCoursRenommage = Nom;
                }
                return nomEnCoursRenommage;
            }
            set
            {
                if (nomEnCoursRenommage != value)
                {
                    nomEnCoursRenommage = value;
                    OnPropertyChanged(NomEnCoursRenommageName);
                }
            }
        }

        private static readonly string IsInEditionName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsInEdition);
        private bool isInEdition;

        public bool IsInEdition
        {
            get
            {
                return isInEdition;
            }
            set
            {
                if (isInEdition != value)
                {
                    isInEdition = value;
                    OnPropertyChanged(IsInEditionName);
                }
            }
        }

        private static readonly string IsTransformedName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsTransformed);
        /// <summary>
        /// Computed on every read from the field's calculation state for model execution.
        /// MettreAJourTexteFormuleAvecNomChamp raises its notification after formula changes.
        /// </summary>
        public bool IsTransformed
        {
            get
            {
                return GestionnaireElementSourceChampHelper.IsChampCalculed(ObjetBinded, EnumTypeExecution.Modele);
            }
        }

        private static readonly string AgregationUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.AgregationUndoRedo);
        private static readonly string AgregationsPossiblesName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.AgregationsPossibles);

        /// <summary>
        /// Returns early when the value is unchanged. Whether the current mask equals the default
        /// mask is measured before Agregation is assigned, so it compares against the default for
        /// the old aggregated type. Only a mask still at that old default is replaced with the
        /// default for the new type, computed from the new aggregation and the field's base type. A
        /// mask the user chose stays as it is.
        /// </summary>
        public void SetAgregation(EnumAgregation value)
        {
            if (ObjetBinded.Agregation == value)
            {
                return;
            }
            var fonction = FabriqueMasqueAffichage.ParDefaut(ObjetBinded.TypeAvecAgregation);
            bool isMasqueDefaut = Equals(ObjetBinded.Masque, fonction);
            ObjetBinded.Agregation = value;
            OnPropertyChanged(AgregationUndoRedoName);
            OnPropertyChanged(TypeAvecAgregationName);
            OnPropertyChanged(IsSousTotalAutoriseName);
            OnPropertyChanged(IsChampNonAgregedName);

            if (isMasqueDefaut)
            {
                var maNo = Champ.StaticTypeAvecAgregation(value, TypeComposeChampVMHelper.ConvertTypeToBI(Type));
                SetMasque(FabriqueMasqueAffichage.ParDefaut(maNo));
            }
        }

        /// <summary>
        /// The getter returns the entry of AgregationsPossibles matching the model value, or null
        /// when that value is not offered. The setter ignores null. Otherwise it records old and
        /// new values, so undo calls SetAgregation again with the old one.
        /// </summary>
        public NommableValeurTraduisibleVM<EnumAgregation> AgregationUndoRedo
        {
            get
            {
                return GetAgregationVM(ObjetBinded.Agregation);
            }
            set
            {
                if (value != null)
                {
                    var undo = new ChangerPropriete<ChampReportVM, EnumAgregation>(this, (x, y) => x.SetAgregation(y), ObjetBinded.Agregation, value.Valeur, string.Format(Traduction.rs_ModificationAgregation, Nom), false);
                    undoRedoManager.AjouterEtDo(undo);
                }
            }
        }

        /// <summary>
        /// "No aggregation" is offered only when the function accepts it and the field's generated
        /// formula does not use an SQL aggregate. If formula generation fails, the function's
        /// answer is kept. The offered list is rebuilt first, because GetAgregationVM searches it.
        /// A current aggregation missing from the new list is replaced by
        /// ChampReportHelper.GetAgregation through SetAgregation.
        /// </summary>
        internal void InitialiserAgregations()
        {
            var hasAgregationAucune = Fonction.IsAccepteAgregationAucune();
            if (hasAgregationAucune)
            {
                var formuleResult = ObjetBinded.GenererFormule(false);
                if (formuleResult.IsOperationReussie && formuleResult.Retour.FormuleTelbeZa.IsUtiliseFormuleSQLAgrege())
                {
                    hasAgregationAucune = false;
                }
            }

            AgregationsPossibles = AgregationVMHelper.AgregationsPossibles(Qualification, TypeComposeChampVMHelper.ConvertTypeToBI(Type), hasAgregationAucune, false, false, Report.IsWaterfall);
            if (GetAgregationVM(ObjetBinded.Agregation) == null)
            {
                SetAgregation(ChampReportHelper.GetAgregation(Fonction, Qualification, TypeComposeChampVMHelper.ConvertTypeToBI(Type), ObjetBinded.Agregation));
            }
        }

        private ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> agregationsPossibles;
        public ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> AgregationsPossibles
        {
            get
            {
                return agregationsPossibles;
            }
            private set
            {
                agregationsPossibles = value;
                OnPropertyChanged(AgregationsPossiblesName);
            }
        }

        public MasqueAffichage Masque
        {
            get
            {
                return ObjetBinded.Masque;
            }
            set
            {
                SetMasque(value);
            }
        }

        /// <summary>
        /// Every mask change ends here. The mask first goes through RetrouverMasqueSiPersonnalised
        /// for the field's BI type, and only the Masque notification is raised. The category,
        /// decimal and currency properties raise their own notifications from their Set methods.
        /// </summary>
        public void SetMasque(MasqueAffichage masque)
        {
            ObjetBinded.Masque = ConversionMasqueAffichageHelper.RetrouverMasqueSiPersonnalised(masque, TypeComposeChampVMHelper.ConvertTypeToBI(Type));
            OnPropertyChanged(nameof(Masque));
        }
        private static readonly string CategorieMasqueUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.CategorieMasqueUndoRedo);
        private static readonly string DecimaleMasqueUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.DecimaleMasqueUndoRedo);
        private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> decimaleMasques = new MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>>();
        private static readonly string DeviseMasqueUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.DeviseMasqueUndoRedo);
        private readonly MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> deviseMasques = new MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>>();

        /// <summary>
        /// The category is derived from the mask for the current product. Both lists are cleared
        /// and refilled for that category. Each entry is labelled by GetStringValue, falling back
        /// to the enum member's name.
        /// </summary>
        private void UpdateMasqueListes(MasqueAffichage masque)
        {
            var masqueCategorie = ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(masque, EditeurRUI.Produit);
            DecimaleMasques.Clear();
            DecimaleMasques.AddRange(ConversionMasqueAffichageHelper.GetMasqueDecimales(masqueCategorie)
                .Select(x => new NommableValeurVM<EnumMasqueDecimale>(x, d => d.GetStringValue(valeurParDefaut: d.ToString()))));
            DeviseMasques.Clear();
            DeviseMasques.AddRange(ConversionMasqueAffichageHelper.GetMasqueDevises(masqueCategorie)
                .Select(x => new NommableValeurVM<EnumMasqueDevise>(x, d => d.GetStringValue(valeurParDefaut: d.ToString()))));
        }

        /// <summary>
        /// Builds a full mask from a category plus optional decimal and currency parts. Either part
        /// may be null, and the last argument is always null here.
        /// </summary>
        private void SetMasqueFromParts(EnumMasqueCategorie categorie, EnumMasqueDecimale? decimale, EnumMasqueDevise? devise)
        {
            SetMasque(ConversionMasqueAffichageHelper.GetMasqueCorrespondant(categorie, decimale, devise, null));
        }

        /// <summary>
        /// Categories come from the shared CollectionProprieteChamp, not from this instance. The
        /// result is null when no category matches the current mask.
        /// </summary>
        private NommableValeurVM<EnumMasqueCategorie> GetCategorieMasque()
        {
            return CollectionProprieteChamp.CategoriesMasquesAffichage
                .FirstOrDefault(IsCategorieMasqueCourante);
        }

        /// <summary>
        /// Only the category changes. The current decimal and currency parts are read back from the
        /// mask's TypeMasque and kept. The notification is raised even for null, so the UI re-reads
        /// the current value.
        /// </summary>
        private void SetCategorieMasque(NommableValeurVM<EnumMasqueCategorie> categorie)
        {
            if (categorie != null)
            {
                SetMasqueFromParts(categorie.Valeur, ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(ObjetBinded.Masque.TypeMasque),
                    ConversionMasqueAffichageHelper.ToEnumMasqueDevise(ObjetBinded.Masque.TypeMasque));
            }
            OnPropertyChanged(CategorieMasqueUndoRedoName);
        }

        public NommableValeurVM<EnumMasqueCategorie> CategorieMasqueUndoRedo
        {
            get
            {
                return GetCategorieMasque();
            }
            set
            {
                // Null is ignored before any undo entry is created. The decimal, currency and
                // custom-mask setters below record even a null value, and their Set methods then
                // only raise the notification.
                if (value == null)
                {
                    return;
                }
                var undo = new ChangerPropriete<ChampReportVM, NommableValeurVM<EnumMasqueCategorie>>(this, (x, y) => x.SetCategorieMasque(y), GetCategorieMasque(), value, string.Format(Traduction.rs_ModificationDuMasqueAffichageChamp, Nom), false);
                undoRedoManager.AjouterEtDo(undo);
            }
        }

        public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDecimale>> DecimaleMasques
        {
            get
            {
                return decimaleMasques;
            }
        }

        private NommableValeurVM<EnumMasqueDecimale> GetDecimaleMasque()
        {
            return DecimaleMasques.FirstOrDefault(IsDecimaleMasqueCourante);
        }

        /// <summary>
        /// Keeps the current category and currency and swaps only the decimal part.
        /// </summary>
        private void SetDecimaleMasque(NommableValeurVM<EnumMasqueDecimale> decimale)
        {
            if (decimale != null)
            {
                SetMasqueFromParts(ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(ObjetBinded.Masque, EditeurRUI.Produit),
                    decimale.Valeur, ConversionMasqueAffichageHelper.ToEnumMasqueDevise(ObjetBinded.Masque.TypeMasque));
            }
            OnPropertyChanged(DecimaleMasqueUndoRedoName);
        }

        public NommableValeurVM<EnumMasqueDecimale> DecimaleMasqueUndoRedo
        {
            get
            {
                return GetDecimaleMasque();
            }
            set
            {
                var undo = new ChangerPropriete<ChampReportVM, NommableValeurVM<EnumMasqueDecimale>>(this, (x, y) => x.SetDecimaleMasque(y), GetDecimaleMasque(), value, string.Format(Traduction.rs_ModificationDuMasqueAffichageChamp, Nom), false);
                undoRedoManager.AjouterEtDo(undo);
            }
        }

        public MyObservableCollectionSimple<NommableValeurVM<EnumMasqueDevise>> DeviseMasques
        {
            get
            {
                return deviseMasques;
            }
        }

        private NommableValeurVM<EnumMasqueDevise> GetDeviseMasque()
        {
            return DeviseMasques.FirstOrDefault(IsDeviseMasqueCourante);
        }

        /// <summary>
        /// Keeps the current category and decimal part and swaps only the currency.
        /// </summary>
        private void SetDeviseMasque(NommableValeurVM<EnumMasqueDevise> devise)
        {
            if (devise != null)
            {
                SetMasqueFromParts(ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(ObjetBinded.Masque, EditeurRUI.Produit),
                    ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(ObjetBinded.Masque.TypeMasque), devise.Valeur);
            }
            OnPropertyChanged(DeviseMasqueUndoRedoName);
        }

        public NommableValeurVM<EnumMasqueDevise> DeviseMasqueUndoRedo
        {
            get
            {
                return GetDeviseMasque();
            }
            set
            {
                var undo = new ChangerPropriete<ChampReportVM, NommableValeurVM<EnumMasqueDevise>>(this, (x, y) => x.SetDeviseMasque(y), GetDeviseMasque(), value, string.Format(Traduction.rs_ModificationDuMasqueAffichageChamp, Nom), false);
                undoRedoManager.AjouterEtDo(undo);
            }
        }

        private static readonly string IsMasquePersonnalisedVisibleName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsMasquePersonnalisedVisible);
        /// <summary>
        /// False when the current mask matches no category. True only for the Personnalised
        /// category.
        /// </summary>
        public bool IsMasquePersonnalisedVisible
        {
            get
            {
                var x = GetCategorieMasque();
                if (x == null)
                {
                    return false;
                }
                return x.Valeur == EnumMasqueCategorie.Personnalised;
            }
        }

        private static readonly string MasquePersonnalisedUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.MasquePersonnalisedUndoRedo);
        /// <summary>
        /// Custom masks are matched on MasqueNatif, so any custom mask with the same native pattern
        /// counts as current.
        /// </summary>
        private MasqueAffichageReadOnlyVM GetMasquePersonnalise()
        {
            return CollectionProprieteChamp.MasquesAffichagePersonnalised.FirstOrDefault(IsMasquePersonnaliseCourant);
        }

        private void SetMasquePersonnalise(MasqueAffichageReadOnlyVM masque)
        {
            if (masque != null)
            {
                SetMasque(masque.ObjetBinded);
            }
            OnPropertyChanged(MasquePersonnalisedUndoRedoName);
        }

        public MasqueAffichageReadOnlyVM MasquePersonnalisedUndoRedo
        {
            get
            {
                return GetMasquePersonnalise();
            }
            set
            {
                var undo = new ChangerPropriete<ChampReportVM, MasqueAffichageReadOnlyVM>(this, (x, y) => x.SetMasquePersonnalise(y), GetMasquePersonnalise(), value, string.Format(Traduction.rs_ModificationDuMasqueAffichageChamp, Nom), false);
                undoRedoManager.AjouterEtDo(undo);
            }
        }

        private static readonly string LibelleBoutonMasqueName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.LibelleBoutonMasque);
        public string LibelleBoutonMasque
        {
            get
            {
                return BuildLibelleBoutonMasque();
            }
        }

        /// <summary>
        /// Joins the category name with the parts in brackets. A category "C" with decimal "D" and
        /// no currency or custom mask gives "C (D)". With only a category the result is "C". With
        /// no category but a decimal it is " (D)", with a leading space.
        /// </summary>
        private string BuildLibelleBoutonMasque()
        {
            string retour = string.Empty;
            if (GetCategorieMasque() != null)
            {
                retour = GetCategorieMasque().Nom;
            }
            if (GetDecimaleMasque() != null || GetDeviseMasque() != null || GetMasquePersonnalise() != null)
            {
                var masque = new List<string>();
                if (GetDecimaleMasque() != null)
                {
                    masque.Add(GetDecimaleMasque().Nom);
                }
                if (GetDeviseMasque() != null)
                {
                    masque.Add(GetDeviseMasque().Nom);
                }
                if (GetMasquePersonnalise() != null)
                {
                    masque.Add(GetMasquePersonnalise().Affichage);
                }
                retour += $" ({string.Join(",", masque)})";
            }
            return retour;
        }

        private static readonly string TypeName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.Type);
        /// <summary>
        /// The getter combines the model type with ReferentielLocalisation. The setter converts
        /// back from the VM type alone and writes only ObjetBinded.Type. It compares against the
        /// converted current value so no notification fires when nothing changes.
        /// </summary>
        public EnumTypeComposeChampVM Type
        {
            get
            {
                return TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.Type, ObjetBinded.ReferentielLocalisation);
            }
            set
            {
                if (value != Type)
                {
                    ObjetBinded.Type = TypeComposeChampVMHelper.ConvertTypeToBI(value);
                    OnPropertyChanged(TypeName);
                }
            }
        }

        private static readonly string TypeAvecAgregationName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.TypeAvecAgregation);
        public EnumTypeComposeChampVM TypeAvecAgregation
        {
            get
            {
                return TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.TypeAvecAgregation, ObjetBinded.ReferentielLocalisation);
            }
        }

        public string TexteFormuleAvecIdentifiant
        {
            get
            {
                return ObjetBinded.TexteFormule.TexteOrigine;
            }
        }

        private static readonly string TexteFormuleAvecNomChampName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.TexteFormuleAvecNomChamp);
        /// <summary>
        /// This getter has a side effect. If the formula's stored language differs from the project
        /// manager's effective formula language, the stored formula is translated in place first.
        /// It then converts identifiers to field names for display. The manager must be a
        /// ManagerProjetClient for the cast to succeed.
        /// </summary>
        public string TexteFormuleAvecNomChamp
        {
            get
            {
                var langueFormule = ((ManagerProjetClient)Report.GetManagerProjetBuilder()).GetLangueEffectivePourFormule();
                if (langueFormule != ObjetBinded.TexteFormule.Langue)
                {
                    ObjetBinded.TexteFormule.SetLangueEtTraduire(langueFormule);
                }
                return MoteurTraductionChampFormule.TraduireIdentifiantEtNom(ObjetBinded.TexteFormule, new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), EnumSensTraductionChamp.IdentifiantVersNom, projet);
            }
        }

        public void MettreAJourTexteFormuleAvecNomChamp()
        {
            OnPropertyChanged(TexteFormuleAvecNomChampName);
            OnPropertyChanged(IsTransformedName);
        }

        /// <summary>
        /// The text arrives with field names and is converted to identifiers before storage. The
        /// cached value for this field's identifier is then dropped, so stale results are not
        /// reused. The formula rule is re-verified, plus the formula-used and obsolete-field rules
        /// of every field the report reports as used, and then the report's rules.
        /// </summary>
        public void SetFormuleAvecNomChamp(string formule, EnumLangue langue)
        {
            var texteFormuleAvecIdentifiant = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(formule, langue), new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), EnumSensTraductionChamp.NomVersIdentifiant, projet);
            ObjetBinded.SetTexteFormule(texteFormuleAvecIdentifiant, langue);
            MettreAJourTexteFormuleAvecNomChamp();
            MemoryCacheValeurChampHelper.Singleton.Supprimer(new CleMemoryCacheValeurChamp(Identifiant));
            GetRegleFormule()?.Verifier();
            foreach (var item in Report.GetChampsUtilised())
            {
                item.GetRegleFormuleUtilisee()?.Verifier();
                item.RegleUtiliseChampObsolete.Verifier();
            }
            Report.GetReportKwRules().Verifier();
            Report.RegleVM.Verifier();
            OnPropertyChanged(TexteFormuleAvecNomChampName);
        }

        /// <summary>
        /// The text already holds identifiers, so it is stored without translation. Unlike the
        /// name-based variant, this path neither clears the value cache nor re-verifies the used
        /// fields' obsolete-field rules.
        /// </summary>
        public void SetFormuleAvecIdentifiant(string formule, EnumLangue langue)
        {
            ObjetBinded.SetTexteFormule(formule, langue);
            MettreAJourTexteFormuleAvecNomChamp();
            GetRegleFormule()?.Verifier();
            foreach (var item in Report.GetChampsUtilised())
            {
                item.GetRegleFormuleUtilisee()?.Verifier();
            }
            Report.GetReportKwRules().Verifier();
            Report.RegleVM.Verifier();
            OnPropertyChanged(TexteFormuleAvecNomChampName);
        }

        public EnumLangue Langue
        {
            get
            {
                return ObjetBinded.TexteFormule.Langue;
            }
            // Changing the language retranslates the stored formula. Rules that depend on formula
            // text are then checked again, in the same order as the formula setters.
            internal set
            {
                ObjetBinded.TexteFormule.SetLangueEtTraduire(value);
                GetRegleFormule()?.Verifier();
                foreach (var item in Report.GetChampsUtilised())
                {
                    item.GetRegleFormuleUtilisee()?.Verifier();
                }
                Report.GetReportKwRules().Verifier();
                Report.RegleVM.Verifier();
                OnPropertyChanged(TexteFormuleAvecNomChampName);
            }
        }

        private static readonly string IndexTriName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IndexTri);
        public int IndexTri
        {
            get
            {
                return ObjetBinded.IndexTri;
            }
            internal set
            {
                ObjetBinded.IndexTri = value;
                OnPropertyChanged(IndexTriName);
            }
        }

        /// <summary>
        /// The translations are stored first. If the report has no current project language
        /// identifier, the given name is used as is. Otherwise the name is kept as
        /// NomAvantTraduction, and the displayed name is the translation for that identifier, with
        /// the given name as fallback when GetTraduction finds none.
        /// </summary>
        public void MetreAJourNomEtTraductions(string nom, Dictionary<string, string> traductions)
        {
            ObjetBinded.SetTraductions(traductions);
            string identifiant = Report.ObjetBinded.IdentifiantLangueProjetEnCours;
            string nomEffectif;
            if (string.IsNullOrEmpty(identifiant))
            {
                nomEffectif = nom;
            }
            else
            {
                ObjetBinded.NomAvantTraduction = nom;
                nomEffectif = ObjetBinded.GetTraduction(identifiant, Report.ObjetBinded.GetInternationalisationProjet(), nom);
            }
            ChangerNom(nomEffectif);
        }

        public static readonly string NomName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.Nom);
        public string Nom
        {
            get
            {
                return ObjetBinded.Nom;
            }
            // For a field that has a NomAvantTraduction, a new name is also stored as the
            // translation for the report's current language, so the edit is kept for that
            // language.
            set
            {
                if (value != ObjetBinded.Nom)
                {
                    if (!string.IsNullOrEmpty(ObjetBinded.NomAvantTraduction))
                    {
                        string identifiant = Report.ObjetBinded.IdentifiantLangueProjetEnCours;
                        ObjetBinded.SetTraduction(identifiant, value);
                    }
                    ChangerNom(value);
                }
            }
        }

        public string Description
		{
			get
			{
                // Null when the field has no source field.
                return ObjetBinded.ChampSource?.Description;
            }
		}

        private static readonly string FonctionName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.Fonction);
        public EnumFonction Fonction
        {
            get
            {
                return ObjetBinded.Fonction;
            }
            // There is no equality check, so assigning the same function still re-runs
            // ReinitialiserFonction. That can reset aggregation and sort.
            set
            {
                ObjetBinded.Fonction = value;
                ReinitialiserFonction();
                OnPropertyChanged(FonctionName);
            }
        }

        private static readonly string QualificationName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.Qualification);
        public EnumQualification Qualification
        {
            get
            {
                return ObjetBinded.Qualification;
            }
            // A real change resets the function-dependent aggregation and sort through
            // ReinitialiserFonction. It then re-verifies the formula-used rule of every field the
            // report reports as used.
            set
            {
                if (ObjetBinded.Qualification != value)
                {
                    if (value != ObjetBinded.Qualification)
                    {
                        ObjetBinded.Qualification = value;
                        OnPropertyChanged(QualificationName);
                    }
                    ReinitialiserFonction();
                    foreach (var item in Report.GetChampsUtilised())
                    {
                        item.GetRegleFormuleUtilisee()?.Verifier();
                    }
                }
            }
        }

        private static readonly string TriVMName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.TriVM);
        private ITriVM triVM;
        /// <summary>
        /// Built lazily when first read before any initialisation. InitialiserTriVM replaces it
        /// whenever the sort kind changes.
        /// </summary>
        public ITriVM TriVM
        {
            get
            {
                if (triVM == null)
                {
                    InitialiserTriVM();
                }
                return triVM;
            }
        }

        /// <summary>
        /// Renumbers sort positions in this field's list, and does nothing when the report returns
        /// no list. The sorted fields are captured before this field's index changes. If the field
        /// is unsorted it gets 0, otherwise max+1 (or 1 when none are sorted). Example: A=2, B=5
        /// and this field newly sorted with 0 gives this=6, then the renumbering in order gives
        /// A=1, B=2, this=3. Clearing this field's sort instead gives A=1, B=2.
        /// </summary>
        internal void TrierChamps()
        {
            if (GetListeChamps() != null)
            {
                var objetsTries = GetListeChamps().Where(x => x.TypeTri != EnumTri.Aucun).ToList();
                if (TypeTri == EnumTri.Aucun)
                {
                    IndexTri = 0;
                }
                else if (objetsTries.Any())
                {
                    IndexTri = objetsTries.Max(x => x.IndexTri) + 1;
                }
                else
                {
                    IndexTri = 1;
                }
                foreach (var itemIndex in objetsTries.OrderBy(x => x.IndexTri).EnumererAvecIndex(0))
                {
                    // Positions come from the index EnumererAvecIndex counts from the 0 passed in,
                    // plus one, so numbering starts at 1 with no gaps.
                    itemIndex.Element.IndexTri = itemIndex.Index + 1;
                }
                Report.VerifierTypeReport();
            }
        }

        private static readonly string TypeTriName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.TypeTri);
        public EnumTri TypeTri
        {
            get
            {
                return ObjetBinded.Tri.TypeTri;
            }
            set
            {
                // Only a Fusion field switching between no sort and some sort triggers
                // renumbering. A switch between two sort kinds keeps the positions. The model's
                // Tri object is replaced by whatever InstancierTri returns for the new kind, and
                // the TriVM is rebuilt around it.
                bool hasReload = false;
                if (EnumFonction.Fusion == Fonction)
                {
                    if (ObjetBinded.Tri.TypeTri == EnumTri.Aucun && value != EnumTri.Aucun)
                    {
                        hasReload = true;
                    }
                    else if (ObjetBinded.Tri.TypeTri != EnumTri.Aucun && value == EnumTri.Aucun)
                    {
                        hasReload = true;
                    }
                }
                ObjetBinded.Tri = ObjetBinded.InstancierTri(value);
                InitialiserTriVM();
                if (hasReload)
                {
                    TrierChamps();
                }
                OnPropertyChanged(TriVMName);
                OnPropertyChanged(TypeTriName);
                OnPropertyChanged(TriToolTipName);
            }
        }

        private static readonly string TriToolTipName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.TriToolTip);
        /// <summary>
        /// Casts the model's Tri to the concrete class for its TypeTri. A kind not listed leaves
        /// the previous triVM in place. The rule call uses ?. because this method runs during
        /// construction, before regleChampUtilise is assigned.
        /// </summary>
        internal void InitialiserTriVM()
        {
            switch (ObjetBinded.Tri.TypeTri)
            {
                case EnumTri.Aucun:
                    triVM = new AucunTriVM((TriAucun)ObjetBinded.Tri);
                    break;

                case EnumTri.Croissant:
                case EnumTri.Decroissant:
                    triVM = new AlphaNumericSortVM((TriAlphaNumerique)ObjetBinded.Tri);
                    break;

                case EnumTri.Indicateur:
                    triVM = new SortIndicateurVM((TriSurIndicateur)ObjetBinded.Tri);
                    break;

                case EnumTri.FixerValeur:
                    triVM = new TriFixerVM((TriFixer)ObjetBinded.Tri);
                    break;

                case EnumTri.FixerZone:
                    triVM = new TriFixerZoneVM((TriFixerZone)ObjetBinded.Tri);
                    break;
            }
            OnPropertyChanged(TriVMName);
            OnPropertyChanged(TypeTriName);
            GetRegleChampUtilise()?.Verifier();
        }

        /// <summary>
        /// Plain sort kinds use their label. An indicator sort uses a generic text when it has no
        /// indicator, otherwise the direction of its first indicator. The cast relies on
        /// InitialiserTriVM having built a SortIndicateurVM for that kind. Any other kind throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string TriToolTip
        {
            get
            {
                switch (TypeTri)
                {
                    case EnumTri.Aucun:
                    case EnumTri.Croissant:
                    case EnumTri.Decroissant:
                    case EnumTri.FixerValeur:
                    case EnumTri.FixerZone:
                        return TypeTri.GetLibelle(false);

                    case EnumTri.Indicateur:
                        var triSurIndicateur = (SortIndicateurVM)TriVM;
                        if (!triSurIndicateur.ObjetBinded.Indicateurs.Any())
                        {
                            return Traduction.rs_SurIndicateur;
                        }
                        if (triSurIndicateur.ObjetBinded.Indicateurs.First().IsTriCroissant)
                        {
                            return Traduction.rs_CroissantSurIndicateur;
                        }
                        return Traduction.rs_DecroissantSurIndicateur;
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        internal void NotifierTotalUtilise()
        {
            OnPropertyChanged(TriToolTipName);
        }

        private static readonly string DescriptionSousTotalName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.DescriptionSousTotal);
        private string descriptionSousTotal;

        public string DescriptionSousTotal
        {
            get
            {
                return descriptionSousTotal;
            }
            internal set
            {
                descriptionSousTotal = value;
                OnPropertyChanged(DescriptionSousTotalName);
            }
        }

        private static readonly string IsChampVisibleUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsChampVisibleUndoRedo);
        public bool IsChampVisible
        {
            get
            {
                return ObjetBinded.IsVisible;
            }
            // Acts only on a real change. It re-verifies the report and refreshes the condition
            // and map center properties. It notifies IsChampVisibleUndoRedo, which is the name the
            // UI binds to.
            internal set
            {
                if (value != ObjetBinded.IsVisible)
                {
                    ObjetBinded.IsVisible = value;
                    Report.VerifierReport();
                    Report.MettreAJourProprietesConditionCenter();
                    Report.MettreAJourProprietesCarteCenter();
                    OnPropertyChanged(IsChampVisibleUndoRedoName);
                }
            }
        }

        public bool IsChampVisibleUndoRedo
        {
            get
            {
                return IsChampVisible;
            }
            // Builds one composite so a single undo restores everything. Hiding also turns plan
            // mode off. Showing the field in one of the listed chart or zone configurations first
            // hides every visible field of a target list, one sub-action each. The first matching
            // flag picks that list, and the default is ListeChampsColonnes. For example, when the
            // report runs with a chart or KPI, all visible fields of ListeChampsCellules are
            // hidden, whatever list holds this field.
            set
            {
                var undoRedoComposite = new ChampVisibilityUndoAction(Report, this, value);
                if (!value)
                {
                    undoRedoComposite.AddSousAction(new ChangerPropriete<ChampReportVM, bool>(this, (x, y) => x.SetIsModePlan(y), IsModePlan(), false, string.Empty, false));
                }

                bool isValeurRuptureVD = Report.IsExecuterAvecGraphe() || Report.IsExecuterAvecKpi();
                bool isTableauCroise = Report.IsExecuterAvecGrapheTypeGraphiqueCenter() && ReferenceEquals(GetListeChamps(), Report.ListeChampsColonnes);
                bool isCarteSurLieu = Report.IsExecuterAvecGrapheTypeSecteurAnneau() && ReferenceEquals(GetListeChamps(), Report.ListeChampsIndicateurs);
                bool isSelecteur = Report.IsExecuterAvecGrapheConditionCenter() && ReferenceEquals(GetListeChamps(), Report.ListeChampsListeDeroulante);
                bool isIsopleSurLieu = Report.IsExecuterAvecGrapheTypeCarteChoroplethe() && ReferenceEquals(GetListeChamps(), Report.ListeChampsIndicateursChoroplethe);
                bool isProportionnelSurLieu = Report.IsExecuterAvecGrapheTypeCarteMarqueur() && ReferenceEquals(GetListeChamps(), Report.ListeChampsIndicateursMarqueur);
                bool isGraphique = Report.IsExecuterAvecGrapheTypeBullePointPrimaire() && ReferenceEquals(GetListeChamps(), Report.ListeChampsIndicateursGraphiques);
                bool isGraphiqueSecondaire = Report.IsExecuterAvecGrapheTypeBullePointSecondaire() && ReferenceEquals(GetListeChamps(), Report.ListeChampsIndicateursGraphiquesSecondaires);
                bool isGraphiqueTertiaire = Report.IsExecuterAvecGrapheTypeBulle() && ReferenceEquals(GetListeChamps(), Report.ListeChampsIndicateursGraphiquesTertiaires);
                bool isCroisementLigne = Report.IsExecuterAvecGrapheTypeWaterfallTotalParent() && ReferenceEquals(GetListeChamps(), Report.ListeChampsLignes);
                bool isCroisementIndicateur = Report.IsExecuterAvecGrapheTypeWaterfallValeur() && ReferenceEquals(GetListeChamps(), Report.ListeChampsIndicateurs);
                if (value && (isValeurRuptureVD || isTableauCroise || isCarteSurLieu || isSelecteur || isIsopleSurLieu || isProportionnelSurLieu || isGraphique
                    || isGraphiqueSecondaire || isGraphiqueTertiaire || isCroisementLigne || isCroisementIndicateur))
                {
                    MyObservableChampReportCollection listeCible = Report.ListeChampsColonnes;
                    if (isValeurRuptureVD)
                    {
                        listeCible = Report.ListeChampsCellules;
                    }
                    else if (isCarteSurLieu || isCroisementIndicateur)
                    {
                        listeCible = Report.ListeChampsIndicateurs;
                    }
                    else if (isSelecteur)
                    {
                        listeCible = Report.ListeChampsListeDeroulante;
                    }
                    else if (isIsopleSurLieu)
                    {
                        listeCible = Report.ListeChampsIndicateursChoroplethe;
                    }
                    else if (isProportionnelSurLieu)
                    {
                        listeCible = Report.ListeChampsIndicateursMarqueur;
                    }
                    else if (isGraphique)
                    {
                        listeCible = Report.ListeChampsIndicateursGraphiques;
                    }
                    else if (isGraphiqueSecondaire)
                    {
                        listeCible = Report.ListeChampsIndicateursGraphiquesSecondaires;
                    }
                    else if (isGraphiqueTertiaire)
                    {
                        listeCible = Report.ListeChampsIndicateursGraphiquesTertiaires;
                    }
                    else if (isCroisementLigne)
                    {
                        listeCible = Report.ListeChampsLignes;
                    }

                    foreach (var champEnCours in listeCible.Where(x => x.IsChampVisible))
                    {
                        var composantSwitchVisible = new ChampVisibilityUndoAction(Report, champEnCours, false);
                        composantSwitchVisible.AddSousAction(new ChangerPropriete<ChampReportVM, bool>(champEnCours, (x, y) => x.IsChampVisible = y, champEnCours.IsChampVisible, false, string.Empty, false));
                        undoRedoComposite.AddSousAction(composantSwitchVisible);
                    }
                }
                undoRedoManager.AjouterEtDo(undoRedoComposite);
            }
        }

        private static readonly string IsActifName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsActif);
        private static readonly string IsActifUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsActifUndoRedo);
        public bool IsActif
        {
            get
            {
                return ObjetBinded.IsActif;
            }
            // There is no equality check. Each assignment re-verifies the report type, KW rules,
            // this field's formula rule, then the formula and formula-used rules of every field
            // the report reports as used, and finally the report rules. The condition and map
            // center properties are refreshed last.
            set
            {
                ObjetBinded.IsActif = value;
                Report.VerifierTypeReport();
                Report.GetReportKwRules().Verifier();
                GetRegleFormule().Verifier();
                foreach (var item in Report.GetChampsUtilised())
                {
                    item.GetRegleFormule().Verifier();
                    item.GetRegleFormuleUtilisee()?.Verifier();
                }
                Report.GetReportRules().Verifier();
                Report.RegleVM.Verifier();
                OnPropertyChanged(IsActifName);
                OnPropertyChanged(IsActifUndoRedoName);
                Report.MettreAJourProprietesConditionCenter();
                Report.MettreAJourProprietesCarteCenter();
            }
        }

        public bool IsActifUndoRedo
        {
            get
            {
                return IsActif;
            }
            // When the report refuses to delete the field, a deactivation is abandoned before
            // anything is recorded. In a waterfall-description report, activating a field of
            // ListeChampsColonnes also deactivates every other active field there as sub-actions.
            // The composite holds whatever RemoveIndicateurSorts adds ahead of the activation
            // command itself.
            set
            {
                var undo = new UndoRedoComposite(null, string.Format(Traduction.rs_ModificationActivationChamp, Nom), null);
                var composantSwitchActif = new FieldActivationCommand(Report, this, value);
                if (!value && !Report.CanDeleteChamp(this, composantSwitchActif, false))
                {
                    return;
                }
                bool isTableauCroise = Report.IsExecuterAvecGrapheTypeWaterfallDescription() && ReferenceEquals(GetListeChamps(), Report.ListeChampsColonnes);
                if (value && isTableauCroise)
                {
                    foreach (var itemLigne in Report.ListeChampsColonnes.Where(x => x.IsActif))
                    {
                        var composantLigne = new FieldActivationCommand(Report, itemLigne, false);
                        composantLigne.AddSousAction(new ChangerPropriete<ChampReportVM, bool>(itemLigne, (x, y) => x.IsActif = y, itemLigne.IsActif, false, string.Empty, false));
                        composantSwitchActif.AddSousAction(composantLigne);
                    }
                }
                Report.RemoveIndicateurSorts(undo, this);
                undo.AddSousAction(composantSwitchActif);
                undoRedoManager.AjouterEtDo(undo);
            }
        }

        private static readonly string HasChampDimensionActifName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.HasChampDimensionActif);
        private bool hasChampDimensionActif;
        /// <summary>
        /// Set by MettreAJourDimensionActif.
        /// </summary>
        public bool HasChampDimensionActif
        {
            get
            {
                return hasChampDimensionActif;
            }
            set
            {
                hasChampDimensionActif = value;
                OnPropertyChanged(HasChampDimensionActifName);
            }
        }

        private static readonly string IsChampNonAgregedName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsChampNonAgreged);
        public bool IsChampNonAgreged
        {
            get
            {
                return !ObjetBinded.Agregation.IsAgreged();
            }
        }

        private static readonly string IsRuptureSegmentOuvertName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsRuptureSegmentOuvert);
        private bool isRuptureSegmentOuvert;
        public bool IsRuptureSegmentOuvert
        {
            get
            {
                return isRuptureSegmentOuvert;
            }
            // Works like an accordion. Opening this field's segment also selects the field. Every
            // other field in the same list is closed through its backing field, which avoids
            // re-entering this setter for each one. Closing this field also closes the others.
            set
            {
                isRuptureSegmentOuvert = value;
                OnPropertyChanged(IsRuptureSegmentOuvertName);
                if (isRuptureSegmentOuvert)
                {
                    IsSelected = true;
                }
                GetListeChamps().ForEach(x =>
                {
                    if (!ReferenceEquals(x, this))
                    {
                        x.isRuptureSegmentOuvert = false;
                        x.OnPropertyChanged(IsRuptureSegmentOuvertName);
                    }
                });
            }
        }

        private static readonly string IsAnyRuptureSegmentOuvertName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsAnyRuptureSegmentOuvert);
        /// <summary>
        /// Reads the backing fields of the whole list. Nothing raises this notification on its own,
        /// so NotifierAnyRuptureSegment must be called when segments change.
        /// </summary>
        public bool IsAnyRuptureSegmentOuvert
        {
            get
            {
                return GetListeChamps().Any(x => x.isRuptureSegmentOuvert);
            }
        }

        internal void NotifierAnyRuptureSegment()
        {
            OnPropertyChanged(IsAnyRuptureSegmentOuvertName);
        }

        private static readonly string IsActifPourGraphiqueUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsActifPourGraphiqueUndoRedo);
        private bool IsActifPourGraphique()
        {
            return ObjetBinded.IsActifPourGraphique;
        }

        /// <summary>
        /// Turning the flag off is applied only when another indicator field, compared by
        /// Identifiant, is still active for the chart, so at least one stays active. With A and B
        /// active, A can be turned off, but B then cannot. The public setter checks the same thing
        /// first, so a refused change records no undo entry.
        /// </summary>
        private void SetActifPourGraphique(bool isActif)
        {
            if (isActif || Report.ListeChampsIndicateurs.Any(IsAutreChampActifPourGraphique))
            {
                ObjetBinded.IsActifPourGraphique = isActif;
                OnPropertyChanged(IsActifPourGraphiqueUndoRedoName);
            }
        }

        public bool IsActifPourGraphiqueUndoRedo
        {
            get
            {
                return IsActifPourGraphique();
            }
            set
            {
                if (value || Report.ListeChampsIndicateurs.Any(IsMemeGraphiqueIdentifiant))
                {
                    var undo = new ChangerPropriete<ChampReportVM, bool>(this, (x, y) => x.SetActifPourGraphique(y), IsActifPourGraphique(), value, Traduction.rs_ActifPourGraphique, false);
                    undoRedoManager.AjouterEtDo(undo);
                }
            }
        }

        private static readonly string IsAxeSecondairePourGraphiqueUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsAxeSecondairePourGraphiqueUndoRedo);
        /// <summary>
        /// The secondary-axis choice is stored on the report, keyed by this field, not on the field
        /// model. Changing it re-verifies the report's dossier rules.
        /// </summary>
        private bool IsAxeSecondairePourGraphique()
        {
            return Report.ObjetBinded.IsAxeSecondairePourGraphique(ObjetBinded);
        }

        private void SetIsAxeSecondaire(bool isAxeSecondaire)
        {
            Report.ObjetBinded.SetIsAxeSecondairePourGraphique(ObjetBinded, isAxeSecondaire);
            OnPropertyChanged(IsAxeSecondairePourGraphiqueUndoRedoName);
            Report.GetReportDossierRules().Verifier();
        }

        public bool IsAxeSecondairePourGraphiqueUndoRedo
        {
            get
            {
                return IsAxeSecondairePourGraphique();
            }
            set
            {
                var undo = new ChangerPropriete<ChampReportVM, bool>(this, (x, y) => x.SetIsAxeSecondaire(y), IsAxeSecondairePourGraphique(), value, Traduction.rs_ChangementDAxe, false);
                undoRedoManager.AjouterEtDo(undo);
            }
        }

        internal void NotifierAxeSecondaire()
        {
            OnPropertyChanged(IsAxeSecondairePourGraphiqueUndoRedoName);
        }

        /// <summary>
        /// Used directly, without undo, by MettreAJourModePlan and as a sub-action when the field
        /// is hidden.
        /// </summary>
        internal bool IsModePlan()
        {
            return ObjetBinded.IsModePlan;
        }

        internal void SetIsModePlan(bool isModePlan)
        {
            ObjetBinded.IsModePlan = isModePlan;
            OnPropertyChanged(IsModePlanUndoRedoName);
        }

        private static readonly string IsModePlanUndoRedoName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsModePlanUndoRedo);
        public bool IsModePlanUndoRedo
        {
            get
            {
                return IsModePlan();
            }
            // On graph, sector-ring or point center reports, the plan-mode change also toggles the
            // field's total in the same undoable action.
            set
            {
                var undo = new ChangerPropriete<ChampReportVM, bool>(this, (x, y) => x.SetIsModePlan(y), IsModePlan(), value, string.Format(Traduction.rs_ChangementModePlanChampX, Nom), false);
                if (Report.IsGraphiqueOuSecteurAnneauOuPointCenter)
                {
                    undo.AddSousAction(new ToggleTotalAction(this, value, true, string.Format(Traduction.rs_ModificationSousTotalChamp, Nom)));
                }
                undoRedoManager.AjouterEtDo(undo);
            }
        }

        private static readonly string IsAccepteModePlanName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsAccepteModePlan);
        private bool isAccepteModePlan;
        /// <summary>
        /// Set only by MettreAJourModePlan. DescriptionModePlan holds the reason when it is false.
        /// </summary>
        public bool IsAccepteModePlan
        {
            get
            {
                return isAccepteModePlan;
            }
            set
            {
                isAccepteModePlan = value;
                OnPropertyChanged(IsAccepteModePlanName);
            }
        }

        private static readonly string DescriptionModePlanName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.DescriptionModePlan);
        private string descriptionModePlan;

        public string DescriptionModePlan
        {
            get
            {
                return descriptionModePlan;
            }
            private set
            {
                descriptionModePlan = value;
                OnPropertyChanged(DescriptionModePlanName);
            }
        }

        private readonly MyObservableNommableValeurCollection<EnumRupture> listeDisposition;

        private static readonly string DispositionName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.Disposition);
        public MyObservableNommableValeurCollection<EnumRupture> ListeDisposition
        {
            get
            {
                return listeDisposition;
            }
        }

        /// <summary>
        /// The getter returns null when the model's Rupture has no entry in the list. A non-title
        /// disposition also clears IsRuptureDansTitre, which removes the field's name from the
        /// titles. Null leaves the model as it is but still re-verifies and notifies.
        /// </summary>
        public NommableValeurVM<EnumRupture> Disposition
        {
            get
            {
                return ListeDisposition.FirstOrDefault(IsRuptureSelectionnee);
            }
            set
            {
                if (value != null)
                {
                    ObjetBinded.Rupture = value.Valeur;
                    if (value.Valeur != EnumRupture.Title)
                    {
                        IsRuptureDansTitre = false;
                    }
                }
                Report.GetReportDossierRules().Verifier();
                OnPropertyChanged(DispositionName);
                OnPropertyChanged(IsRuptureDansTitreEnabledName);
            }
        }

        private static readonly string IsRuptureDansTitreName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsRuptureDansTitre);
        /// <summary>
        /// The getter looks case-insensitively for the field's title token in the report title
        /// formula. When the chart runs with report-title separation, it also looks in the chart
        /// title.
        /// </summary>
        public bool IsRuptureDansTitre
        {
            get
            {
                if (Report.TitreFormule.Formule.Contains(ObjetBinded.NomChampPourTitreRupture, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                var p = Report.ProprieteGraphique.ObjetBinded;
                return p.IsExecuterAvecGraphe && p.IsSeparationAvecTitreReport && p.TitreGraphe.Contains(ObjetBinded.NomChampPourTitreRupture, StringComparison.OrdinalIgnoreCase);
            }
            set
            {
                var p = Report.ProprieteGraphique.ObjetBinded;
                // Adding appends a space and the token where it is missing: to the report title
                // only with the Title disposition, and to the chart title only with separation on.
                // Removing deletes " token" first, then any bare token, then trims. With token X,
                // "T X" becomes "T".
                if (value)
                {
                    string valeurAAjouter = " " + ObjetBinded.NomChampPourTitreRupture;
                    if (Disposition.Valeur == EnumRupture.Title && !Report.TitreFormule.Formule.Contains(ObjetBinded.NomChampPourTitreRupture, StringComparison.OrdinalIgnoreCase))
                    {
                        Report.TitreFormule.Formule += valeurAAjouter;
                    }
                    if (p.IsSeparationAvecTitreReport && !p.TitreGraphe.Contains(ObjetBinded.NomChampPourTitreRupture, StringComparison.OrdinalIgnoreCase))
                    {
                        p.TitreGraphe += valeurAAjouter;
                    }
                }
                else
                {
                    if (Disposition.Valeur == EnumRupture.Title && Report.TitreFormule.Formule.Contains(ObjetBinded.NomChampPourTitreRupture, StringComparison.OrdinalIgnoreCase))
                    {
                        Report.TitreFormule.Formule = Report.TitreFormule.Formule.Remplacer(" " + ObjetBinded.NomChampPourTitreRupture, string.Empty, StringComparison.OrdinalIgnoreCase);
                        Report.TitreFormule.Formule = Report.TitreFormule.Formule.Remplacer(ObjetBinded.NomChampPourTitreRupture, string.Empty, StringComparison.OrdinalIgnoreCase);
                        Report.TitreFormule.Formule = Report.TitreFormule.Formule.Trim();
                    }
                    if (p.IsSeparationAvecTitreReport && p.TitreGraphe.Contains(ObjetBinded.NomChampPourTitreRupture, StringComparison.OrdinalIgnoreCase))
                    {
                        p.TitreGraphe = p.TitreGraphe.Remplacer(" " + ObjetBinded.NomChampPourTitreRupture, string.Empty, StringComparison.OrdinalIgnoreCase);
                        p.TitreGraphe = p.TitreGraphe.Remplacer(ObjetBinded.NomChampPourTitreRupture, string.Empty, StringComparison.OrdinalIgnoreCase);
                        p.TitreGraphe = p.TitreGraphe.Trim();
                    }
                }
                OnPropertyChanged(IsRuptureDansTitreName);
            }
        }

        private static readonly string IsRuptureDansTitreEnabledName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsRuptureDansTitreEnabled);
        /// <summary>
        /// Enabled only for cross-table fields whose disposition is Title or whose report has the
        /// chart enabled.
        /// </summary>
        public bool IsRuptureDansTitreEnabled
        {
            get
            {
                return Fonction == Engine.MyEnum.EnumFonction.TableauCroise && (Disposition.Valeur == EnumRupture.Title || Report.ProprieteGraphique.IsActiverGraphique);
            }
        }

        private static readonly string ShowSousTotalName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.ShowSousTotal);
        /// <summary>
        /// Tri-state. False when there are no totals. True when the only total is a count
        /// (NombreDe) with its default label. Null for any other set of totals, so one customised
        /// total or two totals both give null.
        /// </summary>
        public bool? ShowSousTotal
        {
            get
            {
                if (ObjetBinded.SousTotal.Totaux.Count == 0)
                {
                    return false;
                }
                if (ObjetBinded.SousTotal.Totaux.Count == 1 && ObjetBinded.SousTotal.Totaux[0].AgregationGenerale == EnumAgregation.NombreDe
                    && ObjetBinded.SousTotal.Totaux[0].Libelle == ProprieteTotal.GetLibelle(EnumAgregation.NombreDe, true))
                {
                    return true;
                }
                return null;
            }
            set
            {
                // A definite value with a non-customised current state becomes an undoable total
                // toggle. Otherwise the choice is sent to the report's ShowSousTotalCommand with
                // this field.
                if (value != null && ShowSousTotal != null)
                {
                    undoRedoManager.AjouterEtDo(new ToggleTotalAction(this, value.Value, true, string.Format(Traduction.rs_ModificationSousTotalChamp, Nom)));
                }
                else
                {
                    Report.ShowSousTotalCommand.Execute(this);
                }
            }
        }

        internal void NotifierShowSousTotal()
        {
            OnPropertyChanged(ShowSousTotalName);
        }

        private static readonly string IsAccepteSousTotalName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsAccepteSousTotal);
        private bool isAccepteSousTotal = true;

        public bool IsAccepteSousTotal
        {
            get
            {
                return isAccepteSousTotal;
            }
            // Defaults to true. Setting it to false clears every total of the field at once,
            // outside undo, and refreshes ShowSousTotal.
            internal set
            {
                isAccepteSousTotal = value;
                OnPropertyChanged(IsAccepteSousTotalName);
                if (!isAccepteSousTotal)
                {
                    ObjetBinded.SousTotal.Totaux.Clear();
                    NotifierShowSousTotal();
                }
            }
        }

        private static readonly string IsSousTotalAutoriseName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsSousTotalAutorised);
        /// <summary>
        /// True only when the current aggregation does not count as aggregated.
        /// </summary>
        public bool IsSousTotalAutorised
        {
            get
            {
                return !ObjetBinded.Agregation.IsAgreged();
            }
        }

        private static readonly string IsPodiumName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsPodium);
        public bool IsPodium
        {
            get
            {
                return ObjetBinded.IsPodium;
            }
            set
            {
                ObjetBinded.IsPodium = value;
                OnPropertyChanged(IsPodiumName);
            }
        }

        private static readonly string HasCalculName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.HasCalcul);
        public bool HasCalcul
        {
            get
            {
                return ObjetBinded.IsRang || ObjetBinded.IsCumul || ObjetBinded.IsDifference || ObjetBinded.IsVariation || ObjetBinded.IsPourcentage;
            }
        }

        private static readonly string ToolTipCalculName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.ToolTipCalcul);
        internal void NotifierCalcul()
        {
            OnPropertyChanged(HasCalculName);
            OnPropertyChanged(ToolTipCalculName);
        }

        public string ToolTipCalcul
        {
            get
            {
                return BuildToolTipCalcul();
            }
        }

        /// <summary>
        /// Lists the active calculations in lower case after the base text. With rank and
        /// cumulative set the result is "base : rang,cumul", in the translated words, comma-joined
        /// without spaces. Without any calculation only the base text is returned.
        /// </summary>
        private string BuildToolTipCalcul()
        {
            string retour = Traduction.rs_CalculChampReport;
            List<string> listResult = new List<string>();
            if (HasCalcul)
            {
                if (ObjetBinded.IsRang)
                {
                    listResult.Add(Traduction.rs_Rang.ToLower());
                }
                if (ObjetBinded.IsCumul)
                {
                    listResult.Add(Traduction.rs_Cumul.ToLower());
                }
                if (ObjetBinded.IsDifference)
                {
                    listResult.Add(Traduction.rs_Difference.ToLower());
                }
                if (ObjetBinded.IsVariation)
                {
                    listResult.Add(Traduction.rs_Variation.ToLower());
                }
                if (ObjetBinded.IsPourcentage)
                {
                    listResult.Add(Traduction.rs_Pourcentage.ToLower());
                }
                retour += " : " + string.Join(",", listResult);
            }
            return retour;
        }

        private static readonly string HasAlerteName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.HasAlerte);
        public bool HasAlerte
        {
            get
            {
                return ObjetBinded.Alertes.Any();
            }
        }

        /// <summary>
        /// Raises HasAlerte and re-verifies the alert rule after the field's alerts change.
        /// </summary>
        internal void VerifierAlerte()
        {
            OnPropertyChanged(HasAlerteName);
            regleAlerteValide.Verifier();
        }

        public bool IsSeuilValeur
        {
            get
            {
                return ObjetBinded.IsSeuilValeur;
            }
        }

        private static readonly string IsSegmentALaLigneName = ReflexionHelper<ChampReportVM>.GetNomMembreAvecAjout(x => x.IsSegmentALaLigne);
        public bool IsSegmentALaLigne
        {
            get
            {
                return ObjetBinded.IsSegmentALaLigne;
            }
            set
            {
                ObjetBinded.IsSegmentALaLigne = value;
                OnPropertyChanged(IsSegmentALaLigneName);
            }
        }

        private readonly UniqueNameRule regleChamp;
        internal UniqueNameRule GetRegleChamp()
        {
            return regleChamp;
        }

        private readonly RegleBase regleFormuleValide;
        internal RegleBase GetRegleFormule()
        {
            return regleFormuleValide;
        }

        private readonly AlerteValideChampReport regleAlerteValide;

        private readonly RegleBase regleFormuleUtilisee;
        internal RegleBase GetRegleFormuleUtilisee()
        {
            return regleFormuleUtilisee;
        }

        private readonly RegleZoneChampExiste regleZoneChampExiste;
        internal RegleZoneChampExiste GetRegleZoneChampExiste()
        {
            return regleZoneChampExiste;
        }

        private readonly TriZoneExistsRule regleChampUtilise;
        internal TriZoneExistsRule GetRegleChampUtilise()
        {
            return regleChampUtilise;
        }

        private readonly RegleQualiteDonneesLocalisation regleQualiteDonneesLocalisation;
        public RegleQualiteDonneesLocalisation RegleQualiteDonneesLocalisation
        {
            get
            {
                return regleQualiteDonneesLocalisation;
            }
        }

        private readonly MyKernel.RUI.VueModele.Regle.RegleUtiliseChampObsolete regleUtiliseChampObsolete;
        public MyKernel.RUI.VueModele.Regle.RegleUtiliseChampObsolete RegleUtiliseChampObsolete
        {
            get
            {
                return regleUtiliseChampObsolete;
            }
        }

        private readonly RegleNomChampValide regleNomChampValide;
        public RegleNomChampValide RegleNomChampValide
        {
            get
            {
                return regleNomChampValide;
            }
        }

        /// <summary>
        /// Passes the identifier selector so ChampReportHelper can match the given elements by
        /// Identifiant.
        /// </summary>
        internal IEnumerable<IIdentifiable> GetChampsUtilises(IGestionnaireChamp gestionnaireChamp, IEnumerable<IIdentifiable> elements)
        {
            return ChampReportHelper.GetChampsUtilised<IIdentifiable>(ObjetBinded, gestionnaireChamp, elements, x => x.Identifiant);
        }

        /// <summary>
        /// Aggregations are re-derived first, since the allowed set depends on the function.
        /// Report, Classement and TableauCroise fields get an ascending sort when they have none,
        /// and are forced to no aggregation. Crossing line or indicator fields lose their sort.
        /// Selector fields sort ascending by default on page reports and are unsorted elsewhere.
        /// Each TypeTri assignment goes through its setter, which rebuilds the TriVM.
        /// </summary>
        internal void ReinitialiserFonction()
        {
            InitialiserAgregations();
            switch (Fonction)
            {
                case Engine.MyEnum.EnumFonction.Report:
                case Engine.MyEnum.EnumFonction.Classement:
                case Engine.MyEnum.EnumFonction.TableauCroise:
                    if (TypeTri == EnumTri.Aucun)
                    {
                        TypeTri = EnumTri.Croissant;
                    }
                    SetAgregation(EnumAgregation.Aucune);
                    break;

                case Engine.MyEnum.EnumFonction.TableauCroisementLigne:
                case Engine.MyEnum.EnumFonction.TableauCroisementIndicateur:
                    TypeTri = EnumTri.Aucun;
                    break;

                case Engine.MyEnum.EnumFonction.SelecteurTemporel:
                case Engine.MyEnum.EnumFonction.SelecteurDeplacer:
                case Engine.MyEnum.EnumFonction.ListeDeroulante:
                case Engine.MyEnum.EnumFonction.SelecteurArborescent:
                    if (Report.IsPage)
                    {
                        if (TypeTri == EnumTri.Aucun)
                        {
                            TypeTri = EnumTri.Croissant;
                        }
                    }
                    else
                    {
                        TypeTri = EnumTri.Aucun;
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks run in order and the first failure wins: hidden, inactive, no subtotal (unless
        /// chart customisation is shown), or the last chart-active field of its list. Each failure
        /// forces plan mode off and stores the reason. A waterfall report turns plan mode on but
        /// locks it. For example, a visible, active waterfall field with subtotals ends with
        /// IsModePlan true and IsAccepteModePlan false.
        /// </summary>
        internal void MettreAJourModePlan()
        {
            if (!IsChampVisible)
            {
                SetIsModePlan(false);
                IsAccepteModePlan = false;
                DescriptionModePlan = Traduction.rs_UnChampDoitEtreVisiblePourModePlan;
                return;
            }
            if (!IsActif)
            {
                SetIsModePlan(false);
                IsAccepteModePlan = false;
                DescriptionModePlan = Traduction.rs_UnChampDoitEtreActifPourModePlan;
                return;
            }
            if (!ObjetBinded.SousTotal.Totaux.Any() && !Report.IsAfficherPersonnalisationGraphiqueCenter)
            {
                SetIsModePlan(false);
                IsAccepteModePlan = false;
                DescriptionModePlan = Traduction.rs_UnChampDoitAvoirSousTotalPourModePlan;
                return;
            }
            if (Report.IsAfficherPersonnalisationGraphiqueCenter)
            {
                if (ReferenceEquals(GetListeChamps().LastOrDefault(x => x.IsActifPourGraphique()), this))
                {
                    SetIsModePlan(false);
                    IsAccepteModePlan = false;
                    DescriptionModePlan = Traduction.rs_DrillNePeutEtreActivedSurDernierChampListe;
                    return;
                }
            }
            if (Report.IsWaterfall)
            {
                SetIsModePlan(true);
                IsAccepteModePlan = false;
                DescriptionModePlan = string.Empty;
                return;
            }
            IsAccepteModePlan = true;
            DescriptionModePlan = string.Empty;
        }

        /// <summary>
        /// True only for a field in ListeChampsColonnes of a waterfall-description report.
        /// </summary>
        internal void MettreAJourDimensionActif()
        {
            if (Report.IsExecuterAvecGrapheTypeWaterfallDescription() && ReferenceEquals(GetListeChamps(), Report.ListeChampsColonnes))
            {
                HasChampDimensionActif = true;
                return;
            }
            HasChampDimensionActif = false;
        }

        /// <summary>
        /// Bypasses undo and runs the full IsActif setter, rule checks included.
        /// </summary>
        internal void SetIsActif(bool isActif)
        {
            IsActif = isActif;
        }

        /// <summary>
        /// Null when the aggregation is not currently offered. InitialiserAgregations relies on
        /// that to detect an invalid value.
        /// </summary>
        private NommableValeurTraduisibleVM<EnumAgregation> GetAgregationVM(EnumAgregation agregation)
        {
            return AgregationsPossibles.FirstOrDefault(x => x.Valeur == agregation);
        }

        /// <summary>
        /// The validator is told whether the report model can translate to SQL for model execution.
        /// </summary>
        private FormuleValide<ChampReport> BuildFormuleValide()
        {
            return new ReportFormuleChampValidator(this, new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner), Report.ObjetBinded.Modele.IsTraductionSQLPossible(EnumTypeExecution.Modele));
        }

        private ICommand changerTriCommand;
        public ICommand ChangerTriCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always get the same command
                // instance.
                return changerTriCommand ?? (changerTriCommand = new GalroVik.RUI.VueModele.DelegateCommand(ChangerTri, CanChangerTri));
            }
        }

        private ICommand renommerCommand;
        public ICommand RenommerCommand
        {
            get
            {
                return renommerCommand ?? (renommerCommand = new GalroVik.RUI.VueModele.DelegateCommand(Renommer));
            }
        }

        /// <summary>
        /// A different, non-empty pending name is checked first. On failure an error is shown and
        /// the method returns, keeping the pending name for correction. Otherwise the rename is
        /// recorded when BuildRenommageUndoRedo returns an action. The pending name is then
        /// cleared, so its getter falls back to Nom, and IsInEdition and Nom are re-announced.
        /// </summary>
        private void Renommer()
        {
            if (!string.IsNullOrEmpty(NomEnCoursRenommage) && NomEnCoursRenommage != Nom)
            {
                RegleNomChampValide.Verifier();
                if (!RegleNomChampValide.IsRespected)
                {
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_NomChampInvalide, null, false, null), string.Empty);
                    return;
                }
            }
            var undo = BuildRenommageUndoRedo(NomEnCoursRenommage);
            if (undo != null)
            {
                undoRedoManager.AjouterEtDo(undo);
                Report.GetReportRules().Verifier();
            }
            NomEnCoursRenommage = string.Empty;
            OnPropertyChanged(IsInEditionName);
            OnPropertyChanged(NomName);
        }

        /// <summary>
        /// Returns null for an empty or unchanged name. The rename always also turns
        /// IsLibelleDynamique off. With the chart enabled, the user is asked, while the action is
        /// being built and not on redo, whether the matching series override follows. When the
        /// field appears in a title, " {A}" becomes " {B}" in the chart and report titles for a
        /// rename from A to B.
        /// </summary>
        internal UndoRedoBase BuildRenommageUndoRedo(string nouveauNom)
        {
            if (!string.IsNullOrEmpty(nouveauNom) && nouveauNom != Nom)
            {
                var undo = new ChangerPropriete<ChampReportVM, string>(this, SetNomChamp, Nom, nouveauNom, Traduction.rs_RenommageDuChamp + " " + Nom + " " + Traduction.rs_En + " " + nouveauNom + " ", false);
                var undoIsLibelleDynam = new ChangerPropriete<ChampReportVM, bool>(this, SetIsLibelleDynamique, ObjetBinded.IsLibelleDynamique, false, string.Empty, false);
                undo.AddSousAction(undoIsLibelleDynam);
                if (Report.ProprieteGraphique.IsActiverGraphique)
                {
                    SurchargeSerie surcharge = Report.ProprieteGraphique.ObjetBinded.SurchargeSerie.LastOrDefault(IsSurchargeNomChamp);
                    if (surcharge != null && EnumDialogResult.Yes == Prompt.ShowQuestion(string.Format(Traduction.rs_confirmationRenomageSurcharge, surcharge.Nom), null))
                    {
                        // The lambda writes to the captured override, not to its x argument, so
                        // undo and redo change that same SurchargeSerie object.
                        undo.AddSousAction(new ChangerPropriete<ProprieteGraphiqueVM, string>(Report.ProprieteGraphique, (x, y) => surcharge.Nom = y, surcharge.Nom, nouveauNom.AjouterCrochet(), string.Empty, false));
                    }
                    undo.AjouterPropertyChanged(this, IsAxeSecondairePourGraphiqueUndoRedoName);
                    if (IsRuptureDansTitre)
                    {
                        var p = Report.ProprieteGraphique;
                        if (p.ObjetBinded.IsSeparationAvecTitreReport && !string.IsNullOrEmpty(p.ObjetBinded.TitreGraphe))
                        {
                            string nouveauTitre = p.ObjetBinded.TitreGraphe.Remplacer($" {{{this.Nom}}}", $" {{{nouveauNom}}}", StringComparison.OrdinalIgnoreCase);
                            undo.AddSousAction(new ChangerPropriete<ProprieteGraphiqueVM, string>(p, (x, y) => x.TitreGraphe = y, p.ObjetBinded.TitreGraphe, nouveauTitre, string.Empty, false));
                        }

                        string nouveauTitreFormule = Report.TitreFormule.Formule.Remplacer($" {{{this.Nom}}}", $" {{{nouveauNom}}}", StringComparison.OrdinalIgnoreCase);
                        undo.AddSousAction(new ChangerPropriete<ReportVM, string>(Report, (x, y) => x.TitreFormule.Formule = y, Report.TitreFormule.Formule, nouveauTitreFormule, Traduction.rs_ModificationTitreReport, false));
                    }
                }
                return undo;
            }
            return null;
        }

        /// <summary>
        /// A base failure is returned first. Inactive fields are always valid.
        /// </summary>
        public override RetourAvecErreur IsValide()
        {
            RetourAvecErreur retour = base.IsValide();
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
            if (!ObjetBinded.IsActif)
            {
                return RetourAvecErreur.OperationReussie;
            }
            // For Report and Classement fields calculated as aggregated, each field the
            // calculation uses must sit at or before this one in display order. With order [X,
            // this, Y], using Y fails because Y's position 2 is after 1.
            bool isChampTriable = Fonction.IsIn(Engine.MyEnum.EnumFonction.Report, Engine.MyEnum.EnumFonction.Classement);
            bool champExisteEnTantQueChampAgrege = ObjetBinded.Calcul == EnumCalcul.IsChampAgrege;
            if (isChampTriable && champExisteEnTantQueChampAgrege)
            {
                List<Champ> listeChampsUtilisesPourExecution = new List<Champ>();
                RetourAvecErreur chargerChampsRepercussionResult = ObjetBinded.RemplirChampUtilise(listeChampsUtilisesPourExecution, Report.ObjetBinded, true);
                if (!chargerChampsRepercussionResult.IsOperationReussie)
                {
                    return chargerChampsRepercussionResult;
                }
                List<ChampReport> objetsOrdreAffichage = GetListeChamps().Select(x => x.ObjetBinded).ToList();
                int positionChampActuel = objetsOrdreAffichage.IndexOf(ObjetBinded);
                foreach (Champ champBi in listeChampsUtilisesPourExecution)
                {
                    if (objetsOrdreAffichage.MyIndexOf(champBi) > positionChampActuel)
                    {
                        return new RetourAvecErreur(false, string.Format(Traduction.rs_LeChampXCalculeTableurDoitUtiliserqueChampsYTrouveAmont, Nom, Fonction == Engine.MyEnum.EnumFonction.Classement ? Traduction.rs_Ligne : Traduction.rs_Colonne), null, false, null);
                    }
                }
            }
            // A podium field cannot coexist with a subtotal on this field, a subtotal or grand
            // total in the column totals, or a grand total in the listing totals.
            if (IsPodium)
            {
                if (ObjetBinded.SousTotal.Totaux.Any(x => x.IsSousTotal) || Report.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Any(x => x.IsSousTotal)
                    || Report.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Any(x => x.IsTotalGeneral) || Report.ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.Any(x => x.IsTotalGeneral))
                {
                    return new RetourAvecErreur(false, Nom + " : " + Traduction.rs_PodiumEtTotauxModeleIncompatibles, null, false, null);
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Repackages the base warning result as a new RetourAvecErreur with the same success flag
        /// and message.
        /// </summary>
        public override RetourAvecErreur IsAvertissement()
        {
            bool isRetourValide = true;
            string messageErreurSup = string.Empty;
            RetourAvecErreur validiteDeBase = base.IsAvertissement();
            isRetourValide &= validiteDeBase.IsOperationReussie;
            messageErreurSup += validiteDeBase.MessageErreur;
            return new RetourAvecErreur(isRetourValide, messageErreurSup, null, false, null);
        }

        public bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false)
        {
            // Case-insensitive substring search on the name. A field with an empty name never
            // matches.
            return !string.IsNullOrEmpty(Nom) && Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }

        internal void VerifierRegles()
        {
            RegleHelper.Verifier(Regles);
            RegleHelper.Verifier(Avertissements);
        }

        /// <summary>
        /// A field that is not transformed takes the substitute's name. A calculated one keeps its
        /// own. The source field is replaced only when one was set, and formula references are
        /// rewritten in every case. Both selectors are cleared before this field is selected again,
        /// so the selection is refreshed.
        /// </summary>
        public void SetChampSubstitution(Champ champOrigine, Champ champDeSubstitution)
        {
            if (!IsTransformed)
            {
                Nom = champDeSubstitution.Nom;
            }
            if (ObjetBinded.ChampSource != null)
            {
                ObjetBinded.ChampSource = champDeSubstitution;
            }
            ObjetBinded.TexteFormule.RemplacerChamp(champOrigine, champDeSubstitution);
            Report.SelecteurChampReport.Deselectionner(true);
            Report.SelecteurChampDestination.Deselectionner(true);
            Report.SelectChampReport(this);
        }

        /// <summary>
        /// Yields four rules lazily, in this order, each built from this field.
        /// </summary>
        public IEnumerable<RegleBase> ReglesPourObsolescences()
        {
            yield return ChampReportVMRegles.Regle_UtiliseChampsExistants(this);
            yield return ChampReportVMRegles.Regle_ChampInactifUtiliseDansReportActif(this);
            yield return ChampReportVMRegles.Regle_AlphanumeriqueDansAutreTypeDansAccessibiliteAveugle(this);
            yield return ChampReportVMRegles.Regle_TriFixePourOrdreAlpha(this);
        }

        /// <summary>
        /// Returns null when formula generation fails, so callers such as RegleZoneChampExiste must
        /// handle a missing formula.
        /// </summary>
        private FormuleBase BuildFormuleExecution()
        {
            IRetourAvecErreur<ChampFormuleExecutionBI<Champ>> formuleResult = ObjetBinded.GenererFormule(false);
            if (!formuleResult.IsOperationReussie)
            {
                return null;
            }
            return formuleResult.Retour.FormuleTelbeZa;
        }

        private IRetourAvecErreur ValiderTypeLocalisation()
        {
            // Only in a map report, and only for fields in ListeChampsLignes, is a
            // non-localisation type an error.
            if (Report.SelectedTypeReportVM == EnumTypeReportVM.Carte && ReferenceEquals(GetListeChamps(), Report.ListeChampsLignes))
            {
                if (Type != EnumTypeComposeChampVM.Localisation)
                {
                    return new RetourAvecErreur(false, Traduction.rs_ChampPasTypeLocalisation, null, false, null);
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

        private string GetNomEnCoursRenommage()
        {
            return NomEnCoursRenommage;
        }

        /// <summary>
        /// Used as predicates with FirstOrDefault. Each call re-reads the current mask, so the
        /// selected entry always follows ObjetBinded.Masque.
        /// </summary>
        private bool IsCategorieMasqueCourante(NommableValeurVM<EnumMasqueCategorie> categorie)
        {
            return categorie.Valeur == ConversionMasqueAffichageHelper.ToEnumMasqueCategorie(ObjetBinded.Masque, EditeurRUI.Produit);
        }

        private bool IsDecimaleMasqueCourante(NommableValeurVM<EnumMasqueDecimale> decimale)
        {
            return decimale.Valeur == ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(ObjetBinded.Masque.TypeMasque);
        }

        private bool IsDeviseMasqueCourante(NommableValeurVM<EnumMasqueDevise> devise)
        {
            return devise.Valeur == ConversionMasqueAffichageHelper.ToEnumMasqueDevise(ObjetBinded.Masque.TypeMasque);
        }

        private bool IsMasquePersonnaliseCourant(MasqueAffichageReadOnlyVM masque)
        {
            return masque.ObjetBinded.MasqueNatif == ObjetBinded.Masque.MasqueNatif;
        }

        /// <summary>
        /// Comparing by Identifiant excludes this field, so only other fields active for the chart
        /// count.
        /// </summary>
        private bool IsAutreChampActifPourGraphique(ChampReportVM champ)
        {
            return (champ.IsActifPourGraphique() && champ.Identifiant != Identifiant);
        }

        private bool IsMemeGraphiqueIdentifiant(ChampReportVM champ)
        {
            return (champ.IsActifPourGraphique() && champ.Identifiant != Identifiant);
        }

        private bool IsRuptureSelectionnee(NommableValeurVM<EnumRupture> rupture)
        {
            return rupture.Valeur == ObjetBinded.Rupture;
        }

        /// <summary>
        /// Has the (field, value) shape ChangerPropriete expects. It ignores the field argument and
        /// renames this instance through the Nom setter.
        /// </summary>
        private void SetNomChamp(ChampReportVM champ, string nom)
        {
            Nom = nom;
        }

        private void SetIsLibelleDynamique(ChampReportVM champ, bool isLibelleDynamique)
        {
            ObjetBinded.IsLibelleDynamique = isLibelleDynamique;
        }

        /// <summary>
        /// Matches an override for the whole series, with no point name, whose name is this field's
        /// name in brackets.
        /// </summary>
        private bool IsSurchargeNomChamp(SurchargeSerie surcharge)
        {
            return surcharge.Nom == this.Nom.AjouterCrochet() && string.IsNullOrEmpty(surcharge.NomPoint);
        }
    }
}
