namespace MyBuilder.Engine.MyEnum;

/// <summary>
/// Versions of the report's reference database; the report's loading keys the reference version it reads under the
/// name of this member.
/// </summary>
public enum EnumTypeDbVersion
{
    V6_2_0
}
