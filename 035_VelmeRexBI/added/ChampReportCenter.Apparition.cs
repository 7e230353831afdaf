using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;

namespace VelmeRex.BI.Classe;

public sealed partial class ChampReportCenter
{
    /// <summary>
    /// A dashboard report's indicator takes its role from its chart axis (the secondary axis is the ordinate, the
    /// tertiary the bubble size) and, in a waterfall, is the ordinate; on a map, a marker coloured by its value is
    /// the colour indicator.
    /// </summary>
    public override EnumApparitionIndicateur ApparitionIndicateur => Fonction != EnumFonction.Indicateur ? base.ApparitionIndicateur : _ReportOwner?.TypeReport switch
    {
        EnumTypeReport.Waterfall => EnumApparitionIndicateur.IndicateurY,
        EnumTypeReport.Carte => ProprieteChampCarte.RepresentationCarte == EnumRepresentationCarte.ChoroplétheMarqueur ? EnumApparitionIndicateur.IndicateurColor : EnumApparitionIndicateur.Indicateur,
        _ => PositionIndicateurGraphiqueCenter switch
        {
            EnumPositionIndicateurGraphique.IndicateurSecondaire => EnumApparitionIndicateur.IndicateurY,
            EnumPositionIndicateurGraphique.IndicateurTertiaire => EnumApparitionIndicateur.IndicateurTaille,
            _ => EnumApparitionIndicateur.Indicateur
        }
    };
}
