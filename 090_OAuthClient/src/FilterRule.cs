/*
 * One filter condition: a date or name rule with its comparison value.
 */
using System;

namespace OAuthClient {
	internal class FilterRule {
		public bool isDateRule;
		public Object value;
		public EvdeFen.Sql.ComparisonType comparison;
		public String field;
	}
}
