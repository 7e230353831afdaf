/*
 * Undoable change to the totals of a report, either of a listing or of one axis (rows or columns)
 * of a cross table. The constructor picks the target from the two flags, snapshots the model's
 * current position, totals and sparkline, and reads the new values from the totals property view
 * model. Do and Undo write the new or old values into that same target and then ask the matching
 * view model to refresh. IsUtile compares both sets of values to decide whether the action is
 * worth recording.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ReportTotalsUndoAction : UndoRedoBase
{
    /// <summary>
    /// Chosen target: the listing flag wins over the row flag, and with both false the cross
    /// table's column totals are used.
    /// </summary>
    readonly bool isListing;
    readonly bool isTableauCroiseTotalLigne;
    readonly ReportVM reportVM;
    readonly EnumPositionElement oldPosition;
    readonly EnumPositionElement newPosition;
    /// <summary>
    /// Model totals as they were before the edit; the new totals are kept as view models and
    /// compared through their own properties.
    /// </summary>
    readonly List<Total> oldTotaux;
    readonly List<TotalVM> newTotaux;
    /// <summary>
    /// Only read from the cross table; in the listing case it stays at the enum default.
    /// </summary>
    readonly EnumPositionElement oldSparkline;
    readonly EnumPositionElement newSparkline;

    internal ReportTotalsUndoAction(ProprieteTotalVM cpsVM, bool isListing, bool isTableauCroiseTotalLigne, ReportVM reportVM)
    {
        this.isListing = isListing;
        this.isTableauCroiseTotalLigne = isTableauCroiseTotalLigne;
        this.reportVM = reportVM;
        if (isListing)
        {
            this.oldPosition = reportVM.ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal;
            this.oldTotaux = reportVM.ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux.ToList();
        }
        else if (isTableauCroiseTotalLigne)
        {
            this.oldSparkline = reportVM.ObjetBinded.ProprieteTableauCroise.SparklineLigne;
            this.oldPosition = reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal;
            this.oldTotaux = reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.ToList();
        }
        else
        {
            this.oldSparkline = reportVM.ObjetBinded.ProprieteTableauCroise.SparklineColonne;
            this.oldPosition = reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal;
            this.oldTotaux = reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.ToList();
        }

        this.newPosition = cpsVM.PositionTotal;
        this.newTotaux = new List<TotalVM>();
        // A null Totaux on the view model yields an empty list, so the new totals count as zero in
        // IsUtile.
        if (cpsVM.Totaux != null)
        {
            this.newTotaux.AddRange(cpsVM.Totaux);
        }

        // Tete is checked first, so if both sparkline flags are set the sparkline goes to the
        // head; neither set maps to Aucun.
        if (cpsVM.IsSparkLineTete)
        {
            this.newSparkline = EnumPositionElement.Tete;
        }
        else if (cpsVM.IsSparkLinePied)
        {
            this.newSparkline = EnumPositionElement.Pied;
        }
        else
        {
            this.newSparkline = EnumPositionElement.Aucun;
        }
    }

    protected override void InternalDo()
    {
        if (this.isListing)
        {
            // Position is assigned only when it differs from the model's current value.
            if (this.reportVM.ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal != this.newPosition)
            {
                this.reportVM.ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal = this.newPosition;
            }

            // SetTotal writes the view-model totals into the model list, while Undo assigns a
            // copy of the stored snapshot instead.
            SetTotal(this.reportVM.ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux, this.newTotaux);
            this.reportVM.ListingVM?.RaiseListingStateChanged();
        }
        else if (this.isTableauCroiseTotalLigne)
        {
            // The sparkline is written and the result refreshed before the totals change, then the
            // row totals are refreshed separately.
            this.reportVM.ObjetBinded.ProprieteTableauCroise.SparklineLigne = this.newSparkline;
            this.reportVM.TableauCroiseVM?.RafraichirResultat();

            if (this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal != this.newPosition)
            {
                this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = this.newPosition;
            }

            SetTotal(this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux, this.newTotaux);
            this.reportVM.TableauCroiseVM?.RafraichirTotalLigne();
        }
        else
        {
            this.reportVM.ObjetBinded.ProprieteTableauCroise.SparklineColonne = this.newSparkline;
            this.reportVM.TableauCroiseVM?.RafraichirResultat();

            if (this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal != this.newPosition)
            {
                this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = this.newPosition;
            }

            SetTotal(this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux, this.newTotaux);
            this.reportVM.TableauCroiseVM?.RafraichirTotalColonne();
        }
    }

    /// <summary>
    /// Undo restores the snapshot taken in the constructor, not the values present just before Do
    /// ran.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (this.isListing)
        {
            this.reportVM.TableauCroiseVM?.RafraichirResultat();

            if (this.reportVM.ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal != this.oldPosition)
            {
                this.reportVM.ObjetBinded.ProprieteListing.ProprieteTotalListing.PositionTotal = this.oldPosition;
            }

            // A copy of the snapshot list becomes the live collection, so later redo cycles do
            // not alter the stored snapshot.
            this.reportVM.ObjetBinded.ProprieteListing.ProprieteTotalListing.Totaux = this.oldTotaux.ToList();

            this.reportVM.ListingVM?.RaiseListingStateChanged();
        }
        else if (this.isTableauCroiseTotalLigne)
        {
            // Undo mirrors Do in the same order: sparkline, result refresh, position, totals, then
            // the axis refresh.
            this.reportVM.ObjetBinded.ProprieteTableauCroise.SparklineLigne = this.oldSparkline;
            this.reportVM.TableauCroiseVM?.RafraichirResultat();

            if (this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal != this.oldPosition)
            {
                this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.PositionTotal = this.oldPosition;
            }

            this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux = this.oldTotaux.ToList();
            this.reportVM.TableauCroiseVM?.RafraichirTotalLigne();
        }
        else
        {
            this.reportVM.ObjetBinded.ProprieteTableauCroise.SparklineColonne = this.oldSparkline;
            this.reportVM.TableauCroiseVM?.RafraichirResultat();

            if (this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal != this.oldPosition)
            {
                this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.PositionTotal = this.oldPosition;
            }

            this.reportVM.ObjetBinded.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux = this.oldTotaux.ToList();
            this.reportVM.TableauCroiseVM?.RafraichirTotalColonne();
        }
    }

    /// <summary>
    /// Checks stop at the first difference; any change of sparkline, position or count of totals is
    /// enough.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (this.oldSparkline != this.newSparkline)
        {
            return true;
        }

        if (this.oldPosition != this.newPosition)
        {
            return true;
        }

        if (this.newTotaux.Count != this.oldTotaux.Count)
        {
            return true;
        }

        // Totals are compared pairwise by index, so the same totals in another order count as a
        // change. For example, with two totals on both sides where only the second one's
        // AgregationGenerale.Valeur differs, the loop passes i = 0 and returns true at i = 1.
        for (var i = 0; i < this.newTotaux.Count; i++)
        {
            var newT = this.newTotaux[i];
            var ancienT = this.oldTotaux[i];
            // The view model's computed label is compared with the stored Libelle using the
            // current culture's rules.
            if (!newT.GetLibelleCalcule().Equals(ancienT.Libelle, StringComparison.CurrentCulture))
            {
                return true;
            }
            if (newT.BaseSurSource != ancienT.IsBaseSurSource)
            {
                return true;
            }
            if (newT.RegroupementSur.Valeur != ancienT.RegroupementSur)
            {
                return true;
            }
            if (newT.AgregationGenerale.Valeur != ancienT.AgregationGenerale)
            {
                return true;
            }
        }

        // Reached only when sparkline, position, count and all four properties of every pair
        // match.
        return false;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
