/*
 * Holds CachedColumn entries keyed by int, in a table the constructor creates empty.
 */
namespace SqlFunctions
{
	class ResultCache
	{
		public ResultCache ()
		{
            columns = new TypedHashtable<int, CachedColumn> ();
		}

        private TypedHashtable<int,CachedColumn> columns;
	}
}
