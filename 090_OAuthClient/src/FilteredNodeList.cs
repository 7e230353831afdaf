/*
 * Holds storage items and applies filter rules as they are added. Add admits an item only if the
 * implicit rules do not match it and the query rules do. When filtering is disabled, or N returns
 * false for the item, the item is added unfiltered. AddAll feeds each item through Add, and
 * Matches combines date and name rules.
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient {
	/// <summary>
	/// This class provides a <see cref="ItemList{T}"/> with a filter capability.
	/// </summary>
	internal class FilteredNodeList : ItemList<StorageItem> {
		private readonly ItemList<FilterRule> queryFilters;
		private readonly ItemList<FilterRule> implicitFilters;
		private readonly bool filterEnabled;

		public FilteredNodeList(ItemList<FilterRule> queryFilters, ItemList<FilterRule> implicitFilters, bool filterEnabled) {
			this.queryFilters = queryFilters;
			this.implicitFilters = implicitFilters;
			this.filterEnabled = filterEnabled;
		}
		public override void Add(StorageItem item) {
			if (filterEnabled && item.N()) {
				// Matches returns false for a null or empty rule list. With filtering on, an empty
				// query list therefore admits none of the items it checks, while an empty implicit
				// list excludes none.
				if (!Matches(item, implicitFilters) && Matches(item, queryFilters)) {
					base.Add(item);
				}
			} else {
				base.Add(item);
			}
		}
		public void AddAll(ItemList<StorageItem> items) {
			if (items.yC() > 0) {
				using (ItemEnumerator<StorageItem> enumerator = items.a()) {
					while (enumerator.MoveNext()) {
						StorageItem item = enumerator.Current;
						Add(item);
					}
				}
			}
		}
		private bool Matches(StorageItem item, ItemList<FilterRule> rules) {
			if (rules == null || rules.yC() == 0) {
				return false;
			}
			// Date rules must all hold, and the first failing one returns false. Name rules need
			// only one match: once one matches, later patterns are skipped. The result is true
			// when there are no name rules.
			bool dateMatches = true;
			bool nameMatched = false;
			bool hasNameRule = false;
			
			using (ItemEnumerator<FilterRule> enumerator = rules.a()) {
				while (enumerator.MoveNext()) {
					FilterRule rule = enumerator.Current;
					if (rule.isDateRule) {
						DateParser itemDate = null;
						
						// A date of -1 skips the comparison, and dateMatches is still true at this
						// point, so an item with an unknown date passes. A comparison type other
						// than the four below also passes.
						if (rule.field.StartsWith(@"CreatedDate") && item.q() != -1) {
							itemDate = DateParser.B(item.q(), true);
						} else if (rule.field.StartsWith(@"ModifiedDate") && item.i() != -1) {
							itemDate = DateParser.B(item.i(), true);
						}
						
						if (itemDate != null) {
							EvdeFen.Sql.ComparisonType comparison = rule.comparison;
							DateParser expected = (DateParser) rule.value;
							
							// BIGGER accepts only an Lt result of exactly 1, while the other three
							// compare the result with zero.
							if (comparison == EvdeFen.Sql.ComparisonType.BIGGER_EQUAL) {
								dateMatches = itemDate.Lt(expected) >= 0;
							} else if (comparison == EvdeFen.Sql.ComparisonType.BIGGER) {
								dateMatches = itemDate.Lt(expected) == 1;
							} else if (comparison == EvdeFen.Sql.ComparisonType.SMALLER) {
								dateMatches = itemDate.Lt(expected) < 0;
							} else if (comparison == EvdeFen.Sql.ComparisonType.SMALLER_EQUAL) {
								dateMatches = itemDate.Lt(expected) <= 0;
							}
						}
						
						if (!dateMatches) {
							return false;
						}
						continue;
					}
					
					hasNameRule = true;
					String pattern = (String) rule.value;
					
					if (!nameMatched) {
						// A NOEXT pattern, as checked by kC, matches names that contain no dot.
						if(StringUtil2.kC(pattern, @"NOEXT" )) {
							nameMatched = item.V().IndexOf(@".") == -1;
						}
						nameMatched |= StringUtil2.Er(pattern,item.V());
						
						// The pattern is also tried as an extension form. For example, "csv"
						// becomes "*.csv" and ".csv" becomes "*.csv", while a pattern already
						// starting with * is unchanged.
						String extensionPattern = pattern;
						if(extensionPattern != null && extensionPattern.Length > 0) {
							char first = extensionPattern[0];
							
							if (first == '.') {
								extensionPattern = "*" + extensionPattern;
							} else if (first != '*') {
								extensionPattern = "*." + extensionPattern;
							}
						}
						nameMatched |= StringUtil2.Er(extensionPattern,item.V());
					}
				}
			}
			return !hasNameRule | nameMatched;
		}
	}
}
