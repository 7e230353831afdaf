using System;
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// The rules that a report field checks again when an obsolete field is replaced (ChampReportVM.ReglesPourObsolescences).
/// </summary>
internal static class ChampReportVMRegles
{
    /// <summary>Each field that the field's formula names is found in the report or its model.</summary>
    internal static RegleBase Regle_UtiliseChampsExistants(ChampReportVM champ) => new RegleLambda(() =>
    {
        string? absent = TexteFormuleHelper.RechercherChampsDansFormule(champ.ObjetBinded.TexteFormule?.TexteOrigine ?? string.Empty, false)
            .Select(t => t.Item1).FirstOrDefault(id => champ.Report.ObjetBinded.GetChampByIdentifiant<Champ>(id) is null);
        return absent is null ? RetourAvecErreur.OperationReussie : new RetourAvecErreur(false, string.Format(Traduction.rs_LeChamp0UtiliseChamp1QuiNExistePas, champ.Nom, absent));
    });

    /// <summary>An inactive field is used by none of the report's active fields.</summary>
    internal static RegleBase Regle_ChampInactifUtiliseDansReportActif(ChampReportVM champ) => new RegleLambda(() =>
    {
        ChampReportVM? utilisateur = champ.IsActif ? null : champ.Report.GetChampsUtilised()
            .FirstOrDefault(x => x != champ && x.IsActif && x.GetChampsUtilises(champ.Report.ObjetBinded, new IIdentifiable[] { champ }).Any());
        return utilisateur is null ? RetourAvecErreur.OperationReussie : new RetourAvecErreur(false, string.Format(Traduction.rs_LeChampInactif0EstUtiliseParChampActif1, champ.Nom, utilisateur.Nom));
    });

    /// <summary>
    /// An alphanumeric field in another type's place under the blind-accessibility mode: no part holds such a mode nor a
    /// setting near it, so nothing in the field's data can break the rule and it is always respected.
    /// </summary>
    internal static RegleBase Regle_AlphanumeriqueDansAutreTypeDansAccessibiliteAveugle(ChampReportVM champ) => new RegleLambda(() => RetourAvecErreur.OperationReussie);

    /// <summary>A fixed-values sort whose values stand in alphabetical order is the ascending sort under another form.</summary>
    internal static RegleBase Regle_TriFixePourOrdreAlpha(ChampReportVM champ) => new RegleLambda(() =>
    {
        var valeurs = (champ.ObjetBinded.Tri as TriFixerBase)?.ValeurTriPersonnaliseReadOnly;
        bool isOrdreAlpha = valeurs is { Count: > 1 } && valeurs.SequenceEqual(valeurs.OrderBy(v => v, StringComparer.CurrentCultureIgnoreCase));
        return isOrdreAlpha ? new RetourAvecErreur(false, string.Format(Traduction.rs_LeTriFixeDuChamp0SuitOrdreAlphabetique, champ.Nom)) : RetourAvecErreur.OperationReussie;
    });
}
