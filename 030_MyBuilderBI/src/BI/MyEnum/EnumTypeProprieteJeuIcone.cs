/*
 * Whether an icon-set property is a percentage or a number.
 */
namespace MyBuilder.BI.BI.MyEnum
{
	public enum EnumTypeProprieteJeuIcone
	{
		Pourcentage,
		Nombre
	}
}
