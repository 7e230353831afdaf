/*
 * Lets a value convert itself to a requested data type and scale.
 */
namespace EvdeFen.Sql
{
	public interface IConvertibleObject
	{
		object ConvertTo(int dataType, int scale);
	}
}
