/*
 * Holds a set of text fields, an enabled flag and two ordering numbers, and sorts entries by those
 * numbers. The constructor maps its parameters onto differently named fields, for example
 * nCascadeLevel into Priority, nUsageLevel into Sequence, baseCatalogName into Hint and
 * sourceSchema into Detail, so check the mapping before relying on a field. CompareTo orders
 * ascending by Priority, then Sequence, then Key, and the static Compare fits wherever a
 * Comparison delegate is expected.
 */
using System;

namespace SqlFunctions
{
	internal class OrderedEntry : IComparable<OrderedEntry>
	{
		public string Key;

		public string Title;

		public string Source;

		public string Target;

		public string Owner;

		public string Category;

		public string Label;

		public string Hint;

		public string Code;

		public string Detail;

		public bool IsEnabled;

		public int Priority;

		public int Sequence;

		public OrderedEntry(string name, string baseColName, string formula, string baseTableName, string baseSchemaName, string sourceColName, string format, string baseCatalogName, string sourceTable, string sourceSchema, bool needsPostEvaluation, int nCascadeLevel, int nUsageLevel)
		{
			Key = name;
			Title = baseColName;
			this.Source = formula;
			Target = baseTableName;
			Owner = baseSchemaName;
			Category = sourceColName;
			Label = format;
			IsEnabled = needsPostEvaluation;
			Priority = nCascadeLevel;
			Sequence = nUsageLevel;
			this.Hint = baseCatalogName;
			Code = sourceTable;
			this.Detail = sourceSchema;
		}

		/// <summary>
		/// Compares by priority, then by sequence, then by key.
		/// </summary>
		public int CompareTo(OrderedEntry other)
		{
			int num;
			// Example: Priority 2 against 2 gives 0, so Sequence 3 against 5 gives -2 and this
			// entry sorts first; Key decides only when both numbers tie.
			num = Priority - other.Priority;
			if (num == 0)
			{
				num = Sequence - other.Sequence;
				if (num == 0)
				{
					// A null Key on this entry throws NullReferenceException here.
					return Key.CompareTo(other.Key);
				}
				return num;
			}
			return num;
		}

		/// <summary>
		/// Compares two entries.
		/// </summary>
		/// <param name="o1">
		///  first entry</param>
		/// <param name="o2">
		///  second entry</param>
		public static int Compare(OrderedEntry o1, OrderedEntry o2)
		{
			return o1.CompareTo(o2);
		}
	}
}
