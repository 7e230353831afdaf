/*
 * Zone kinds, from a plain zone and a prompt to lists and free entry.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumZone
    {
        Zone,
        Invite,
        Liste,
        ListeDeroulante,
        SaisieLibre,
        Deroulante,
        ZoneTotal,
        ZoneTout,
        ZoneVide
    }
}
