/*
 * Four public switches; IsSealed and IsRequired default to false, IsNullable and IsUnique to true.
 */
namespace SqlFunctions
{
	internal sealed class SchemaFlags
	{
		public bool IsSealed;

		public bool IsRequired;

		public bool IsNullable = true;

		public bool IsUnique = true;

		public SchemaFlags()
		{
		}
	}
}
