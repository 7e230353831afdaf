/*
 * Ways of representing data on a map, seven values.
 */
namespace MyBuilder.BI.BI.MyEnum;

public enum EnumRepresentationCarte
{
    Choroplethe,
    Bulle,
    Jalon,
    InfoBulle,
    Focus,
    ChoroplétheMarqueur,
    Marqueur
}
