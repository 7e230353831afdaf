using System;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

/// <summary>
/// Removing a report field from the formula of a field that uses it: the reference is replaced by the
/// removed field's own formula, and the dependent field is switched off when that formula no longer
/// holds.
/// </summary>
internal sealed class ChampRemovalUndo : UndoRedoBase
{
    private readonly ReportVM _report;
    private readonly ChampReportVM _champDependant;
    private readonly ChampReportVM _champSupprime;
    private readonly bool _isDesactiver;
    private readonly bool _ancienIsActif;

    internal ChampRemovalUndo(ReportVM report, ChampReportVM champDependant, ChampReportVM champSupprime, bool isDesactiver)
    {
        _report = report;
        _champDependant = champDependant;
        _champSupprime = champSupprime;
        _isDesactiver = isDesactiver;
        _ancienIsActif = champDependant.IsActif;
    }

    /// <summary>
    /// The dependent field's formula as it reads once the removed field's reference is replaced by that
    /// field's formula in brackets.
    /// </summary>
    internal static string GetFormuleForFormuleValid(ChampReportVM champDependant, ChampReportVM champSupprime)
    {
        string reference = StringHelper.AjouterCrochet(champSupprime.Identifiant + " " + champSupprime.Nom);
        return StringHelper.Remplacer(champDependant.ObjetBinded.TexteFormule.TexteOrigine, reference,
            "[" + champSupprime.ObjetBinded.TexteFormule.TexteOrigine + "]", StringComparison.OrdinalIgnoreCase);
    }

    protected override void InternalDo()
    {
        _champDependant.ObjetBinded.RemplacerDansFormule(_champSupprime.ObjetBinded);
        if (_isDesactiver)
            _champDependant.IsActif = false;
    }

    protected override void InternalUnDo()
    {
        if (_isDesactiver)
            _champDependant.IsActif = _ancienIsActif;
        _champDependant.ObjetBinded.RetablirDansFormule(_champSupprime.ObjetBinded);
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        _report.VerifierReport();
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        _report.VerifierReport();
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => string.Format(Traduction.rs_SuppressionLeChampXUtilisChampYVoulezVousDesactiver, _champSupprime.Nom, _champDependant.Nom);
}
