/*
 * Exception for a query that lacks required where-clause columns. It uses SQL state 07007 and
 * error code 8 through ExecutionException. JoinNames turns {"A", "B"} into "A, B" to fill the
 * details message.
 */
using System;
using System.Linq;
using System.Text;

namespace DataAccess
{
	[Serializable]
	internal partial class RequiredWhereClauseException : ExecutionException
	{
		private static String JoinNames(String[] names) {
			StringBuilder builder = new StringBuilder();
			for (int index = 0; index < names.Length; index++) {
				if (index != 0) {
					builder.Append(", ");
				}
				builder.Append(names[index]);
			}
			return builder.ToString();
		}

		public RequiredWhereClauseException(String message, String[] columns) : base("07007", message, ErrorFactory.a("The query requires {0} in the where clause.", new Object[] { JoinNames(columns) })) {
		}
	}
}
