/*
 * An undoable action applies report preferences to a report view model and to the report it binds.
 * The constructor first snapshots the bound report through Cloneur.Cloner. It then registers
 * sub-actions: one for listing format and one for cross-table format (ReportBuilder reports only),
 * plus one each for graphic and gauge properties. InternalDo writes preference values, resolves
 * pairs of alignment flags, adds or clears totals, and refreshes the listing and cross-table view
 * models. InternalUnDo writes back the snapshot's values in the same order, and the action always
 * reports itself useful.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// <para>Représente l'undo redo d'application des préférences sur un report.</para>
/// </summary>
internal sealed class ReportPropertiesUndoRedo : UndoRedoBase
{
    #region Champs privés
    /// <summary>
    /// InternalUnDo reads every restored value from here. It is taken at construction, before
    /// InternalDo changes anything.
    /// </summary>
    private readonly ReportExecutableBase ReportSauvegarde;
    private readonly ReportPreferencesVM Preferences;
    private readonly ReportVM ReportVM;
    private readonly bool IsForcerAjoutTotaux;
    private readonly bool IsSupprimerTotaux;
    #endregion

    #region Constructeur
    /// <summary>
    /// Constructeur de la classe <see cref="ReportPropertiesUndoRedo"/>.
    /// </summary>
    /// <param name="preferences">Préférences à appliquer.</param>
    /// <param name="reportVM">Rapport à modifier.</param>
    /// <param name="isForcerAjoutTotaux">Ajoute un total même si des totaux existent déjà.</param>
    /// <param name="isSupprimerTotaux">Supprime les totaux lorsqu'aucun total n'est ajouté.</param>
    internal ReportPropertiesUndoRedo(ReportPreferencesVM preferences,
                                      ReportVM reportVM,
                                      bool isForcerAjoutTotaux,
                                      bool isSupprimerTotaux)
    {
        // The snapshot is taken before any sub-action is created or any value is written, so it
        // reflects the report's state when the action was built.
        ReportSauvegarde = Cloneur.Cloner<ReportExecutableBase>(GetReport(reportVM));
        Preferences = preferences;
        ReportVM = reportVM;
        IsForcerAjoutTotaux = isForcerAjoutTotaux;
        IsSupprimerTotaux = isSupprimerTotaux;

        // Only a ReportBuilder gets the listing and cross-table format sub-actions. Any other
        // report type gets only the graphic and gauge ones.
        if (GetReport(reportVM) is ReportBuilder reportBuilder)
        {
            AddSousAction(preferences.FormatListingVM.CreerUndoRedoPourModification(reportBuilder.FormatListing, reportBuilder));
            AddSousAction(preferences.FormatTableauCroiseVM.CreerUndoRedoPourModification(reportBuilder.FormatTableauCroise, reportBuilder));
        }

        AddSousAction(Preferences.ProprieteGraphique.CreerUndoRedoPourModification());
        AddSousAction(Preferences.ProprieteJauge.CreateUndoRedo());
    }
    #endregion

    #region Propriétés privées
    /// <summary>
    /// This re-reads ObjetBinded on every access instead of caching it, so Do and UnDo act on
    /// whatever object the view model binds at that moment.
    /// </summary>
    private ReportExecutableBase Report => GetReport(ReportVM);
    #endregion

    #region Méthodes privées

    private static ReportExecutableBase GetReport(ReportVM reportVM)
    {
        // The explicit cast throws InvalidCastException if the runtime view model is not a
        // VueModeleBase<ReportExecutableBase>.
        return ((VueModeleBase<ReportExecutableBase>)reportVM).ObjetBinded;
    }

    /// <summary>
    /// <see cref="UndoRedoBase.InternalDo()"/>
    /// </summary>
    protected override void InternalDo()
    {
        // Some values go through view-model setters (SetIsHorodate, SetIsAutoFit), while others
        // are written straight onto the bound objects. InternalUnDo uses the same path for each
        // value.
        ReportVM.ProprieteGenerale.SetIsHorodate(Preferences.IsHorodate);
        ReportVM.ProprieteGenerale.SetIsAutoFit(Preferences.IsAutoFit);
        Report.ProprieteGenerale.DistanceLargeurRupture = Preferences.DistanceLargeurRupture;
        Report.ProprieteGenerale.DistanceHauteurRupture = Preferences.DistanceHauteurRupture;

        // Flags come in pairs and are applied in order, so if both flags are set the second wins.
        // Column then Line gives Ligne. If neither flag is set, the existing value stays. The same
        // holds for the three total-position pairs below, where EnBas or ADroite overrides EnHaut
        // or AGauche.
        if (Preferences.IsAlignementIndicateursColonne)
        {
            Report.ProprieteGenerale.AlignementIndicateur = EnumAlignementIndicateur.Colonne;
        }

        if (Preferences.IsAlignementIndicateursLigne)
        {
            Report.ProprieteGenerale.AlignementIndicateur = EnumAlignementIndicateur.Ligne;
        }

        if (Preferences.IsAlignementTotalListingEnHaut)
        {
            Report.ProprieteListing.ProprieteTotalListing.PositionTotal = EnumPositionElement.Debut;
        }

        if (Preferences.IsAlignementTotalListingEnBas)
        {
            Report.ProprieteListing.ProprieteTotalListing.PositionTotal = EnumPositionElement.Fin;
        }

        if (Preferences.IsAlignementTotalLigneEnHaut)
        {
            Report.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Debut;
        }

        if (Preferences.IsAlignementTotalLigneEnBas)
        {
            Report.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = EnumPositionElement.Fin;
        }

        if (Preferences.IsAlignementTotalColonneAGauche)
        {
            Report.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Debut;
        }

        if (Preferences.IsAlignementTotalColonneADroite)
        {
            Report.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = EnumPositionElement.Fin;
        }

        ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleLigne(Preferences.IsAfficheLibelleLigne);
        ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleColonne(Preferences.IsAfficheLibelleColonne);
        ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleIndicateur(Preferences.IsAfficheLibelleIndicateur);
        ReportVM.ProprieteTableauCroise.ObjetBinded.IsFusion = Preferences.IsFusion;
        ReportVM.ProprieteTableauCroise.ObjetBinded.IsPositionIndicateurAmont = Preferences.IsPositionIndicateurAmont;
        ReportVM.ProprieteGenerale.ObjetBinded.HauteurSegment = Preferences.HauteurSegment;
        ReportVM.ProprieteGenerale.ObjetBinded.LargeurSegment = Preferences.LargeurSegment;
        ReportVM.ProprieteGenerale.ObjetBinded.PositionSegment = Preferences.PositionSegment.Valeur;
        ReportVM.ProprieteGenerale.PositionTcd = Preferences.PositionTcd.Valeur;

        // One Somme total is added when the preference is on and either adding is forced or the
        // list is empty. Otherwise the list is cleared if IsSupprimerTotaux is set. Trace:
        // preference on, not forced, two totals present, IsSupprimerTotaux true: the first test
        // fails, so the else branch clears both totals.
        var totauxListing = Report.ProprieteListing.ProprieteTotalListing.Totaux;
        if (Preferences.IsAjouterTotauxListing && (IsForcerAjoutTotaux || totauxListing.Count == 0))
        {
            totauxListing.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
        }
        else if (IsSupprimerTotaux)
        {
            totauxListing.Clear();
        }

        // Cross-table row totals follow exactly the same add-or-clear rule as listing totals.
        var totauxEnLigne = Report.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux;
        if (Preferences.IsAjouterTotauxEnLigne && (IsForcerAjoutTotaux || totauxEnLigne.Count == 0))
        {
            totauxEnLigne.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
        }
        else if (IsSupprimerTotaux)
        {
            totauxEnLigne.Clear();
        }

        // Cross-table column totals follow the same rule again.
        var totauxEnColonne = Report.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux;
        if (Preferences.IsAjouterTotauxEnColonne && (IsForcerAjoutTotaux || totauxEnColonne.Count == 0))
        {
            totauxEnColonne.Add(new Total(ProprieteTotal.GetLibelle(EnumAgregation.Somme, false)));
        }
        else if (IsSupprimerTotaux)
        {
            totauxEnColonne.Clear();
        }

        // The refreshes come after the totals are modified. The null-conditional calls skip a
        // listing or cross-table view model that is absent.
        ReportVM.ListingVM?.RaiseListingStateChanged();
        ReportVM.TableauCroiseVM?.RafraichirTotalLigne();
        ReportVM.TableauCroiseVM?.RafraichirTotalColonne();
        // The cast assumes Entete is a NommableValeurVM<EnumDispositionEnteteTableau>, and throws
        // InvalidCastException otherwise.
        Report.DispositionEntete = ((NommableValeurVM<EnumDispositionEnteteTableau>)Preferences.FormatTableauCroiseVM.Entete).Valeur;
        ReportVM.ProprieteListing.SetIsAfficheLibelleListing(Preferences.IsAfficheLibelleListing);
        ReportVM.ProprieteListing.SetIsDistinct(Preferences.IsDistinct);
    }

    /// <summary>
    /// <see cref="UndoRedoBase.InternalUnDo()"/>
    /// </summary>
    protected override void InternalUnDo()
    {
        // The order mirrors InternalDo, with each value read from the snapshot instead of from the
        // preferences.
        ReportVM.ProprieteGenerale.SetIsHorodate(ReportSauvegarde.ProprieteGenerale.IsHorodate);
        ReportVM.ProprieteGenerale.SetIsAutoFit(ReportSauvegarde.ProprieteGenerale.IsAutoFit);
        Report.ProprieteGenerale.DistanceLargeurRupture = ReportSauvegarde.ProprieteGenerale.DistanceLargeurRupture;
        Report.ProprieteGenerale.DistanceHauteurRupture = ReportSauvegarde.ProprieteGenerale.DistanceHauteurRupture;
        // The alignment is restored unconditionally, so undo also covers the case where InternalDo
        // left it unchanged because neither flag was set.
        Report.ProprieteGenerale.AlignementIndicateur = ReportSauvegarde.ProprieteGenerale.AlignementIndicateur;

        ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleLigne(ReportSauvegarde.ProprieteTableauCroise.IsAfficheLibelleLigne);
        ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleColonne(ReportSauvegarde.ProprieteTableauCroise.IsAfficheLibelleColonne);
        ReportVM.ProprieteTableauCroise.SetIsAfficheLibelleIndicateur(ReportSauvegarde.ProprieteTableauCroise.IsAfficheLibelleIndicateur);
        ReportVM.ProprieteTableauCroise.ObjetBinded.IsFusion = ReportSauvegarde.ProprieteTableauCroise.IsFusion;
        ReportVM.ProprieteTableauCroise.ObjetBinded.IsPositionIndicateurAmont = ReportSauvegarde.ProprieteTableauCroise.IsPositionIndicateurAmont;

        Report.ProprieteListing.ProprieteTotalListing.PositionTotal = ReportSauvegarde.ProprieteListing.ProprieteTotalListing.PositionTotal;
        // Totals are restored with Copy from the snapshot's total properties, not by reversing the
        // individual Add or Clear steps.
        Report.ProprieteListing.ProprieteTotalListing.Copy(ReportSauvegarde.ProprieteListing.ProprieteTotalListing, CopyArgs.Defaut);
        Report.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = ReportSauvegarde.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal;
        Report.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = ReportSauvegarde.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal;
        Report.ProprieteTableauCroise.ProprieteTotalEnLigne.Copy(ReportSauvegarde.ProprieteTableauCroise.ProprieteTotalEnLigne, CopyArgs.Defaut);
        Report.ProprieteTableauCroise.ProprieteTotalEnColonne.Copy(ReportSauvegarde.ProprieteTableauCroise.ProprieteTotalEnColonne, CopyArgs.Defaut);

        // IsTcd is restored here even though InternalDo does not set it directly, only
        // PositionTcd.
        ReportVM.ProprieteGenerale.SetIsTcd(ReportSauvegarde.ProprieteGenerale.IsTcd);
        ReportVM.ProprieteGenerale.ObjetBinded.HauteurSegment = ReportSauvegarde.ProprieteGenerale.HauteurSegment;
        ReportVM.ProprieteGenerale.ObjetBinded.LargeurSegment = ReportSauvegarde.ProprieteGenerale.LargeurSegment;
        ReportVM.ProprieteGenerale.ObjetBinded.PositionSegment = ReportSauvegarde.ProprieteGenerale.PositionSegment;
        ReportVM.ProprieteGenerale.PositionTcd = ReportSauvegarde.ProprieteGenerale.PositionTcd;

        // The views are refreshed after the totals are restored, as in InternalDo.
        ReportVM.ListingVM?.RaiseListingStateChanged();
        ReportVM.TableauCroiseVM?.RafraichirTotalLigne();
        ReportVM.TableauCroiseVM?.RafraichirTotalColonne();
        Report.DispositionEntete = ReportSauvegarde.DispositionEntete;
        ReportVM.ProprieteListing.SetIsAfficheLibelleListing(ReportSauvegarde.ProprieteListing.IsAfficheLibelleListing);
        ReportVM.ProprieteListing.SetIsDistinct(ReportSauvegarde.ProprieteListing.IsDistinct);
    }

    /// <summary>
    /// <see cref="UndoRedoBase.InternalIsUtile()"/>
    /// </summary>
    protected override bool InternalIsUtile()
    {
        // This returns true regardless of whether any preference actually differs from the report.
        return true;
    }
    #endregion

    #region Méthodes publiques

    /// <summary>
    /// <see cref="UndoRedoBase.GetLibelle()"/>
    /// </summary>
    public override string GetLibelle()
    {
        // The label is a fixed translated text and does not depend on which preferences were
        // applied.
        return Traduction.rs_ApplicationPreferencesReportEnCoursLibelleUndoRedo;
    }
    #endregion
}
