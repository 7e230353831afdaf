/*
 * Base argument source whose virtual value and name-binding lookups return null by default.
 */
namespace SqlFunctions
{
	internal class ArgumentSource
	{
		virtual public object[] GetValues()
		{
			return null;
		}

		virtual public ArgumentSource BindName(string name)
		{
			return null;
		}

		public ArgumentSource()
		{
		}
	}

}
