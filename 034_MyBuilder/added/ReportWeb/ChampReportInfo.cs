using MyBuilder.BI.BI.Classe;

/// <summary>
/// A report field with the sort that it is checked by before the report runs.
/// </summary>
internal sealed class ChampReportInfo
{
    public ChampReportInfo(ChampReport champ, ChampOrder ordre)
    {
        Champ = champ;
        Ordre = ordre;
    }

    public ChampReport Champ { get; }

    public ChampOrder Ordre { get; }
}
