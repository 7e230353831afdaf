/*
 * Placement choices for a Tcd, four values.
 */
namespace MyBuilder.BI.BI.MyEnum;

public enum EnumPositionTcd
{
    AZalralin,
    NouvelleFeuille,
    AutreFeuille,
    FeuilleSuivante
}
