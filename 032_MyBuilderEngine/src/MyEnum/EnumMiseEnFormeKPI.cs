/*
 * KPI formatting choices; with no explicit base type the enum is int, and its values run from 0 to
 * 7.
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumMiseEnFormeKPI
{
    IndicateurPrincipal,
    Tendance,
    CouleurFond,
    NePasAppliquerMiseEnForme,
    CarteSimple,
    Texte,
    StandardEtMiseEnForme,
    MiseEnFormeReport,
}
