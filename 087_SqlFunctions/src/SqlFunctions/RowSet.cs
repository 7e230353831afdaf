/*
 * A set of rows, kept as the keys of a FunctionTable ordered by RowComparer, that can itself be
 * used as an IComparableValue. AddIfAbsent stores a row only when no equal key exists, and
 * ContainsRow looks one up. Both pass the row through ToKey first, so stored and probed rows take
 * the same form. As a value, IsNull reports emptiness, and the other members return constants or
 * do nothing.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal partial class RowSet : FunctionTable<IComparableValue, object>, IComparableValue
	{ object IComparableValue.GetValue() { return this.GetSortKey(); } void IComparableValue.StoreConverted(object v) { this.SetTag(v); } void IComparableValue.UpdateValue(object v) { this.SetValue(v); } int IComparableValue.Compare(IComparableValue o, IQuerySettings s) { return this.CompareRows(o, s); } bool IComparableValue.IsEqualTo(IComparableValue o, IQuerySettings s) { return this.CompareRows(o, s) == 0; } bool IComparableValue.IsNull() { return this.IsEmpty(); } int IComparableValue.GetTypeCode() { return this.GetCount(); } int IComparableValue.GetFormat() { return this.GetSentinel(); }
		/// <summary>
		/// Only the value 16 changes behaviour, by turning on the conversion in ToKey.
		/// </summary>
		private int mode;
		private IQuerySettings settings;

		/// <summary>
		/// Every key lookup and insert is ordered and matched through this comparer.
		/// </summary>
		public RowSet(int mode, IQuerySettings settings) : base(new RowComparer(settings))
		{
			this.mode = mode;
			this.settings = settings;
		}

		public virtual bool ContainsRow(IComparableValue row)
		{
			return this.ContainsKey(ToKey(row));
		}

		// In mode 16 a non-empty row is converted to the settings' value form, both when stored
		// and when looked up; empty rows are used as given.
		private IComparableValue ToKey(IComparableValue row)
		{
			if (this.mode == 16 && !row.IsEmpty())
			{
				row = new DataValue2(settings.GetConverter(false).ConvertValue(row.GetSortKey()));
			}
			return row;
		}

		public void AddIfAbsent(IComparableValue row)
		{
			row = ToKey(row);
			// A row that RowComparer finds equal to a stored row is not inserted again, so
			// duplicates are kept once.
			if (!this.ContainsKey(row))
			{
				this.Insert(row, Present);
			}
		}

		public object GetSortKey()
		{
			return null;
		}

		public void SetTag(object value)
		{
		}

		public void SetValue(object value)
		{
		}

		public bool IsEmpty()
		{
			return this.GetSize() == 0;
		}

		public int CompareRows(IComparableValue other, IQuerySettings querySettings)
		{
			return 0;
		}

		public int GetCount()
		{
			return DataValue.DataType.Null.GetCode();
		}

		public int GetSentinel()
		{
			return -99;
		}

		/// <summary>
		/// One shared placeholder stored as the value of every key, because only a key's presence
		/// matters.
		/// </summary>
		private static readonly object Present = new object();

		public sealed class RowComparer : IComparer<IComparableValue>
		{
			private IQuerySettings settings;

			public RowComparer(IQuerySettings settings)
			{
				this.settings = settings;
			}

			/// <summary>
			/// Empty rows sort before non-empty ones, and two empty rows are equal. For example,
			/// non-empty left against empty right gives int.MaxValue. Empty left against non-empty
			/// right gives -2147483647, which is negative and, unlike int.MinValue, can be negated
			/// without overflow.
			/// </summary>
			public int Compare(IComparableValue left, IComparableValue right)
			{
				if (!left.IsEmpty())
				{
					if (!right.IsEmpty())
					{
						return left.CompareRows(right, this.settings);
					}
					return int.MaxValue;
				}
				else
				{
					if (!right.IsEmpty())
					{
						return -2147483647;
					}
					return 0;
				}
			}
		}
	}
}
