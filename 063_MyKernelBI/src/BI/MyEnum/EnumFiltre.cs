/*
 * Filter kinds, from a value, zone or field to a range and a logical group.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumFiltre
    {
        Valeur,
        Zone,
        Attribut,
        Champ,
        Invite,
        Liste,
        SansParametre,
        Variable,
        Entete,
        Entre,
        LOGIQUE
    }
}
