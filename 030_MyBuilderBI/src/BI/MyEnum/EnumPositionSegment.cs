/*
 * The two positions a segment can take.
 */
namespace MyBuilder.BI.BI.MyEnum;

public enum EnumPositionSegment
{
    EnHaut,
    AGauche
}
