namespace MyBuilder.Engine.MyEnum;

/// <summary>
/// The role that a report's field plays in its chart or map: the main value (a chart's abscissa line, series
/// column or histogram indicator), the ordinate, the bubble size, the colour of a map's marker, a category
/// (a treemap's line, a waterfall's column) or the origin of an evolution.
/// </summary>
public enum EnumApparitionIndicateur
{
    Indicateur,
    IndicateurY,
    IndicateurTaille,
    IndicateurColor,
    Categorie,
    IndicateurEvolOrigin
}
