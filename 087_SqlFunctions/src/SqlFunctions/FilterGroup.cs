using System;

namespace SqlFunctions
{
	/// <summary>
	/// Multiple evaluators
	/// </summary>
	internal class FilterGroup
	{
		/// <summary>
		/// Evaluators
		/// </summary>
		private ItemList<FilterCondition> filters;
		
		/// <summary>
		/// Combined evaluator
		/// </summary>
		private FilterCondition combined;
		
		/// <summary>
		/// Constructor, list from evaluator list
		/// </summary>
		/// <param name="lst">Evaluator list</param>
		public FilterGroup(ItemList<FilterCondition> lst)
		{
			// The list is kept as passed, not copied, so later changes by the caller show through.
			filters = lst;
		}
		
		/// <summary>
		/// Constructor, list with one evaluator
		/// </summary>
		/// <param name="condition">Evaluator</param>
		private FilterGroup(FilterCondition condition)
		{
			filters = new ItemList<FilterCondition>();
			filters.Add(condition);
		}
		
		/// <summary>
		/// Constructor, list with one new evaluator
		/// </summary>
		/// <param name="handled">All criteria used</param>
		/// <param name="sql">SQL string</param>
		/// <param name="matchResult">Matching result</param>
		/// <param name="optStr">Optimizing structure</param>
		public FilterGroup(bool handled, string sql, System.Nullable<bool> matchResult, OrGroup optStr)
			: this(new FilterCondition(handled, sql, matchResult, false, optStr))
		{ }
		
		/// <summary>
		/// Combine this with evaluator by AND
		/// </summary>
		/// <param name="other">Evaluator</param>
		/// <returns>New evaluator</returns>
		public FilterGroup And(FilterGroup other, IQuerySettings rel)
		{
			// AND distributes over the OR lists: 2 conditions times 3 conditions gives 6
			// conjunctions.
			ItemList<FilterCondition> lst = new ItemList<FilterCondition>();
			foreach (FilterCondition first in filters)
			{
				foreach (FilterCondition second in other.filters)
				{
					FilterCondition result = first.AndWith(second, rel);
					lst.Add(result);
				}
			}
			return new FilterGroup(lst);
		}
		
		/// <summary>
		/// Combine this with OR
		/// </summary>
		/// <param name="other">Evaluator</param>
		/// <returns>New evaluator</returns>
		public FilterGroup Or(FilterGroup other)
		{
			// A set removes duplicate conditions; when a pair cannot be merged, both sides are
			// kept as separate alternatives.
			System.Collections.Generic.HashSet<FilterCondition> hs = new System.Collections.Generic.HashSet<FilterCondition>();
			foreach (FilterCondition first in filters)
			{
				foreach (FilterCondition second in other.filters)
				{
					FilterCondition result = first.OrWith(second, false);
					if (result == null)
					{
						hs.Add(first);
						hs.Add(second);
					}
					else
					{
						hs.Add(result);
					}
				}
			}
			ItemList<FilterCondition> lst = new ItemList<FilterCondition>();
			foreach(FilterCondition condition in hs)
			{
				lst.Add(condition);
			}
			return new FilterGroup(lst);
		}
		
		/// <summary>
		/// Invert
		/// </summary>
		/// <returns>New evaluator</returns>
		public FilterGroup AndAll(IQuerySettings rel)
		{
			// By De Morgan, NOT of an OR list is the AND of the negated items. Negate changes the
			// items in place, and an empty list throws on item 0.
			FilterCondition result = filters.hx(0).Negate();
			for (int i = 1; i < filters.CM(); i++)
			{
				result = result.AndWith(filters.hx(i).Negate(), rel);
			}
			return new FilterGroup(result);
		}
		
		/// <summary>
		/// Simplify list by combining all by OR, result in the combined evaluator
		/// </summary>
		public void Combine()
		{
			// Combine must run before IsUnknown or IsTrue, which read the combined value; a full
			// OR never returns null.
			FilterCondition result = filters.hx(0);
			for (int i = 1; i < filters.CM(); i++)
			{
				result = result.OrWith(filters.hx(i), true);
			}
			combined = result;
		}
		
		/// <summary>
		/// Test if combined result is undefined
		/// </summary>
		/// <returns>Combined result undefined</returns>
		public bool IsUnknown()
		{
			return combined.IsUnknown();
		}
		
		/// <summary>
		/// Test if combined result is false
		/// </summary>
		/// <returns>Combined result false</returns>
		public bool IsTrue()
		{
			// This returns whether the combined result is false, despite the method name.
			return combined.IsFalse();
		}
		
		/// <summary>
		/// Test if this is a multiple evaluator
		/// </summary>
		/// <returns>True if multiple</returns>
		public bool HasMultiple()
		{
			return filters.CM() > 1;
		}
		
		/// <summary>
		/// Get evaluator vector
		/// </summary>
		/// <returns>Vector</returns>
		public ItemList<FilterCondition> GetFilters()
		{
			return filters;
		}
	}
}
