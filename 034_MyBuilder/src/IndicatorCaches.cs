using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyTranslation.FW;

/// <summary>
/// Traitements sur les indicateurs
/// </summary>
internal static class IndicatorCaches
{
    /// <summary>
    /// The indicators that the field's sort is computed on.
    /// </summary>
    internal static ChampReportInfo GetChampReportInfo(ChampReport champ)
    {
        return new ChampReportInfo(champ, new ChampOrder(champ.GetTriSurIndicateur()?.GetIndicateurs.Select(i => i.GetIndicateur).OfType<ChampReport>().ToList() ?? new List<ChampReport>()));
    }

    /// <summary>
    /// The first other field whose sort and the field's sort are computed on each other; the pair is flagged when one
    /// is found.
    /// </summary>
    internal static ChampPair GetChampPair(ChampReport champ, Dictionary<ChampReport, ChampReportInfo> infos)
    {
        ChampOrder ordre = infos[champ].Ordre;
        foreach (ChampReport autre in ordre.Indicateurs.Where(i => i != champ && infos.ContainsKey(i)))
        {
            if (infos[autre].Ordre.Indicateurs.Contains(champ))
            {
                return new ChampPair(true, champ, ordre, autre, infos[autre].Ordre);
            }
        }
        return default;
    }

    internal static string GetMessage(ChampPair champPair)
    {
        return string.Format(Traduction.rs_RefCircUtilTri, champPair.firstChamp.Nom, champPair.secondChamp.Nom);
    }
}
