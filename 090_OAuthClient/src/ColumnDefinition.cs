/*
 * Plain holder for a column's name, alias and size; the alias is the empty string unless one is
 * given.
 */
namespace OAuthClient
{
	internal sealed class ColumnDefinition
	{
		public string Name;

		public int Size;

		public string Alias;

		public ColumnDefinition(string name, int size)
			: this(name, "", size)
		{
		}

		public ColumnDefinition(string name, string alias, int size)
		{
			Name = name;
			Size = size;
			Alias = alias;
		}
	}
}
