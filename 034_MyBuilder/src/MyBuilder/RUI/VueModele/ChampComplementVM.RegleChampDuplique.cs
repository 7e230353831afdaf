/*
 * Supplies the complement field's extra rules for the duplicated-field check. The field's own
 * obsolete rules come first. When a multi-report and a parent both exist, the rules of the
 * sub-report whose name matches the parent follow.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.States.MyStates;
using MyBuilder.RPC.Client;
using MyBuilder.RUI.Composant;
using MyBuilder.RUI.Fenetre;
using MyBuilder.RUI.VueModele.ReglesMAJComplement;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.States.MyStates;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Chargeurs;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Collections;
using MyBuilder.BI.Helper;

namespace MyBuilder.RUI.VueModele;

[System.Diagnostics.DebuggerDisplay("ChampComplementVM ({Nom})")]
public partial class ChampComplementVM : ChampBaseComplementBaseVM, IReportChampSource, IChampBaseComplementVM
{
    #region Methodes
    #region Règles

    protected override IEnumerable<RegleBase> SpecificRegleChampDuplique
    {
        get
        {
            yield return RegleChampObsolete;
            yield return RegleUtiliseChampObsolete;
            // Without a multi-report or a parent there is no origin sub-report, so the sequence
            // ends after the two field rules.
            if (ComplementModeleVM.GetReportVm()?.MultiReportDC is null || Parent is null)
                yield break;
            // The sub-report is looked up by the parent's name; if no name matches, nothing more
            // is yielded.
            var sousReportOrigine = MyKernel.BI.BI.Helper.NomHelper.GetByNomOrDefault(ComplementModeleVM.GetReportVm().MultiReportDC.SousReports, Parent.Nom);
            if (sousReportOrigine is null)
                yield break;
            // Each report field returned by GetChampsReport with these flags contributes its
            // obsolete-usage rule, and the sub-report's own rule comes last.
            foreach (var champ in sousReportOrigine.GetChampsReport(true, true, false))
                yield return champ.RegleUtiliseChampObsolete;
            yield return sousReportOrigine.RegleReportContientChampObsolete;
        }
    }

    #endregion
    #endregion
}
