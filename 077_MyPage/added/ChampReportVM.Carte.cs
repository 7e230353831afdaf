using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele;
using VelmeRex.BI.Classe;

/// <summary>
/// The two settings of a dashboard report's field that its type change sets: how a map draws it and on which
/// chart axis it stands (both held by the field, a ChampReportCenter).
/// </summary>
internal static class ChampReportVMCarte
{
    internal static void ChangerRepresentationCarte(this ChampReportVM champ, EnumRepresentationCarte representation)
        => ((ChampReportCenter)champ.ObjetBinded).ProprieteChampCarte.RepresentationCarte = representation;

    internal static void ChangerPositionIndicateurGraphique(this ChampReportVM champ, EnumPositionIndicateurGraphique position)
        => ((ChampReportCenter)champ.ObjetBinded).PositionIndicateurGraphiqueCenter = position;
}
