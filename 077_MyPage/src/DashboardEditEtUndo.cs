internal sealed partial class DashboardEditVM : MyKernel.RUI.VueModele.ProprieteVueModeleDCBase
{
    /// <summary>
    /// The dashboard being edited. Its bound object supplies the starting values of every edited
    /// field. On the creation path it also receives the edited values directly.
    /// </summary>
    private readonly MyPage.RUI.VueModele.MyDashboardVM.DashboardVM _dashboard;
    private readonly MyPage.RUI.VueModele.ProjetPageDC _projetPageDC;
    /// <summary>
    /// The uniqueness rule is built over a list of sibling names collected once in the constructor.
    /// A sibling renamed after this view model is created is not reflected in that list.
    /// </summary>
    private readonly MyKernel.RUI.Commun.Regle.NomUniqueDansListe _regleNomUnique;
    private readonly MyKernel.RUI.Commun.Regle.NomFichierValide _regleNomFichier;
    private readonly MyKernel.RUI.VueModele.RegleLambda _reglePublication;
    /// <summary>
    /// Backing fields hold the edited values apart from the dashboard's bound object. The
    /// constructor copies values in, and the two undo/redo factory methods carry them back out.
    /// </summary>
    private string _nom;
    /// <summary>
    /// Each property-name string is filled once by the static constructor and reused on every
    /// OnPropertyChanged call, so no name is recomputed per assignment.
    /// </summary>
    private static readonly string NomPropertyName;
    private string _description;
    private static readonly string DescriptionPropertyName;
    private System.Nullable<System.DateTime> _debutPublication;
    private static readonly string DebutPublicationPropertyName;
    private System.Nullable<System.DateTime> _finPublication;
    private static readonly string FinPublicationPropertyName;
    /// <summary>
    /// The constructor must assign the properties before the rules exist. While the rule fields are
    /// still null, the null-conditional Verifier calls in the setters are skipped, so no rule runs
    /// against half-loaded values.
    /// </summary>
    internal DashboardEditVM(MyPage.RUI.VueModele.MyDashboardVM.DashboardVM dashboard, MyPage.RUI.VueModele.ProjetPageDC projetPageDC, bool isCreation, MyKernel.RUI.UndoRedo.UndoRedoManager undoRedoManager)
        : base(isCreation, undoRedoManager, true)
    {
        _dashboard = dashboard;
        _projetPageDC = projetPageDC;
        // The properties are set through their setters rather than the fields, so PropertyChanged
        // is raised. The rule fields are null at this point, so only the notifications happen.
        Nom = _dashboard.ObjetBinded.Nom;
        Description = _dashboard.ObjetBinded.Description;
        DebutPublication = _dashboard.ObjetBinded.DebutPublication;
        FinPublication = _dashboard.ObjetBinded.FinPublication;
        // A selected folder limits the uniqueness check to that folder's items. With no folder
        // selected, the project's top-level Dashboards collection is used instead.
        MyPage.RUI.VueModele.MyDashboardVM.DashboardGroupeVM dossier = projetPageDC.GetDossierSelectionne();
        // The (object) cast makes the null test a plain reference comparison, so any == operator
        // overloaded on DashboardGroupeVM is not invoked.
        System.Collections.Generic.IEnumerable<MyPage.RUI.VueModele.Interface.IDashboardBaseVM<VelmeRex.BI.Classe.DashboardBase>> dashboards = (object)dossier == null
            ? (System.Collections.Generic.IEnumerable<MyPage.RUI.VueModele.Interface.IDashboardBaseVM<VelmeRex.BI.Classe.DashboardBase>>)projetPageDC.Dashboards
            : dossier.Liste;
        // The name selector delegate is created on first use and stored in the static cache field,
        // so later instances reuse the same delegate. ToList turns the names into a fixed list at
        // this moment.
        System.Collections.Generic.List<string> noms = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(dashboards, DashboardEditCache.NomSelector ?? (DashboardEditCache.NomSelector = DashboardEditCache.Instance.GetNom)));
        // The rules receive getter delegates rather than the current name, so each Verifier call
        // reads the name through the delegate when the check actually runs.
        _regleNomUnique = new MyKernel.RUI.Commun.Regle.NomUniqueDansListe((System.Func<string>)NomPourRegleNomUnique, (System.Collections.Generic.IEnumerable<string>)noms, null);
        base.Regles.Add((MyKernel.RUI.VueModele.RegleBase)(object)_regleNomUnique);
        _regleNomFichier = new MyKernel.RUI.Commun.Regle.NomFichierValide((System.Func<string>)NomPourRegleNomFichier, false);
        base.Regles.Add((MyKernel.RUI.VueModele.RegleBase)(object)_regleNomFichier);
        // The publication rule takes no value of its own. Each check calls
        // VerifierPeriodePublication, which decides from the current dates, and the rule uses the
        // default icon value.
        _reglePublication = new MyKernel.RUI.VueModele.RegleLambda((System.Func<MyException.FW.Interface.IRetourAvecErreur>)VerifierPeriodePublication, default(MyKernel.RUI.VueModele.MyEnum.EnumRegleIcone));
        base.Regles.Add((MyKernel.RUI.VueModele.RegleBase)(object)_reglePublication);
    }

    /// <summary>
    /// The static constructor runs before the first instance is created, so the property-name
    /// fields are ready before any setter raises a notification.
    /// </summary>
    static DashboardEditVM()
    {
        NomPropertyName = MyCore.FW.Helper.ReflexionHelper<DashboardEditVM>.GetNomMembreAvecAjout<string>(vm => vm.Nom);
        DescriptionPropertyName = MyCore.FW.Helper.ReflexionHelper<DashboardEditVM>.GetNomMembreAvecAjout<string>(vm => vm.Description);
        DebutPublicationPropertyName = MyCore.FW.Helper.ReflexionHelper<DashboardEditVM>.GetNomMembreAvecAjout<System.DateTime?>(vm => vm.DebutPublication);
        FinPublicationPropertyName = MyCore.FW.Helper.ReflexionHelper<DashboardEditVM>.GetNomMembreAvecAjout<System.DateTime?>(vm => vm.FinPublication);
    }

    public string Nom
    {
        get
        {
            return _nom;
        }
        // The notification is raised first, then both name rules are rechecked. This happens on
        // every assignment, including one that stores the same value again.
        set
        {
            _nom = value;
            OnPropertyChanged(NomPropertyName);
            _regleNomUnique?.Verifier();
            _regleNomFichier?.Verifier();
        }
    }

    public string Description
    {
        get
        {
            return _description;
        }
        // Description has no rule attached, so assigning it only stores the value and raises the
        // notification.
        set
        {
            _description = value;
            OnPropertyChanged(DescriptionPropertyName);
        }
    }

    public System.DateTime? DebutPublication
    {
        get
        {
            return _debutPublication;
        }
        // This setter rechecks the publication rule before raising PropertyChanged, the reverse of
        // Nom's order. Both dates share the one rule, so changing either end revalidates the whole
        // period.
        set
        {
            _debutPublication = value;
            _reglePublication?.Verifier();
            OnPropertyChanged(DebutPublicationPropertyName);
        }
    }

    public System.DateTime? FinPublication
    {
        get
        {
            return _finPublication;
        }
        // This is the same rule instance as for DebutPublication. Editing the end date therefore
        // re-evaluates the pair, not just this value.
        set
        {
            _finPublication = value;
            _reglePublication?.Verifier();
            OnPropertyChanged(FinPublicationPropertyName);
        }
    }

    /// <summary>
    /// The value comes solely from the dashboard's lock flag on each read. Nothing here raises a
    /// change notification for it.
    /// </summary>
    public bool IsModifiable => !_dashboard.IsImportVerrouilled;

    /// <summary>
    /// On the creation path, the edited values are written onto the dashboard before the add
    /// operation is built, so the dashboard handed to DashboardAddUndoRedo already holds its final
    /// state. The name is trimmed: "  Ventes " is stored as "Ventes". It goes through
    /// _dashboard.Nom, while the other three values go onto ObjetBinded.
    /// </summary>
    public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourCreation()
    {
        _dashboard.Nom = Nom.Trim();
        _dashboard.ObjetBinded.Description = Description;
        _dashboard.ObjetBinded.DebutPublication = DebutPublication;
        _dashboard.ObjetBinded.FinPublication = FinPublication;
        return new DashboardAddUndoRedo(_dashboard, _projetPageDC, true);
    }

    /// <summary>
    /// On the modification path, nothing is copied here. The project data context flag is set
    /// first, then this view model itself is passed to DashboardInfoEdit along with the dashboard.
    /// </summary>
    public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourModification()
    {
        _projetPageDC.embeddedGuidPending = true;
        return new MyPage.RUI.VueModele.DashboardInfoEdit(this, _dashboard, _projetPageDC);
    }

    [System.Serializable]
    private sealed partial class DashboardEditCache
    {
        public static System.Func<MyPage.RUI.VueModele.Interface.IDashboardBaseVM<VelmeRex.BI.Classe.DashboardBase>, string> NomSelector;

        public static readonly DashboardEditVM.DashboardEditCache Instance = new DashboardEditVM.DashboardEditCache();
    }
}
/// <summary>
/// Extends the base field move with two settings on the field's bound object: the graphic indicator
/// position and the map representation. Both are captured as before/after pairs at construction.
/// </summary>
internal sealed class MoveChampReportUndo : MyBuilder.RUI.UndoRedo.DeplacerChampReport
{
    private readonly MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique _positionInitiale;
    private readonly MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique _positionFinale;
    private readonly MyBuilder.BI.BI.MyEnum.EnumRepresentationCarte _representationInitiale;
    private readonly MyBuilder.BI.BI.MyEnum.EnumRepresentationCarte _representationFinale;
    public MoveChampReportUndo(MyBuilder.RUI.VueModele.ReportVM reportVM, MyBuilder.RUI.VueModele.ChampReportVM champReportVM, MyBuilder.Engine.MyEnum.EnumFonction fonction, MyBuilder.RUI.VueModele.MyObservableChampReportCollection collectionSource, MyBuilder.RUI.VueModele.MyObservableChampReportCollection collectionDestination, int index)
        : base(reportVM, champReportVM, fonction, collectionSource, collectionDestination, index)
    {
        // The starting position is read before any change, so undo can put it back. The bound
        // object is accessed as ChampReportCenter.
        _positionInitiale = ((VelmeRex.BI.Classe.ChampReportCenter)champReportVM.ObjetBinded).PositionIndicateurGraphiqueCenter;
        // The destination list is matched by reference. The secondary list gives
        // IndicateurSecondaire and the tertiary list gives IndicateurTertiaire. The tooltip list
        // gives IndicateurInfobulle only when IsTypeBullePoint is true. Everything else, including
        // the tooltip list when IsTypeBullePoint is false, gives IndicateurPrincipal.
        if (collectionDestination == reportVM.ListeChampsIndicateursGraphiquesSecondaires)
        {
            _positionFinale = MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique.IndicateurSecondaire;
        }
        else if (collectionDestination == reportVM.ListeChampsIndicateursGraphiquesTertiaires)
        {
            _positionFinale = MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique.IndicateurTertiaire;
        }
        else if (collectionDestination == reportVM.ListeChampsIndicateursInfobulle && reportVM.IsTypeBullePoint)
        {
            _positionFinale = MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique.IndicateurInfobulle;
        }
        else
        {
            _positionFinale = MyBuilder.BI.BI.MyEnum.EnumPositionIndicateurGraphique.IndicateurPrincipal;
        }
        // The current map representation is stored so that InternalUnDo can restore it alongside
        // the position.
        _representationInitiale = ((VelmeRex.BI.Classe.ChampReportCenter)champReportVM.ObjetBinded).ProprieteChampCarte.RepresentationCarte;
        // The map representation is worked out separately from the position: marker list gives
        // Marqueur, tooltip list on a map report gives Bulle, and anything else gives
        // Choroplethe, a map field's default.
        if (collectionDestination == reportVM.ListeChampsIndicateursMarqueur)
        {
            _representationFinale = MyBuilder.BI.BI.MyEnum.EnumRepresentationCarte.Marqueur;
        }
        else if (collectionDestination == reportVM.ListeChampsIndicateursInfobulle && reportVM.IsTypeCarte)
        {
            _representationFinale = MyBuilder.BI.BI.MyEnum.EnumRepresentationCarte.Bulle;
        }
        else
        {
            _representationFinale = MyBuilder.BI.BI.MyEnum.EnumRepresentationCarte.Choroplethe;
        }
    }

    /// <summary>
    /// The bound object gets its final position and representation before the base move runs. The
    /// two values are always set together, whichever list the field lands in.
    /// </summary>
    protected override void InternalDo()
    {
        VelmeRex.BI.Classe.ChampReportCenter champReportCenter = (VelmeRex.BI.Classe.ChampReportCenter)_ChampSource.ObjetBinded;
        champReportCenter.PositionIndicateurGraphiqueCenter = _positionFinale;
        champReportCenter.ProprieteChampCarte.RepresentationCarte = _representationFinale;
        base.InternalDo();
    }

    /// <summary>
    /// Undo mirrors InternalDo. It restores both captured values first, then lets the base class
    /// move the field back.
    /// </summary>
    protected override void InternalUnDo()
    {
        VelmeRex.BI.Classe.ChampReportCenter champReportCenter = (VelmeRex.BI.Classe.ChampReportCenter)_ChampSource.ObjetBinded;
        champReportCenter.PositionIndicateurGraphiqueCenter = _positionInitiale;
        champReportCenter.ProprieteChampCarte.RepresentationCarte = _representationInitiale;
        base.InternalUnDo();
    }
}
internal sealed partial class ModifierOrdreCouleursUndo : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    /// <summary>
    /// The theme whose color order and palette variation are changed in place by Do and Undo.
    /// </summary>
    private readonly VelmeRex.BI.Classe.Theme.ThemeGraphique _theme;
    /// <summary>
    /// ToList makes a separate list, so later changes to _theme.Ordre do not alter this snapshot.
    /// </summary>
    private readonly System.Collections.Generic.List<VelmeRex.BI.Classe.Theme.IdentifiantCouleur> _ordreInitial;
    private readonly System.Collections.Generic.List<VelmeRex.BI.Classe.Theme.IdentifiantCouleur> _ordreFinal;
    private readonly VelmeRex.BI.MyEnum.EnumVariationPalette? _variationInitiale;
    private readonly VelmeRex.BI.MyEnum.EnumVariationPalette? _variationFinale;
    public ModifierOrdreCouleursUndo(ThemePaletteEditorVM editeur, VelmeRex.BI.Classe.Theme.ThemeGraphique theme)
    {
        _theme = theme;
        _ordreInitial = System.Linq.Enumerable.ToList(_theme.Ordre);
        _variationInitiale = _theme.VariationPalette;
        // When the editor reports its order as modified, the final order is the editor's colors
        // mapped to identifiers in display order. Otherwise it is an empty list, and InternalDo
        // then leaves _theme.Ordre with no entries.
        _ordreFinal = (editeur.IsOrdreModified ? System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(editeur.CouleursGraphique, OrdreCouleurCache.CouleurIdentifiantSelector ?? (OrdreCouleurCache.CouleurIdentifiantSelector = OrdreCouleurCache.Instance.afm))) : new System.Collections.Generic.List<VelmeRex.BI.Classe.Theme.IdentifiantCouleur>());
        // The variation is only reconsidered when IsPaletteTelbeZa is set. Example: with a stored
        // value of null, a chosen value of A and a default of B, the result is A. Choosing B gives
        // null. If the stored value is already A and A is chosen, it stays A.
        if (editeur.IsPaletteTelbeZa)
        {
            VelmeRex.BI.MyEnum.EnumVariationPalette? enumVariationPalette = _variationInitiale;
            if (enumVariationPalette != editeur.Variation.Valeur)
            {
                VelmeRex.BI.MyEnum.EnumVariationPalette valeur = editeur.Variation.Valeur;
                enumVariationPalette = editeur.VariationPaletteTelbeZa;
                // Keeps the variation only when it differs from the report palette's own
                // variation; when the chosen value equals VariationPaletteTelbeZa the final value
                // is null, so the theme falls back to that default instead of storing a copy of
                // it.
                _variationFinale = ((valeur != enumVariationPalette) ? new VelmeRex.BI.MyEnum.EnumVariationPalette?(editeur.Variation.Valeur) : ((VelmeRex.BI.MyEnum.EnumVariationPalette?)null));
            }
            else
            {
                // The editor's value already equals the stored variation, so the variation is kept
                // unchanged.
                _variationFinale = _variationInitiale;
            }
        }
        else
        {
            // Without IsPaletteTelbeZa, the variation is never touched by this operation.
            _variationFinale = _variationInitiale;
        }
    }

    /// <summary>
    /// The list is cleared and refilled rather than replaced, so any holder of the same
    /// _theme.Ordre list object sees the new order.
    /// </summary>
    protected override void InternalDo()
    {
        _theme.Ordre.Clear();
        _theme.Ordre.AddRange(_ordreFinal);
        _theme.VariationPalette = _variationFinale;
    }

    /// <summary>
    /// Undo restores the snapshot taken at construction into the same list object, along with the
    /// initial variation.
    /// </summary>
    protected override void InternalUnDo()
    {
        _theme.Ordre.Clear();
        _theme.Ordre.AddRange(_ordreInitial);
        _theme.VariationPalette = _variationInitiale;
    }

    /// <summary>
    /// The operation counts as useful when AreListPareil reports the two orders as different, or
    /// the variations differ. Nullable == treats two nulls as equal, so null to null with the same
    /// order is not useful.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        bool flag = MyCore.FW.Helper.EnumerableHelper.AreListPareil((System.Collections.Generic.IReadOnlyList<VelmeRex.BI.Classe.Theme.IdentifiantCouleur>)_ordreInitial, (System.Collections.Generic.IReadOnlyList<VelmeRex.BI.Classe.Theme.IdentifiantCouleur>)_ordreFinal);
        if (flag)
        {
            flag = _variationFinale == _variationInitiale;
        }
        return !flag;
    }

    /// <summary>
    /// The label is a fixed translated resource with no variable part.
    /// </summary>
    public override string GetLibelle()
    {
        return MyTranslation.FW.Traduction.rs_ModificationCouleursGraphique;
    }

    [System.Serializable]
    private sealed partial class OrdreCouleurCache
    {
        public static System.Func<MyPage.RUI.VueModele.NuancierVM, VelmeRex.BI.Classe.Theme.IdentifiantCouleur> CouleurIdentifiantSelector;

        public static readonly ModifierOrdreCouleursUndo.OrdreCouleurCache Instance = new ModifierOrdreCouleursUndo.OrdreCouleurCache();
    }
}
/// <summary>
/// Switches the active report. KPI reports are held by the builder through ReportKPIDC rather than
/// the plain report path, so they get their own handling. Reports with no KPI on either side use
/// the base behavior.
/// </summary>
internal sealed class ReportActifRestoreUndo : MyBuilder.RUI.UndoRedo.RecupererReportActif
{
    private readonly bool _isFinalKPI;
    private readonly bool _isInitialKPI;
    private readonly MyPage.RUI.VueModele.BuilderPageDC _builderPageDC;
    private readonly MyPage.RUI.VueModele.ReportKPIDC _reportKPIDCFinal;
    private readonly MyPage.RUI.VueModele.ReportKPIDC _reportKPIDCInitial;
    internal ReportActifRestoreUndo(MyPage.RUI.VueModele.BuilderPageDC builderPageDC, VelmeRex.BI.Classe.ReportCenter reportInitial, VelmeRex.BI.Classe.ReportCenter reportFinal)
        : base((MyBuilder.RUI.VueModele.BuilderBaseDC)builderPageDC, (MyBuilder.BI.BI.Classe.ReportExecutableBase)reportInitial, (MyBuilder.BI.BI.Classe.ReportExecutableBase)reportFinal)
    {
        _builderPageDC = builderPageDC;
        // Both flags are computed once from the report types and decide every later Do and Undo
        // branch.
        _isFinalKPI = ((MyBuilder.BI.BI.Classe.ReportBase)reportFinal).TypeReport == MyBuilder.Engine.MyEnum.EnumTypeReport.KPI;
        _isInitialKPI = ((MyBuilder.BI.BI.Classe.ReportBase)reportInitial).TypeReport == MyBuilder.Engine.MyEnum.EnumTypeReport.KPI;
        if (_isFinalKPI)
        {
            // The final KPI data context is created once here, so every redo installs this same
            // instance.
            _reportKPIDCFinal = new MyPage.RUI.VueModele.ReportKPIDC(_builderPageDC, (VelmeRex.BI.Classe.ReportKPI)(object)_ReportFinal);
        }
        if (_isInitialKPI)
        {
            // This captures whatever KPI context the builder holds right now. The object must
            // therefore be constructed while the initial KPI report is still active.
            _reportKPIDCInitial = _builderPageDC.ReportKPIDC;
        }
    }

    /// <summary>
    /// If the final report is a KPI (including KPI to KPI), its context is installed. If only the
    /// initial report is a KPI, the context is cleared and the final report is shown the normal
    /// way. Otherwise the base runs.
    /// </summary>
    protected override void InternalDo()
    {
        if (_isFinalKPI)
        {
            _builderPageDC.ReportKPIDC = _reportKPIDCFinal;
            _builderPageDC.cdr(_reportKPIDCFinal.ObjetBinded);
            _builderPageDC.ReportVM.UpdateSelectedTypeReport();
        }
        else if (_isInitialKPI)
        {
            _builderPageDC.ReportKPIDC = null;
            _builderPageDC.AfficherReport(_ReportFinal);
            _builderPageDC.ReportVM.MettreAJourHasTotauxModeles();
            _builderPageDC.ReportVM.UpdateSelectedTypeReport();
        }
        else
        {
            base.InternalDo();
        }
    }

    /// <summary>
    /// Undo uses different tests than InternalDo. In a KPI to KPI switch, the second branch must
    /// restore the captured initial context, not just clear one. A non-KPI initial report after a
    /// KPI final report is shown the normal way again.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (_isFinalKPI && !_isInitialKPI)
        {
            _builderPageDC.ReportKPIDC = null;
            _builderPageDC.AfficherReport(_ReportInitial);
            _builderPageDC.ReportVM.MettreAJourHasTotauxModeles();
            _builderPageDC.ReportVM.UpdateSelectedTypeReport();
        }
        else if (_isInitialKPI)
        {
            _builderPageDC.ReportKPIDC = _reportKPIDCInitial;
            // Restoring the context alone is not enough: its principal report is reapplied as the
            // selected report before the type display is refreshed.
            _builderPageDC.ReportKPIDC.ApplySelectedReport((MyBuilder.RUI.VueModele.ReportVM)_reportKPIDCInitial.GetReportPrincipal());
            _builderPageDC.ReportVM.UpdateSelectedTypeReport();
        }
        else
        {
            base.InternalUnDo();
        }
    }
}
/// <summary>
/// The base class removes the tile from the displayed list. This class also removes the item from
/// the dashboard's glossary model and switches the left tab to the glossary so the change is
/// visible.
/// </summary>
internal sealed class DeleteGlossaryItemUndo : MyKernel.RUI.UndoRedo.SupprimerElement<MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ItemGlossaireVM, VelmeRex.BI.Classe.ItemGlossaire>>
{
    private readonly MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ItemGlossaireVM, VelmeRex.BI.Classe.ItemGlossaire> _tuile;
    public DeleteGlossaryItemUndo(System.Collections.Generic.IList<MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ItemGlossaireVM, VelmeRex.BI.Classe.ItemGlossaire>> liste, MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ItemGlossaireVM, VelmeRex.BI.Classe.ItemGlossaire> tuile)
        : base(liste, tuile, string.Format(MyTranslation.FW.Traduction.rs_SuppressionDefintionX, tuile.Nom))
    {
        _tuile = tuile;
    }

    protected override void InternalDo()
    {
        // The base tile removal runs first, then the model item is removed. The tab is selected on
        // every redo.
        base.InternalDo();
        MyPage.RUI.VueModele.ConstructionDashboardVM constructionDashboard = _tuile.ItemVM.constructionDashboard;
        constructionDashboard.SelectionnerOngletDeGauche(MyPage.RUI.VueModele.ConstructionDashboardVM.EnumIndexOngletDeGauche.Glossaire);
        constructionDashboard.ObjetBinded.Glossaire.Remove(_tuile.ItemVM.ObjetBinded);
    }

    protected override void InternalUnDo()
    {
        // The tile is reinserted by the base class first, then the model item goes back at the
        // tile's recorded index.
        base.InternalUnDo();
        MyPage.RUI.VueModele.ConstructionDashboardVM constructionDashboard = _tuile.ItemVM.constructionDashboard;
        constructionDashboard.SelectionnerOngletDeGauche(MyPage.RUI.VueModele.ConstructionDashboardVM.EnumIndexOngletDeGauche.Glossaire);
        // _IndexElement comes from the base class. If it exceeds the glossary's count, Insert
        // would throw, so the item is appended. For example, index 5 with 3 items appends. Index 3
        // with 3 items uses Insert(3), which is valid and also lands at the end.
        if (_IndexElement > constructionDashboard.ObjetBinded.Glossaire.Count)
        {
            constructionDashboard.ObjetBinded.Glossaire.Add(_tuile.ItemVM.ObjetBinded);
        }
        else
        {
            constructionDashboard.ObjetBinded.Glossaire.Insert(_IndexElement, _tuile.ItemVM.ObjetBinded);
        }
    }
}
/// <summary>
/// Holds a static predicate slot over IBlocVM and a single shared instance, in the same cache shape
/// as the nested caches of the other classes here.
/// </summary>
internal static class BlocCacheHolder
{
    [System.Serializable]
    private sealed class BlocCache
    {
        public static System.Func<MyPage.RUI.VueModele.Interface.IBlocVM, bool> BlocPredicate;

        public static readonly BlocCacheHolder.BlocCache Instance = new BlocCacheHolder.BlocCache();
    }
}
internal sealed partial class MoveToReportUndo : MyBuilder.RUI.UndoRedo.PasserEnReport
{
    /// <summary>
    /// For KPI sources, _kpiInitial is the live KPI object, and _kpiFinal is a clone in which one
    /// sub-report is replaced.
    /// </summary>
    private readonly VelmeRex.BI.Classe.ReportKPI _kpiFinal;
    private readonly VelmeRex.BI.Classe.ReportKPI _kpiInitial;
    private readonly bool _isKPI;
    internal MoveToReportUndo(VelmeRex.BI.Classe.ReportCenter reportSource, VelmeRex.BI.Classe.ReportCenter reportCible, MyPage.RUI.VueModele.BuilderPageDC builderPageDC)
        : base((MyBuilder.BI.BI.Classe.ReportExecutableBase)reportSource, (MyBuilder.BI.BI.Classe.ReportExecutableBase)reportCible, (MyBuilder.RUI.VueModele.BuilderBaseDC)(object)builderPageDC)
    {
        // KPI handling depends only on the source report's type, read once at construction.
        _isKPI = ((MyBuilder.BI.BI.Classe.ReportBase)reportSource).TypeReport == MyBuilder.Engine.MyEnum.EnumTypeReport.KPI;
        if (_isKPI)
        {
            _kpiInitial = builderPageDC.ReportKPIDC.ObjetBinded;
            // The clone is made once at construction, so every redo reinstalls the same cloned
            // KPI.
            _kpiFinal = _kpiInitial.ClonerKPI(builderPageDC.GetConstructionDashboard());
            // The source is compared by reference with the principal report's bound object. If
            // they match, the clone's principal is replaced. Otherwise its secondary report is
            // replaced, keeping the replaced report's name and type.
            if ((object)reportSource == ((MyKernel.RUI.VueModele.VueModeleBase<MyBuilder.BI.BI.Classe.ReportExecutableBase>)(object)builderPageDC.ReportKPIDC.GetReportPrincipal()).ObjetBinded)
            {
                _kpiFinal.ReportPrincipal = aga(reportCible, ((MyBuilder.BI.BI.Classe.ReportExecutableBase)_kpiFinal.ReportPrincipal).Nom, ((MyBuilder.BI.BI.Classe.ReportBase)_kpiFinal.ReportPrincipal).TypeReport, builderPageDC);
            }
            else
            {
                _kpiFinal.ReportSecondaire = aga(reportCible, ((MyBuilder.BI.BI.Classe.ReportExecutableBase)_kpiFinal.ReportSecondaire).Nom, ((MyBuilder.BI.BI.Classe.ReportBase)_kpiFinal.ReportSecondaire).TypeReport, builderPageDC);
            }
        }
        else
        {
            // For non-KPI reports, an identifier is generated and assigned to the base class's
            // _SelectedReport here. This happens once at construction, not on each redo.
            MyKernel.BI.BI.Helper.GenerateurIdentifiant.GenererEtModifierId<MyBuilder.BI.BI.Classe.ReportBase>(builderPageDC.GetConstructionDashboard(), (MyBuilder.BI.BI.Classe.ReportBase)_SelectedReport, true, string.Empty, true, null);
        }
    }

    /// <summary>
    /// The KPI path swaps the whole KPI object on the builder instead of running the base report
    /// change.
    /// </summary>
    protected override void InternalDo()
    {
        if (_isKPI)
        {
            ((MyPage.RUI.VueModele.BuilderPageDC)(object)_BuilderBaseDc).cdr(_kpiFinal);
        }
        else
        {
            base.InternalDo();
        }
    }

    /// <summary>
    /// Undo hands back the original KPI object captured at construction, not a copy of it.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (_isKPI)
        {
            ((MyPage.RUI.VueModele.BuilderPageDC)(object)_BuilderBaseDc).cdr(_kpiInitial);
        }
        else
        {
            base.InternalUnDo();
        }
    }

    /// <summary>
    /// Static delegate slots for transforming and visiting ChampReport values, plus the singleton
    /// instance the cache pattern uses.
    /// </summary>
    [System.Serializable]
    private sealed class ChampReportCache
    {
        public static System.Func<MyBuilder.BI.BI.Classe.ChampReport, MyBuilder.BI.BI.Classe.ChampReport> ChampTransform;

        public static System.Action<MyBuilder.BI.BI.Classe.ChampReport> ChampAction;

        public static System.Func<MyBuilder.BI.BI.Classe.ChampReport, MyBuilder.BI.BI.Classe.ChampReport> ChampTransformAlt;

        public static System.Action<MyBuilder.BI.BI.Classe.ChampReport> ChampActionAlt;

        public static readonly MoveToReportUndo.ChampReportCache Instance = new MoveToReportUndo.ChampReportCache();
    }
}
/// <summary>
/// Orders dashboard entries so that groups come before dashboards, then by name. For example, group
/// "Zeta" sorts before dashboard "Alpha". Two dashboards, "alpha" and "Beta", sort alpha first
/// because the comparison uses the current culture and ignores case.
/// </summary>
internal sealed class DashboardComparer : System.Collections.Generic.IComparer<MyPage.RUI.VueModele.Interface.IDashboardBaseVM<VelmeRex.BI.Classe.DashboardBase>>
{
    public int Compare(MyPage.RUI.VueModele.Interface.IDashboardBaseVM<VelmeRex.BI.Classe.DashboardBase> premier, MyPage.RUI.VueModele.Interface.IDashboardBaseVM<VelmeRex.BI.Classe.DashboardBase> second)
    {
        if (premier is MyPage.RUI.VueModele.MyDashboardVM.DashboardGroupeVM && second is MyPage.RUI.VueModele.MyDashboardVM.DashboardVM)
        {
            return -1;
        }
        if (second is MyPage.RUI.VueModele.MyDashboardVM.DashboardGroupeVM && premier is MyPage.RUI.VueModele.MyDashboardVM.DashboardVM)
        {
            return 1;
        }
        // Two groups, two dashboards, or any other pair not covered above fall through to the name
        // comparison. Both items are read through INomModifiable.
        return string.Compare(((MyKernel.BI.BI.Interface.INomModifiable)premier).Nom, ((MyKernel.BI.BI.Interface.INomModifiable)second).Nom, System.StringComparison.CurrentCultureIgnoreCase);
    }
}
internal sealed partial class DashboardPersistenceUndo : MyKernel.RUI.UndoRedo.UndoRedoBase
{
    /// <summary>
    /// The two persisted states. InternalDo and InternalUnDo each pass one of them to the same
    /// helper, so the edit is replayed in both directions from whole snapshots.
    /// </summary>
    private readonly MyPersistance.FW.Persistance.Classe.GroupePersistantDico _persistanceInitiale;
    private readonly MyPersistance.FW.Persistance.Classe.GroupePersistantDico _persistanceFinale;
    private readonly MyPage.RUI.VueModele.MyDashboardVM.DashboardVM _dashboard;
    private readonly MyPage.RUI.VueModele.ProjetPageDC _projetPageDC;
    internal DashboardPersistenceUndo(MyPersistance.FW.Persistance.Classe.GroupePersistantDico persistanceInitiale, MyPersistance.FW.Persistance.Classe.GroupePersistantDico persistanceFinale, MyPage.RUI.VueModele.MyDashboardVM.DashboardVM dashboard, MyPage.RUI.VueModele.ProjetPageDC projetPageDC)
    {
        _persistanceInitiale = persistanceInitiale;
        _persistanceFinale = persistanceFinale;
        _dashboard = dashboard;
        _projetPageDC = projetPageDC;
    }

    protected override void InternalDo()
    {
        agm(_persistanceFinale);
    }

    protected override void InternalUnDo()
    {
        agm(_persistanceInitiale);
    }

    /// <summary>
    /// Both snapshots are serialized to XML and compared as strings. Identical text means the
    /// operation is reported as not useful.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        string stringXML = MyPersistance.FW.Persistance.Classe.ConvertisseurToXML.ToStringXML((MyPersistance.FW.Persistance.Classe.DonneePersistanteBase)(object)_persistanceInitiale);
        string stringXML2 = MyPersistance.FW.Persistance.Classe.ConvertisseurToXML.ToStringXML((MyPersistance.FW.Persistance.Classe.DonneePersistanteBase)(object)_persistanceFinale);
        return stringXML != stringXML2;
    }

    /// <summary>
    /// The label includes the dashboard's name, read when the label is requested.
    /// </summary>
    public override string GetLibelle()
    {
        return string.Format(MyTranslation.FW.Traduction.rs_ModificationParLotTableauBordX, _dashboard.Nom);
    }
}
internal readonly partial struct ItemPair
{
    private readonly System.Collections.Generic.List<Dialogs.GhostCellVM> _premiers;

    private readonly System.Collections.Generic.List<Dialogs.GhostCellVM> _seconds;

    internal ItemPair(System.Collections.Generic.List<Dialogs.GhostCellVM> premiers, System.Collections.Generic.List<Dialogs.GhostCellVM> seconds)
    {
        _premiers = premiers;
        _seconds = seconds;
    }
}
/// <summary>
/// Builds the three podium format view models (top, other, bottom) from the field's podium. All
/// three share the same two shade palettes and the free-report flag.
/// </summary>
internal sealed class PodiumPropertiesDC : MyBuilder.RUI.VueModele.ProprietePodiumDC
{
    internal PodiumPropertiesDC(MyBuilder.RUI.VueModele.ChampReportVM champReportVM, MyBuilder.RUI.VueModele.ReportVM reportVM, MyKernel.RUI.VueModele.ElementsTableur elementsTableur, VelmeRex.BI.Interface.Theme.IThemeDashboard theme)
        : base(champReportVM, reportVM, elementsTableur)
    {
        MyBuilder.BI.BI.Classe.Podium podium = champReportVM.ObjetBinded.Podium;
        // A report counts as free when its view type is a crosstab or a listing, whose cells show text; this flag is
        // passed to all three podium formats.
        System.Collections.Generic.IEnumerable<MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM> enumerable = new MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM[2] { MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.TableauCroise, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Listing };
        bool aIsReportLibre = MyCore.FW.Helper.ExtensionsHelper.IsIn(reportVM.SelectedTypeReportVM, enumerable);
        // Two palettes are made from the same theme: one with the default palette type and one
        // with Remplissage. Both instances are shared by all three formats.
        VelmeRex.BI.Classe.Theme.Nuancier.NuancierPodium aNuancier = new VelmeRex.BI.Classe.Theme.Nuancier.NuancierPodium(theme, default(VelmeRex.BI.Classe.Theme.Nuancier.NuancierPodium.EnumTypeNuancierPodium));
        VelmeRex.BI.Classe.Theme.Nuancier.NuancierPodium aNuancier2 = new VelmeRex.BI.Classe.Theme.Nuancier.NuancierPodium(theme, VelmeRex.BI.Classe.Theme.Nuancier.NuancierPodium.EnumTypeNuancierPodium.Remplissage);
        // The three format view models differ only in which podium format they wrap and in the
        // ConfigStore.zt value passed as the last argument.
        base.FormatParLeHaut = new MyPage.RUI.VueModele.PodiumFormatVM((VelmeRex.BI.Classe.FormatPodiumCenter)(object)podium.FormatParLeHaut, aNuancier, aNuancier2, aIsReportLibre, ConfigStore.zt(1897961206));
        base.FormatAutre = new MyPage.RUI.VueModele.PodiumFormatVM((VelmeRex.BI.Classe.FormatPodiumCenter)(object)podium.FormatAutre, aNuancier, aNuancier2, aIsReportLibre, ConfigStore.zt(1897961195));
        base.FormatParLeBas = new MyPage.RUI.VueModele.PodiumFormatVM((VelmeRex.BI.Classe.FormatPodiumCenter)(object)podium.FormatParLeBas, aNuancier, aNuancier2, aIsReportLibre, ConfigStore.zt(1897961119));
    }
}
