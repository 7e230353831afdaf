/*
 * Holds an undoable edit of a listing's display settings and a rule that warns about options a
 * graph report cannot apply. FormatListingEditAction records the old and new values of four
 * settings: format model name, assignment format and header layout on the owner, and the zebra
 * flag on the FormatListing passed in. Do and undo write back only the values that differ, and
 * InternalIsUtile reports whether anything would change. ReportAvertissementsGestionnaire checks a
 * report that runs with a graph and builds a warning text from two independent conditions. When
 * the user confirms that warning, it turns off future confirmations and saves the preferences.
 */
#pragma warning disable IDE0044
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.MyPreference;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

#region Format

internal sealed class FormatListingEditAction : UndoRedoBase
{
    private readonly IFormatListingOwner _IDefinitionReportOwner;
    private readonly FormatListing _IDefinitionReport;
    private readonly string _OldNomFormat;
    private readonly string _NewNomFormat;
    private readonly EnumAffectationFormat _OldAffectationFormat;
    private readonly EnumAffectationFormat _NewAffectationFormat;
    private readonly EnumDispositionEnteteTableau _OldEntete;
    private readonly EnumDispositionEnteteTableau _NewEntete;
    private readonly bool _BefZebre;
    private readonly bool _AftZebre;

    /// <summary>
    /// Old values are read at construction, so the action must be built before the owner is
    /// changed; the zebra flag comes from idr, not from the owner's FormatListing.
    /// </summary>
    public FormatListingEditAction(ListingFormatVM zbsfvm, IFormatListingOwner idd,
        FormatListing idr)
    {
        _IDefinitionReportOwner = idd;
        _IDefinitionReport = idr;
        _OldNomFormat = _IDefinitionReportOwner.FormatListing.NomModeleFormat;
        _NewNomFormat = zbsfvm.GetSelectedNomFormatReport();

        _OldAffectationFormat = _IDefinitionReportOwner.AffectationFormat;
        _NewAffectationFormat = zbsfvm.AffectationFormat.Valeur;
        _OldEntete = _IDefinitionReportOwner.DispositionEntete;
        _NewEntete = zbsfvm.Entete.Valeur;
        _BefZebre = idr.IsFormatZebre;
        _AftZebre = zbsfvm.IsZebrage;
    }

    protected override void InternalDo()
    {
        // Each property is assigned only when it differs from its target value; undo follows the
        // same pattern with the old values.
        if (_IDefinitionReportOwner.FormatListing.NomModeleFormat != _NewNomFormat)
        {
            _IDefinitionReportOwner.FormatListing.NomModeleFormat = _NewNomFormat;
        }

        if (_IDefinitionReportOwner.AffectationFormat != _NewAffectationFormat)
        {
            _IDefinitionReportOwner.AffectationFormat = _NewAffectationFormat;
        }

        if (_IDefinitionReportOwner.DispositionEntete != _NewEntete)
        {
            _IDefinitionReportOwner.DispositionEntete = _NewEntete;
        }

        if (_IDefinitionReport.IsFormatZebre != _AftZebre)
        {
            _IDefinitionReport.IsFormatZebre = _AftZebre;
        }
    }

    protected override void InternalUnDo()
    {
        if (_IDefinitionReportOwner.FormatListing.NomModeleFormat != _OldNomFormat)
        {
            _IDefinitionReportOwner.FormatListing.NomModeleFormat = _OldNomFormat;
        }

        if (_IDefinitionReportOwner.AffectationFormat != _OldAffectationFormat)
        {
            _IDefinitionReportOwner.AffectationFormat = _OldAffectationFormat;
        }

        if (_IDefinitionReportOwner.DispositionEntete != _OldEntete)
        {
            _IDefinitionReportOwner.DispositionEntete = _OldEntete;
        }

        if (_IDefinitionReport.IsFormatZebre != _BefZebre)
        {
            _IDefinitionReport.IsFormatZebre = _BefZebre;
        }
    }

    /// <summary>
    /// Compares the current state with the new values, not with the old ones. Example: if only
    /// zebra goes from false to true, the first three tests fail and the fourth returns true; if
    /// the dialog holds the existing settings, the result is false.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        if (_IDefinitionReportOwner.FormatListing.NomModeleFormat != _NewNomFormat)
        {
            return true;
        }

        if (_IDefinitionReportOwner.AffectationFormat != _NewAffectationFormat)
        {
            return true;
        }

        if (_IDefinitionReportOwner.DispositionEntete != _NewEntete)
        {
            return true;
        }

        if (_IDefinitionReport.IsFormatZebre != _AftZebre)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The action has an empty label.
    /// </summary>
    public override string GetLibelle() => string.Empty;
}

#endregion Format

#region Avertissements

internal sealed class ReportAvertissementsGestionnaire : RegleAvecConfirmationBase
{
    private readonly ReportVM _ReportVM;

    public ReportAvertissementsGestionnaire(ReportVM reportvm, PreferenceBase pb)
        : base(pb)
    {
        _ReportVM = reportvm;
    }

    protected override void InternalVerifier()
    {
        // Starts as respected with no text, so any report not run with a graph always passes.
        IsRespected = true;
        Description = string.Empty;
        ProprieteGraphique pg = _ReportVM.ProprieteGraphique.ObjetBinded;
        if (pg.IsExecuterAvecGraphe)
        {
            // Indicator overrides are flagged in two cases: abscissa from columns with indicators
            // aligned in columns, or abscissa not from columns with indicators aligned in rows.
            // Each case uses its own message; every other combination adds nothing.
            if (pg.IsAbscisseColonneGraphe && _ReportVM.ProprieteGenerale.ObjetBinded.AlignementIndicateur == EnumAlignementIndicateur.Colonne)
            {
                if (_ReportVM.ListeChampsIndicateurs.Any(x => x.IsIndicateur && x.IsSurchargeIndicateurValideSelonGraphe))
                {
                    IsRespected = false;
                    Description = MyTranslation.FW.Traduction.rs_SurchargesIndicateurColonneNonAppliqued;
                }
            }
            else if (!pg.IsAbscisseColonneGraphe && _ReportVM.ProprieteGenerale.ObjetBinded.AlignementIndicateur == EnumAlignementIndicateur.Ligne)
            {
                if (_ReportVM.ListeChampsIndicateurs.Any(x => x.IsIndicateur && x.IsSurchargeIndicateurValideSelonGraphe))
                {
                    IsRespected = false;
                    Description = MyTranslation.FW.Traduction.rs_SurchargesIndicateurLigneNonAppliqued;
                }
            }

            // Checked whatever the indicator result. It needs a break valid for the graph, any
            // break around the graph (not necessarily the same field), and the option reserving
            // space for empty breaks.
            if (_ReportVM.ListeChampsRuptures.Any(x => x.IsRuptureValideSelonGraphe))
            {
                if (_ReportVM.ListeChampsRuptures.Any(x => x.IsRuptureAutourGraphe) && _ReportVM.ProprieteGenerale.ObjetBinded.ReserverEspaceRuptureVide)
                {
                    IsRespected = false;
                    // When an indicator warning is already present, two line breaks separate it
                    // from the break warning, giving "indicator text, blank line, break text".
                    if (!string.IsNullOrEmpty(Description))
                    {
                        Description += "\r\n\r\n";
                    }

                    Description += MyTranslation.FW.Traduction.rs_WarningRuptureGraphique;
                }
            }
        }
    }

    /// <summary>
    /// The prompt joins the warning description, a resource string and the translated request to
    /// run the report.
    /// </summary>
    protected override string MessageConfirmation => Description + ResourceStrings.diy(-1113815378) + MyTranslation.FW.Traduction.rs_DemandeExecutionReport;

    /// <summary>
    /// Confirming performs no change, so no undoable action is returned.
    /// </summary>
    protected override UndoRedoBase Agir() => null;

    protected override void RetirerIsConfirmerAvertissement(bool isConfirmer)
    {
        // Retirer la demande de confirmation.
        if (isConfirmer)
        {
            _Preference.IsConfirmerAvertissement = false;
            _ReportVM.GetManagerProjetBuilder().EnregistrerPreference();
        }
    }
}

#endregion Avertissements
#pragma warning restore IDE0044
