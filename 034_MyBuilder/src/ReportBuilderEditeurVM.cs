/*
 * Two editor view-models. ReportPropertiesVM reads the wrapped report's selected type and builds
 * only the property sub-view-models that fit that type (cross tab, listing, cell gauge, graph),
 * plus a format view-model when the report is not a page. The same type tests then drive the tab
 * visibility flags and CreerUndoRedoPourModification, which gathers the matching sub-view-models'
 * undo entries into one composite. A warning rule checks totals before validation, and the
 * selected tab is held in a static field, so every instance shares it. SourceSelectionVM2 lists
 * the authorised sources of every project server, sorted by name, with a tri-state select-all flag
 * and a lazily built OK command.
 */
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.Bi.Sys.Helper;

using MyBuilder.Engine;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur.Helper;

using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

using MyCore.FW;
using MyCore.FW.Classe;
using MyCore.FW.Helper;

using System;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using System.Windows.Input;
using MyOffice.FW.Win.FYLK;
using System.Windows;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.RUI.Commun;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.BI.Bi.Sys.Classe.Serialisation;
using MyBuilder.Engine.Moteur.VueModele.Clti.Report;
using MyBuilder.RUI.VueModele.Ribbon;
using MyBuilder.RUI.VueModele.Rubans;
using MyOffice.FW.Win.FYLK.Helper;
using MyKernel.RUI.UndoRedo;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyTranslation.FW;

internal sealed partial class ReportPropertiesVM : ProprieteVueModeleDCBase, IOwnerGraphiqueVM
{
    #region "Ctor"

    /// <summary>
    /// Report must be assigned first, because every later step reads its selected type and bound
    /// object; ProprieteGenerale is built for every type, while the other sub-view-models stay null
    /// unless their type branch runs.
    /// </summary>
    internal ReportPropertiesVM(ReportVM reportOrigine, UndoRedoManager undoRedoManager)
        : base(false, undoRedoManager)
    {
        this.Report = reportOrigine;

        this.ProprieteGenerale = new ProprieteGeneraleDC(this, this.Report.ObjetBinded.ProprieteGenerale, this.Report);

        // One merger instance is passed to whichever GetFormat call runs below.
        FusionneurFormat fusionneur = new FusionneurFormat();

        // Cross tab, cross tab TCD and waterfall all get cross-tab properties; within that group
        // only TableauCroise and Waterfall also get graph properties.
        if (ExtensionsHelper.IsIn
                (
                    this.Report.SelectedTypeReportVM,
                    EnumTypeReportVM.TableauCroise,
                    EnumTypeReportVM.TableauCroiseTcd,
                    EnumTypeReportVM.Waterfall
                )
            )
        {
            this.ProprieteTableauCroise = new ProprieteTableauCroiseDC(this.Report.ObjetBinded.ProprieteTableauCroise, this.Report);

            if(
                    ExtensionsHelper.IsIn
                    (
                        this.Report.SelectedTypeReportVM,
                        EnumTypeReportVM.TableauCroise,
                        EnumTypeReportVM.Waterfall
                    )
                )
            {
                // The format is computed with the Tcd disposition only when the bound object is a
                // ReportBuilder; otherwise the graph is built from an empty Format.
                IReadOnlyFormat indiceFormat = this.Report.ObjetBinded is ReportBuilder ?
                    MyBuilder.Engine.Moteur.Helper.FormatHelper.GetFormat(this.Report.ObjetBinded as ReportBuilder, EnumDisposition.Tcd, true, fusionneur, this.Report.ObjetBinded.TypeReport)
                    : new Format();

                this.ProprieteGraphique = new ProprieteGraphiqueDC(this.Report.ObjetBinded.ProprieteGraphique, indiceFormat, this.Report, false);

                // Adds the graph sub-view-model's rule to this view-model's Regles collection,
                // next to the other rules.
                this.Regles.Add(ProprieteGraphique.RegleProprietesGraphique);
            }
        }
        else if (ExtensionsHelper.IsIn(this.Report.SelectedTypeReportVM, EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd))
        {
            this.ProprieteListing = new ListingPropertyVM(this.Report.ObjetBinded.ProprieteListing, this.Report);
        }
        else if (this.Report.SelectedTypeReportVM == EnumTypeReportVM.Cellule)
        {
            IReadOnlyFormat indiceFormat = this.Report.ObjetBinded is ReportBuilder ?
                    MyBuilder.Engine.Moteur.Helper.FormatHelper.GetFormat(this.Report.ObjetBinded as ReportBuilder, EnumDisposition.Tcd, true, fusionneur, this.Report.ObjetBinded.TypeReport)
                    : new Format();

            this.ProprieteJauge = new ProprieteJaugeDC(this.Report.ObjetBinded.ProprieteJauge, indiceFormat, this.Report, false);
        }
        else if (this.Report.SelectedTypeReportVM == EnumTypeReportVM.Waterfall)
        {
            IReadOnlyFormat indiceFormat = this.Report.ObjetBinded is ReportBuilder ?
                MyBuilder.Engine.Moteur.Helper.FormatHelper.GetFormat(this.Report.ObjetBinded as ReportBuilder, EnumDisposition.Tcd, true, fusionneur, this.Report.ObjetBinded.TypeReport)
                : new Format();

            this.ProprieteGraphique = new ProprieteGraphiqueDC(this.Report.ObjetBinded.ProprieteGraphique, indiceFormat, this.Report, false);

            this.Regles.Add(ProprieteGraphique.RegleProprietesGraphique);
        }

        // A format view-model exists only for non-page reports: TableauCroise gets a
        // CrossTabFormatVM, listing types and TableauCroiseTcd get a ListingFormatVM, and other
        // types such as Cellule or Waterfall leave FormatReport null.
        // CreerUndoRedoPourModification casts FormatReport by these same rules.
        if (this.Report.SelectedTypeReportVM == EnumTypeReportVM.TableauCroise && !this.Report.IsPage)
        {
            this.FormatReport = new CrossTabFormatVM((ReportBuilder)this.Report.ObjetBinded, this, this.Report.GetPreferenceBuilder(), this.Report.GetManagerProjetBuilder(), false);
        }
        else if(
                ExtensionsHelper.IsIn
                    (
                        this.Report.SelectedTypeReportVM,
                        EnumTypeReportVM.Listing,
                        EnumTypeReportVM.ListingTcd,
                        EnumTypeReportVM.TableauCroiseTcd
                    )
                && 
                !this.Report.IsPage
            )
        {
            this.FormatReport = new ListingFormatVM
                (
                    (ReportBuilder)this.Report.ObjetBinded,
                    this,
                    this.Report.GetPreferenceBuilder(),
                    this.Report.GetManagerProjetBuilder(),
                    false
                );
        }

        // The rule uses the same checks as IsAvertissement. Results are combined with &=, so one
        // failing total makes the whole rule fail. Each message is followed by a newline: if the
        // row totals pass with an empty message and the column totals fail with "X", the text is a
        // newline, then "X", then a newline.
        this.AvertissementVM = new RegleVM<ReportPropertiesVM>
        (
            this,
            monVM =>
            {
                bool ok = true;
                string message = string.Empty;

                if (monVM.IsListing && monVM.ProprieteListing != null)
                {
                    var retourTmp = monVM.ProprieteListing.Totaux.IsAvertissement();

                    ok &= retourTmp.IsOperationReussie;
                    message += retourTmp.MessageErreur + Environment.NewLine;
                }
                else if (monVM.IsTableauCroise && monVM.ProprieteTableauCroise != null)
                {
                    var retourTmp = monVM.ProprieteTableauCroise.TotauxLigne.IsAvertissement();

                    ok &= retourTmp.IsOperationReussie;
                    message += retourTmp.MessageErreur + Environment.NewLine;

                    retourTmp = monVM.ProprieteTableauCroise.TotauxColonne.IsAvertissement();
                    ok &= retourTmp.IsOperationReussie;
                    message += retourTmp.MessageErreur + Environment.NewLine;
                }

                return new RetourAvecErreur(ok, message);
            }
        );

        // Runs only after every sub-view-model property has been assigned.
        this.InitialiseSousVM();
    }



    #endregion

    #region "Propriétés"

    /// <summary>
    /// Re-checked by IsValide before base validation runs.
    /// </summary>
    public RegleBase AvertissementVM { get; }

    #region Rubans

    public ReportVM Report { get; }

    #endregion

    #region Onglets

    public FormatBaseDC FormatReport { get; }

    public ProprieteTableauCroiseDC ProprieteTableauCroise { get; }

    public ListingPropertyVM ProprieteListing { get; }

    public ProprieteGeneraleDC ProprieteGenerale { get; }

    public ProprieteGraphiqueDC ProprieteGraphique { get; }

    public ProprieteJaugeDC ProprieteJauge { get; }

    /// <summary>
    /// Static, so the chosen tab is shared by all instances and is still selected when another
    /// report editor opens; it starts on Conception.
    /// </summary>
    private static EnumOnglet _ongletSelected = EnumOnglet.Conception;
    /// <summary>
    /// Property names are computed once per type and reused for change notifications.
    /// </summary>
    private static readonly string _ongletSelectedPropertyName = ReflexionHelper<ReportPropertiesVM>.GetNomMembreAvecAjout(monvm => monvm.OngletSelected);

    public EnumOnglet OngletSelected
    {
        get { return _ongletSelected; }
        set
        {
            _ongletSelected = value;
            this.OnPropertyChanged(_ongletSelectedPropertyName);

            // IsOngletFormatSelected is derived from this value, so its notification is raised
            // too.
            this.OnPropertyChanged(_isOngletFormatSelectedPropertyName);
        }
    }

    private static readonly string _isOngletFormatSelectedPropertyName = ReflexionHelper<ReportPropertiesVM>.GetNomMembreAvecAjout(monvm => monvm.IsOngletFormatSelected);
    public bool IsOngletFormatSelected
    {
        get { return this.OngletSelected == EnumOnglet.Formater; }
    }

    public bool IsTableauCroise
    {
        get { return ExtensionsHelper.IsIn(this.Report.SelectedTypeReportVM, EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd); }
    }

    public bool IsTableauCroiseOuListing
    {
        get
        {
            return ExtensionsHelper.IsIn
                (
                    this.Report.SelectedTypeReportVM,
                    EnumTypeReportVM.TableauCroise,
                    EnumTypeReportVM.TableauCroiseTcd,
                    EnumTypeReportVM.Listing,
                    EnumTypeReportVM.ListingTcd
                );
        }
    }


    public bool IsListing
    {
        get { return ExtensionsHelper.IsIn(this.Report.SelectedTypeReportVM, EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd); }
    }

    public bool IsOngletGrapheVisible
    {
        get
        {
            // The && chain short-circuits, so ProprieteGraphique is read only for TableauCroise
            // and Waterfall, the types whose constructor branch builds it.
            return
                this.IsBuilder
                && ExtensionsHelper.IsIn
                (
                    this.Report.SelectedTypeReportVM,
                    EnumTypeReportVM.TableauCroise,
                    EnumTypeReportVM.Waterfall
                )
                && this.ProprieteGraphique.GetIsExecuterAvecGraphe()
                && !this.Report.ProprieteGenerale.GetIsTotaux()
                ;
        }
    }

    public bool IsOngletJaugeVisible
    {
        // The type test comes before ProprieteJauge is read, and ProprieteJauge is built only for
        // Cellule.
        get { return this.IsBuilder && this.Report.SelectedTypeReportVM == EnumTypeReportVM.Cellule && this.ProprieteJauge.GetExecutesWithGraph(); }
    }
    #endregion


    public bool HasChampLigne
    {
        get { return ActivableHelper.HasActif(this.Report.ListeChampsLignes); }
    }
    public bool HasChampColonne
    {
        get { return ActivableHelper.HasActif(this.Report.ListeChampsColonnes); }
    }

    /// <summary>
    /// True only for cross tab types that have at least one active row or column field.
    /// </summary>
    public bool HasFixerHierarchique
    {
        get
        {
            EnumTypeReportVM typeReport = this.Report.SelectedTypeReportVM;

            bool isTypeOk = ExtensionsHelper.IsIn(typeReport, EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd);

            return isTypeOk && (this.HasChampLigne || this.HasChampColonne);
        }
    }

    public bool IsBuilder { get { return EditeurRUI.Produit == EnumProduit.MyBuilder; } }


    /// <summary>
    /// Totals are offered in both the MyBuilder and MyBrowser products, while IsBuilder requires
    /// MyBuilder alone.
    /// </summary>
    public bool IsTotauxAccessible { get { return ExtensionsHelper.IsIn(EditeurRUI.Produit, EnumProduit.MyBuilder, EnumProduit.MyBrowser); } }


    #endregion

    #region Commandes

    // Méthode communes
    public override RetourAvecErreur IsAvertissement()
    {
        // A listing checks its totals; a cross tab checks its row totals and then its column
        // totals. Other types return success with an empty message.
        bool ok = true;
        string message = string.Empty;

        if (this.IsListing && this.ProprieteListing != null)
        {
            var retourTmp = this.ProprieteListing.Totaux.IsAvertissement();

            ok &= retourTmp.IsOperationReussie;
            message += retourTmp.MessageErreur + Environment.NewLine;
        }
        else if (this.IsTableauCroise && this.ProprieteTableauCroise != null)
        {
            var retourTmp = this.ProprieteTableauCroise.TotauxLigne.IsAvertissement();

            ok &= retourTmp.IsOperationReussie;
            message += retourTmp.MessageErreur + Environment.NewLine;

            retourTmp = this.ProprieteTableauCroise.TotauxColonne.IsAvertissement();
            ok &= retourTmp.IsOperationReussie;
            message += retourTmp.MessageErreur + Environment.NewLine;
        }

        return new RetourAvecErreur(ok, message);
    }

    public override RetourAvecErreur IsValide()
    {
        // Refreshes the warning rule before base validation, so its state matches the current
        // totals.
        this.AvertissementVM?.Verifier();

        return base.IsValide();
    }

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Creation is not supported for report properties; any call throws.
        throw new InterneException("ReportBuilderEditeurVm.CreerUndoRedoPourCreation");
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // Entries are added in a fixed order: general properties, then type-specific ones, then
        // formatting.
        List<UndoRedoBase> ceReport = new List<UndoRedoBase>();

        ceReport.Add(this.ProprieteGenerale.CreerUndoRedoPourModification());

        // Only the two cross tab types contribute cross-tab undo, though waterfall also builds
        // ProprieteTableauCroise.
        if (ExtensionsHelper.IsIn(this.Report.SelectedTypeReportVM, EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd))
        {
            ceReport.Add(this.ProprieteTableauCroise.CreerUndoRedoPourModification());
        }

        if (ExtensionsHelper.IsIn(this.Report.SelectedTypeReportVM, EnumTypeReportVM.TableauCroise, EnumTypeReportVM.Waterfall))
        {
            ceReport.Add(this.ProprieteGraphique.CreerUndoRedoPourModification());
        }

        if (ExtensionsHelper.IsIn(this.Report.SelectedTypeReportVM, EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd))
        {
            ceReport.Add(this.ProprieteListing.CreerUndoRedoPourModification());
        }

        if (this.Report.SelectedTypeReportVM == EnumTypeReportVM.Cellule)
        {
            // The gauge exposes its undo through CreateUndoRedo rather than
            // CreerUndoRedoPourModification.
            ceReport.Add(this.ProprieteJauge.CreateUndoRedo());
        }


        // La mise en forme
        if (!this.Report.IsPage)
        {
            if (this.Report.SelectedTypeReportVM == EnumTypeReportVM.TableauCroise)
            {
                ceReport.Add(((CrossTabFormatVM)this.FormatReport).CreerUndoRedoPourModification());
            }
            else if (ExtensionsHelper.IsIn(this.Report.SelectedTypeReportVM, EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd, EnumTypeReportVM.TableauCroiseTcd))
            {
                ceReport.Add(((ListingFormatVM)this.FormatReport).CreerUndoRedoPourModification());
            }
        }

        // All gathered entries become a single undo step labelled with the report-options text.
        UndoRedoComposite edeuxREport = new UndoRedoComposite(ceReport, Traduction.rs_OptionsReport, null);
        return edeuxREport;
    }


    #endregion

    /// <summary>
    /// Releases the subscription held by the general properties when the editor closes.
    /// </summary>
    public override void OnFermer()
    {
        ProprieteGenerale.Unsubscribe();
    }
}

internal sealed partial class SourceSelectionVM2 : VueModeleBaseDC
{
    /// <summary>
    /// Configuration manager whose project servers supply the listed sources.
    /// </summary>
    private readonly ManagerConfigurationBuilderVM _managerConfigVm;
    private readonly ReportContext2 _vieuwModelParent;

    /// <summary>
    /// Shared selector linking the selection state of the wrapped sources.
    /// </summary>
    private readonly SelecteurMultiple<NommableValeurVM<SourceProjetClient>> _selecteurMultiple;
    private readonly MyObservableNommableValeurCollection<SourceProjetClient> _sources;

    internal SourceSelectionVM2(ManagerConfigurationBuilderVM managerConfig, ReportContext2 vieuwModelParent)
    {
        this._managerConfigVm = managerConfig;
        this._vieuwModelParent = vieuwModelParent;

        this._selecteurMultiple = new SelecteurMultiple<NommableValeurVM<SourceProjetClient>>();


        // Flattens the sources of every project server into one list, then keeps only those
        // GetListeAutorised returns.
        List<SourceProjetClient> datasources = 
                ServeurProjetVM.GetListeAutorised(managerConfig.ManagerConfigurationProjet.ServeursProjets.SelectMany(serveur => serveur.GetSources()).ToList());

        // Wraps each source under its Nom and attaches it to the shared multiple selector.
        this._sources = new MyObservableNommableValeurCollection<SourceProjetClient>(datasources, monsource => monsource.Nom, this._selecteurMultiple);

        // Sorted by name so the list is shown in alphabetical order.
        this.Sources.Sort(monsource => monsource.Nom);

        // Selection changes made through the selector are routed to
        // OnSelecteurMultipleSelectionChanged.
        this._selecteurMultiple.SelectionChanged += this.OnSelecteurMultipleSelectionChanged;
    }

    #region Propriétés

    public MyObservableNommableValeurCollection<SourceProjetClient> Sources { get { return this._sources; } }

    private static readonly string _isAllSourcesSelectedPropertyName = ReflexionHelper<SourceSelectionVM2>.GetNomMembreAvecAjout(monvm => monvm.IsAllSourcesSelected);
    public bool? IsAllSourcesSelected
    {
        // Returns true when all sources are selected, false when none are, and null when the
        // selection is mixed. For an empty list the first test already passes, so the result is
        // true.
        get
        {
            if (this.Sources.All(monvm => monvm.IsSelected))
            {
                return true;
            }

            if (this.Sources.All(monvm => !monvm.IsSelected))
            {
                return false;
            }

            return null;
        }
        // Setting null selects nothing and clears nothing, yet a change notification is still
        // raised.
        set
        {
            if (value != null)
            {
                if (value.Value)
                {
                    this.Sources.ForEach(monvm => monvm.IsSelected = true);
                }
                else
                {
                    this.Sources.ForEach(monvm => monvm.IsSelected = false);
                }
            }

            this.OnPropertyChanged(_isAllSourcesSelectedPropertyName);
        }
    }

    #endregion

    #region Commandes

    private ICommand _okCommand;

    /// <summary>
    /// The command is created on first access and then reused; it runs OkClick.
    /// </summary>
    public ICommand OkCommand { get { return this._okCommand ?? (this._okCommand = new DelegateCommand(this.OkClick)); } }

    #endregion
}
