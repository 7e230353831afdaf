/*
 * Pairs an option type code with an optional data-context type; two shared instances cover the
 * default and enhanced-query codes with no context type.
 */
using System;

namespace EvdeFen.Sql
{
	public class DataAccessOptions
	{
		public static DataAccessOptions Default = new DataAccessOptions(OPTION_TYPE_DEFAULT, null);

		public static DataAccessOptions EnhancedQuery = new DataAccessOptions(OPTION_TYPE_ENHANCED_QUERY, null);

		public const int OPTION_TYPE_DEFAULT = 0;

		public const int OPTION_TYPE_ENHANCED_QUERY = 1;

		public readonly int OptionType;

		public readonly Type DataContextClass;

		public DataAccessOptions(int optionType, Type dataContextClass)
		{
			OptionType = optionType;
			DataContextClass = dataContextClass;
		}
	}
}
