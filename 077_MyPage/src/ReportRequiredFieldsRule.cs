/*
 * Checks that a report's field setup is complete for its report type and records the outcome on
 * the rule. The single override first runs the base check, then picks a set of checks by report
 * type. Each check adds a message to a shared error list when a field zone lacks a visible field
 * with the needed appearance, or holds too many. After the switch, the rule is marked respected
 * with an empty description, then set back to not respected with the combined message if any error
 * was collected. Types with no case of their own hand off entirely to the base check and return
 * before that step.
 */
using System.Linq;

using MyBuilder.Engine.MyEnum;

using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Regles;

using VelmeRex.BI.Classe;

using MyPage.RUI.VueModele;

internal sealed partial class ReportRequiredFieldsRule(ReportCenterVM reportVM) : RegleReportChampsNecessaires(reportVM)
{
    protected override void InternalVerifier()
    {
        // The base check runs first for every type. For the handled types, the assignments after
        // the switch set IsRespected and Description again, replacing whatever this call left in
        // them.
        base.InternalVerifier();

        // Collects every failed check so that one pass can report several problems at once. Its
        // MessageErreur becomes the rule's Description.
        MyException.FW.Classe.RetourAvecListErreur ret = new();

        switch (reportVM.ObjetBinded.TypeReport)
        {
            case EnumTypeReport.KPI:

                BuilderPageDC builderDC = reportVM.GetBuilderPageDC();

                // A null KPI data context skips the cell check rather than failing it.
                if (builderDC.ReportKPIDC != null)
                {
                    // At least one cell of the main report must be visible, so an empty cell list
                    // fails too.
                    if (!builderDC.ReportKPIDC.ObjetBinded.ReportPrincipal.ChampCellules.Any(c => c.IsVisible))
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_KPIDoitContenirIndicateurActifVisible));
                    }
                }

                // GetRegleSupplementaire is called again at each use, so these lines rely on it
                // returning the same rule every time. Verifier must run before IsRespected is
                // read, and that rule's own Description becomes the message.
                if (reportVM.GetRegleSupplementaire() != null)
                {
                    reportVM.GetRegleSupplementaire().Verifier();

                    if (!reportVM.GetRegleSupplementaire().IsRespected)
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, reportVM.GetRegleSupplementaire().Description));
                    }
                }

                break;

            case EnumTypeReport.Graphique:

                // Bubble and point charts need one abscissa, at least one ordinate, and a series
                // or granularity field. The other chart kinds use the column checks in the else
                // branch.
                if (reportVM.IsTypeBullePoint)
                {
                    // OfType keeps only ChampReportCenter items, so fields of any other type never
                    // count here. No visible indicator at all gives the missing-abscissa message;
                    // otherwise exactly one visible field with the Indicateur appearance is
                    // required. Example: two visible Indicateur fields give a count of 2 and the
                    // second message, and one visible IndicateurY field alone gives a count of 0
                    // and the same message.
                    if (!reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Any(c => c.IsVisible))
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_PointDoitContenirIndicateurAbscisseActifVisible));
                    }
                    else
                    {
                        if (reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Count(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.Indicateur }) != 1)
                        {
                            ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportPointUnChampIndicateurAbscisseVisible));
                        }
                    }

                    if (!reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Any(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.IndicateurY }))
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_PointDoitContenirIndicateurOrdonneeActifVisible));
                    }

                    // Bubbles need a size indicator on top of the point checks.
                    if (reportVM.IsTypeBulle)
                    {
                        if (!reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Any(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.IndicateurTaille }))
                        {
                            ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_BulleDoitContenirIndicateurTailleActifVisible));
                        }
                    }

                    // A visible field in either the lines or the columns is enough; the error
                    // needs both zones to lack one.
                    if (!reportVM.ObjetBinded.ChampLignes.OfType<ChampReportCenter>().Any(c => c.IsVisible))
                    {
                        if (!reportVM.ObjetBinded.ChampColonnes.OfType<ChampReportCenter>().Any(c => c.IsVisible))
                        {
                            ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportPointUnChampSerieOuGranulartieActifVisible));
                        }
                    }
                }
                else
                {
                    // This block applies only when some column carries the Indicateur appearance,
                    // visible or not.
                    if (reportVM.ObjetBinded.ChampColonnes.Count(c => c.ApparitionIndicateur == EnumApparitionIndicateur.Indicateur) > 0)
                    {
                        if (reportVM.ObjetBinded.ChampColonnes.Count(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.Indicateur }) != 1)
                        {
                            ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportGraphiqueUnChampSerieVisible));
                        }
                        else
                        {
                            // First and Last over the same filter differ whenever more than one
                            // column has the Indicateur appearance. Example: columns A
                            // (Indicateur, hidden) and B (Indicateur, visible) pass the check for
                            // one visible column, yet First is A and Last is B, so the position
                            // message is added.
                            MyBuilder.BI.BI.Classe.ChampReport champReport = reportVM.ObjetBinded.ChampColonnes.First(c => c.ApparitionIndicateur == EnumApparitionIndicateur.Indicateur);

                            if (reportVM.ObjetBinded.ChampColonnes.Last(c => c.ApparitionIndicateur == EnumApparitionIndicateur.Indicateur) != champReport)
                            {
                                ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportGraphiqueChampSerieVisibleDernierePosition));
                            }
                        }
                    }
                }

                if (reportVM.IsGraphiqueCombined)
                {
                    if (!reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Any(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.Indicateur }))
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_GraphiqueCombinesManqueHistogramme));
                    }

                    // Any visible indicator whose appearance is not Indicateur counts as a curve.
                    bool temp_Courbe = reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Any(c => c is { IsVisible: true, ApparitionIndicateur: not EnumApparitionIndicateur.Indicateur });
                    // A null chart property object means no curve is demanded, so the
                    // missing-curve message cannot appear.
                    bool temp_AuMoins1Courbe = reportVM.ProprieteGraphiqueCenter != null && reportVM.ProprieteGraphiqueCenter.CourbeAuMoins1CourbeDoitEtreAffiche();

                    if (!temp_Courbe && temp_AuMoins1Courbe)
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_GraphiqueCombinesManqueCourbe));
                    }
                }

                // These last checks run for every chart kind except bubble and point.
                if (!reportVM.IsTypeBullePoint)
                {
                    if (reportVM.ObjetBinded.ChampLignes.Count(c => c.ApparitionIndicateur == EnumApparitionIndicateur.Indicateur) > 0)
                    {
                        // Only the last line with the Indicateur appearance must be visible;
                        // earlier ones may be hidden.
                        if (!reportVM.ObjetBinded.ChampLignes.Last(c => c.ApparitionIndicateur == EnumApparitionIndicateur.Indicateur).IsVisible)
                        {
                            ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportGraphiqueDernierChampAbscisseVisible));
                        }
                    }

                    // There is no OfType filter here, so an indicator field of any type can
                    // satisfy this check.
                    if (!reportVM.ObjetBinded.ChampIndicateurs.Any(c => c.IsVisible))
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_GraphiqueDoitContenirIndicateurActifVisible));
                    }
                }
                break;

            case EnumTypeReport.Camembert:

                // Visibility is not checked here: every indicator except IndicateurEvolOrigin ones
                // counts. Example: one Indicateur plus one IndicateurEvolOrigin gives 1 and
                // passes, while two Indicateur fields, one of them hidden, give 2 and fail.
                if (reportVM.ObjetBinded.ChampIndicateurs.Count(c => c.ApparitionIndicateur != EnumApparitionIndicateur.IndicateurEvolOrigin) > 1)
                {
                    ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportCamembertUnChampIndicateurVisible));
                }

                if (reportVM.SelectedTypeReportVM == EnumTypeReportVM.Compartimente)
                {
                    // Only a line with the Categorie appearance must exist; its visibility is not
                    // tested.
                    if (!reportVM.ObjetBinded.ChampLignes.Any(c => c.ApparitionIndicateur == EnumApparitionIndicateur.Categorie))
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_CompartimenteDoitContenirCategorieActifVisible));
                    }
                }

                // These are the same last-abscissa and visible-indicator checks as in the chart
                // case.
                if (!reportVM.IsTypeBullePoint)
                {
                    if (reportVM.ObjetBinded.ChampLignes.Count(c => c.ApparitionIndicateur == EnumApparitionIndicateur.Indicateur) > 0)
                    {
                        if (!reportVM.ObjetBinded.ChampLignes.Last(c => c.ApparitionIndicateur == EnumApparitionIndicateur.Indicateur).IsVisible)
                        {
                            ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportGraphiqueDernierChampAbscisseVisible));
                        }
                    }

                    if (!reportVM.ObjetBinded.ChampIndicateurs.Any(c => c.IsVisible))
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_GraphiqueDoitContenirIndicateurActifVisible));
                    }
                }
                break;

            case EnumTypeReport.ListeDeroulante:
            case EnumTypeReport.Liste:
            case EnumTypeReport.SaisieLibre:
                // The three list types share one message. The type label, lowercased and trimmed,
                // is put into the text. This case reads _ReportVM, where the other cases go
                // through reportVM.
                if (!_ReportVM.ObjetBinded.ChampListeDeroulantes.Any(c => c.IsVisible))
                {
                    // The label fills the placeholder of the shared translated message.
                    ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_UneXDoitContenirChampActifVisible, MyBuilder.Engine.MyEnum.TypeReportHelper.GetLibelle(reportVM.ObjetBinded.TypeReport).ToLower().Trim())));
                }
                break;

            case EnumTypeReport.Carte:
                // Maps need a visible Indicateur field and a visible location line. A second
                // visible IndicateurColor field fails, while having none is allowed.
                if (!reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Any(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.Indicateur }))
                {
                    ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_CarteDoitContenirIndicateurActifVisible));
                }

                if (reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Count(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.IndicateurColor }) > 1)
                {
                    ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportCarteUnChampChoropletheVisible));
                }

                if (!reportVM.ObjetBinded.ChampLignes.Any(c => c is { IsVisible: true, ApparitionLocalisation: true }))
                {
                    ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_CarteDoitContenirLocalisationActifVisible));
                }
                break;

            case EnumTypeReport.Waterfall:
                // Waterfalls need exactly one visible Categorie column: none gives the missing
                // message, and more than one gives the single-field message.
                if (!reportVM.ObjetBinded.ChampColonnes.OfType<ChampReportCenter>().Any(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.Categorie }))
                {
                    ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_WaterfallDoitContenirChampColonneActifVisible));
                }
                else
                {
                    if (reportVM.ObjetBinded.ChampColonnes.OfType<ChampReportCenter>().Count(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.Categorie }) > 1)
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportWaterfallUnChampColonneVisible));
                    }
                }

                // At least one visible line with the Indicateur appearance is required; several
                // are allowed.
                if (!reportVM.ObjetBinded.ChampLignes.OfType<ChampReportCenter>().Any(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.Indicateur }))
                {
                    ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_WaterfallDoitContenirChampLigneActifVisible));
                }

                // Exactly one visible IndicateurY indicator is required, split into missing and
                // too-many messages like the column check.
                if (!reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Any(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.IndicateurY }))
                {
                    ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_WaterfallDoitContenirIndicateurActifVisible));
                }
                else
                {
                    if (reportVM.ObjetBinded.ChampIndicateurs.OfType<ChampReportCenter>().Count(c => c is { IsVisible: true, ApparitionIndicateur: EnumApparitionIndicateur.IndicateurY }) > 1)
                    {
                        ret.Erreurs.Add(new MyException.FW.Classe.RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ReportWaterfallUnChampIndicateurVisible));
                    }
                }
                break;

            default:
                // Other types get only the base result. The base check runs a second time, and the
                // return skips the assignments below, so IsRespected and Description stay as the
                // base left them.
                base.InternalVerifier();
                return;
        }

        // These are reset before the list is checked, so an earlier failure does not linger when
        // this pass finds no errors.
        IsRespected = true;
        Description = string.Empty;

        if (ret.Erreurs.Count > 0)
        {
            IsRespected = false;
            Description = ret.MessageErreur;
        }
    }
}
